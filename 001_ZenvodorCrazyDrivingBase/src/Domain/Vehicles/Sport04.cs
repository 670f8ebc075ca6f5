/*
 * Defines the "sport04" vehicle. InitStats sets its identity, a default body, glass and rims color
 * set, and the positions and scales of the wheels, exhaust, spoiler, air parts and bumpers, then
 * lets the base class finish. CreateVertices splits the collision outline into five convex
 * polygons, the form Farseer polygon shapes require, and attaches each one to the given body as a
 * fixture with density 1. Coordinates are body-local and multiplied by scale.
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
    public class Sport04 : Vehicle
    {
        public override void InitStats()
        {
            Code = "sport04";
            Name = "Nadine";
            Description = "";
            Level = 4;
            VehicleClass = "sport";


            // Colors are added only when the list is null or empty, so existing entries are kept.
            if(PartsColors == null || PartsColors.Count == 0)
            {
                PartsColors = new System.Collections.Generic.List<PartColor>();
                PartsColors.Add(new PartColor("body", new CCColor3B(233, 27, 0)));
                PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
                PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
            }

            // The layout is recreated on every call and overwrites any previous one.
            PartsLocation = new VehiclePartsLocation();
            PartsLocation.WheelRearLocation = new CCPoint(23.4f, 23.7f);
            PartsLocation.WheelFrontLocation = new CCPoint(71.4f, 23.7f);
            PartsLocation.WheelRearSize = new CCSize(20.6f, 20.6f);
            PartsLocation.WheelFrontSize = new CCSize(20.6f, 20.6f);
            PartsLocation.ExhaustLocation = new CCPoint(8f, 40.7f);
            PartsLocation.SpoilerLocation = new CCPoint(10f, 75.7f);
            PartsLocation.AirTopLocation = new CCPoint(46.3f, 85.3f);
            PartsLocation.AirTopScale = 0.95f;
            PartsLocation.AirFrontLocation = new CCPoint(75.1f, 61.3f);
            PartsLocation.AirFrontScale = 0.9f;
            PartsLocation.BumperFrontLocation = new CCPoint(89f, 26f);
            PartsLocation.BumperFrontScale = 0.8f;
            PartsLocation.BumperMiddleLocation = new CCPoint(46.6f, 23.7f);
            PartsLocation.BumperMiddleScale = 0.8f;
            PartsLocation.BumperRearLocation = new CCPoint(11.3f, 35f);

            // Runs after all the fields above are set.
            base.InitStats();
        }

        public override void CreateVertices(FarseerPhysics.Dynamics.Body body, Single scale)
        {
            Vertices vertices = null;
            PolygonShape shape = null;

            // Nose piece with eight vertices; it shares the edge (4.59, 0.22)-(3.94, 1.41) with
            // the cabin piece.
            vertices = new Vertices();
            vertices.Add(new Vector2(9.53f, -1.59f) * scale);
            vertices.Add(new Vector2(8.78f, -.84f) * scale);
            vertices.Add(new Vector2(7.66f, 0f) * scale);
            vertices.Add(new Vector2(6.22f, .78f) * scale);
            vertices.Add(new Vector2(3.94f, 1.41f) * scale);
            vertices.Add(new Vector2(4.59f, .22f) * scale);
            vertices.Add(new Vector2(7.09f, -3.09f) * scale);
            vertices.Add(new Vector2(9f, -2.88f) * scale);

            // Each vertex is scaled before the shape is built. With scale 2, (9.53, -1.59) becomes
            // (19.06, -3.18), and at density 1 the piece's mass becomes four times larger.
            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            vertices = new Vertices();
            vertices.Add(new Vector2(-8.03f, -2.47f) * scale);
            vertices.Add(new Vector2(-6f, .28f) * scale);
            vertices.Add(new Vector2(-7.81f, 2.25f) * scale);
            vertices.Add(new Vector2(-9.47f, 1.34f) * scale);
            vertices.Add(new Vector2(-9.44f, .62f) * scale);
            vertices.Add(new Vector2(-9.06f, -1.38f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            // Small triangle that fills the upper rear tip along the tail piece's edge (-9.47,
            // 1.34)-(-7.81, 2.25).
            vertices = new Vertices();
            vertices.Add(new Vector2(-9.25f, 2.12f) * scale);
            vertices.Add(new Vector2(-9.47f, 1.34f) * scale);
            vertices.Add(new Vector2(-7.81f, 2.25f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            // Cabin piece; its x range, -6 to 4.59, joins the tail pieces to the nose piece.
            vertices = new Vertices();
            vertices.Add(new Vector2(2.28f, -2.94f) * scale);
            vertices.Add(new Vector2(4.59f, .22f) * scale);
            vertices.Add(new Vector2(3.94f, 1.41f) * scale);
            vertices.Add(new Vector2(.66f, 3.06f) * scale);
            vertices.Add(new Vector2(-1.16f, 3.28f) * scale);
            vertices.Add(new Vector2(-3.5f, 3.19f) * scale);
            vertices.Add(new Vector2(-6f, .28f) * scale);
            vertices.Add(new Vector2(-3.66f, -2.84f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);

            // Closes the wedge between the tail and cabin pieces. It shares (-7.81, 2.25)-(-6,
            // 0.28) with the tail and (-6, 0.28)-(-3.5, 3.19) with the cabin.
            vertices = new Vertices();
            vertices.Add(new Vector2(-7.81f, 2.25f) * scale);
            vertices.Add(new Vector2(-6f, .28f) * scale);
            vertices.Add(new Vector2(-3.5f, 3.19f) * scale);

            shape = new PolygonShape(vertices, 1f);
            body.CreateFixture(shape);
        }
    }
}
