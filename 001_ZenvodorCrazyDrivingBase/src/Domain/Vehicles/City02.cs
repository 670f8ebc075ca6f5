/*
 * Sets up the city-class vehicle coded city02. InitStats fills in its identity and default part
 * colours, places each add-on part, then hands over to the base Vehicle. CreateVertices builds its
 * physics outline on a Farseer body. The outline is six convex polygons, each scaled by the
 * caller's factor and attached as its own fixture with density 1.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using Cocos2D;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class City02 : Vehicle
    {
        public override void InitStats()
        {
            this.Code = "city02";
            this.Name = "Grace";
            this.Description = "";
            this.Level = 2;
            this.VehicleClass = "city";

            // Defaults are written only when the list is null or empty, so colours assigned before
            // this call survive. A list with even one entry is kept as it is, and no missing body,
            // glass or rims entry is added.
            if (this.PartsColors == null || this.PartsColors.Count == 0)
            {
                this.PartsColors = new List<PartColor>();
                this.PartsColors.Add(new PartColor("body", new CCColor3B(57, 181, 74)));
                this.PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                this.PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // A fresh layout object replaces any earlier one on every call. Scale and rotation
            // fields not set below keep whatever a new VehiclePartsLocation starts with, not
            // values left from before.
            this.PartsLocation = new VehiclePartsLocation();
            this.PartsLocation.WheelRearLocation = new CCPoint(20.7f, 10.7f);
            this.PartsLocation.WheelFrontLocation = new CCPoint(78.1f, 10.7f);
            this.PartsLocation.WheelRearSize = new CCSize(20.3f, 20.3f);
            this.PartsLocation.WheelFrontSize = new CCSize(20.3f, 20.3f);
            this.PartsLocation.ExhaustLocation = new CCPoint(5f, 29.7f);
            this.PartsLocation.SpoilerLocation = new CCPoint(12.9f, 70f);
            this.PartsLocation.SpoilerRotation = 10f;
            this.PartsLocation.AirTopLocation = new CCPoint(46.9f, 92.7f);
            this.PartsLocation.AirFrontLocation = new CCPoint(82.6f, 61.7f);
            this.PartsLocation.BumperFrontLocation = new CCPoint(92.1f, 23f);
            this.PartsLocation.BumperFrontScale = 0.8f;
            this.PartsLocation.BumperMiddleLocation = new CCPoint(49.3f, 14.7f);
            this.PartsLocation.BumperRearLocation = new CCPoint(8.1f, 23.7f);
            this.PartsLocation.BumperRearRotation = 6f;

            // This is called after every field above is set, so anything the base method reads
            // from them sees this vehicle's values.
            base.InitStats();
        }

        /// <summary>
        /// Farseer polygons must be convex, so the hull is split into convex pieces. Each vertex is
        /// multiplied by scale, so scale 0.5 turns (-8.94, 1.56) into (-4.47, 0.78). Unscaled, the
        /// outline spans x -9.78 to 9.97 and y -3.75 to 4.09.
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices bodyVertices = null;
            PolygonShape bodyShape = null;

            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-8.94f, 1.56f) * scale);
            bodyVertices.Add(new Vector2(-9.75f, -1.56f) * scale);
            bodyVertices.Add(new Vector2(-8.72f, -3.41f) * scale);
            bodyVertices.Add(new Vector2(-6.25f, -1.06f) * scale);
            bodyVertices.Add(new Vector2(-6.47f, 1.66f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // This triangle reuses (-8.72, -3.41) and (-9.75, -1.56) from the piece above, so the
            // two fixtures meet along that edge without a gap.
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-9.78f, -2.97f) * scale);
            bodyVertices.Add(new Vector2(-8.72f, -3.41f) * scale);
            bodyVertices.Add(new Vector2(-9.75f, -1.56f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // The central piece has eight vertices, the most in this method. It shares the edge
            // from (-6.47, 1.66) to (-6.25, -1.06) with the first piece.
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-6.47f, 1.66f) * scale);
            bodyVertices.Add(new Vector2(-6.25f, -1.06f) * scale);
            bodyVertices.Add(new Vector2(-3.91f, -3.75f) * scale);
            bodyVertices.Add(new Vector2(3.88f, -3.75f) * scale);
            bodyVertices.Add(new Vector2(5.06f, 1.59f) * scale);
            bodyVertices.Add(new Vector2(1.34f, 3.84f) * scale);
            bodyVertices.Add(new Vector2(-0.81f, 4.09f) * scale);
            bodyVertices.Add(new Vector2(-4.44f, 3.31f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(9.97f, -3.12f) * scale);
            bodyVertices.Add(new Vector2(9.84f, -0.5f) * scale);
            bodyVertices.Add(new Vector2(8.19f, 0.72f) * scale);
            bodyVertices.Add(new Vector2(5.06f, 1.59f) * scale);
            bodyVertices.Add(new Vector2(6.31f, -1f) * scale);
            bodyVertices.Add(new Vector2(8.66f, -3.47f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(6.31f, -1f) * scale);
            bodyVertices.Add(new Vector2(5.06f, 1.59f) * scale);
            bodyVertices.Add(new Vector2(3.88f, -3.75f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // A small triangle sits on the central piece's top edge, from (-4.44, 3.31) to (-0.81,
            // 4.09).
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-2.97f, 4.03f) * scale);
            bodyVertices.Add(new Vector2(-4.44f, 3.31f) * scale);
            bodyVertices.Add(new Vector2(-0.81f, 4.09f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);
        }
    }
}
