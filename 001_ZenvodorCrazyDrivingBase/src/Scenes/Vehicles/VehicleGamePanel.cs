/*
 * Wraps a physics vehicle in a scene node that, each frame, turns player controls into wheel or
 * body torque and watches the body for stunts and crashes. The constructor builds the physics
 * panel, derives tuned stats and starts a looping engine sound whose pitch is stepped toward the
 * front wheel's spin by a scheduled callback. Update is the per-frame entry point. It runs
 * CheckFlying first because the sensor flags and isFlying it sets are read by the crash,
 * one-wheel, landing and control logic that follow. Stunts are reported through events that carry
 * a running count, and a crash is latched until RecoverFromCrash.
 */
using System;
using System.Collections.Generic;
using CocosDenshion;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.Common.Cocos2d;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Game.Items;

namespace Zenvodor.CrazyDrivingBase.Scenes.Vehicles
{
	public class VehicleGamePanel : CCNode
	{
		/// <summary>
		/// Some velocity component must exceed this before the contact sensors are checked at all,
		/// so a slow or resting car never counts as airborne.
		/// </summary>
		const float FLYING_MIN_SPEED = 1.5f;
		/// <summary>
		/// All three sensors must stay clear longer than this before isFlying is set, so small
		/// bumps do not switch on air control.
		/// </summary>
		const float FLYING_THRESHOLD_SEC = 0.15f;
		/// <summary>
		/// Each full span of this much continuous air time raises AirTimeDone once.
		/// </summary>
		const float FLYING_TIME_SEC = 1.5f;
		/// <summary>
		/// A flip completed within this many seconds of the previous one extends the chain; a later
		/// one restarts the count at 1.
		/// </summary>
		const float MAX_TIME_BETWEEN_FLIPS = 3;
		const float ONE_WHEEL_TIME_SEC = 1.5f;
		/// <summary>
		/// Grace period in which both wheels may be clear without breaking a running wheelie count.
		/// </summary>
		const float ONE_WHEEL_ALLOWED_FLYING_TIME_SEC = 5;
		const float ONE_WHEEL_MIN_SPEED = 2;
		/// <summary>
		/// Time upside down and slow before a crash is declared while recovers remain;
		/// CRASH_SLOW_WAIT_SEC applies when none are left.
		/// </summary>
		const float CRASH_QUICK_WAIT_SEC = 2;
		const float CRASH_SLOW_WAIT_SEC = 4;
		const float MAX_SPEED_TIME_SEC = 2;
		/// <summary>
		/// Air time needed before a landing is judged at all.
		/// </summary>
		const float LANDING_FLYING_TIME_SEC = 1.3f;
		const float LANDING_GOOD_MAX_TIME_SEC = 0.1f;
		const float LANDING_PERFECT_MAX_TIME_SEC = 0.07f;
		/// <summary>
		/// Used both as the pitch step and as the schedule interval, so a full sweep from -1 to 1
		/// takes 20 ticks, about 2 seconds.
		/// </summary>
		const float ENGINE_PITCH_CHANGE = 0.1f;
		const float ENGINE_MIN_PITCH = -1;
		const float ENGINE_MAX_PITCH = 1;

		public delegate void MaxSpeedDoneDelegate(int multiplier);
		public delegate void AirTimeDoneDelegate(int multiplier);
		public delegate void FlipDoneDelegate(bool isBackFlip, int multiplier);
		public delegate void OneWheelDoneDelegate(int multiplier);
		public delegate void GoodLandingDoneDelegate(bool isPerfectLanding);
		public delegate void VehicleCrashedDelegate();

		public event MaxSpeedDoneDelegate MaxSpeedDone;
		public event AirTimeDoneDelegate AirTimeDone;
		public event FlipDoneDelegate FlipDone;
		public event OneWheelDoneDelegate OneWheelDone;
		public event GoodLandingDoneDelegate GoodLandingDone;
		public event VehicleCrashedDelegate VehicleCrashed;

		public VehiclePhysicsPanel Vehicle;
		public GameVehicleStats Stats;
		public TuningConfiguration TuningConfig;

