/*
 * Defines one vehicle type. InitStats fills in the vehicle's identity, its default part colours,
 * and the offsets, scales and rotations of its decorative parts, then hands over to the base
 * Vehicle. CreateVertices builds the vehicle's collision shape on a Farseer body as five convex
 * polygon fixtures. The two overrides do not call each other; each sets state the base class and
 * the physics world then read.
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
    public class City04 : Vehicle
    {
        /// <summary>
        /// Every field is set before base.InitStats runs at the end, so the base method works with
        /// this vehicle's values already in place.
        /// </summary>
        public override void InitStats()
        {
            Code = "city04";
            Name = "Natalie";
            Description = "";
            Level = 4;
            VehicleClass = "city";

            // Set body color
            if (PartsColors == null || PartsColors.Count == 0)
            {
                // Defaults are applied only when the list is null or empty, so a list already
                // holding colours is left untouched and keeps its entries.
                PartsColors = new List<PartColor>();
                PartsColors.Add(new PartColor("body", new CCColor3B(29, 63, 29)));
                PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // Parts setup
            PartsLocation = new VehiclePartsLocation();

            // Wheels
            PartsLocation.WheelRearLocation = new CCPoint(25.6f, 17.7f);
            // Both wheels sit at height 17.7, 54.4 units apart (80 - 25.6), and share the same
            // 19.7 by 19.7 size.
            PartsLocation.WheelFrontLocation = new CCPoint(80f, 17.7f);
            PartsLocation.WheelRearSize = new CCSize(19.7f, 19.7f);
            PartsLocation.WheelFrontSize = new CCSize(19.7f, 19.7f);

            // Exhaust
            PartsLocation.ExhaustLocation = new CCPoint(6f, 32f);

            // Spoiler
            PartsLocation.SpoilerLocation = new CCPoint(10.1f, 66f);

            // Air intake
            PartsLocation.AirTopLocation = new CCPoint(51.7f, 90f);
            PartsLocation.AirFrontLocation = new CCPoint(80.3f, 63.3f);
            // The front air intake is both turned (-12) and shrunk (0.9); the top intake keeps
            // whatever scale a new VehiclePartsLocation starts with.
            PartsLocation.AirFrontRotation = -12f;
            PartsLocation.AirFrontScale = 0.9f;

            // Bumper Front
            PartsLocation.BumperFrontLocation = new CCPoint(90.4f, 22f);
            // Each bumper gets its own scale: 0.7 front, 1.08 middle, 0.75 rear.
            PartsLocation.BumperFrontScale = 0.7f;

            // Bumper Middle
            PartsLocation.BumperMiddleLocation = new CCPoint(52.7f, 18f);
            PartsLocation.BumperMiddleScale = 1.08f;

            // Bumper Rear
            PartsLocation.BumperRearLocation = new CCPoint(8.9f, 26.7f);
            PartsLocation.BumperRearScale = 0.75f;

            base.InitStats();
        }

        /// <summary>
        /// Each piece is a separate polygon fixture on the same body, so the pieces move as one
        /// rigid shape. Farseer polygon shapes must be convex, which is why the outline is split
        /// into pieces. Coordinates are in body space and multiplied by scale, so with scale 2 the
        /// point (-9.28, 0.84) becomes (-18.56, 1.68).
        /// </summary>
        public override void CreateVertices(Body body, float scale)
        {
            Vertices verts = null;
            PolygonShape shape = null;

            // Front mud flap
            verts = new Vertices();
            verts.Add(new Vector2(-9.28f, 0.84f) * scale);
            verts.Add(new Vector2(-9.75f, -1.75f) * scale);
            verts.Add(new Vector2(-9.66f, -2.5f) * scale);
            verts.Add(new Vector2(-7.62f, -3.03f) * scale);
            verts.Add(new Vector2(-5.22f, -0.56f) * scale);
            verts.Add(new Vector2(-7, 1.62f) * scale);
            // The second argument is density 1, used for every piece, so the body's mass follows
            // the total area of its pieces.
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);

            // Front wheelbase
            verts = new Vertices();
            verts.Add(new Vector2(-3.03f, -3.28f) * scale);
            verts.Add(new Vector2(4.28f, -3.28f) * scale);
            verts.Add(new Vector2(6.72f, -0.59f) * scale);
            verts.Add(new Vector2(4.5f, 1.44f) * scale);
            // The point (-5.22, -0.56) also appears in the mud flap before and the main body
            // after, so neighbouring pieces share edges instead of leaving gaps.
            verts.Add(new Vector2(-5.22f, -0.56f) * scale);
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);


            // Main body
            verts = new Vertices();
            verts.Add(new Vector2(1.94f, 3.56f) * scale);
            verts.Add(new Vector2(-0.16f, 3.72f) * scale);
            verts.Add(new Vector2(-4.19f, 3.56f) * scale);
            verts.Add(new Vector2(-5.41f, 3.25f) * scale);
            verts.Add(new Vector2(-7, 1.62f) * scale);
            verts.Add(new Vector2(-5.22f, -0.56f) * scale);
            // The main body closes on corners taken from the mud flap (-7, 1.62), the shared point
            // (-5.22, -0.56) and the front wheelbase (4.5, 1.44).
            verts.Add(new Vector2(4.5f, 1.44f) * scale);
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);
            

            // Rear wheelbase
            verts = new Vertices();
            verts.Add(new Vector2(8.81f, -3.06f) * scale);
            verts.Add(new Vector2(9.31f, -2.69f) * scale);
            verts.Add(new Vector2(9.25f, 0.69f) * scale);
            verts.Add(new Vector2(8.72f, 1f) * scale);
            // The point (6.72, -0.59) is the corner this piece shares with the front wheelbase.
            verts.Add(new Vector2(6.72f, -0.59f) * scale);
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);


            // Rear mud flap
            verts = new Vertices();
            // This triangle is built only from corners of its neighbours, (8.72, 1), (4.5, 1.44)
            // and (6.72, -0.59), and fills the space between the front and rear wheelbase pieces.
            verts.Add(new Vector2(8.72f, 1f) * scale);
            verts.Add(new Vector2(4.5f, 1.44f) * scale);
            verts.Add(new Vector2(6.72f, -0.59f) * scale);
            shape = new PolygonShape(verts, 1);
            body.CreateFixture(shape);

        }

    }
}
