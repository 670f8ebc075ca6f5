using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceMain
{
	public class RaceMainScene : BaseScene
	{
		public RaceMainScene()
			: base(new RaceMainLayer())
		{
		}

		/// <summary>
		/// Hands the back press to the layer, the first child; any failure counts as not handled.
		/// </summary>
		public override bool BackButtonPressed()
		{
			try {
				if(ChildrenCount > 0) {
					return ((RaceMainLayer)Children[0]).BackButtonPressed();
				}
			}
			catch {
			}
			return false;
		}
	}
}
