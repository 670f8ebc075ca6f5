/*
 * Defines one vehicle of the "mini" class. InitStats assigns its code, level, class and default
 * part colours, then the placement of wheels, exhaust, spoiler, AirTop, AirFront and bumper parts,
 * and calls the base Vehicle last. CreateVertices builds the car's collision shape from five
 * convex polygon fixtures: a central hull, pieces at each end, and two triangles that fill the
 * gaps between them. Every point is multiplied by the caller's scale.
 */
using System.Collections.Generic;

using FarseerPhysics;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;

using Cocos2D;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class Mini03 : Vehicle
    {
        public override void InitStats()
        {
            Code = "mini03";
            Name = "Mary";
            Description = "";
            Level = 3;
            VehicleClass = "mini";

            // Defaults apply only when the list is missing or empty, so any colours set before
            // this call are left as they are.
            if (PartsColors == null || PartsColors.Count == 0)
            {
                PartsColors = new List<PartColor>();

                PartsColors.Add(new PartColor("body", new CCColor3B(247, 148, 30)));
                PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // A new location object is created on every call. Neither AirTopRotation nor
            // AirFrontRotation is assigned here, so both keep the defaults of a fresh
            // VehiclePartsLocation.
            PartsLocation = new VehiclePartsLocation();

            // The wheels share y 13 and size 18.9; the wheelbase is 75.6 - 23.4 = 52.2, slightly
            // longer than the other minis shown.
            PartsLocation.WheelRearLocation = new CCPoint(23.4f, 13f);
            PartsLocation.WheelFrontLocation = new CCPoint(75.6f, 13f);
            PartsLocation.WheelRearSize = new CCSize(18.9f, 18.9f);
            PartsLocation.WheelFrontSize = new CCSize(18.9f, 18.9f);

            PartsLocation.ExhaustLocation = new CCPoint(11.7f, 29f);

            PartsLocation.SpoilerLocation = new CCPoint(16.7f, 64f); // spoiler

            PartsLocation.AirTopLocation = new CCPoint(48.6f, 84f);
            PartsLocation.AirTopScale = 0.9f;

            PartsLocation.AirFrontLocation = new CCPoint(80.1f, 56f);
            PartsLocation.AirFrontScale = 0.9f;

            PartsLocation.BumperFrontLocation = new CCPoint(87.4f, 22f);
            PartsLocation.BumperFrontScale = 0.85f;

            PartsLocation.BumperMiddleLocation = new CCPoint(49.9f, 15);
            PartsLocation.BumperMiddleScale = 0.95f;

            PartsLocation.BumperRearLocation = new CCPoint(12.1f, 23.7f);
            PartsLocation.BumperRearScale = 0.8f;            

            // Runs after all model values are assigned, so the base implementation works with this
            // car's data.
            base.InitStats();
        }

        /// <summary>
        /// Every piece gets density 1. Farseer mass is density times area, and area grows with the
        /// square of scale: scale 2 turns the 2 by 2 square of corners around (5.62, -1.28) into a
        /// 4 by 4 one, with four times the mass.
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices vertices = null;
            PolygonShape shape = null;

            vertices = new Vertices();

            // The central hull uses eight points. Its corners (-5.66, -1.34), (-5.31, 1.59),
            // (1.38, 3.12) and (5.62, -1.28) are reused by the pieces that follow, so their edges
            // line up.
            vertices.Add(new Vector2(-3.34f, -3.66f) * scale);
            vertices.Add(new Vector2(-0.09f, -3.59f)* scale);
            vertices.Add(new Vector2(5.62f, -1.28f) * scale);
            vertices.Add(new Vector2(1.38f, 3.12f) * scale);
            vertices.Add(new Vector2(-0.25f, 3.28f) * scale);
            vertices.Add(new Vector2(-2.38f, 2.94f) * scale);
            vertices.Add(new Vector2(-5.31f, 1.59f) * scale);
            vertices.Add(new Vector2(-5.66f, -1.34f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // This triangle fills the wedge below the central edge from (-0.09, -3.59) to (5.62,
            // -1.28), down to the point (3.47, -3.62).
            vertices.Add(new Vector2(3.47f, -3.62f)* scale);
            vertices.Add(new Vector2(5.62f, -1.28f) * scale);
            vertices.Add(new Vector2(-0.09f, -3.59f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // This piece attaches to the central hull along its edge from (-5.66, -1.34) to
            // (-5.31, 1.59).
            vertices.Add(new Vector2(-8.53f, -2.94f) * scale);
            vertices.Add(new Vector2(-7.97f, -3.24f) * scale);
            vertices.Add(new Vector2(-5.66f, -1.34f) * scale);
            vertices.Add(new Vector2(-5.31f, 1.59f) * scale);
            vertices.Add(new Vector2(-7.69f, 0.91f) * scale);
            vertices.Add(new Vector2(-8.47f, 0.38f) * scale);
            vertices.Add(new Vector2(-8.72f, -2.09f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            vertices.Add(new Vector2(8.66f, -2.84f) * scale);
            vertices.Add(new Vector2(8.81f, -1.28f)* scale);
            vertices.Add(new Vector2(8.59f, -0.62f) * scale);
            vertices.Add(new Vector2(7.31f, 0.31f) * scale);
            vertices.Add(new Vector2(5.41f, 1.03f) * scale);
            vertices.Add(new Vector2(5.62f, -1.28f) * scale);
            vertices.Add(new Vector2(7.84f, -3.41f) * scale);
            
            // The integer 1 becomes float 1.0, the same density as every other piece.
            shape = new PolygonShape(vertices, 1);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // This triangle closes the gap between the central edge from (1.38, 3.12) to (5.62,
            // -1.28) and the point (5.41, 1.03) of the previous piece. The point (5.62, -1.28)
            // appears in four of the five pieces.
            vertices.Add(new Vector2(5.41f, 1.03f) * scale);
            vertices.Add(new Vector2(1.38f, 3.12f) * scale);
            vertices.Add(new Vector2(5.62f, -1.28f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);
        }
    }
}
