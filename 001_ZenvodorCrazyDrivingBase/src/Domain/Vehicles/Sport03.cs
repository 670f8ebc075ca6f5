/*
 * Defines the "sport03" car the same way as the other sport vehicles. InitStats sets identity,
 * level 3, class, default black body colors and part positions before calling the base InitStats.
 * CreateVertices adds seven convex polygon fixtures, scaled by the caller's factor, to one Farseer
 * body. Adjacent pieces share exact corner coordinates so the combined outline is continuous.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Cocos2D;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
	public class Sport03 : Vehicle
	{
		public override void InitStats()
		{
			Code = "sport03";
			Name = "Denise";
			Description = "";

			Level = 3;
			VehicleClass = "sport";

			// Only a null or empty color list is replaced, so colors set before this call are
			// kept.
			if (PartsColors == null || PartsColors.Count == 0)
			{
				PartsColors = new List<PartColor>();
				PartsColors.Add(new PartColor ("body", new CCColor3B (0, 0, 0)));
				PartsColors.Add(new PartColor ("glass", CCColor3B.Gray));
				PartsColors.Add(new PartColor ("rims", CCColor3B.Gray));
			}

			// Always replaced with a fresh object. AirTopRotation and AirTopScale are not assigned
			// here, so they keep the constructor's values, while BumperMiddleScale is set for this
			// car.
			PartsLocation = new VehiclePartsLocation();
			// Both wheels share the height 15.7 and the size 20.4.
			PartsLocation.WheelRearLocation		= new CCPoint(22.9f, 15.7f);
			PartsLocation.WheelFrontLocation	= new CCPoint(75.0f, 15.7f);
			PartsLocation.WheelRearSize			= new CCSize(20.4f, 20.4f);
			PartsLocation.WheelFrontSize		= new CCSize(20.4f, 20.4f);
			PartsLocation.ExhaustLocation		= new CCPoint(8.3f, 36.3f);
			PartsLocation.SpoilerLocation		= new CCPoint(10.6f, 63.3f);
			PartsLocation.AirTopLocation		= new CCPoint(49.6f, 82.7f);
			PartsLocation.AirFrontLocation		= new CCPoint(82.7f, 55.3f);
			PartsLocation.AirFrontRotation		= 10.0f;
			PartsLocation.AirFrontScale			= 0.8f;
			PartsLocation.BumperFrontLocation	= new CCPoint(90.1f, 22.3f);
			PartsLocation.BumperMiddleLocation	= new CCPoint(49.3f, 17.0f);
			PartsLocation.BumperMiddleScale		= 0.95f;
			PartsLocation.BumperRearLocation	= new CCPoint(9.7f, 29.0f);
			PartsLocation.BumperRearScale		= 0.8f;

			// Runs only after all fields above are set.
			base.InitStats ();
		}

		/// <summary>
		/// Each piece must be convex for Farseer, so the body is cut into seven polygons, each with
		/// density 1.0. With scale 0.5, the vertex (-9.59, 0.62) becomes (-4.795, 0.31).
		/// </summary>
		public override void CreateVertices (Body body, float scale)
		{
			Vertices v = null;
			PolygonShape shape = null;

			// front
			v = new Vertices();
			v.Add (new Vector2 (-9.59f, 0.62f) * scale);
			v.Add (new Vector2 (-9.41f, -2.03f) * scale);
			v.Add (new Vector2 (-8.44f, -2.78f) * scale);
			v.Add (new Vector2 (-7.16f, -0.38f) * scale);
			v.Add (new Vector2 (-7.94f, 1.03f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// front 2
			v = new Vertices();
			v.Add (new Vector2 (7.69f, -3.31f) * scale);
			v.Add (new Vector2 (9.31f, -3.28f) * scale);
			v.Add (new Vector2 (9.66f, -2.78f) * scale);
			v.Add (new Vector2 (7.16f, -0.66f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// hood 1
			v = new Vertices();
			// Reuses front's (-7.94, 1.03) and (-7.16, -0.38), and ends on (-4.47, -0.44) and
			// (-4.28, 2.31), which body 1 also uses, so it links the front to the cabin.
			v.Add (new Vector2 (-7.94f, 1.03f) * scale);
			v.Add (new Vector2 (-7.16f, -0.38f) * scale);
			v.Add (new Vector2 (-4.47f, -0.44f) * scale);
			v.Add (new Vector2 (-4.28f, 2.31f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// hood 2
			v = new Vertices();
			// Shares (7.16, -0.66) and (9.66, -2.78) with front 2.
			v.Add (new Vector2 (9.72f, -0.91f) * scale);
			v.Add (new Vector2 (6.84f, 0.72f) * scale);
			v.Add (new Vector2 (7.16f, -0.66f) * scale);
			v.Add (new Vector2 (9.66f, -2.78f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// body1
			v = new Vertices();
			v.Add (new Vector2 (-3.66f, -3.34f) * scale);
			v.Add (new Vector2 (3.12f, -3.34f) * scale);
			v.Add (new Vector2 (3.81f, -0.62f) * scale);
			v.Add (new Vector2 (-0.97f, 3.0f) * scale);
			v.Add (new Vector2 (-3.0f, 2.84f) * scale);
			v.Add (new Vector2 (-4.28f, 2.31f) * scale);
			v.Add (new Vector2 (-4.47f, -0.44f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// body2
			v = new Vertices();
			// Shares the edge from (-0.97, 3.0) to (3.81, -0.62) with body 1.
			v.Add (new Vector2 (1.69f, 2.94f) * scale);
			v.Add (new Vector2 (-0.97f, 3.0f) * scale);
			v.Add (new Vector2 (3.81f, -0.62f) * scale);
			v.Add (new Vector2 (4.88f, 1.38f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);

			// body3
			v = new Vertices();
			// Fills the space between hood 2, body 2 and body 1 using only corners those pieces
			// already have.
			v.Add (new Vector2 (7.16f, -0.66f) * scale);
			v.Add (new Vector2 (6.84f, 0.72f) * scale);
			v.Add (new Vector2 (4.88f, 1.38f) * scale);
			v.Add (new Vector2 (3.81f, -0.62f) * scale);
			shape = new PolygonShape(v, 1.0f);
			body.CreateFixture (shape);
		}
	}
}
