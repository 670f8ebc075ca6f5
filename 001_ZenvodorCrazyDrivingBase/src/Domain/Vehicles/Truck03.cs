/*
 * Defines the level-3 truck. InitStats sets its identity, default part colors and part placement
 * before calling the base implementation. CreateVertices attaches seven density-1 polygon
 * fixtures, scaled by the given factor, to a Body it receives.
 */
using Cocos2D;

using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

using Microsoft.Xna.Framework;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class Truck03 : Vehicle
    {
        /// <summary>
        /// As in Truck02, all fields are assigned first and base.InitStats runs last, so the base
        /// call sees this truck's values.
        /// </summary>
        public override void InitStats()
        {
            this.Code = "truck03";
            this.Name = "Megan";
            this.Description = "";
            this.Level = 3;
            this.VehicleClass = "truck";

            // default colors for specific building parts
            if (this.PartsColors == null || this.PartsColors.Count == 0)
            {
                // Runs only when no colors exist yet, leaving any preset colors untouched; the
                // body gets RGB (13, 145, 25) while glass and rims use gray.
                this.PartsColors = new System.Collections.Generic.List<PartColor>();
                this.PartsColors.Add(new PartColor("body", new CCColor3B(13, 145, 25)));
                this.PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                this.PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // Replaced on every call, so placement set earlier does not survive a second
            // InitStats.
            this.PartsLocation = new VehiclePartsLocation();
            this.PartsLocation.WheelRearLocation = new CCPoint(25.7f, -1.7f);
            // The wheelbase is 70 - 25.7 = 44.3 units, two units longer than Truck02's 42.3, with
            // both wheels sized 15 by 15.
            this.PartsLocation.WheelFrontLocation = new CCPoint(70f, -1.7f);

            this.PartsLocation.WheelRearSize = new CCSize(15f, 15f);
            this.PartsLocation.WheelFrontSize = new CCSize(15f, 15f);

            this.PartsLocation.ExhaustLocation = new CCPoint(15.7f, 24f);
            // ExhaustScale is set here but not in Truck02, which keeps whatever value a new
            // VehiclePartsLocation starts with.
            this.PartsLocation.ExhaustScale = 0.9f;

            this.PartsLocation.SpoilerLocation = new CCPoint(9.4f, 97.3f);

            this.PartsLocation.AirTopLocation = new CCPoint(70.4f, 82f);
            this.PartsLocation.AirTopRotation = -6f;
            this.PartsLocation.AirTopScale = 0.6f;

            this.PartsLocation.AirFrontLocation = new CCPoint(85.1f, 81.3f);
            this.PartsLocation.AirFrontScale = 0.5f;

            this.PartsLocation.BumperFrontLocation = new CCPoint(91.7f, 15.3f);
            this.PartsLocation.BumperFrontScale = 0.7f;

            this.PartsLocation.BumperMiddleLocation = new CCPoint(46.9f, 11.3f);
            this.PartsLocation.BumperMiddleScale = 0.8f;

            this.PartsLocation.BumperRearLocation = new CCPoint(17.1f, 17.7f);
            this.PartsLocation.BumperRearScale = 0.35f;

            base.InitStats();
        }

        /// <summary>
        /// The outline is split into seven pieces, three of them triangles, and each point is
        /// multiplied by scale before its fixture is made; with scale 0.5, (-7.16, -3.72) becomes
        /// (-3.58, -1.86). Because every piece has density 1, each piece's share of the body's mass
        /// follows its scaled area.
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices partVertices = null;
            PolygonShape partShape = null;

            partVertices = new Vertices();
            partVertices.Add(new Vector2(-7.16f, -3.72f) * scale);
            partVertices.Add(new Vector2(-5.31f, -2.78f) * scale);
            partVertices.Add(new Vector2(-9.56f, 4.19f) * scale);
            partVertices.Add(new Vector2(-7.94f, -2.22f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            // The first three pieces all meet at (-9.56, 4.19), and this one shares the edge from
            // (-7.94, -2.22) to (-9.56, 4.19) with the next.
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(-9.53f, -2.19f) * scale);
            partVertices.Add(new Vector2(-7.94f, -2.22f) * scale);
            partVertices.Add(new Vector2(-9.56f, 4.19f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(-3f, -4.31f) * scale);
            partVertices.Add(new Vector2(1.62f, -4.25f) * scale);
            partVertices.Add(new Vector2(3.97f, -2.75f) * scale);
            partVertices.Add(new Vector2(-9.56f, 4.19f) * scale);
            partVertices.Add(new Vector2(-5.31f, -2.78f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(6.25f, -3.94f) * scale);
            partVertices.Add(new Vector2(9.41f, -3.91f) * scale);
            partVertices.Add(new Vector2(3.97f, -2.75f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            // Thin triangle between (3.97, -2.75) and (9.41, -3.91), two points it shares with the
            // last piece.
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(9.84f, -0.44f) * scale);
            partVertices.Add(new Vector2(8.72f, 2.62f) * scale);
            partVertices.Add(new Vector2(7.91f, 3f) * scale);
            partVertices.Add(new Vector2(2.91f, 3.03f) * scale);
            partVertices.Add(new Vector2(9.81f, -3.59f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            // Its corner (2.91, 3.03) is reused by the next two pieces, and (9.81, -3.59) links it
            // to the last one.
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(2.78f, 4.34f) * scale);
            partVertices.Add(new Vector2(-9.28f, 4.41f) * scale);
            partVertices.Add(new Vector2(2.91f, 3.03f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            // Narrow triangle along the top edge, spanning x from -9.28 to 2.78 but only 4.41 -
            // 3.03 = 1.38 units high.
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(2.91f, 3.03f) * scale);
            partVertices.Add(new Vector2(-9.28f, 4.41f) * scale);
            partVertices.Add(new Vector2(-9.56f, 4.19f) * scale);
            partVertices.Add(new Vector2(3.97f, -2.75f) * scale);
            partVertices.Add(new Vector2(9.41f, -3.91f) * scale);
            partVertices.Add(new Vector2(9.81f, -3.59f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            // Central six-point piece that joins the others through the corners (2.91, 3.03),
            // (-9.28, 4.41), (-9.56, 4.19), (3.97, -2.75), (9.41, -3.91) and (9.81, -3.59); six
            // points stay within the eight that Farseer polygons allow by default.
            body.CreateFixture(partShape);
        }
    }
}
