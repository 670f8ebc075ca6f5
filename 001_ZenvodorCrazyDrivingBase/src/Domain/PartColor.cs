using Cocos2D;

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// Colour of one painted part of a car ("body", "glass", "rims").
	/// </summary>
	public class PartColor
	{
		public string Code { get; set; }

		public CCColor3B Color { get; set; }

		public PartColor()
		{
		}

		public PartColor(string code, CCColor3B color)
		{
			this.Code = code;
			this.Color = color;
		}
	}
}
