namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// Performance of a car: the Base values come from its price class, the Current values add
	/// the upgrades and change during a race (nitro, recovers).
	/// </summary>
	public class GameVehicleStats
	{
		#region Properties

		public float BaseMaxSpeed { get; set; }

		public float BaseFrontTorque { get; set; }

		public float BaseRearTorque { get; set; }

		public float BaseMaxNos { get; set; }

		public float BaseAirTorque { get; set; }

		public float BaseWheelFriction { get; set; }

		public int BaseMaxRecovers { get; set; }

		public float CurrentMaxSpeed { get; set; }

		public float CurrentFrontTorque { get; set; }

		public float CurrentRearTorque { get; set; }

		public float CurrentMaxNos { get; set; }

		public float CurrentAirTorque { get; set; }

		public float CurrentWheelFriction { get; set; }

		public float CurrentNos { get; set; }

		public int CurrentMaxRecovers { get; set; }

		public int CurrentRecovers { get; set; }

		/// <summary>
		///   top speed while nitro is on: nitro drives the wheels with 1.5 times the torque, and
		///   lifts the top speed by the same factor
		/// </summary>
		public float CurrentMaxSpeedNos { get { return this.CurrentMaxSpeed * 1.5f; } }

		#endregion

		#region Public Methods

		/// <summary>
		/// A new stats object with the same base values and no current values.
		/// </summary>
		public GameVehicleStats CloneBaseStats()
		{
			return new GameVehicleStats
			       	{
			       		BaseMaxSpeed = this.BaseMaxSpeed,
			       		BaseFrontTorque = this.BaseFrontTorque,
			       		BaseRearTorque = this.BaseRearTorque,
			       		BaseMaxNos = this.BaseMaxNos,
			       		BaseAirTorque = this.BaseAirTorque,
			       		BaseWheelFriction = this.BaseWheelFriction,
			       		BaseMaxRecovers = this.BaseMaxRecovers
			       	};
		}

		#endregion
	}
}
