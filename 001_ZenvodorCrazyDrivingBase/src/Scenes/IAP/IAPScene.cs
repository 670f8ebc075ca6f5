/*
 * Scene that wraps a new IAPLayer and routes the back button to that layer.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.IAP
{
    public class IAPScene : BaseScene
    {
        public IAPScene()
            : base(new IAPLayer())
        {
        }

        /// <summary>
        /// Forwards to the first child as an IAPLayer. Returns false if there are no children or if
        /// anything throws, including a failed cast.
        /// </summary>
        public override bool BackButtonPressed()
        {
            try
            {
                if (this.ChildrenCount > 0)
                {
                    return (this.Children[0] as IAPLayer).BackButtonPressed();
                }
            }
            catch { }

            return false;
        }
    }
}
