/*
 * Sets up the "city01" vehicle in two steps: InitStats fills in its fixed stats and part positions
 * and then hands off to the shared Vehicle setup, and CreateVertices attaches its collision
 * outline to a physics body. InitStats sets default part colors only when none are present. It
 * replaces PartsLocation on every call and only then calls base.InitStats, which shrinks both
 * wheel Y positions to 60% and restores decals and upgrades. CreateVertices adds six polygon
 * fixtures of density 1 to the body it is given, each point multiplied by scale.
 */
#region

using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;

using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using Cocos2D;

#endregion

namespace Zenvodor.CrazyDrivingBase.Domain.Vehicles
{
	public class City01 : Vehicle
	{
		#region Public Override Methods

		public override void InitStats()
		{
			this.Code = "city01";
			this.Name = "Lynn";
			this.Description = "";
			this.Level = 1;
			this.VehicleClass = "city";

			// PartsColors is serialized and PartsLocation is not, so colors loaded from a save are
			// kept and these three defaults are added only when the list is missing or empty.
			if (this.PartsColors == null || this.PartsColors.Count == 0)
			{
				this.PartsColors = new System.Collections.Generic.List<PartColor>();
				this.PartsColors.Add(new PartColor("body", CCColor3B.Red));
				this.PartsColors.Add(new PartColor("glass", CCColor3B.Gray));
				this.PartsColors.Add(new PartColor("rims", CCColor3B.Gray));
			}

			// A new location object on each call means the base wheel scaling always starts from
			// the raw values below, so repeated InitStats calls do not shrink the wheels again and
			// again.
			this.PartsLocation = new VehiclePartsLocation();
			this.PartsLocation.WheelRearLocation = new CCPoint(21, 11.7F);
			this.PartsLocation.WheelFrontLocation = new CCPoint(77.1F, 11.7F);
			this.PartsLocation.WheelRearSize = new CCSize(20.3F, 20.3F);
			this.PartsLocation.WheelFrontSize = new CCSize(20.3F, 20.3F);
			this.PartsLocation.ExhaustLocation = new CCPoint(4.3f, 30f);
			this.PartsLocation.SpoilerLocation = new CCPoint(11.9f, 91.7f);
			this.PartsLocation.AirTopLocation = new CCPoint(44.4f, 95.3f);
			this.PartsLocation.AirFrontLocation = new CCPoint(81.9f, 62.3f);
			this.PartsLocation.BumperFrontLocation = new CCPoint(92.0f, 22.3f);
			this.PartsLocation.BumperMiddleLocation = new CCPoint(49.3f, 16.3f);
			this.PartsLocation.BumperRearLocation = new CCPoint(7.9f, 23.7f);

			// This must stay after the locations are set: base turns a wheel Y of 11.7 into 11.7 /
			// 100 * 60 = 7.02.
			base.InitStats();
		}

		public override void CreateVertices(Body body, float scale)
		{
			// Neighbouring pieces share corner points such as (-4.53, 4.19) and (5.84, -3.12), so
			// the fixtures join without gaps; with a scale of 0.5, an X of 10.12 becomes 5.06.
			Vertices vertices = null;
			PolygonShape shape = null;
			
			vertices = new Vertices();

			vertices.Add(new Vector2(-9.47f, 3.12f) * scale);
			vertices.Add(new Vector2(-9.56f, 1.78f) * scale);
			vertices.Add(new Vector2(-4.53f, 4.19f) * scale);
			vertices.Add(new Vector2(-7.94f, 3.62f) * scale);

			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();

			vertices.Add(new Vector2(-9.75f, -3.09f) * scale);
			vertices.Add(new Vector2(-8.78f, -3.25f) * scale);
			vertices.Add(new Vector2(-6.56f, -2.94f) * scale);
			vertices.Add(new Vector2(-0.81f, 4.22f) * scale);
			vertices.Add(new Vector2(-4.53f, 4.19f) * scale);
			vertices.Add(new Vector2(-9.84f, 0.00f) * scale);
			vertices.Add(new Vector2(-10.16f, -0.75f) * scale);

			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();

			vertices.Add(new Vector2(10.03f, -0.72f) * scale);
			vertices.Add(new Vector2(9.31f, 0.00f) * scale);
			vertices.Add(new Vector2(7.44f, 1.00f) * scale);
			vertices.Add(new Vector2(4.50f, 1.75f) * scale);
			vertices.Add(new Vector2(5.84f, -3.12f) * scale);
			vertices.Add(new Vector2(8.16f, -3.75f) * scale);
			vertices.Add(new Vector2(10.12f, -1.91f) * scale);

			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);

			vertices = new Vertices();
			
			// This triangle fills the wedge between the first two pieces, using their shared
			// points (-9.56, 1.78), (-9.84, 0) and (-4.53, 4.19).
			vertices.Add(new Vector2(-9.56f, 1.78f) * scale);
			vertices.Add(new Vector2(-9.84f, 0.00f) * scale);
			vertices.Add(new Vector2(-4.53f, 4.19f) * scale);

			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);			
			

			vertices = new Vertices();

			vertices.Add(new Vector2(-6.56f, -2.94f) * scale);
			vertices.Add(new Vector2(-4.00f, -3.69f) * scale);
			vertices.Add(new Vector2(3.50f, -3.69f) * scale);
			vertices.Add(new Vector2(5.84f, -3.12f) * scale);
			vertices.Add(new Vector2(4.50f, 1.75f) * scale);
			vertices.Add(new Vector2(0.81f, 3.81f) * scale);
			vertices.Add(new Vector2(-0.81f, 4.22f) * scale);

			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);		

			vertices = new Vertices();

			vertices.Add(new Vector2(9.97f, -3.56f) * scale);
			vertices.Add(new Vector2(10.19f, -3.19f) * scale);
			vertices.Add(new Vector2(10.12f, -1.91f) * scale);
			vertices.Add(new Vector2(8.16f, -3.75f) * scale);

			shape = new PolygonShape(vertices, 1f);
			body.CreateFixture(shape);
		}

		#endregion
	}
}
