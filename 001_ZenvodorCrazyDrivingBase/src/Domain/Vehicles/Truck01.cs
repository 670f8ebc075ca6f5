/*
 * Defines the "truck01" vehicle, level 1 in the truck class. InitStats sets its identity, default
 * colors and part offsets, then calls the base version last so the base sees them. CreateVertices
 * gives the body a collision hull made of three convex polygon fixtures with density 1, each
 * vertex in body-local coordinates multiplied by scale.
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
    public class Truck01 : Vehicle
    {
        public override void InitStats()
        {
            Code = "truck01";
            Name = "Cathy";
            Description = "";
            Level = 1;
            VehicleClass = "truck";


            // The default body, glass and rims colors apply only when no colors are already set.
            if(PartsColors == null || PartsColors.Count == 0)
            {
                PartsColors = new System.Collections.Generic.List<PartColor>();
                PartsColors.Add(new PartColor("body", new CCColor3B(240, 190, 20)));
                PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // Part offsets are replaced on every call, whatever was set before.
            PartsLocation = new VehiclePartsLocation();
            // The wheel centers use a negative y, unlike every other offset in this layout.
            PartsLocation.WheelRearLocation = new CCPoint(26.6f, -3.3f);
            PartsLocation.WheelFrontLocation = new CCPoint(76.6f, -3.3f);
            PartsLocation.WheelRearSize = new CCSize(19.4f, 19.4f);
            PartsLocation.WheelFrontSize = new CCSize(19.4f, 19.4f);
            PartsLocation.ExhaustLocation = new CCPoint(9.4f, 18.7f);
            PartsLocation.SpoilerLocation = new CCPoint(16.3f, 98.7f);
            PartsLocation.AirTopLocation = new CCPoint(67.1f, 94.7f);
            PartsLocation.AirTopScale = 0.8f;
            PartsLocation.AirFrontLocation = new CCPoint(87.7f, 44f);
            PartsLocation.AirFrontScale = 0.6f;
            PartsLocation.BumperFrontLocation = new CCPoint(88.9f, 9.3f);
            PartsLocation.BumperFrontScale = 0.8f;
            PartsLocation.BumperMiddleLocation = new CCPoint(51.6f, 8.3f);
            PartsLocation.BumperMiddleScale = 0.9f;
            PartsLocation.BumperRearLocation = new CCPoint(14f, 10.7f);
            PartsLocation.BumperRearScale = 0.85f;

            base.InitStats();
        }

        public override void CreateVertices(FarseerPhysics.Dynamics.Body body, Single scale)
        {
            Vertices vertices = null;
            PolygonShape shape = null;

            // Rear piece spanning x -8.75 to 3.19; its corner (3.19, 4.5) is also the last vertex
            // of the cab piece.
            vertices = new Vertices();
            vertices.Add(new Vector2(-8.69f, -4.12f) * scale);
            vertices.Add(new Vector2(-7.56f, -4.12f) * scale);
            vertices.Add(new Vector2(3.19f, 4.5f) * scale);
            vertices.Add(new Vector2(-7.78f, 4.44f) * scale);
            vertices.Add(new Vector2(-8.41f, 2.31f) * scale);
            vertices.Add(new Vector2(-8.75f, -3.06f) * scale);

            // The scale multiplies the coordinates before the fixture exists. At scale 0.5,
            // (-8.69, -4.12) becomes (-4.345, -2.06).
            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            // Front bumper piece; it shares the edge (7.66, -0.28)-(5.78, -2.28) with the cab
            // piece.
            vertices = new Vertices();
            vertices.Add(new Vector2(9.31f, -.97f) * scale);
            vertices.Add(new Vector2(7.66f, -.28f) * scale);
            vertices.Add(new Vector2(5.78f, -2.28f) * scale);
            vertices.Add(new Vector2(8.31f, -4.16f) * scale);
            vertices.Add(new Vector2(9.25f, -4f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            // Cab piece with eight vertices, covering the span between the rear and front pieces.
            vertices = new Vertices();
            vertices.Add(new Vector2(-5.25f, -2.31f) * scale);
            vertices.Add(new Vector2(-2.5f, -4.31f) * scale);
            vertices.Add(new Vector2(3.62f, -4.16f) * scale);
            vertices.Add(new Vector2(5.78f, -2.28f) * scale);
            vertices.Add(new Vector2(7.66f, -.28f) * scale);
            vertices.Add(new Vector2(6.06f, 3.44f) * scale);
            vertices.Add(new Vector2(4.94f, 4.06f) * scale);
            vertices.Add(new Vector2(3.19f, 4.5f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);
        }
    }
}
