using Cocos2D;

namespace Zenvodor.CrazyDrivingBase.Common
{
	public static class CDConsts
	{
		/// <summary>
		///   design size of the screens, in points
		/// </summary>
		public static readonly CCSize BaseScreenSize = new CCSize(800, 480);
	}
}
