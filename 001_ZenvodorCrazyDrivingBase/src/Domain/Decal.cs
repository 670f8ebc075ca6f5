using System.Xml.Serialization;
using Cocos2D;

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// A vinyl sticker. In the catalogue and among the owned decals UniqueId equals Code; every
	/// decal applied to a car is a copy with its own UniqueId, placed and coloured on the car.
	/// </summary>
	public class Decal : PurchasableItem
	{
		#region Properties

		public string UniqueId { get; set; }

		/// <summary>
		///   image names are rebuilt from the code by DecalHelper.RestoreDecal
		/// </summary>
		[XmlIgnore]
		public string ShopImageName { get; set; }

		[XmlIgnore]
		public string CarShowImageName { get; set; }

		[XmlIgnore]
		public string CarGameImageName { get; set; }

		public float PosXPct { get; set; }

		public float PosYPct { get; set; }

		public float WidthPct { get; set; }

		public float HeightPct { get; set; }

		public float Rotation { get; set; }

		public byte Opacity { get; set; }

		public CCColor3B Color { get; set; }

		#endregion

		#region Equality

		/// <summary>
		/// Same code, and the same copy: two applied copies of one decal stay apart.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is Decal && base.Equals(obj) && ((Decal)obj).UniqueId == this.UniqueId;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion
	}
}
