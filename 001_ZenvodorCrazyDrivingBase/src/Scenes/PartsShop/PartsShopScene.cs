/*
 * Wraps a new PartsShopLayer in a BaseScene and passes the back button on to it. No children or
 * any exception count as not handled.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.PartsShop
{
    public class PartsShopScene : BaseScene
    {
        public PartsShopScene()
            : base(new PartsShopLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
				if (ChildrenCount > 0)
				{
					PartsShopLayer layer = (PartsShopLayer)Children[0];
					return layer.BackButtonPressed();
				}
            }
            catch { }

            return false;
        }
    }
}
