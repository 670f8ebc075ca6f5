using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenChallenges
{
    public class RaceListOnOpenChallengesScene : BaseScene
    {
        public RaceListOnOpenChallengesScene()
            : base(new RaceListOnOpenChallengesLayer())
        {
        }

        /// <summary>
        /// Hands the back press to the layer, the first child; any failure counts as not handled.
        /// </summary>
        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return ((RaceListOnOpenChallengesLayer)Children[0]).BackButtonPressed();
                }
            }
            catch { }
            return false;
        }
    }
}
