/*
 * Describes one jeep-class vehicle for the Vehicle base type. InitStats fills in its identity
 * fields, default part colors and the positions of its attachable parts, then hands over to
 * base.InitStats. CreateVertices builds the collision outline on a Farseer body that the caller
 * supplies. The two methods share no state: InitStats writes inherited fields, and CreateVertices
 * only touches the body it receives.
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
	public class Jeep02 : Vehicle
	{
		public override void InitStats()
		{
			Code = "jeep02";
			Name = "Tanya";
			Description = "";
			Level = 2;
			VehicleClass = "jeep";

			// Defaults are written only when no colors exist yet, so a list that already holds
			// entries survives a repeated call, while an empty list is replaced.
			if (PartsColors == null || PartsColors.Count == 0)
			{
				PartsColors = new List<PartColor>();
				PartsColors.Add(new PartColor("body", new CCColor3B(190, 30, 45)));
				PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
				PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
			}

			// A new VehiclePartsLocation replaces any earlier one on every call. Properties this
			// method leaves unset, such as the rotations, keep that new object's defaults.
			PartsLocation = new VehiclePartsLocation();
			// Both wheels sit at the same height, 11.7, so the axles are level, and the wheelbase
			// is 77.9 - 22 = 55.9 in the same units.
			PartsLocation.WheelRearLocation = new CCPoint(22f, 11.7f);
			PartsLocation.WheelFrontLocation = new CCPoint(77.9f, 11.7f);
			PartsLocation.WheelRearSize = new CCSize(20.9f, 20.9f);
			PartsLocation.WheelFrontSize = new CCSize(20.9f, 20.9f);
			PartsLocation.ExhaustLocation = new CCPoint(6.6f, 26.7f);
			PartsLocation.SpoilerLocation = new CCPoint(35.9f, 95f);
			PartsLocation.AirTopLocation = new CCPoint(54.3f, 94.7f);
			PartsLocation.AirFrontLocation = new CCPoint(81.4f, 65.3f);
			PartsLocation.BumperFrontLocation = new CCPoint(91.7f, 20.3f);
			PartsLocation.BumperFrontScale = 0.9f;
			PartsLocation.BumperMiddleLocation = new CCPoint(50f, 12.3f);
			PartsLocation.BumperRearLocation = new CCPoint(9f, 22f);
			PartsLocation.BumperRearScale = 1.2f;

			// This call comes last, so the base logic runs only after all of this vehicle's values
			// are in place.
			base.InitStats();
		}

		/// <summary>
		/// The hull is split into several pieces because a Farseer polygon must be convex and has a
		/// vertex limit, eight by default. Each piece becomes its own fixture on the same body,
		/// with density 1.
		/// </summary>
		public override void CreateVertices(Body body, float scale)
		{
			Vertices vertices = null;
			PolygonShape shape = null;

			vertices = new Vertices();
			// Every coordinate is multiplied by scale, so only the size changes, not the
			// proportions: with scale 0.5 this point becomes (-4.97, -1.56).
			vertices.Add(new Vector2(-9.94f, -3.12f) * scale);
			vertices.Add(new Vector2(-8.59f, -3.38f) * scale);
			vertices.Add(new Vector2(-5.91f, -0.88f) * scale);
			vertices.Add(new Vector2(-10.12f, -1.44f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			vertices.Add(new Vector2(-9.75f, 2.06f) * scale);
			vertices.Add(new Vector2(-9.88f, -1.16f) * scale);
			vertices.Add(new Vector2(-4.16f, 2.12f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			vertices.Add(new Vector2(9.5f, -3.31f) * scale);
			vertices.Add(new Vector2(9.81f, -2.31f) * scale);
			vertices.Add(new Vector2(9.31f, 0.78f) * scale);
			vertices.Add(new Vector2(8.06f, 1.22f) * scale);
			vertices.Add(new Vector2(5.31f, 1.72f) * scale);
			vertices.Add(new Vector2(6.19f, -0.88f) * scale);
			vertices.Add(new Vector2(8.53f, -3.69f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			// Pieces reuse corner points from their neighbours, such as (6.19, -0.88) and (-5.91,
			// -0.88), so adjacent fixtures meet along shared edges without gaps.
			vertices = new Vertices();
			vertices.Add(new Vector2(6.19f, -0.88f) * scale);
			vertices.Add(new Vector2(5.31f, 1.72f) * scale);
			vertices.Add(new Vector2(2.97f, 3.97f) * scale);
			vertices.Add(new Vector2(-5.91f, -0.88f) * scale);
			vertices.Add(new Vector2(-3.59f, -3.84f) * scale);
			vertices.Add(new Vector2(3.69f, -3.84f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			vertices.Add(new Vector2(-3.56f, 3.84f) * scale);
			vertices.Add(new Vector2(-4.16f, 2.12f) * scale);
			vertices.Add(new Vector2(1.84f, 4.16f) * scale);
			vertices.Add(new Vector2(-3.03f, 4.19f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			vertices.Add(new Vector2(-5.91f, -0.88f) * scale);
			vertices.Add(new Vector2(2.97f, 3.97f) * scale);
			vertices.Add(new Vector2(1.84f, 4.16f) * scale);
			vertices.Add(new Vector2(-9.88f, -1.16f) * scale);
			vertices.Add(new Vector2(-10.12f, -1.44f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			vertices.Add(new Vector2(-4.16f, 2.12f) * scale);
			vertices.Add(new Vector2(-9.88f, -1.16f) * scale);
			vertices.Add(new Vector2(1.84f, 4.16f) * scale);
			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);
		}
	}
}
