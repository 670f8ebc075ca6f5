/*
 * Scene hosting a MainLayer. Back presses go to that layer, and it returns false when there is no
 * child or forwarding throws.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.Main
{
	public class MainScene : BaseScene
	{
        public MainScene():base(new MainLayer())
		{
		}

        public override bool BackButtonPressed ()
        {
            try {
                if (this.ChildrenCount > 0) {
                    return ((MainLayer)this.Children[0]).BackButtonPressed();
                }
            } catch { }
            return false;
        }
	}
}
