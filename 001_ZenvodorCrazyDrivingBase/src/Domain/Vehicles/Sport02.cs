/*
 * Defines the "sport02" car. InitStats fills in its identity, level, class, default part colors
 * and the positions of attachable parts, then hands over to the base InitStats. CreateVertices
 * builds its physics outline by adding seven convex polygon fixtures to the given Farseer body,
 * with every vertex multiplied by the caller's scale. Neighbouring pieces reuse exact corner
 * points, so the outline has no gaps.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Cocos2D;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
	public class Sport02 : Vehicle
	{
		/// <summary>
		/// PartsLocation is rebuilt on every call, while colors are only given defaults when none
		/// exist yet.
		/// </summary>
		public override void InitStats()
		{
			Code = "sport02";
			Name = "Stacey";
			Description = "";

			Level = 2;
			VehicleClass = "sport";

			// Colors already in the list are kept, so colors set before a second call survive it.
			// Only a null or empty list gets the red body with gray glass and rims.
			if (PartsColors == null || PartsColors.Count == 0)
			{
				PartsColors = new List<PartColor>();
				PartsColors.Add(new PartColor ("body", new CCColor3B (190, 32, 46)));
				PartsColors.Add(new PartColor ("glass", CCColor3B.Gray));
				PartsColors.Add(new PartColor ("rims", CCColor3B.Gray));
			}

			// A new VehiclePartsLocation replaces any previous one. Members not assigned below
			// keep whatever its constructor gives them; BumperMiddleScale, for example, is not set
			// for this car.
			PartsLocation = new VehiclePartsLocation();
			PartsLocation.WheelRearLocation		= new CCPoint(19.0f, 18.0f);
			PartsLocation.WheelFrontLocation	= new CCPoint(75.6f, 15.7f);
			// The rear wheel is drawn slightly larger than the front one (22.3 against 20.3).
			PartsLocation.WheelRearSize			= new CCSize(22.3f, 22.3f);
			PartsLocation.WheelFrontSize		= new CCSize(20.3f, 20.3f);
			PartsLocation.ExhaustLocation		= new CCPoint(8.0f, 55.7f);
			PartsLocation.SpoilerLocation		= new CCPoint(10.4f, 70.0f);
			PartsLocation.AirTopLocation		= new CCPoint(42.4f, 87.3f);
			PartsLocation.AirTopRotation		= -5.0f;
			PartsLocation.AirTopScale			= 0.9f;
			PartsLocation.AirFrontLocation		= new CCPoint(71.7f, 60.7f);
			PartsLocation.AirFrontRotation		= -20.0f;
			PartsLocation.AirFrontScale			= 0.85f;
			PartsLocation.BumperFrontLocation	= new CCPoint(91.1f, 17.7f);
			PartsLocation.BumperMiddleLocation	= new CCPoint(48.4f, 16.3f);
			PartsLocation.BumperRearLocation	= new CCPoint(8.0f, 46.7f);
			PartsLocation.BumperRearScale		= 0.42f;

			// Called last, so the base implementation runs after every field above has been
			// assigned.
			base.InitStats ();
		}

		/// <summary>
		/// Farseer polygons must be convex, so the outline is split into convex pieces. Each piece
		/// becomes its own fixture with density 1.0, and all are on the same body. With scale 2,
		/// the first hood corner (-9.56, 1.03) becomes (-19.12, 2.06).
		/// </summary>
		public override void CreateVertices (Body body, float scale)
		{
			Vertices v = null;
			PolygonShape shape = null;

			// hood 1
			v = new Vertices();
			v.Add (new Vector2 (-9.56f, 1.03f) * scale);
			v.Add (new Vector2 (-9.38f, -0.53f) * scale);
			v.Add (new Vector2 (-5.72f, 0.25f) * scale);
			v.Add (new Vector2 (-7.31f, 1.84f) * scale);
			v.Add (new Vector2 (-8.56f, 1.59f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// body 1
			v = new Vertices();
			v.Add (new Vector2 (3.47f, -3.72f) * scale);
			v.Add (new Vector2 (4.38f, -0.44f) * scale);
			v.Add (new Vector2 (3.22f, 0.94f) * scale);
			v.Add (new Vector2 (-0.09f, 3.22f) * scale);
			v.Add (new Vector2 (-1.97f, 3.31f) * scale);
			v.Add (new Vector2 (-4.12f, -3.38f) * scale);
			v.Add (new Vector2 (-3.31f, -3.62f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// hood 2
			v = new Vertices();
			// Starts from the hood 1 corners (-7.31, 1.84) and (-5.72, 0.25) and ends at body 2's
			// (-3.97, 3.31), so this triangle closes the gap between hood 1 and body 2.
			v.Add (new Vector2 (-7.31f, 1.84f) * scale);
			v.Add (new Vector2 (-5.72f, 0.25f) * scale);
			v.Add (new Vector2 (-3.97f, 3.31f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// body2
			v = new Vertices();
			// Shares (-4.12, -3.38) and (-1.97, 3.31) with body 1, joining the rear hood pieces to
			// the central body.
			v.Add (new Vector2 (-5.72f, 0.25f) * scale);
			v.Add (new Vector2 (-4.12f, -3.38f) * scale);
			v.Add (new Vector2 (-1.97f, 3.31f) * scale);
			v.Add (new Vector2 (-2.38f, 3.62f) * scale);
			v.Add (new Vector2 (-3.97f, 3.31f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// front
			v = new Vertices();
			v.Add (new Vector2 (7.75f, -4.09f) * scale);
			v.Add (new Vector2 (8.91f, -3.94f) * scale);
			v.Add (new Vector2 (9.66f, -3.47f) * scale);
			v.Add (new Vector2 (9.97f, -2.06f) * scale);
			v.Add (new Vector2 (9.5f, -1.38f) * scale);
			v.Add (new Vector2 (7.59f, -0.59f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// hood 3
			v = new Vertices();
			v.Add (new Vector2 (7.34f, 0.81f) * scale);
			v.Add (new Vector2 (5.53f, 1.09f) * scale);
			v.Add (new Vector2 (7.59f, -0.59f) * scale);
			v.Add (new Vector2 (9.5f, -1.38f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// body3
			v = new Vertices();
			// Reuses two corners of hood 3 and two of body 1, bridging the front section to the
			// central body.
			v.Add (new Vector2 (7.59f, -0.59f) * scale);
			v.Add (new Vector2 (5.53f, 1.09f) * scale);
			v.Add (new Vector2 (3.22f, 0.94f) * scale);
			v.Add (new Vector2 (4.38f, -0.44f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);
		}
	}
}
