/*
 * Sets up the jeep-class vehicle coded jeep01. InitStats assigns its identity, adds default
 * colours only when the list is missing or empty, and rebuilds its part layout before calling the
 * base Vehicle. CreateVertices attaches five convex polygons to the given Farseer body as separate
 * fixtures with density 1. Every vertex is multiplied by the caller's scale.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using Cocos2D;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class Jeep01 : Vehicle
    {
        public override void InitStats()
        {
            this.Code = "jeep01";
            this.Name = "Shannon";
            this.Description = "";
            this.Level = 1;
            this.VehicleClass = "jeep";

            // Existing colours are kept whenever the list has at least one entry; only null or
            // empty lists get the three defaults.
            if (this.PartsColors == null || this.PartsColors.Count == 0)
            {
                this.PartsColors = new List<PartColor>();
                this.PartsColors.Add(new PartColor("body", new CCColor3B(0, 104, 56)));
                this.PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                this.PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // The layout is rebuilt on every call. It scales the front, middle and rear bumpers by
            // 0.7, 1.05 and 1.1, but sets no rotation and no front air scale.
            this.PartsLocation = new VehiclePartsLocation();
            this.PartsLocation.WheelRearLocation = new CCPoint(21.6f, 11.7f);
            this.PartsLocation.WheelFrontLocation = new CCPoint(79.4f, 11.7f);
            // Both wheels are 21.4 across at y 11.7, and the front wheel sits 79.4 - 21.6 = 57.8
            // units ahead of the rear.
            this.PartsLocation.WheelRearSize = new CCSize(21.4f, 21.4f);
            this.PartsLocation.WheelFrontSize = new CCSize(21.4f, 21.4f);
            this.PartsLocation.ExhaustLocation = new CCPoint(6f, 25.3f);
            this.PartsLocation.SpoilerLocation = new CCPoint(11.4f, 95.7f);
            this.PartsLocation.AirTopLocation = new CCPoint(54f, 94.7f);
            this.PartsLocation.AirFrontLocation = new CCPoint(82.9f, 65.7f);
            this.PartsLocation.BumperFrontLocation = new CCPoint(92.1f, 19f);
            this.PartsLocation.BumperFrontScale = 0.7f;
            this.PartsLocation.BumperMiddleLocation = new CCPoint(50.7f, 10f);
            this.PartsLocation.BumperMiddleScale = 1.05f;
            this.PartsLocation.BumperRearLocation = new CCPoint(8.3f, 21.3f);
            this.PartsLocation.BumperRearScale = 1.1f;

            // This runs after all fields above are set, so the base method reads this vehicle's
            // values.
            base.InitStats();
        }

        /// <summary>
        /// With scale 0.5, the first vertex (-9.91, -3.19) becomes (-4.955, -1.595). The unscaled
        /// outline spans x -10.12 to 9.81 and y -3.97 to 4.19.
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices bodyVertices = null;
            PolygonShape bodyShape = null;

            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-9.91f, -3.19f) * scale);
            bodyVertices.Add(new Vector2(-8.75f, -3.5f) * scale);
            bodyVertices.Add(new Vector2(-6.03f, -1.09f) * scale);
            bodyVertices.Add(new Vector2(-9.78f, 1.84f) * scale);
            bodyVertices.Add(new Vector2(-10.12f, 1.12f) * scale);
            bodyVertices.Add(new Vector2(-10.12f, -1.78f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // The lower middle piece joins the rear piece only at the corner (-6.03, -1.09).
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(3.91f, -3.97f) * scale);
            bodyVertices.Add(new Vector2(6.41f, -0.94f) * scale);
            bodyVertices.Add(new Vector2(5.5f, 1.75f) * scale);
            bodyVertices.Add(new Vector2(-6.03f, -1.09f) * scale);
            bodyVertices.Add(new Vector2(-3.66f, -3.97f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // The upper piece shares its lower edge, from (-6.03, -1.09) to (5.5, 1.75), with the
            // lower middle piece. It shares the edge to (-9.78, 1.84) with the rear piece.
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(2.47f, 4.06f) * scale);
            bodyVertices.Add(new Vector2(-2.41f, 4.19f) * scale);
            bodyVertices.Add(new Vector2(-8.22f, 4.12f) * scale);
            bodyVertices.Add(new Vector2(-9.78f, 1.84f) * scale);
            bodyVertices.Add(new Vector2(-6.03f, -1.09f) * scale);
            bodyVertices.Add(new Vector2(5.5f, 1.75f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // The front piece has seven vertices. It attaches through (5.5, 1.75) and (6.41,
            // -0.94), the ends of the lower middle piece's front edge.
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(9.53f, -3.56f) * scale);
            bodyVertices.Add(new Vector2(9.81f, -1.69f) * scale);
            bodyVertices.Add(new Vector2(9.62f, 0.56f) * scale);
            bodyVertices.Add(new Vector2(9.06f, 1f) * scale);
            bodyVertices.Add(new Vector2(5.5f, 1.75f) * scale);
            bodyVertices.Add(new Vector2(6.41f, -0.94f) * scale);
            bodyVertices.Add(new Vector2(8.91f, -3.78f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // A small triangle fills the rear top corner, built on the upper piece's edge from
            // (-9.78, 1.84) to (-8.22, 4.12).
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-9f, 3.69f) * scale);
            bodyVertices.Add(new Vector2(-9.78f, 1.84f) * scale);
            bodyVertices.Add(new Vector2(-8.22f, 4.12f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);
        }
    }
}
