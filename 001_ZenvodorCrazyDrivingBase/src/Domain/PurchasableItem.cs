namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// Something the player can buy with gold once they have enough points. Two items are the same
	/// item when their codes match, so freshly built catalogue entries match the saved ones.
	/// </summary>
	public class PurchasableItem
	{
		#region Properties

		public string Code { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public int GoldCost { get; set; }

		/// <summary>
		///   points the player must have to buy it; they are not spent
		/// </summary>
		public int PointsRequired { get; set; }

		#endregion

		#region Equality

		public override bool Equals(object obj)
		{
			var other = obj as PurchasableItem;
			return other != null && other.Code == this.Code;
		}

		public override int GetHashCode()
		{
			return this.Code == null ? 0 : this.Code.GetHashCode();
		}

		#endregion
	}
}
