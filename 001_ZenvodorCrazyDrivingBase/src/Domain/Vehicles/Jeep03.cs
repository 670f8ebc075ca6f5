/*
 * Describes another jeep-class vehicle in the same pattern as its siblings. InitStats sets
 * identity fields, fills default colors only when none exist, lays out the attachable part
 * positions and then defers to base.InitStats. CreateVertices adds four scaled collision polygons
 * to the given Farseer body.
 */
using Cocos2D;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
	public class Jeep03 : Vehicle
	{
		public override void InitStats()
		{
			Code = "jeep03";
			Name = "Ashley";
			Description = "";
			Level = 3;
			VehicleClass = "jeep";

			if (PartsColors == null || PartsColors.Count == 0)
			{
				PartsColors = new List<PartColor>();
				PartsColors.Add(new PartColor("body", new CCColor3B(38, 34, 98)));
				PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
				PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
			}

			// Besides positions and scales, this layout also sets rotations for the top air part,
			// the front air part and the rear bumper. Any property left unassigned keeps the
			// default of the newly created object.
			PartsLocation = new VehiclePartsLocation();
			// The wheel centers at x 21.6 and 80.7 share the height 9, which gives a level
			// wheelbase of 59.1. Both wheels are 21.1 by 21.1.
			PartsLocation.WheelRearLocation = new CCPoint(21.6f, 9f);
			PartsLocation.WheelFrontLocation = new CCPoint(80.7f, 9f);
			PartsLocation.WheelRearSize = new CCSize(21.1f, 21.1f);
			PartsLocation.WheelFrontSize = new CCSize(21.1f, 21.1f);
			PartsLocation.ExhaustLocation = new CCPoint(6.7f, 24.3f);
			PartsLocation.SpoilerLocation = new CCPoint(12.9f, 94.3f);
			PartsLocation.AirTopLocation = new CCPoint(49.7f, 95.7f);
			PartsLocation.AirTopRotation = -3f;
			PartsLocation.AirTopScale = 0.8f;
			PartsLocation.AirFrontLocation = new CCPoint(79.7f, 61.7f);
			PartsLocation.AirFrontRotation = -8f;
			PartsLocation.BumperFrontLocation = new CCPoint(92.4f, 17.7f);
			PartsLocation.BumperFrontScale = 0.65f;
			PartsLocation.BumperMiddleLocation = new CCPoint(51f, 9.3f);
			PartsLocation.BumperMiddleScale = 1.05f;
			PartsLocation.BumperRearLocation = new CCPoint(7.9f, 20f);
			PartsLocation.BumperRearRotation = 5f;

			// This runs after every field above is set, so the base step sees this vehicle's
			// values.
			base.InitStats();
		}

		/// <summary>
		/// Four convex fixtures of density 1 make up the hull, and every vertex is scaled: scale 2
		/// turns (9.56, 0.44) into (19.12, 0.88).
		/// </summary>
		public override void CreateVertices(Body body, float scale)
		{
			Vertices vertices = null;
			PolygonShape shape = null;

			vertices = new Vertices();
			vertices.Add(new Vector2(9.56f, 0.44f) * scale);
			vertices.Add(new Vector2(7.5f, 0.94f) * scale);
			vertices.Add(new Vector2(4.66f, 1.25f) * scale);
			vertices.Add(new Vector2(6.56f, -1.56f) * scale);
			vertices.Add(new Vector2(9.19f, -3.75f) * scale);
			vertices.Add(new Vector2(9.44f, -3.72f) * scale);
			vertices.Add(new Vector2(9.75f, -2.16f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			vertices.Add(new Vector2(-8.5f, 3.72f) * scale);
			vertices.Add(new Vector2(-9.84f, 0.59f) * scale);
			vertices.Add(new Vector2(-9.84f, -2.97f) * scale);
			vertices.Add(new Vector2(-8.69f, -3.81f) * scale);
			vertices.Add(new Vector2(-6.28f, -1.59f) * scale);
			vertices.Add(new Vector2(-1.45f, 4.34f) * scale);
			vertices.Add(new Vector2(-6.22f, 4.06f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			// This triangle shares the edge from (-9.84, -2.97) to (-8.69, -3.81) with the
			// previous piece and extends the lower rear corner out to (-9.12, -3.81).
			vertices.Add(new Vector2(-9.12f, -3.81f) * scale);
			vertices.Add(new Vector2(-8.69f, -3.81f) * scale);
			vertices.Add(new Vector2(-9.84f, -2.97f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			// With eight vertices, this middle piece reaches Farseer's default per-polygon limit,
			// so any extra point would mean splitting it into two fixtures.
			vertices.Add(new Vector2(4.31f, -4f) * scale);
			vertices.Add(new Vector2(6.56f, -1.56f) * scale);
			vertices.Add(new Vector2(4.66f, 1.25f) * scale);
			vertices.Add(new Vector2(2.34f, 4f) * scale);
			vertices.Add(new Vector2(1.5f, 4.28f) * scale);
			vertices.Add(new Vector2(-1.45f, 4.34f) * scale);
			vertices.Add(new Vector2(-6.28f, -1.59f) * scale);
			vertices.Add(new Vector2(-3.69f, -4.03f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);
		}
	}
}
