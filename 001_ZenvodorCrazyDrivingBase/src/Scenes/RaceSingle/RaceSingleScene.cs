/*
 * Wraps a RaceSingleLayer in a scene and forwards the back button to it, returning false whenever
 * no layer is present or the call throws.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceSingle
{
    public class RaceSingleScene : BaseScene
    {
        #region Constructors and Destructors

        public RaceSingleScene()
            : base(new RaceSingleLayer())
        {
        }

        #endregion

        #region Methods

        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    // Assumes the first child is the layer passed to the base constructor. A
                    // failing cast falls through to false.
                    return ((RaceSingleLayer)Children[0]).BackButtonPressed();
                }
            }
            catch
            {
            }
            return false;
        }

        #endregion
    }
}