		//internal state variables
		bool isRearFlying;
		bool isFrontFlying;
		bool isBodyFlying;
		float airTimeSec;
		bool isFlying;
		int airTimeCounter;
		float crashTimeSec;
		bool isCrashed;
		float maxSpeedTimeSec;
		int maxSpeedCounter;
		float oneWheelTimeSec;
		float oneWheelAllowedTimeSec;
		int oneWheelCounter;
		float flipTimeSec;
		int flipCounter;
		/// <summary>
		/// Per-frame speed decrement used after the end is reached; computed on first use there.
		/// </summary>
		float slowDownFactor;
		/// <summary>
		/// Seconds of boost left; while positive, ground drive uses double torque.
		/// </summary>
		float boostTimeSec;
		List<int> engineSoundIds;
		float engineSoundPitch;
		bool isLanding;
		float landingTimeSec;

		public VehicleGamePanel(Vehicle vehicle, TuningConfiguration tuningConfig, FarseerPhysics.Dynamics.World world, CCPoint position, float width)
		{
			TuningConfig = tuningConfig;
			// The physics panel must exist before LoadVehicleStats, which writes wheel friction
			// onto it.
			Vehicle = new VehiclePhysicsPanel(vehicle, world, position, width, true, tuningConfig, false, false, false);
			AddChild(Vehicle);
			LoadVehicleStats(vehicle);

			StartSoundsLoops();
		}

		public override void OnExit()
		{
			base.OnExit();
			StopSoundsLoops();
		}

		/// <summary>
		/// Stops every looping effect in the shared audio engine, not only this panel's, and
		/// swallows audio errors.
		/// </summary>
		public void StopSoundsLoops()
		{
			try
			{
				CCSimpleAudioEngine.SharedEngine.StopAllLoopingEffects();
			}
			catch
			{
			}
		}

		public void StartSoundsLoops()
		{
			// Stopping first keeps repeated calls from stacking a second engine loop.
			StopSoundsLoops();

			if (CDContext.Settings.IsEngineSoundOn == true)
			{
				try
				{
					this.engineSoundIds = new List<int>();
					this.engineSoundIds.Add(CCSimpleAudioEngine.SharedEngine.PlayEffect("sounds/sfx/sfx_engine01", true));
					this.engineSoundPitch = ENGINE_MIN_PITCH;//below 1 is bass
					foreach (int engineSoundId in this.engineSoundIds)
					{
						CCSimpleAudioEngine.SharedEngine.SetPitch(engineSoundId, this.engineSoundPitch);
					}

					Schedule(this.UpdateEngineSound, ENGINE_PITCH_CHANGE);
				}
				catch
				{
				}
			}
		}

