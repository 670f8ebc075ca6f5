/*
 * Gives scene layers protected shortcuts that forward button creation to UIHelper unchanged, so
 * subclasses can build square or fixed-size buttons without naming UIHelper. A public method does
 * the same for sound effects.
 */
using Cocos2D;
using CocosDenshion;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.IAP;
using Zenvodor.Common.Cocos2d.Controls;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Services.Game;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
    public class BaseLayer : CCLayer
    {
        #region Control Creating Methods

        protected CDControlButton CreateSquareSizeButton(string bgSprite, float wh, float x, float y)
        {
            return UIHelper.CreateSquareSizeButton(bgSprite, wh, x, y);
        }

        protected CDControlButton CreateFixedSizeButton(string bgSprite, float w, float h, float x, float y, string text)
        {
            return UIHelper.CreateFixedSizeButton(bgSprite, w, h, x, y, text);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Public, unlike the creation helpers, so code outside the layer hierarchy can play
        /// effects through any layer instance.
        /// </summary>
        public void PlayEffect(string effectFile)
        {
            UIHelper.PlayEffect(effectFile);
        }

        #endregion
    }
}
