/*
 * Sets up the city-class vehicle coded city03. InitStats sets its identity, adds default colours
 * only when none are present, and builds a fresh part layout before calling the base method.
 * CreateVertices builds a five-piece convex outline on the given Farseer body. Every vertex is
 * scaled by the caller's factor, and each piece becomes its own fixture with density 1.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using Cocos2D;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class City03 : Vehicle
    {
        public override void InitStats()
        {
            this.Code = "city03";
            this.Name = "Sharon";
            this.Description = "";
            this.Level = 3;
            this.VehicleClass = "city";

            // Only a null or empty list is replaced, so colours that are already present are left
            // untouched, even an incomplete set.
            if (this.PartsColors == null || this.PartsColors.Count == 0)
            {
                this.PartsColors = new List<PartColor>();
                this.PartsColors.Add(new PartColor("body", new CCColor3B(218, 28, 92)));
                this.PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                this.PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // The layout is replaced on each call. Unlike city02, it scales the front air part and
            // all three bumpers but sets no rotations, so rotations keep the new object's starting
            // values.
            this.PartsLocation = new VehiclePartsLocation();
            this.PartsLocation.WheelRearLocation = new CCPoint(19.1f, 10.7f);
            this.PartsLocation.WheelFrontLocation = new CCPoint(78.4f, 10.7f);
            this.PartsLocation.WheelRearSize = new CCSize(20.7f, 20.7f);
            this.PartsLocation.WheelFrontSize = new CCSize(20.7f, 20.7f);
            this.PartsLocation.ExhaustLocation = new CCPoint(5f, 28.3f);
            this.PartsLocation.SpoilerLocation = new CCPoint(9.3f, 89.7f);
            this.PartsLocation.AirTopLocation = new CCPoint(46.6f, 96.7f);
            this.PartsLocation.AirFrontLocation = new CCPoint(85.4f, 62.7f);
            this.PartsLocation.AirFrontScale = 0.7f;
            this.PartsLocation.BumperFrontLocation = new CCPoint(90.3f, 21.3f);
            this.PartsLocation.BumperFrontScale = 0.75f;
            this.PartsLocation.BumperMiddleLocation = new CCPoint(48.9f, 13.7f);
            this.PartsLocation.BumperMiddleScale = 1.1f;
            this.PartsLocation.BumperRearLocation = new CCPoint(7.6f, 23.7f);
            this.PartsLocation.BumperRearScale = 0.9f;

            // This runs last, so the base method sees the values set above.
            base.InitStats();
        }

        /// <summary>
        /// Scale multiplies each coordinate: with scale 2, the first vertex (-9.66, 2.94) becomes
        /// (-19.32, 5.88). The unscaled hull runs from x -9.94 to 9.75.
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices bodyVertices = null;
            PolygonShape bodyShape = null;

            // This rear upper piece has seven vertices. Its corner (0.62, 4.31) is also used by
            // the middle and front-middle pieces, which ties three fixtures together at the roof.
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-9.66f, 2.94f) * scale);
            bodyVertices.Add(new Vector2(-9.44f, 1.19f) * scale);
            bodyVertices.Add(new Vector2(-8.03f, -1.16f) * scale);
            bodyVertices.Add(new Vector2(-5.22f, -1.25f) * scale);
            bodyVertices.Add(new Vector2(0.62f, 4.31f) * scale);
            bodyVertices.Add(new Vector2(-2.03f, 4.41f) * scale);
            bodyVertices.Add(new Vector2(-7.38f, 3.69f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(9.75f, -0.81f) * scale);
            bodyVertices.Add(new Vector2(8.59f, 0.88f) * scale);
            bodyVertices.Add(new Vector2(6.28f, 1.5f) * scale);
            bodyVertices.Add(new Vector2(8.81f, -3.38f) * scale);
            bodyVertices.Add(new Vector2(9.31f, -3f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // The rear lower piece reuses (-8.03, -1.16) and (-9.44, 1.19) from the rear upper
            // piece, closing the gap below it.
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-9.28f, -3.09f) * scale);
            bodyVertices.Add(new Vector2(-8.03f, -1.16f) * scale);
            bodyVertices.Add(new Vector2(-9.44f, 1.19f) * scale);
            bodyVertices.Add(new Vector2(-9.94f, -1f) * scale);
            bodyVertices.Add(new Vector2(-9.88f, -2.62f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // The middle piece shares the edge from (-5.22, -1.25) to (0.62, 4.31) with the rear
            // upper piece.
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(-4.38f, -3.59f) * scale);
            bodyVertices.Add(new Vector2(3.94f, -3.59f) * scale);
            bodyVertices.Add(new Vector2(4.72f, -1.31f) * scale);
            bodyVertices.Add(new Vector2(0.62f, 4.31f) * scale);
            bodyVertices.Add(new Vector2(-5.22f, -1.25f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);

            // This piece bridges the middle and front pieces through (4.72, -1.31) and (6.28,
            // 1.5); the second point is also a corner of the front piece.
            bodyVertices = new Vertices();
            bodyVertices.Add(new Vector2(4.72f, -1.31f) * scale);
            bodyVertices.Add(new Vector2(7.72f, -1.34f) * scale);
            bodyVertices.Add(new Vector2(6.28f, 1.5f) * scale);
            bodyVertices.Add(new Vector2(2.59f, 3.56f) * scale);
            bodyVertices.Add(new Vector2(0.62f, 4.31f) * scale);

            bodyShape = new PolygonShape(bodyVertices, 1f);
            body.CreateFixture(bodyShape);
        }
    }
}
