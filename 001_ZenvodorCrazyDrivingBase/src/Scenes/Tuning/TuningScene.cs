/*
 * Hosts a new TuningLayer and hands the back button to it, answering false when there is no child
 * or the call throws.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.Tuning
{
	public class TuningScene : BaseScene
	{
		public TuningScene()
		: base(new TuningLayer())
		{
		}

		public override bool BackButtonPressed()
		{
			try
			{
				if(this.ChildrenCount > 0)
				{
					return ((TuningLayer)Children[0]).BackButtonPressed();
				}
			}
			catch
			{ }
			return false;
		}
	}
}
