/*
 * Describes the mini-class vehicle in the same pattern as the jeeps. InitStats writes the identity
 * fields, default colors and part layout before calling base.InitStats. CreateVertices attaches
 * six convex, scaled polygon fixtures to a Farseer body, and together they form the car's
 * collision outline.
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
	public class Mini01 : Vehicle
	{
		public override void InitStats()
		{
			Code = "mini01";
			Name = "Jessica";
			Description = "";
			Level = 1;
			VehicleClass = "mini";

			// An empty list counts as missing here, so it is rebuilt with the three default
			// entries. A list that already has colors is left untouched.
			if (PartsColors == null || PartsColors.Count == 0)
			{
				PartsColors = new List<PartColor>();
				PartsColors.Add(new PartColor("body", new CCColor3B(0, 167, 157)));
				PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
				PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
			}

			// A fresh layout object is created on each call. Several parts are scaled below 1 (0.7
			// to 0.9), which shrinks them relative to their unscaled size for this smaller body.
			PartsLocation = new VehiclePartsLocation();
			// The wheelbase is 70.9 - 27.6 = 43.3 at a level height of 14.7. The wheels are 18.9
			// across, smaller than the jeeps' 20.9 and 21.1.
			PartsLocation.WheelRearLocation = new CCPoint(27.6f, 14.7f);
			PartsLocation.WheelFrontLocation = new CCPoint(70.9f, 14.7f);
			PartsLocation.WheelRearSize = new CCSize(18.9f, 18.9f);
			PartsLocation.WheelFrontSize = new CCSize(18.9f, 18.9f);
			PartsLocation.ExhaustLocation = new CCPoint(12.6f, 29f);
			PartsLocation.SpoilerLocation = new CCPoint(28.3f, 90f);
			PartsLocation.SpoilerScale = 0.8f;
			PartsLocation.AirTopLocation = new CCPoint(46.7f, 90.7f);
			PartsLocation.AirFrontLocation = new CCPoint(74.6f, 63f);
			PartsLocation.AirFrontRotation = -5f;
			PartsLocation.AirFrontScale = 0.9f;
			PartsLocation.BumperFrontLocation = new CCPoint(84.3f, 24f);
			PartsLocation.BumperFrontScale = 0.8f;
			PartsLocation.BumperMiddleLocation = new CCPoint(49.4f, 18f);
			PartsLocation.BumperMiddleScale = 0.7f;
			PartsLocation.BumperRearLocation = new CCPoint(15.1f, 25.7f);
			PartsLocation.BumperRearScale = 0.9f;

			// The base step runs only after all of this vehicle's own values are assigned.
			base.InitStats();
		}

		/// <summary>
		/// The outline is split into convex pieces that fit Farseer's polygon rules. Each piece is
		/// added as a separate fixture with density 1 on the same body.
		/// </summary>
		public override void CreateVertices(Body body, float scale)
		{
			Vertices vertices = null;
			PolygonShape shape = null;

			vertices = new Vertices();
			// This is the rear piece with six vertices. With scale 0.5, the first point becomes
			// (-3.97, -1.53).
			vertices.Add(new Vector2(-7.94f, -3.06f) * scale);
			vertices.Add(new Vector2(-7.19f, -3.03f) * scale);
			vertices.Add(new Vector2(-4.75f, -0.75f) * scale);
			vertices.Add(new Vector2(-8.16f, -0.5f) * scale);
			vertices.Add(new Vector2(-8.56f, -0.88f) * scale);
			vertices.Add(new Vector2(-8.53f, -2.38f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			vertices.Add(new Vector2(7.59f, 0.44f) * scale);
			vertices.Add(new Vector2(5.41f, 1.19f) * scale);
			vertices.Add(new Vector2(3.56f, 1.44f) * scale);
			vertices.Add(new Vector2(4.72f, -0.84f) * scale);
			vertices.Add(new Vector2(7.84f, -3.06f) * scale);
			vertices.Add(new Vector2(8.12f, -2.78f) * scale);
			vertices.Add(new Vector2(8.12f, -1.06f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			vertices.Add(new Vector2(-2.69f, -3.38f) * scale);
			vertices.Add(new Vector2(2.34f, -3.38f) * scale);
			vertices.Add(new Vector2(4.72f, -0.84f) * scale);
			vertices.Add(new Vector2(3.56f, 1.44f) * scale);
			vertices.Add(new Vector2(-4.75f, -0.75f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			// This seven-vertex cabin piece reuses (-8.16, -0.5), (-4.75, -0.75) and (3.56, 1.44)
			// from its neighbours, so the fixtures share edges.
			vertices = new Vertices();
			vertices.Add(new Vector2(-5.16f, 3.47f) * scale);
			vertices.Add(new Vector2(-7.5f, 0.94f) * scale);
			vertices.Add(new Vector2(-8.16f, -0.5f) * scale);
			vertices.Add(new Vector2(-4.75f, -0.75f) * scale);
			vertices.Add(new Vector2(3.56f, 1.44f) * scale);
			vertices.Add(new Vector2(-0.47f, 3.84f) * scale);
			vertices.Add(new Vector2(-2.78f, 3.84f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			// This triangle fills the wedge under the edge from (7.84, -3.06) to (4.72, -0.84),
			// which it shares with the front piece.
			vertices = new Vertices();
			vertices.Add(new Vector2(6.75f, -3.25f) * scale);
			vertices.Add(new Vector2(7.84f, -3.06f) * scale);
			vertices.Add(new Vector2(4.72f, -0.84f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			// The last triangle sits on the edge from (-0.47, 3.84) to (3.56, 1.44), which it
			// shares with the cabin piece, and extends the roof forward to (1.38, 3.59).
			vertices = new Vertices();
			vertices.Add(new Vector2(1.38f, 3.59f) * scale);
			vertices.Add(new Vector2(-0.47f, 3.84f) * scale);
			vertices.Add(new Vector2(3.56f, 1.44f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);
		}
	}
}
