/*
 * Defines the first vehicle of the "sport" class. InitStats assigns its identity fields and
 * default colours and builds fresh part placements, including rotations for both AirTop and
 * AirFront, before calling the base Vehicle. CreateVertices assembles the collision hull from six
 * convex polygon fixtures of density 1, each scaled by the caller's factor. The pieces share
 * corner points, so they join without gaps: end pieces, a central hull, a top piece and two filler
 * triangles.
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
    public class Sport01 : Vehicle
    {
        public override void InitStats()
        {
            Code = "sport01";
            Name = "Diane";
            Description = "";
            Level = 1;
            VehicleClass = "sport";

            // Colours are supplied only when none exist yet, so a list that was filled earlier is
            // not overwritten.
            if (PartsColors == null || PartsColors.Count == 0)
            {
                PartsColors = new List<PartColor>();

                PartsColors.Add(new PartColor("body", new CCColor3B(47, 103, 180)));
                PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // Placement is rebuilt on each call. AirFrontScale is never assigned here, so it stays
            // at the value a fresh VehiclePartsLocation holds.
            PartsLocation = new VehiclePartsLocation();

            // The wheels are larger than on the minis, 20.7 against 18.9, and further apart: 78 -
            // 19.7 = 58.3.
            PartsLocation.WheelRearLocation = new CCPoint(19.7f, 11.7f);
            PartsLocation.WheelFrontLocation = new CCPoint(78f, 11.7f);
            PartsLocation.WheelRearSize = new CCSize(20.7f, 20.7f);
            PartsLocation.WheelFrontSize = new CCSize(20.7f, 20.7f);

            PartsLocation.ExhaustLocation = new CCPoint(4.3f, 30f);
            
            PartsLocation.SpoilerLocation = new CCPoint(6.4f, 61f); // spoiler

            PartsLocation.AirTopLocation = new CCPoint(13.7f, 66.3f);
            // A rotation of -30 tilts this part by 30 units in the opposite direction to the
            // positive rotations used elsewhere.
            PartsLocation.AirTopRotation = -30f;
            PartsLocation.AirTopScale = 0.8f;

            PartsLocation.AirFrontLocation = new CCPoint(71.6f, 67.3f);
            PartsLocation.AirFrontRotation = -7f;

            PartsLocation.BumperFrontLocation = new CCPoint(91.9f, 21f);
            PartsLocation.BumperFrontScale = 0.9f;

            PartsLocation.BumperMiddleLocation = new CCPoint(48.3f, 12f);
            // A scale of 1.05 draws this bumper slightly larger than its base size; the other
            // bumper scales here are below 1.
            PartsLocation.BumperMiddleScale = 1.05f;

            PartsLocation.BumperRearLocation = new CCPoint(6f, 22.3f);
            PartsLocation.BumperRearScale = 0.8f;
            

            // Called last, after every field is set, so the base implementation sees this model's
            // values.
            base.InitStats();
        }

        /// <summary>
        /// Each point is multiplied by scale before the shape is built. For scale 0.5, (9.5, -3.5)
        /// becomes (4.75, -1.75). Because Farseer mass is density times area, halving scale leaves
        /// a quarter of the mass.
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices vertices = null;
            PolygonShape shape = null;

            vertices = new Vertices();

            // This five-point end piece meets the central hull along its edge from (-6.75, -0.22)
            // to (-4.88, 1.69).
            vertices.Add(new Vector2(-10.31f, 0.16f) * scale);
            vertices.Add(new Vector2(-9.94f, -2.88f) * scale);
            vertices.Add(new Vector2(-6.75f, -0.22f)* scale);
            vertices.Add(new Vector2(-4.88f, 1.69f) * scale);
            vertices.Add(new Vector2(-5.62f, 3.19f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // This seven-point end piece connects at (6.19, -0.31). That point appears in four of
            // the six pieces, which ties the front half together.
            vertices.Add(new Vector2(9.5f, -3.5f) * scale);
            vertices.Add(new Vector2(10f, -1f)* scale);
            vertices.Add(new Vector2(9.62f, 0.16f) * scale);
            vertices.Add(new Vector2(9.25f, 0.47f) * scale);
            vertices.Add(new Vector2(6.66f, 1.41f) * scale);
            vertices.Add(new Vector2(6.19f, -0.31f) * scale);
            vertices.Add(new Vector2(8.41f, -3.66f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // The central hull shares both end pieces' inner corners, so forces pass across
            // contiguous fixtures.
            vertices.Add(new Vector2(-4.19f, -3.75f) * scale);
            vertices.Add(new Vector2(3.53f, -3.72f) * scale);
            vertices.Add(new Vector2(6.19f, -0.31f) * scale);
            vertices.Add(new Vector2(0.69f, 1.69f) * scale);
            vertices.Add(new Vector2(-4.88f, 1.69f) * scale);
            vertices.Add(new Vector2(-6.75f, -0.22f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // This piece rises to (-0.94, 4.53), the highest point of the hull, and sits on the
            // central edge from (0.69, 1.69) to (6.19, -0.31).
            vertices.Add(new Vector2(-1.31f, 3.75f) * scale);
            vertices.Add(new Vector2(0.69f, 1.69f) * scale);
            vertices.Add(new Vector2(6.19f, -0.31f) * scale);
            vertices.Add(new Vector2(2.97f, 1.97f) * scale);
            vertices.Add(new Vector2(-0.94f, 4.53f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // This triangle fills the notch under the first piece's edge from (-9.94, -2.88) to
            // (-6.75, -0.22), reaching down to (-9.19, -3.25).
            vertices.Add(new Vector2(-9.19f, -3.25f) * scale);            
            vertices.Add(new Vector2(-6.75f, -0.22f) * scale);
            vertices.Add(new Vector2(-9.94f, -2.88f)* scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);

            vertices = new Vertices();

            // This triangle closes the space between the end piece's corner (6.66, 1.41), the top
            // piece's (2.97, 1.97) and the shared point (6.19, -0.31).
            vertices.Add(new Vector2(6.66f, 1.41f) * scale);            
            vertices.Add(new Vector2(2.97f, 1.97f) * scale);
            vertices.Add(new Vector2(6.19f, -0.31f) * scale);

            shape = new PolygonShape(vertices, 1.0f);
            body.CreateFixture(shape);
        }
    }
}
