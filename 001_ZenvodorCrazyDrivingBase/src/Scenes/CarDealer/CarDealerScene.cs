/*
 * Wraps a CarDealerLayer as the scene's only starting child and passes back-button presses to it,
 * so an open dialog closes instead of the screen.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Game;

namespace Zenvodor.CrazyDrivingBase.Scenes.CarDealer
{
    public class CarDealerScene : BaseScene
    {
        public CarDealerScene()
            : base(new CarDealerLayer())
        {
        }

        /// <summary>
        /// A first child that is not a CarDealerLayer gives null and throws, which is swallowed and
        /// reported as not handled.
        /// </summary>
        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return (Children[0] as CarDealerLayer).BackButtonPressed();
                }
            }
            catch
            {
            }

            return false;
        }
    }

}
