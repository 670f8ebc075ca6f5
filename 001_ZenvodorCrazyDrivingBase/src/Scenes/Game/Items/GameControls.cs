using System.Collections.Generic;
using Cocos2D;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game.Items
{
    /// <summary>
    /// The race pedals as screen zones, as the help panel describes them: brake on the left half,
    /// nitro low on the right, gas on the rest of the right half. Each touch holds the zone it is
    /// on until it lifts, so several pedals can be held at once (e.g. gas and nitro).
    /// </summary>
    public class GameControls : CCLayer
    {
        private enum Pedals
        {
            Brake,
            Gas,
            Nos
        }

        /// <summary>
        /// Nitro zone height, in percent of the screen height.
        /// </summary>
        private const float NOS_HEIGHT_PCT = 30f;

        private readonly Dictionary<int, Pedals> touches = new Dictionary<int, Pedals>();
        private bool isEnabled = true;

        public bool IsBrakePressed { get { return isEnabled && touches.ContainsValue(Pedals.Brake); } }
        public bool IsGasPressed { get { return isEnabled && touches.ContainsValue(Pedals.Gas); } }
        public bool IsNosPressed { get { return isEnabled && touches.ContainsValue(Pedals.Nos); } }

        public GameControls()
        {
            TouchEnabled = true;
        }

        /// <summary>
        /// Disabling drops every held touch, so nothing stays pressed after a stop or restart.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            isEnabled = enabled;
            touches.Clear();
        }

        public override void RegisterWithTouchDispatcher()
        {
            // Ahead of the game layer and without swallowing, so dialogs and panels above (lower
            // numbers) still take their touches first.
            CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, -1, false);
        }

        public override bool TouchBegan(CCTouch touch)
        {
            if (!isEnabled)
            {
                return false;
            }
            touches[touch.Id] = GetPedal(touch);
            return true;
        }

        public override void TouchMoved(CCTouch touch)
        {
            // A finger sliding between zones moves to the pedal under it.
            if (touches.ContainsKey(touch.Id))
            {
                touches[touch.Id] = GetPedal(touch);
            }
        }

        public override void TouchEnded(CCTouch touch)
        {
            touches.Remove(touch.Id);
        }

        public override void TouchCancelled(CCTouch touch)
        {
            touches.Remove(touch.Id);
        }

        private Pedals GetPedal(CCTouch touch)
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            CCPoint p = ConvertTouchToNodeSpace(touch);

            if (p.X < size.Width / 2)
            {
                return Pedals.Brake;
            }
            return p.Y < size.Height / 100 * NOS_HEIGHT_PCT ? Pedals.Nos : Pedals.Gas;
        }
    }
}
