/*
 * Scene hosting a PaintShopLayer. Back presses go to the layer, which consumes them only while a
 * colour is being edited; otherwise it returns false.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.PaintShop
{
	public class PaintShopScene : BaseScene
	{
		public PaintShopScene():base(new PaintShopLayer())
		{
			
		}

        public override bool BackButtonPressed()
        {
            try {
                if (this.ChildrenCount > 0) {
                    return ((PaintShopLayer)this.Children[0]).BackButtonPressed();
                }
            } catch { }
            return false;
        }
	}
}
