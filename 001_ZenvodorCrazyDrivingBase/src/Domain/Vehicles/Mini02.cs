/*
 * Defines one vehicle of the "mini" class. InitStats sets its identity fields and default part
 * colours, then the positions, scales and rotations where the wheel, exhaust, spoiler, AirTop,
 * AirFront and bumper parts are placed, and finally passes control to the base Vehicle.
 * CreateVertices builds the same car's physical shape by attaching four convex polygon fixtures to
 * a Farseer body that the caller supplies, sized by the caller's scale. The two methods share no
 * state.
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
    public class Mini02 : Vehicle
    {
        public override void InitStats()
        {
            Code = "mini02";
            Name = "Madeline";
            Description = "";
            Level = 2;
            VehicleClass = "mini";

            // Default colours are filled in only when there is no list or it is empty, so colours
            // assigned before InitStats runs are kept; the keys used are "body", "glass" and
            // "rims".
            if (PartsColors == null || PartsColors.Count == 0)
            {
                PartsColors = new List<PartColor>();

                PartsColors.Add(new PartColor("body", new CCColor3B(146, 39, 143)));
                PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // Unlike the colours, the location set is replaced on every call. Properties not
            // assigned below, such as AirTopRotation, keep whatever a fresh VehiclePartsLocation
            // starts with.
            PartsLocation = new VehiclePartsLocation();

            // Both wheels share y 13.3 and size 18.9, so the axle line is level; the wheelbase is
            // 73.9 - 22.6 = 51.3 in the coordinate space of the other part locations.
            PartsLocation.WheelRearLocation = new CCPoint(22.6f, 13.3f);
            PartsLocation.WheelFrontLocation = new CCPoint(73.9f, 13.3f);
            PartsLocation.WheelRearSize = new CCSize(18.9f, 18.9f);
            PartsLocation.WheelFrontSize = new CCSize(18.9f, 18.9f);

            PartsLocation.ExhaustLocation = new CCPoint(11.6f, 29f);

            PartsLocation.SpoilerLocation = new CCPoint(16.1f, 62.7f); // spoiler

            PartsLocation.AirTopLocation = new CCPoint(43.9f, 88.7f);
            PartsLocation.AirTopScale = 0.9f;

            PartsLocation.AirFrontLocation = new CCPoint(80.7f, 50.7f);
            PartsLocation.AirFrontRotation = 20;
            PartsLocation.AirFrontScale = 0.5f;

            PartsLocation.BumperFrontLocation = new CCPoint(84f, 20.7f);
            PartsLocation.BumperFrontScale = 0.7f;

            PartsLocation.BumperMiddleLocation = new CCPoint(48.3f, 15.3f);
            PartsLocation.BumperMiddleScale = 0.9f;

            PartsLocation.BumperRearLocation = new CCPoint(11.6f, 23.3f);
            PartsLocation.BumperRearScale = 0.6f;            

            // Called last, so the base implementation runs with every field above already assigned
            // for this model.
            base.InitStats();
        }

        /// <summary>
        /// Each block fills a fresh Vertices list, multiplies every point by scale and adds the
        /// result as a fixture of density 1. For scale 0.5 the first point (-4.44, 3.66) becomes
        /// (-2.22, 1.83). Farseer derives mass from density times area, so doubling scale gives
        /// four times the mass.
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices vertices = null;
            PolygonShape shape = null;

            vertices = new Vertices();

            vertices.Add(new Vector2(-4.44f, 3.66f) * scale);
            vertices.Add(new Vector2(-7.97f, 0.62f)* scale);
            vertices.Add(new Vector2(-8.19f, -0.59f) * scale);
            vertices.Add(new Vector2(-5.84f, -1.09f) * scale);
            // Corners such as (-5.84, -1.09) and (0, 3.59) recur in the neighbouring pieces, so
            // adjacent fixtures meet edge to edge with no gap in the hull.
            vertices.Add(new Vector2(0, 3.59f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            vertices.Add(new Vector2(-8.66f, -2.72f) * scale);
            vertices.Add(new Vector2(-8.09f, -3.19f) * scale);
            vertices.Add(new Vector2(-5.84f, -1.09f) * scale);
            vertices.Add(new Vector2(-8.19f, -0.59f) * scale);
            vertices.Add(new Vector2(-8.75f, -1.72f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            vertices.Add(new Vector2(-5.84f, -1.09f) * scale);
            vertices.Add(new Vector2(-3.91f, -3.59f) * scale);
            vertices.Add(new Vector2(3.12f, -3.62f)* scale);
            vertices.Add(new Vector2(5.22f, -1.09f) * scale);
            vertices.Add(new Vector2(2.44f, 2.81f) * scale);
            vertices.Add(new Vector2(0, 3.59f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // This eight-point piece closes onto the edge from (2.44, 2.81) to (5.22, -1.09) that
            // it shares with the previous piece.
            vertices.Add(new Vector2(7.66f, -3.5f)* scale);
            vertices.Add(new Vector2(7.97f, -2.78f) * scale);
            vertices.Add(new Vector2(7.81f, -1.84f) * scale);
            vertices.Add(new Vector2(7.31f, -0.47f) * scale);
            vertices.Add(new Vector2(6.56f, 0.25f) * scale);
            vertices.Add(new Vector2(2.44f, 2.81f) * scale);
            vertices.Add(new Vector2(5.22f, -1.09f) * scale);
            vertices.Add(new Vector2(7.31f, -3.53f) * scale);
            
            // The int literal 1 converts to float 1.0, giving this piece the same density as the
            // others.
            shape = new PolygonShape(vertices, 1);
            body.CreateFixture(shape);
        }
    }
}
