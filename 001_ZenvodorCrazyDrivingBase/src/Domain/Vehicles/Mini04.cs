/*
 * Defines the "mini04" vehicle. InitStats sets its identity fields, a default three-part color
 * scheme, and fixed positions and scales for the wheels, exhaust, spoiler, air parts and bumpers,
 * then hands over to the base class. CreateVertices builds the collision hull as five polygon
 * fixtures on the given Farseer body, because Farseer polygon shapes must be convex. Every vertex
 * is in body-local coordinates and multiplied by scale, so the same outline works at any world
 * scale.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using FarseerPhysics;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using Vertices = FarseerPhysics.Common.Vertices;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class Mini04 : Vehicle
    {
        public override void InitStats()
        {
            Code = "mini04";
            Name = "Rachel";
            Description = "";
            Level = 4;
            VehicleClass = "mini";


            // Default colors are added only when none exist, so colors already present survive a
            // repeat call to InitStats.
            if(PartsColors == null || PartsColors.Count == 0)
            {
                PartsColors = new System.Collections.Generic.List<PartColor>();
                PartsColors.Add(new PartColor("body", new CCColor3B(106, 15, 63)));
                PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // Unlike the colors, part positions are rebuilt on every call and replace any earlier
            // layout.
            PartsLocation = new VehiclePartsLocation();
            PartsLocation.WheelRearLocation = new CCPoint(25.6f, 13.3f);
            PartsLocation.WheelFrontLocation = new CCPoint(72.1f, 13.3f);
            PartsLocation.WheelRearSize = new CCSize(18.4f, 18.4f);
            PartsLocation.WheelFrontSize = new CCSize(18.4f, 18.4f);
            PartsLocation.ExhaustLocation = new CCPoint(11.4f, 26.7f);
            PartsLocation.SpoilerLocation = new CCPoint(22.9f, 89.3f);
            PartsLocation.AirTopLocation = new CCPoint(46.3f, 89.7f);
            PartsLocation.AirTopScale = 0.9f;
            PartsLocation.AirFrontLocation = new CCPoint(75.9f, 61f);
            PartsLocation.AirFrontScale = 0.9f;
            PartsLocation.BumperFrontLocation = new CCPoint(84.1f, 19.7f);
            PartsLocation.BumperFrontScale = 0.75f;
            PartsLocation.BumperMiddleLocation = new CCPoint(48.3f, 14.3f);
            PartsLocation.BumperMiddleScale = 0.8f;
            PartsLocation.BumperRearLocation = new CCPoint(14f, 23.7f);
            PartsLocation.BumperRearScale = 0.9f;

            // Called last, so the base class sees every field set above.
            base.InitStats();
        }

        public override void CreateVertices(FarseerPhysics.Dynamics.Body body, Single scale)
        {
            Vertices vertices = null;
            PolygonShape shape = null;

            // Front piece; it shares the edge (4.81, -1)-(3.53, 1.53) with the middle piece, so
            // the two meet without a gap.
            vertices = new Vertices();
            vertices.Add(new Vector2(8.09f, -.03f) * scale);
            vertices.Add(new Vector2(6.75f, .72f) * scale);
            vertices.Add(new Vector2(3.53f, 1.53f) * scale);
            vertices.Add(new Vector2(4.81f, -1f) * scale);
            vertices.Add(new Vector2(7.91f, -2.69f) * scale);
            vertices.Add(new Vector2(8.25f, -1.22f) * scale);

            // With density 1, each piece's mass equals its area. At scale 0.5 every coordinate
            // halves, so the area, and with it the mass, drops to a quarter.
            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            vertices = new Vertices();
            vertices.Add(new Vector2(-3.34f, -3.66f) * scale);
            vertices.Add(new Vector2(2.81f, -3.59f) * scale);
            vertices.Add(new Vector2(4.81f, -1f) * scale);
            vertices.Add(new Vector2(3.53f, 1.53f) * scale);
            vertices.Add(new Vector2(1.22f, 3.22f) * scale);
            vertices.Add(new Vector2(-.34f, 3.72f) * scale);
            vertices.Add(new Vector2(-5.09f, -1.03f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            vertices = new Vertices();
            vertices.Add(new Vector2(-8.09f, -3.12f) * scale);
            vertices.Add(new Vector2(-7.38f, -3.22f) * scale);
            vertices.Add(new Vector2(-.34f, 3.72f) * scale);
            vertices.Add(new Vector2(-4.09f, 3.72f) * scale);
            vertices.Add(new Vector2(-8.22f, -.31f) * scale);
            vertices.Add(new Vector2(-8.59f, -1.09f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            // Fills the lower front corner and shares the edge (7.91, -2.69)-(4.81, -1) with the
            // first piece.
            vertices = new Vertices();
            vertices.Add(new Vector2(6.75f, -3.72f) * scale);
            vertices.Add(new Vector2(7.94f, -3.53f) * scale);
            vertices.Add(new Vector2(8.06f, -3.25f) * scale);
            vertices.Add(new Vector2(7.91f, -2.69f) * scale);
            vertices.Add(new Vector2(4.81f, -1f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            // Fills the upper rear area above the third piece's edge (-8.22, -0.31)-(-4.09, 3.72).
            vertices = new Vertices();
            vertices.Add(new Vector2(-8.06f, 1.34f) * scale);
            vertices.Add(new Vector2(-8.22f, -.31f) * scale);
            vertices.Add(new Vector2(-4.09f, 3.72f) * scale);
            vertices.Add(new Vector2(-6.09f, 3.31f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);
        }
    }
}
