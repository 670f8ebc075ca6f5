/*
 * Builds a Farseer physics model behind a VehicleShowPanel: a dynamic body, two circle wheels and
 * two vertical wheel joints. It also keeps the sprites in step with that model. SetTuningConfig is
 * the entry point: outside a game it clears the world, InitPhysics rebuilds the bodies from
 * default physics values, each tuning value is applied on top, and CreateHolder adds a platform
 * underneath. The base* fields keep the untuned geometry and spring settings, so each tuning
 * change is computed from them and not from the previous change. UpdateSprites maps world
 * positions back to pixels (1 world unit = 32 px) in panel-local space.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Collision.Shapes;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.Common.Cocos2d;

namespace Zenvodor.CrazyDrivingBase.Scenes.Vehicles
{
	public class VehiclePhysicsPanel : VehicleShowPanel
	{
		// physics
		protected World World;

		public Body Body;
		public Body FrontWheel;
		public Body RearWheel;
		protected WheelJoint rearSpring;
		protected WheelJoint frontSpring;

		/// <summary>
		/// Captured once in InitPhysics; the tuning updates and CreateHolder measure from these
		/// values.
		/// </summary>
		protected Vector2 baseRearWheelSize;
		protected Vector2 baseFrontWheelSize;
		protected Vector2 baseRearWheelPosition;
		protected Vector2 baseFrontWheelPosition;
		protected float baseRearWheelDistance;
		protected float baseFrontWheelDistance;

		protected float baseRearFrequency;
		protected float baseRearDamping;
		protected float baseFrontFrequency;
		protected float baseFrontDamping;
		protected float baseFrontWheelFriction;
		protected float baseRearWheelFriction;
		protected float baseBodyMass;

		/// <summary>
		/// Current tuned wheel sizes; UpdateSprites reads them to scale the wheel and rim sprites.
		/// </summary>
		public Vector2 rearWheelSize;
		public Vector2 frontWheelSize;

		/// <summary>
		/// A panel width of 350 gives 0.5. Vehicle.CreateVertices uses it to size the body shape.
		/// </summary>
		public float PhysicsScale;

		public VehiclePhysicsPanel (Vehicle vehicle, World world, CCPoint position, float width, bool isInGame, 
			TuningConfiguration tuningConfig, bool isShowTitle, bool isArrowLeftEnabled, bool isArrowRightEnabled)
			: base(vehicle, position, width, isInGame, false, isShowTitle, isArrowLeftEnabled, isArrowRightEnabled)
		{
			World = world;
			PhysicsScale = width / 700f;

			SetTuningConfig (tuningConfig);
		}

		public void SetTuningConfig (TuningConfiguration config)
		{
			// Outside a game, clearing first stops bodies, joints and the holder from a previous
			// call from staying in the world.
			if (!IsInGame) {
				World.Clear ();
			}

			InitPhysics ();

			// A null config, or one without values, is replaced by TuningHelper's default
			// configuration.
			if (config == null || config.Values == null) {
				config = TuningHelper.GetTuningConfig (null);
			}
				
			foreach (var val in config.Values) {
				UpdateTuningValue (val);
			}

			// Runs after tuning, so the holder can compare the tuned wheel bottoms with the
			// untuned ones.
			CreateHolder ();
		}

		private void InitPhysics ()
		{
			baseBodyMass = VehicleHelper.VehiclesPhysics.DefaultMass;

			baseFrontFrequency = VehicleHelper.VehiclesPhysics.DefaultSpringFrequency;
			baseFrontDamping = VehicleHelper.VehiclesPhysics.DefaultSpringDamping;

			// Rear springs and friction start equal to the front ones. Both friction fields
			// therefore hold the same value, and which wheel takes which field makes no difference
			// here.
			baseRearFrequency = baseFrontFrequency;
			baseRearDamping = baseFrontDamping;

			baseFrontWheelFriction = VehicleHelper.VehiclesPhysics.BaseWheelFriction;
			baseRearWheelFriction = baseFrontWheelFriction;

			Body = new Body (World);
			Body.BodyType = BodyType.Dynamic;
			// Converts panel pixels to world units at 32 px per unit; UpdateSprites multiplies by
			// 32 to convert back.
			Body.Position = Position / 32f;
			Body.SleepingAllowed = false;
			Vehicle.CreateVertices (Body, PhysicsScale);
			Body.Mass = baseBodyMass;
			Body.CollisionCategories = Category.Cat3;
			// The body is Cat3 and the wheels are Cat4. Neither category is in any of the three
			// masks, so the body and wheels never collide with one another.
			Body.CollidesWith = Category.Cat1 | Category.Cat2 | Category.Cat5; // no collision with the dummy body and car body

			baseRearWheelPosition = Body.Position + VehicleHelper.GetWorldAbsolutePosition (ContentSizeInPixels, Vehicle.PartsLocation.WheelRearLocation, true);
			// Vertical gap from the body origin down to the wheel centre. The spring height tuning
			// uses it as its 100% reference.
			baseRearWheelDistance = Body.Position.Y - baseRearWheelPosition.Y;
			rearWheelSize = VehicleHelper.GetWorldAbsoluteSize (ContentSizeInPixels, Vehicle.PartsLocation.WheelRearSize);
			baseRearWheelSize = rearWheelSize;
			RearWheel = BodyFactory.CreateCircle (World, rearWheelSize.X / 2, 1f, baseRearWheelPosition);
			RearWheel.BodyType = BodyType.Dynamic;
			RearWheel.SleepingAllowed = false;
			RearWheel.Friction = baseFrontWheelFriction;
			RearWheel.LinearDamping = 0f;
			RearWheel.AngularDamping = VehicleHelper.VehiclesPhysics.DefaultWheelAngularDamping;
			// An explicit mass of 1 replaces the mass derived from the circle's density.
			RearWheel.Mass = 1f;
			RearWheel.CollisionCategories = Category.Cat4;
			RearWheel.CollidesWith = Category.Cat1 | Category.Cat2 | Category.Cat5; // no collision with the dummy body and car body
			RearWheel.Restitution = VehicleHelper.VehiclesPhysics.DefaultWheelRestitution;

			baseFrontWheelPosition = Body.Position + VehicleHelper.GetWorldAbsolutePosition (ContentSizeInPixels, Vehicle.PartsLocation.WheelFrontLocation, true);
			baseFrontWheelDistance = Body.Position.Y - baseFrontWheelPosition.Y;
			frontWheelSize = VehicleHelper.GetWorldAbsoluteSize (ContentSizeInPixels, Vehicle.PartsLocation.WheelFrontSize);
			baseFrontWheelSize = frontWheelSize;
			FrontWheel = BodyFactory.CreateCircle (World, frontWheelSize.X / 2, 1f, baseFrontWheelPosition);
			FrontWheel.BodyType = BodyType.Dynamic;
			FrontWheel.SleepingAllowed = false;
			FrontWheel.Friction = baseRearWheelFriction;
			FrontWheel.LinearDamping = 0f;
			FrontWheel.AngularDamping = VehicleHelper.VehiclesPhysics.DefaultWheelAngularDamping;
			FrontWheel.Mass = 1f;
			FrontWheel.CollisionCategories = Category.Cat4;
			FrontWheel.CollidesWith = Category.Cat1 | Category.Cat2 | Category.Cat5; // no collision with the dummy body and car body
			FrontWheel.Restitution = VehicleHelper.VehiclesPhysics.DefaultWheelRestitution;

			// Created after both wheels are placed, because each joint anchors at its wheel's
			// current position.
			rearSpring = CreateWheelJoint (RearWheel, baseRearFrequency, baseRearDamping);
			frontSpring = CreateWheelJoint (FrontWheel, baseFrontFrequency, baseFrontDamping);
		}

		private void CreateHolder ()
		{
			if (!IsInGame) {
				float holderHeight = 5f;

				// Pixel width × 3 / 32 is three times the panel width in world units; 640 px gives
				// 60 units.
				float holderWidth = ContentSizeInPixels.Width * 3f / 32f;
				// Uses the bottoms of the untuned wheels (position less radius) as the ground line.
				float lowestWheel = Math.Min (baseRearWheelPosition.Y - baseRearWheelSize.Y / 2, baseFrontWheelPosition.Y - baseFrontWheelSize.Y / 2);

				var rearShape = RearWheel.FixtureList [0].Shape as CircleShape;
				var frontShape = FrontWheel.FixtureList [0].Shape as CircleShape;
				float lowestWheelNew = 
					Math.Min (RearWheel.Position.Y - rearShape.Radius, FrontWheel.Position.Y - frontShape.Radius);
				// Bigger wheels or a lower ride height push the wheel bottoms below the untuned
				// line. In that case the body is raised by the difference; the wheels themselves
				// are not moved here.
				float moveUp = lowestWheel - lowestWheelNew;
				if (moveUp > 0f) {
					Body.Position = new Vector2 (Body.Position.X, Body.Position.Y + moveUp);
				}

				// Centres the holder half its height below the ground line, so its top surface
				// lies on that line.
				lowestWheel -= holderHeight / 2;

				Vector2 p = new Vector2 (Body.Position.X, lowestWheel);
				var holder = BodyFactory.CreateRectangle (World, holderWidth, holderHeight, 1f, p);
				holder.Restitution = -30f;
				holder.Friction = 0f;
				holder.CollisionCategories = Category.Cat1;
				holder.CollidesWith = Category.All;
			}
		}

		private void SimulateVehicleMovement ()
		{
			RearWheel.Friction = 0f;
			FrontWheel.Friction = 0f;
			RearWheel.AngularDamping = 0;
			FrontWheel.AngularDamping = 0;
			RearWheel.AngularVelocity = -1f;
			FrontWheel.AngularVelocity = -1f;
		}
			
		private WheelJoint CreateWheelJoint (Body wheel, float baseFrequency, float baseDamping, WheelJoint replaceJoint = null)
		{
			// When replacing a joint, its current frequency and damping carry over. A hardness set
			// earlier therefore survives a later height change, which rebuilds the joint.
			float frequency = replaceJoint != null ? replaceJoint.Frequency : baseFrequency;
			float damping = replaceJoint != null ? replaceJoint.DampingRatio : baseDamping;

			var joint = new WheelJoint (Body, wheel, wheel.Position, new Vector2 (0, 1), true);
			joint.MotorEnabled = false;
			joint.Frequency = frequency;
			joint.DampingRatio = damping;

			// The old joint is removed before the new one is added, so a wheel never keeps two
			// springs.
			if (replaceJoint != null) {
				World.RemoveJoint (replaceJoint);
			}
			World.AddJoint (joint);

			return joint;
		}

		public void UpdateSprites ()
		{
			if (!IsInGame) {
				// keep it moving with 0 linear velocity on x axis
				RearWheel.LinearVelocity = new Vector2 (0, RearWheel.LinearVelocity.Y);
				FrontWheel.LinearVelocity = new Vector2 (0, FrontWheel.LinearVelocity.Y);
			}

			// World units × 32 give pixels. Subtracting the panel position and dividing by Scale
			// gives child-local coordinates. Rotation is negated because Farseer measures
			// counter-clockwise radians and Cocos2D measures clockwise degrees.
			var p = (new CCPoint (Body.Position) * 32f - Position) / Scale;
			var r = -MathF.ConvertToDegrees (Body.Rotation);

			float rearRotation = -MathF.ConvertToDegrees (RearWheel.Rotation);
			float frontRotation = -MathF.ConvertToDegrees (FrontWheel.Rotation);

			bodyPanel.Position = p;
			bodyPanel.Rotation = r;
			spriteWheelFront.Rotation = frontRotation;
			spriteRimFront.Rotation = frontRotation;
			spriteWheelRear.Rotation = rearRotation;
			spriteRimRear.Rotation = rearRotation;

			var wheelPositionRear = (new CCPoint (RearWheel.Position) * 32f - Position) / Scale;
			spriteWheelRear.Position = wheelPositionRear;
			spriteRimRear.Position = wheelPositionRear;
			// Sprite size is the tuned wheel diameter in pixels, undone by the panel scale. When a
			// rim upgrade is present, the rim is drawn at RimSize times that size.
			float rearSpriteSize = rearWheelSize.X * 32f / Scale;
			spriteWheelRear.Scale = rearSpriteSize / spriteWheelRear.ContentSize.Width;
			if (currentRimUpgrade != null) {
				spriteRimRear.Scale = rearSpriteSize * currentRimUpgrade.RimSize / spriteRimRear.ContentSize.Width;
			}

			var wheelPositionFront = (new CCPoint (FrontWheel.Position) * 32f - Position) / Scale;
			spriteWheelFront.Position = wheelPositionFront;
			spriteRimFront.Position = wheelPositionFront;
			float frontSpriteSize = frontWheelSize.X * 32f / Scale;
			spriteWheelFront.Scale = frontSpriteSize / spriteWheelFront.ContentSize.Width;
			if (currentRimUpgrade != null) {
				spriteRimFront.Scale = frontSpriteSize * currentRimUpgrade.RimSize / spriteRimFront.ContentSize.Width;
			}
		}

		public void WakeBody ()
		{
			Body.Awake = true;
		}

		public bool IsBodyAwake ()
		{
			return Body.Awake;
		}

		/// <summary>
		/// Unknown codes change nothing, but the body is still woken.
		/// </summary>
		public void UpdateTuningValue (TuningValue tuningValue)
		{
			switch (tuningValue.Code) {
			case "wheels_rs":
				UpdateWheelRearSize (tuningValue.Value);
				break;
			case "wheels_fs":
				UpdateWheelFrontSize (tuningValue.Value);
				break;
			case "susps_rh":
				UpdateRearSpringHardness (tuningValue.Value);
				break;
			case "susps_rt":
				UpdateRearSpringHeight (tuningValue.Value);
				break;
			case "susps_fh":
				UpdateFrontSpringHardness (tuningValue.Value);
				break;
			case "susps_ft":
				UpdateFrontSpringHeight (tuningValue.Value);
				break;
			}
			WakeBody ();
		}

		private void UpdateWheelRearSize (float valuePct)
		{
			float maxPctChange = VehicleHelper.VehiclesPhysics.MaxWheelSizeVarPct;
			// valuePct is a percentage of the maximum variation. With MaxWheelSizeVarPct 20 and
			// valuePct 50, pct is 10 and the wheel grows 10%; a negative valuePct shrinks it. The
			// existing fixture's radius is changed in place.
			float pct = maxPctChange * valuePct / 100;
			rearWheelSize = baseRearWheelSize + (baseRearWheelSize * pct / 100);
			var s = RearWheel.FixtureList [0].Shape as CircleShape;
			s.Radius = rearWheelSize.X / 2;
		}

		private void UpdateWheelFrontSize (float valuePct)
		{
			float maxPctChange = VehicleHelper.VehiclesPhysics.MaxWheelSizeVarPct;
			float pct = maxPctChange * valuePct / 100;
			frontWheelSize = baseFrontWheelSize + (baseFrontWheelSize * pct / 100);
			var s = FrontWheel.FixtureList [0].Shape as CircleShape;
			s.Radius = frontWheelSize.X / 2;
		}

		private void UpdateRearSpringHeight (float valuePct)
		{
			float maxPctChange = VehicleHelper.VehiclesPhysics.MaxWheelHeightVarPct;
			float pct = maxPctChange * valuePct / 100;
			// Starts from the untuned location relative to the current body position, so repeated
			// calls do not add up. With a distance of 2 and pct 50, the wheel drops by 1 unit.
			var wheelRearPos = Body.Position + VehicleHelper.GetWorldAbsolutePosition (ContentSizeInPixels, Vehicle.PartsLocation.WheelRearLocation, true);
			wheelRearPos.Y -= (baseRearWheelDistance / 100) * pct;
			RearWheel.Position = wheelRearPos;
			// The joint is rebuilt because its anchor was fixed at the wheel's old position.
			rearSpring = CreateWheelJoint (RearWheel, baseRearFrequency, baseRearDamping, rearSpring);
		}

		private void UpdateFrontSpringHeight (float valuePct)
		{
			float maxPctChange = VehicleHelper.VehiclesPhysics.MaxWheelHeightVarPct;
			float pct = maxPctChange * valuePct / 100;
			var wheelFrontPos = Body.Position + VehicleHelper.GetWorldAbsolutePosition (ContentSizeInPixels, Vehicle.PartsLocation.WheelFrontLocation, true);
			wheelFrontPos.Y -= ((baseFrontWheelDistance / 100) * pct);
			FrontWheel.Position = wheelFrontPos;
			frontSpring = CreateWheelJoint (FrontWheel, baseFrontFrequency, baseFrontDamping, frontSpring);
		}

		private void UpdateRearSpringHardness (float valuePct)
		{
			float maxPctChange = VehicleHelper.VehiclesPhysics.MaxSpringFrequencyVar;
			// Adds to the frequency directly rather than as a percentage: base 4, variation 2 and
			// valuePct 50 give 5.
			rearSpring.Frequency = baseRearFrequency + (maxPctChange * valuePct / 100);
		}

		private void UpdateFrontSpringHardness (float valuePct)
		{
			float maxPctChange = VehicleHelper.VehiclesPhysics.MaxSpringFrequencyVar;
			frontSpring.Frequency = baseFrontFrequency + (maxPctChange * valuePct / 100);
		}

		public void RecoverFromCrash ()
		{
			// Lifts the body 4 units (128 px). The wheels go back to their untuned locations
			// relative to the body. Rotation and spin are zeroed, but linear velocity is kept.
			Body.Position = new Vector2(Body.Position.X, Body.Position.Y +4f);
			var wheelRearPos = Body.Position + VehicleHelper.GetWorldAbsolutePosition (ContentSizeInPixels, Vehicle.PartsLocation.WheelRearLocation, true);
			RearWheel.Position = wheelRearPos;
			var wheelFrontPos = Body.Position + VehicleHelper.GetWorldAbsolutePosition (ContentSizeInPixels, Vehicle.PartsLocation.WheelFrontLocation, true);
			FrontWheel.Position = wheelFrontPos;

			Body.Rotation = 0f;
			Body.AngularVelocity = 0f;
			RearWheel.AngularVelocity = 0f;
			FrontWheel.AngularVelocity = 0f;
			WakeBody ();
		}

		public CCPoint GetNosParticlesLocation ()
		{
			// Computes the exhaust point in the back body sprite's pixel space, then converts it
			// through bodyPanel to world space, so it follows the body's rotation.
			return bodyPanel.ConvertToWorldSpace (new CCPoint (
				VehicleHelper.GetAbsolutePosition (spriteBodyBack.ContentSizeInPixels, Vehicle.PartsLocation.ExhaustLocation, true)
			));
		}
	}
}
