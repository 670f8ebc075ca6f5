/*
 * Shows the decals shop by wrapping a DecalsShopLayer in a scene, and forwards the back-button
 * press to that layer.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.DecalsShop
{
    public class DecalsShopScene : BaseScene
    {
        public DecalsShopScene() : base(new DecalsShopLayer()) { }

        public override bool BackButtonPressed()
        {
            try
            {
                // Any exception is swallowed, including a failed cast when the first child is not
                // a DecalsShopLayer, so those cases return false like an empty scene.
                if (ChildrenCount > 0)
                    return ((DecalsShopLayer)Children[0]).BackButtonPressed();
            }
            catch { }

            return false;
        }
    }
}
