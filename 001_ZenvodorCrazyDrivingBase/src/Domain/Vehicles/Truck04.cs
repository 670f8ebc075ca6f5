/*
 * Defines the level-4 truck, the only one of these with wheels of different sizes. InitStats
 * assigns identity, default colors and part placement, then calls the base implementation.
 * CreateVertices builds the collision body from eleven density-1 polygon fixtures, each point
 * scaled by the given factor. Several pieces are small triangles joined to larger ones through
 * shared corner points.
 */
using Cocos2D;

using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

using Microsoft.Xna.Framework;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class Truck04 : Vehicle
    {
        /// <summary>
        /// Fields are assigned first and base.InitStats runs last, matching Truck02 and Truck03.
        /// </summary>
        public override void InitStats()
        {
            this.Code = "truck04";
            this.Name = "Dorothy";
            this.Description = "";
            this.Level = 4;
            this.VehicleClass = "truck";

            // default colors for specific building parts
            if (this.PartsColors == null || this.PartsColors.Count == 0)
            {
                // Executes only when no colors were supplied, replacing a null or empty list with
                // body, glass and rims entries; the body uses RGB (30, 66, 199).
                this.PartsColors = new System.Collections.Generic.List<PartColor>();
                this.PartsColors.Add(new PartColor("body", new CCColor3B(30, 66, 199)));
                this.PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                this.PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // A fresh placement object is built on each call, discarding any earlier one.
            this.PartsLocation = new VehiclePartsLocation();
            this.PartsLocation.WheelRearLocation = new CCPoint(28.3f, 3.3f);
            // Unlike the other trucks, the wheels sit at different heights: the rear at Y 3.3 and
            // the front at Y -4.7, an 8-unit drop, and they are 77.1 - 28.3 = 48.8 units apart.
            this.PartsLocation.WheelFrontLocation = new CCPoint(77.1f, -4.7f);

            this.PartsLocation.WheelRearSize = new CCSize(26.6f, 26.6f);
            // The rear wheel is 26.6 across against 20.3 for the front, a difference of 6.3.
            this.PartsLocation.WheelFrontSize = new CCSize(20.3f, 20.3f);

            this.PartsLocation.ExhaustLocation = new CCPoint(18.3f, 46f);

            this.PartsLocation.SpoilerLocation = new CCPoint(25.7f, 99.3f);
            // SpoilerScale and AirFrontRotation are set only for this truck among the three; the
            // others keep the values of a new VehiclePartsLocation.
            this.PartsLocation.SpoilerScale = 0.9f;

            this.PartsLocation.AirTopLocation = new CCPoint(46.9f, 98f);
            this.PartsLocation.AirTopRotation = -4f;
            this.PartsLocation.AirTopScale = 0.8f;

            this.PartsLocation.AirFrontLocation = new CCPoint(68f, 53.3f);
            this.PartsLocation.AirFrontRotation = -4f;
            this.PartsLocation.AirFrontScale = 0.9f;

            this.PartsLocation.BumperFrontLocation = new CCPoint(80.6f, 24.7f);
            this.PartsLocation.BumperFrontScale = 0.6f;

            this.PartsLocation.BumperMiddleLocation = new CCPoint(51.1f, 4f);
            this.PartsLocation.BumperMiddleScale = 0.4f;

            this.PartsLocation.BumperRearLocation = new CCPoint(13.1f, 33.7f);
            this.PartsLocation.BumperRearScale = 0.3f;

            base.InitStats();
        }

        /// <summary>
        /// Each point is multiplied by scale before its polygon becomes a fixture, so at scale 2
        /// the point (3.31, -4.62) becomes (6.62, -9.24); with density 1 on every piece, mass
        /// follows the scaled area.
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices partVertices = null;
            PolygonShape partShape = null;

            // Small triangle with base 3.56 - 3.06 = 0.5 and height 4.62 - 4.19 = 0.43, an area of
            // about 0.11 before scaling; it shares the edge from (3.06, -4.19) to (3.56, -4.19)
            // with a later piece.
            partVertices = new Vertices();
            partVertices.Add(new Vector2(3.31f, -4.62f) * scale);
            partVertices.Add(new Vector2(3.56f, -4.19f) * scale);
            partVertices.Add(new Vector2(3.06f, -4.19f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(1.34f, 3.81f) * scale);
            partVertices.Add(new Vector2(1.12f, 4.31f) * scale);
            partVertices.Add(new Vector2(-1.97f, 4.56f) * scale);
            partVertices.Add(new Vector2(0.53f, 3.75f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            // Shares (-7.56, -1.5) and (-6.47, -0.22) with the triangle built right after it.
            partVertices = new Vertices();
            partVertices.Add(new Vector2(-8.34f, -1.84f) * scale);
            partVertices.Add(new Vector2(-7.56f, -1.5f) * scale);
            partVertices.Add(new Vector2(-6.47f, -0.22f) * scale);
            partVertices.Add(new Vector2(-8.19f, -1.34f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            // Small triangle attached at (-5.69, 3.69) and (-6, 4.41), points that the larger
            // pieces also use.
            partVertices.Add(new Vector2(-6.09f, 3.91f) * scale);
            partVertices.Add(new Vector2(-5.69f, 3.69f) * scale);
            partVertices.Add(new Vector2(-6f, 4.41f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            // Six-point piece on the positive-x side; its corners (5.19, 0.09) and (7.25, -1.5)
            // are shared with the triangle that starts at (6.97, -0.69).
            partVertices = new Vertices();
            partVertices.Add(new Vector2(5.56f, -4.06f) * scale);
            partVertices.Add(new Vector2(7.25f, -2.5f) * scale);
            partVertices.Add(new Vector2(7.25f, -1.5f) * scale);
            partVertices.Add(new Vector2(5.19f, 0.09f) * scale);
            partVertices.Add(new Vector2(1.19f, 0.72f) * scale);
            partVertices.Add(new Vector2(3.56f, -4.19f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(-7.56f, -1.5f) * scale);
            partVertices.Add(new Vector2(-5.16f, -2.25f) * scale);
            partVertices.Add(new Vector2(-6.47f, -0.22f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            // Seven points, the most of any piece here and still within Farseer's default limit of
            // eight; it runs from (-6.47, -0.22) along the bottom to (1.78, -4.19) and up to
            // (-5.69, 3.69).
            partVertices = new Vertices();
            partVertices.Add(new Vector2(-6.47f, -0.22f) * scale);
            partVertices.Add(new Vector2(-5.16f, -2.25f) * scale);
            partVertices.Add(new Vector2(-3.56f, -3.69f) * scale);
            partVertices.Add(new Vector2(-1.06f, -4.53f) * scale);
            partVertices.Add(new Vector2(1.62f, -4.56f) * scale);
            partVertices.Add(new Vector2(1.78f, -4.19f) * scale);
            partVertices.Add(new Vector2(-5.69f, 3.69f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(6.97f, -0.69f) * scale);
            partVertices.Add(new Vector2(5.19f, 0.09f) * scale);
            partVertices.Add(new Vector2(7.25f, -1.5f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            partVertices = new Vertices();
            partVertices.Add(new Vector2(0.53f, 3.75f) * scale);
            partVertices.Add(new Vector2(-1.97f, 4.56f) * scale);
            partVertices.Add(new Vector2(-6f, 4.41f) * scale);
            partVertices.Add(new Vector2(1.19f, 0.72f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            // This piece and the next share the edge from (3.06, -4.19) to (-5.69, 3.69).
            partVertices = new Vertices();
            partVertices.Add(new Vector2(1.19f, 0.72f) * scale);
            partVertices.Add(new Vector2(-6f, 4.41f) * scale);
            partVertices.Add(new Vector2(-5.69f, 3.69f) * scale);
            partVertices.Add(new Vector2(3.06f, -4.19f) * scale);
            partVertices.Add(new Vector2(3.56f, -4.19f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);

            // Last sliver, tying (1.78, -4.19) from the seven-point piece to the edge shared with
            // the previous piece.
            partVertices = new Vertices();
            partVertices.Add(new Vector2(1.78f, -4.19f) * scale);
            partVertices.Add(new Vector2(3.06f, -4.19f) * scale);
            partVertices.Add(new Vector2(-5.69f, 3.69f) * scale);
            partShape = new PolygonShape(partVertices, 1f);
            body.CreateFixture(partShape);
        }
    }
}
