/*
 * Defines one vehicle type. InitStats sets its identity, its default colours, and the placement of
 * its decorative parts, then calls the base Vehicle. CreateVertices gives the vehicle a collision
 * shape of four convex polygon fixtures on one Farseer body. Compared with the other vehicles it
 * sets a top air-intake scale and leaves the rear bumper scale unset.
 */
using System.Collections.Generic;

using Zenvodor.Common.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Cocos2D;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
    public class Jeep04 : Vehicle
    {
        /// <summary>
        /// All fields are assigned before base.InitStats at the end, so the base method sees this
        /// vehicle's values.
        /// </summary>
        public override void InitStats()
        {
            Code = "jeep04";
            Name = "Vanessa";
            Description = "";
            Level = 4;
            VehicleClass = "jeep";

            // Set body color
            if (PartsColors == null || PartsColors.Count == 0)
            {
                // Defaults apply only when there are no colours yet, so a list that already has
                // entries is kept as it is.
                PartsColors = new List<PartColor>();
                PartsColors.Add(new PartColor("body", new CCColor3B(0, 90, 90)));
                PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // Parts setup
            PartsLocation = new VehiclePartsLocation();

            // Wheels
            PartsLocation.WheelRearLocation = new CCPoint(21.6f, 6f);
            // The wheels share height 6, sit 56.5 apart (78.1 - 21.6), and use the same 21.1 by
            // 21.1 size.
            PartsLocation.WheelFrontLocation = new CCPoint(78.1f, 6f);
            PartsLocation.WheelRearSize = new CCSize(21.1f, 21.1f);
            PartsLocation.WheelFrontSize = new CCSize(21.1f, 21.1f);

            // Exhaust
            PartsLocation.ExhaustLocation = new CCPoint(5.1f, 21f);

            // Spoiler
            PartsLocation.SpoilerLocation = new CCPoint(15.6f, 95.3f);

            // Air intake
            PartsLocation.AirTopLocation = new CCPoint(49.9f, 93.3f);
            // The top intake is given a scale here, unlike the other vehicle classes that leave it
            // at its starting value.
            PartsLocation.AirTopScale = 0.9f;
            PartsLocation.AirFrontLocation = new CCPoint(79.6f, 68f);
            PartsLocation.AirFrontRotation = -4f;
            PartsLocation.AirFrontScale = 0.8f;

            // Bumper Front
            PartsLocation.BumperFrontLocation = new CCPoint(91.7f, 18.3f);
            PartsLocation.BumperFrontScale = 0.8f;

            // Bumper Middle
            PartsLocation.BumperMiddleLocation = new CCPoint(49.1f, 8.7f);
            PartsLocation.BumperMiddleScale = 1.05f;

            // Bumper Rear
            PartsLocation.BumperRearLocation = new CCPoint(8.6f, 17.3f);

            // No BumperRearScale is set, so the rear bumper keeps the scale a new
            // VehiclePartsLocation starts with.
            base.InitStats();
        }

        /// <summary>
        /// Every piece is a convex polygon fixture on the same body, because Farseer polygons must
        /// be convex. Points are in body space and scaled, so with scale 2 the point (-9.84, -3.09)
        /// becomes (-19.68, -6.18).
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices verts = null;
            PolygonShape shape = null;

            // Front mud flap
            verts = new Vertices();
            verts.Add(new Vector2(-9.84f, -3.09f) * scale);
            verts.Add(new Vector2(-8.81f, -3.84f) * scale);
            verts.Add(new Vector2(-6.22f, -1.44f) * scale);
            verts.Add(new Vector2(-9.72f, -0.72f) * scale);
            verts.Add(new Vector2(-10f, -1.41f) * scale);
            // Density 1 for every piece, so mass follows area.
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);

            // Front wheelbase
            verts = new Vertices();
            verts.Add(new Vector2(-7.88f, 3.91f) * scale);
            verts.Add(new Vector2(-9.56f, 0.84f) * scale);
            // (-9.72, -0.72) and (-6.22, -1.44) are shared with the mud flap, so the two pieces
            // meet along one edge.
            verts.Add(new Vector2(-9.72f, -0.72f) * scale);
            verts.Add(new Vector2(-6.22f, -1.44f) * scale);
            verts.Add(new Vector2(-5.81f, 4.12f) * scale);
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);


            // Rear wheelbase
            verts = new Vertices();
            // This piece and the main body have seven vertices each. Farseer caps polygon vertex
            // counts through its settings, so the limit should be checked before adding points.
            verts.Add(new Vector2(9.53f, -3.44f) * scale);
            verts.Add(new Vector2(9.81f, -1.88f) * scale);
            verts.Add(new Vector2(9.56f, 0.12f) * scale);
            verts.Add(new Vector2(8.88f, 1.16f) * scale);
            verts.Add(new Vector2(4.78f, 1.81f) * scale);
            verts.Add(new Vector2(6.06f, -1.44f) * scale);
            verts.Add(new Vector2(8.75f, -3.75f) * scale);
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);



            // Main body
            verts = new Vertices();
            // The main body is built last and bridges both ends: it reuses (6.06, -1.44) and
            // (4.78, 1.81) from the rear wheelbase, and (-5.81, 4.12) and (-6.22, -1.44) from the
            // front pieces.
            verts.Add(new Vector2(6.06f, -1.44f) * scale);
            verts.Add(new Vector2(4.78f, 1.81f) * scale);
            verts.Add(new Vector2(1.84f, 4.03f) * scale);
            verts.Add(new Vector2(-5.81f, 4.12f) * scale);
            verts.Add(new Vector2(-6.22f, -1.44f) * scale);
            verts.Add(new Vector2(-3.69f, -4.19f) * scale);
            verts.Add(new Vector2(3.59f, -4.16f) * scale);
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);

        }

    }
}
