namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// A shop or tuning category: its code, title and icon image name.
	/// </summary>
	public class ItemCategory
	{
		public string Code { get; set; }

		public string Name { get; set; }

		public string IconImage { get; set; }

		public ItemCategory(string code, string name)
		{
			this.Code = code;
			this.Name = name;
		}

		public ItemCategory(string code, string name, string iconImage) : this(code, name)
		{
			this.IconImage = iconImage;
		}
	}
}
