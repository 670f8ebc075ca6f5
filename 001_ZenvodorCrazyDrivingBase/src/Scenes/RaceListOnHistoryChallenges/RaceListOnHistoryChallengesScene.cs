/*
 * Wraps a RaceListOnHistoryChallengesLayer in a scene and forwards back-button presses to it.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryChallenges
{
    public class RaceListOnHistoryChallengesScene : BaseScene
    {
        public RaceListOnHistoryChallengesScene()
            : base(new RaceListOnHistoryChallengesLayer())
        {
        }

        /// <summary>
        /// Any failure, such as a first child that is not the layer, counts as not handled and
        /// returns false.
        /// </summary>
        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return ((RaceListOnHistoryChallengesLayer)Children[0]).BackButtonPressed();
                }
            }
            catch { }
            return false;
        }
    }
}