		void UpdateEngineSound(float dt)
		{
			try
			{
				float angularVelocity = Math.Abs(Vehicle.FrontWheel.AngularVelocity);
				// Maps front wheel spin to a target pitch, e.g. 17.5 rad/s gives 0 and 35 or more
				// gives the clamped maximum 1.
				float pitchToBe = MathUtils.Clamp(angularVelocity * 2 / 35 + ENGINE_MIN_PITCH, ENGINE_MIN_PITCH, ENGINE_MAX_PITCH);//below 1 is bass

				// The pitch moves toward the target by one step per tick instead of jumping,
				// smoothing sudden throttle changes.
				if (pitchToBe != this.engineSoundPitch)
				{
					if (pitchToBe > this.engineSoundPitch)
					{
						this.engineSoundPitch += ENGINE_PITCH_CHANGE;
						if (this.engineSoundPitch > ENGINE_MAX_PITCH)
						{
							this.engineSoundPitch = ENGINE_MAX_PITCH;
						}
					}
					else
					{
						this.engineSoundPitch -= ENGINE_PITCH_CHANGE;
						if (this.engineSoundPitch < ENGINE_MIN_PITCH)
						{
							this.engineSoundPitch = ENGINE_MIN_PITCH;
						}
					}

					foreach (int engineSoundId in this.engineSoundIds)
					{
						CCSimpleAudioEngine.SharedEngine.SetPitch(engineSoundId, this.engineSoundPitch);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Combines upgraded base stats with tuning entries; each tuning code is optional and
		/// skipped when absent.
		/// </summary>
		void LoadVehicleStats(Vehicle vehicle)
		{
			//set calculate vehicle stats (vehicle base stats + upgrades)
			this.Stats = VehicleHelper.GetUpgradedVehicleStats(vehicle);

			TuningValue genTorqueDistribution = TuningHelper.GetTuningValueByCode(TuningConfig, "gen_acms");
			if (genTorqueDistribution != null)
			{
				// With a value of 20 the percent is 5, so max speed rises by 5% and both torques
				// drop by 5%.
				float acmsTorquePercent = genTorqueDistribution.Value / 4;
				this.Stats.CurrentMaxSpeed = this.Stats.CurrentMaxSpeed + (this.Stats.CurrentMaxSpeed / 100 * acmsTorquePercent);
				this.Stats.CurrentRearTorque = this.Stats.CurrentRearTorque - (this.Stats.CurrentRearTorque / 100 * acmsTorquePercent);
				this.Stats.CurrentFrontTorque = this.Stats.CurrentFrontTorque - (this.Stats.CurrentFrontTorque / 100 * acmsTorquePercent);
			}

			//torque distribution
			float rearTorqueFactor = 0.5f;
			// Without a "gen_rf" entry each wheel keeps half the combined torque; with one, the
			// rear share is the complement of the front, so the two factors always sum to 1.
			float frontTorqueFactor = 0.5f;
			TuningValue genRearFocus = TuningHelper.GetTuningValueByCode(TuningConfig, "gen_rf");
			if (genRearFocus != null)
			{
				frontTorqueFactor = ((genRearFocus.Value + 100) * 100 / 200) / 100;
				rearTorqueFactor = 1 - frontTorqueFactor;
			}
			this.Stats.CurrentRearTorque = this.Stats.CurrentRearTorque * rearTorqueFactor;
			this.Stats.CurrentFrontTorque = this.Stats.CurrentFrontTorque * frontTorqueFactor;

			//update wheel friction (both look the same for player)
			Vehicle.FrontWheel.Friction = this.Stats.CurrentWheelFriction;
			Vehicle.RearWheel.Friction = this.Stats.CurrentWheelFriction;

			//update wheel friction based on tuning
			TuningValue wheelsFF = TuningHelper.GetTuningValueByCode(TuningConfig, "wheels_ff");
			// Tuning friction is added on top of the base friction, scaled by MaxWheelFrictionVar
			// as a percentage, per wheel.
			if (wheelsFF != null)
			{
				Vehicle.FrontWheel.Friction = this.Stats.CurrentWheelFriction + (VehicleHelper.VehiclesPhysics.MaxWheelFrictionVar * wheelsFF.Value / 100.0f);
			}

			TuningValue wheelsRF = TuningHelper.GetTuningValueByCode(TuningConfig, "wheels_rf");
			if (wheelsRF != null)
			{
				Vehicle.RearWheel.Friction = this.Stats.CurrentWheelFriction + (VehicleHelper.VehiclesPhysics.MaxWheelFrictionVar * wheelsRF.Value / 100.0f);
			}
		}

		/// <summary>
		/// Refills NOS and recovers to their maxima.
		/// </summary>
		public void ResetStats()
		{
			this.Stats.CurrentNos = this.Stats.CurrentMaxNos;
			this.Stats.CurrentRecovers = this.Stats.CurrentMaxRecovers;
		}

		public CCPoint BodyPositionScaled
		{
			get
			{
				// Converts physics coordinates to node coordinates with a factor of 32, also
				// multiplied by this node's Scale.
				return new CCPoint(Vehicle.Body.Position.X * this.Scale * 32f, Vehicle.Body.Position.Y * this.Scale * 32f);
			}
		}

		public CCPoint BodyPositionUnscaled
		{
			get
			{
				return new CCPoint(Vehicle.Body.Position.X * 32f, Vehicle.Body.Position.Y * 32f);
			}
		}

		public float LinearSpeed
		{
			get
			{
				return Vehicle.Body.LinearVelocity.X;
			}
		}

		public int DisplaySpeed
		{
			get
			{
				if (Vehicle.Body != null)
				{
					// Treats X velocity as metres per second and converts to km/h; backward motion
					// shows 0. Example: 10 gives 36 km/h, or 22 in MPH after truncation.
					float result = Math.Max(0, Vehicle.Body.LinearVelocity.X / 1000 * 3600);

					if (CDContext.Settings.IsSpeedMPH == true)
					{
						//convert to MPH
						result = result * 0.621371f;
					}

					return (int)result;
				}
				else
				{
					return 0;
				}
			}
		}

		public void Update(float dt, GameControls gameControls, bool isGameStarted, bool isEndReached)
		{
			// Without a body nothing is updated, not even sprites.
			if (this.Vehicle.Body != null)
			{
				if (isGameStarted == true)
				{
					if (isEndReached == true)
					{
						if (this.slowDownFactor <= 0)
						{
							// Spread the stop over roughly half a second: at 20 units/s and dt of
							// 1/60 the decrement is about 0.67 per frame, so about 30 frames. A
							// backward-moving car uses 1 instead.
							this.slowDownFactor = this.Vehicle.Body.LinearVelocity.X / (0.5f / dt);
							if (this.slowDownFactor < 0)
							{
								this.slowDownFactor = 1;
							}
						}

						if (Vehicle.Body.LinearVelocity.X > this.slowDownFactor)
						{
							Vehicle.Body.LinearVelocity = new Vector2(Vehicle.Body.LinearVelocity.X - this.slowDownFactor, Vehicle.Body.LinearVelocity.Y);
							// Wheel spin is zeroed so the drive cannot fight the slowdown.
							Vehicle.FrontWheel.AngularVelocity = 0;
							Vehicle.RearWheel.AngularVelocity = 0;
						}
						else
						{
							Vehicle.Body.LinearVelocity = new Vector2(0, Vehicle.Body.LinearVelocity.Y);
							Vehicle.FrontWheel.AngularVelocity = 0;
							Vehicle.RearWheel.AngularVelocity = 0;
						}
					}
					else
					{
						if (isCrashed == false)
						{
							//update internal state for current speed check
							CheckFlying(dt);
							// CheckCrashed reads the isFlying value CheckFlying just set, so this
							// order matters.
							CheckCrashed(dt);

							if (isCrashed)
							{
								//raise crashed event 1 time
								if (this.VehicleCrashed != null)
								{
									// The crash block is skipped while isCrashed is true, so this
									// fires once per crash until RecoverFromCrash clears the
									// latch.
									this.VehicleCrashed();
								}
							}
						}

						// Rechecked so that on the frame a crash is found no stunts are scored and
						// no control is applied.
						if (isCrashed == false)
						{
							CheckFlips(dt);
							CheckOneWheel(dt);
							CheckMaxSpeed(dt);
							CheckLanding(dt);

							if (isFlying == true)
							{
								if (gameControls.IsBrakePressed == true)
								{
									// In the air, reversing rotation first snaps spin to a small
									// value in the new direction, then torque is added until spin
									// reaches 5 in magnitude.
									if (Vehicle.Body.AngularVelocity > 0)
									{
										Vehicle.Body.AngularVelocity = -0.5f;
									}
									else if (Vehicle.Body.AngularVelocity > -5)
									{
										Vehicle.Body.ApplyTorque(-Stats.CurrentAirTorque);
									}
								}
								else if (gameControls.IsGasPressed == true || gameControls.IsNosPressed == true)
								{
									if (Vehicle.Body.AngularVelocity < 0)
									{
										Vehicle.Body.AngularVelocity = 0.5f;
									}
									else if (Vehicle.Body.AngularVelocity < 5)
									{
										Vehicle.Body.ApplyTorque(Stats.CurrentAirTorque);
									}
								}
							}
							else
							{
								if (gameControls.IsBrakePressed == true)
								{
									// Braking above 4 forward locks the wheels; at lower speed
									// positive torque drives the car backward up to the max speed
									// in reverse.
									if (Vehicle.Body.LinearVelocity.X > 4)
									{
										Vehicle.FrontWheel.AngularVelocity = 0;
										Vehicle.RearWheel.AngularVelocity = 0;
									}
									else if (Vehicle.Body.LinearVelocity.X > -Stats.CurrentMaxSpeed)
									{
										if (Stats.CurrentRearTorque != 0)
										{
											Vehicle.RearWheel.ApplyTorque(Stats.CurrentRearTorque);
										}
										if (Stats.CurrentFrontTorque != 0)
										{
											Vehicle.FrontWheel.ApplyTorque(Stats.CurrentFrontTorque);
										}
									}
								}
								else if (boostTimeSec > 0)
								{
									if (Stats.CurrentRearTorque != 0)
									{
										Vehicle.RearWheel.ApplyTorque(-Stats.CurrentRearTorque * 2);
									}
									if (Stats.CurrentFrontTorque != 0)
									{
										Vehicle.FrontWheel.ApplyTorque(-Stats.CurrentFrontTorque * 2);
									}
									Vehicle.ShowNosEffect();
								}
								else if (gameControls.IsGasPressed == true || (gameControls.IsNosPressed == true && Stats.CurrentNos <= 0))
								{
									// Pressing gas while rolling backward faster than 4 locks the
									// wheels instead of driving.
									if (Vehicle.Body.LinearVelocity.X < -4)
									{
										Vehicle.FrontWheel.AngularVelocity = 0;
										Vehicle.RearWheel.AngularVelocity = 0;
									}
									else if (Vehicle.Body.LinearVelocity.X < Stats.CurrentMaxSpeed)
									{
										if (Stats.CurrentRearTorque != 0)
										{
											Vehicle.RearWheel.ApplyTorque(-Stats.CurrentRearTorque);
										}
										if (Stats.CurrentFrontTorque != 0)
										{
											Vehicle.FrontWheel.ApplyTorque(-Stats.CurrentFrontTorque);
										}
									}
								}
								else if (gameControls.IsNosPressed == true && Stats.CurrentNos > 0)
								{
									// Filled NOS gives 1.5 times torque up to the NOS speed cap;
									// the effect shows and fuel drains even when above the cap.
									if (Vehicle.Body.LinearVelocity.X < Stats.CurrentMaxSpeedNos)
									{
										if (Stats.CurrentRearTorque != 0)
										{
											Vehicle.RearWheel.ApplyTorque(-Stats.CurrentRearTorque * 1.5f);
										}
										if (Stats.CurrentFrontTorque != 0)
										{
											Vehicle.FrontWheel.ApplyTorque(-Stats.CurrentFrontTorque * 1.5f);
										}
									}

									Vehicle.ShowNosEffect();

									// Drains 10 units per second, clamped at 0.
									Stats.CurrentNos -= dt * 10;
									if (Stats.CurrentNos < 0)
									{
										Stats.CurrentNos = 0;
									}
								}
							}

							if (boostTimeSec > 0)
							{
								// The boost timer only runs down while the game runs and the car
								// is not crashed.
								boostTimeSec -= dt;
							}
						}
					}
				}

				// Sprites follow the physics bodies even before the game starts or after a crash.
				Vehicle.UpdateSprites();
			}
		}

		void CheckCrashed(float dt)
		{
			if (isFlying == false)
			{
				float degrees = MathF.ConvertToDegrees(Vehicle.Body.Rotation);
				// An angle of 110 to 270 degrees either way means the car is on its roof or side.
				if ((degrees > 110 && degrees < 270) || (degrees < -110 && degrees > -270))
				{
					// The timer only advances while inverted and slow; inverted but fast holds it,
					// upright resets it.
					if (Vehicle.Body.LinearVelocity.X < 2 && Vehicle.Body.LinearVelocity.Y < 2)
					{
						//did we crash or was it just a sliding corner?
						if ((Stats.CurrentRecovers > 0 && crashTimeSec > CRASH_QUICK_WAIT_SEC)
							|| crashTimeSec > CRASH_SLOW_WAIT_SEC)
						{
							//we crashed
							isCrashed = true;
						}
						else
						{
							crashTimeSec += dt;
						}
					}
				}
				else
				{
					crashTimeSec = 0;
				}
			}
			else
			{
				crashTimeSec = 0;
			}
		}

		void CheckFlying(float dt)
		{
			isFlying = false;
			if (this.Vehicle.IsBodyAwake() == true)
			{
				// Sensor flags are only refreshed while the body is awake and moving faster than
				// the minimum on some axis; otherwise all are cleared.
				if (Vehicle.Body.LinearVelocity.X > FLYING_MIN_SPEED || Vehicle.Body.LinearVelocity.X < -FLYING_MIN_SPEED
					|| Vehicle.Body.LinearVelocity.Y > FLYING_MIN_SPEED || Vehicle.Body.LinearVelocity.Y < -FLYING_MIN_SPEED)
				{
					//all sensors should count as flying
					isRearFlying = IsBodyFlying(Vehicle.RearWheel);
					isFrontFlying = IsBodyFlying(Vehicle.FrontWheel);
					isBodyFlying = IsBodyFlying(Vehicle.Body);
				}
				else
				{
					isBodyFlying = false;
					isFrontFlying = false;
					isRearFlying = false;
				}
			}
			else
			{
				isBodyFlying = false;
				isFrontFlying = false;
				isRearFlying = false;
			}

			//need a combination of 3 sensors to count as in the air
			bool checkAll = isRearFlying && isFrontFlying && isBodyFlying;
			if (checkAll == true)
			{
				// Leftover time carries over, so 3.1 seconds of continuous air raises AirTimeDone
				// at about 1.5 and 3.0 seconds with counts 1 and 2.
				airTimeSec += dt;
				if (airTimeSec > FLYING_THRESHOLD_SEC)
				{
					isFlying = true;
					if (airTimeSec > FLYING_TIME_SEC)
					{
						airTimeCounter++;
						airTimeSec -= FLYING_TIME_SEC;

						if (this.AirTimeDone != null)
						{
							this.AirTimeDone(airTimeCounter);
						}
					}
				}
			}
			else
			{
				// Any contact resets both the timer and the count.
				airTimeCounter = 0;
				airTimeSec = 0;
			}
		}

		/// <summary>
		/// Returns true unless some touching contact's other body has a first fixture in Cat1; an
		/// empty contact list counts as flying.
		/// </summary>
		bool IsBodyFlying(FarseerPhysics.Dynamics.Body body)
		{
			//find out if sensors are flying
			bool result = true;
			if (body.ContactList != null)
			{
				FarseerPhysics.Dynamics.Contacts.ContactEdge contactEdge = body.ContactList;
				while (contactEdge != null)
				{
					if (contactEdge.Contact.IsTouching == true && contactEdge.Other.FixtureList.Count > 0 && contactEdge.Other.FixtureList[0].CollisionCategories == FarseerPhysics.Dynamics.Category.Cat1)
					{
						//touching road or boundary (turn off touching the track to make the corner sensor work for flying when sliding)
						result = false;
						break;
					}

					contactEdge = contactEdge.Next;
				}
			}

			return result;
		}

		void CheckMaxSpeed(float dt)
		{
			// Holding above 92% of max speed raises MaxSpeedDone every 2 seconds with a rising
			// count; dropping below resets both.
			if (this.Vehicle.Body.LinearVelocity.X > this.Stats.CurrentMaxSpeed * 0.92)
			{
				maxSpeedTimeSec += dt;
				if (maxSpeedTimeSec > MAX_SPEED_TIME_SEC)
				{
					maxSpeedCounter++;

					// Reset to zero rather than reduced, so the excess over the interval is
					// dropped.
					maxSpeedTimeSec = 0;

					//raise event if it's time for a new multiplier
					if (this.MaxSpeedDone != null)
					{
						this.MaxSpeedDone(maxSpeedCounter);
					}
				}
			}
			else
			{
				maxSpeedCounter = 0;
				maxSpeedTimeSec = 0;
			}
		}

		void CheckFlips(float dt)
		{
			float bodyRotation = this.Vehicle.Body.Rotation;
			// Positive rotation past one full turn is reported as a back flip; rotation is then
			// wrapped by 2π so the next flip needs another full turn.
			if (bodyRotation > MathF.PI2)
			{
				if (flipTimeSec < MAX_TIME_BETWEEN_FLIPS)
				{
					flipCounter++;
				}
				else
				{
					flipCounter = 1;
				}

				this.Vehicle.Body.Rotation -= MathF.PI2;

				this.flipTimeSec = 0;

				//raise event
				if (this.FlipDone != null)
				{
					this.FlipDone(true, flipCounter);
				}
			}
			else if (bodyRotation < -MathF.PI2)
			{
				if (flipTimeSec < MAX_TIME_BETWEEN_FLIPS)
				{
					flipCounter++;
				}
				else
				{
					flipCounter = 1;
				}
				this.Vehicle.Body.Rotation += MathF.PI2;

				this.flipTimeSec = 0;

				//raise event
				if (this.FlipDone != null)
				{
					this.FlipDone(false, flipCounter);
				}
			}

			//count down timer
			if (flipTimeSec < MAX_TIME_BETWEEN_FLIPS)
			{
				flipTimeSec += dt;
			}
		}

		void CheckOneWheel(float dt)
		{
			// Exactly one wheel clear of the ground, judged by the sensor flags CheckFlying set
			// this frame.
			bool checkOneWheelMinHeight = (isRearFlying && isFrontFlying == false) || (isFrontFlying && isRearFlying == false);
			bool checkOneWheelFlat = isRearFlying && isFrontFlying;
			bool checkOneWheelMinSpeed = this.Vehicle.Body.LinearVelocity.X > ONE_WHEEL_MIN_SPEED || this.Vehicle.Body.LinearVelocity.X < -ONE_WHEEL_MIN_SPEED;

			if (checkOneWheelMinHeight == true && checkOneWheelMinSpeed == true)
			{
				oneWheelTimeSec += dt;
				oneWheelAllowedTimeSec = 0;

				if (oneWheelTimeSec > ONE_WHEEL_TIME_SEC)
				{
					oneWheelCounter++;
					oneWheelTimeSec -= ONE_WHEEL_TIME_SEC;

					//raise event
					if (this.OneWheelDone != null)
					{
						this.OneWheelDone(oneWheelCounter);
					}
				}
			}
			else if (checkOneWheelFlat == true && oneWheelTimeSec > 0)
			{
				oneWheelAllowedTimeSec += dt;

				if (oneWheelAllowedTimeSec > ONE_WHEEL_ALLOWED_FLYING_TIME_SEC)
				{
					oneWheelAllowedTimeSec = 0;
					oneWheelCounter = 0;
					oneWheelTimeSec = 0;
				}
			}
			else
			{
				oneWheelAllowedTimeSec = 0;
				oneWheelCounter = 0;
				oneWheelTimeSec = 0;
			}
		}

		void CheckLanding(float dt)
		{
			if (this.isFlying == true)
			{
				// Landing is armed after an AirTimeDone or more than 1.3 seconds in the air; the
				// landing timer restarts every airborne frame.
				if (airTimeCounter > 0 || airTimeSec > LANDING_FLYING_TIME_SEC)
				{
					//set landing flag once we have been flying, then check if not touching for GOOD_LANDING_MAX
					this.isLanding = true;
					this.landingTimeSec = 0;
				}
				else
				{
					this.isLanding = false;
				}
			}
			else if (this.isLanding == true)
			{
				//not flying, let's check if flat again

				if ((isRearFlying == true) || (isFrontFlying == true))
				{
					//still hit the bump
					landingTimeSec += dt;
				}
				else
				{
					//hit flat landing
					this.isLanding = false;

					// Both wheels down within 0.1 seconds is a good landing; within 0.07 it is
					// perfect, e.g. a gap of 0.05 seconds.
					if (this.landingTimeSec < LANDING_GOOD_MAX_TIME_SEC)
					{
						//raise event
						if (this.GoodLandingDone != null)
						{
							this.GoodLandingDone(this.landingTimeSec < LANDING_PERFECT_MAX_TIME_SEC);
						}

						this.landingTimeSec = 0;
					}
				}
			}
		}

		/// <summary>
		/// Clearing the latch lets Update resume crash checks, stunts and controls on the next
		/// frame.
		/// </summary>
		public void RecoverFromCrash()
		{
			Vehicle.RecoverFromCrash();

			isCrashed = false;
		}

		public void BoostSpeed()
		{
			// Gives 1.5 seconds of double torque, counted down in Update.
			boostTimeSec = 1.5f;
		}
	}
}
