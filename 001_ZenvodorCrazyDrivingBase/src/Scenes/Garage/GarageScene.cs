/*
 * Hosts a GarageLayer and sends back-button presses to it, returning false when the layer is
 * absent or anything fails.
 */
namespace Zenvodor.CrazyDrivingBase.Scenes.Garage
{
    using Cocos2D;
    using Zenvodor.CrazyDrivingBase.Common;
    using Zenvodor.CrazyDrivingBase.Scenes.Common;

    public class GarageScene : BaseScene
    {
        public GarageScene()
            : base(new GarageLayer())
        {
        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (this.ChildrenCount > 0)
                {
                    // Assumes the first child is the GarageLayer passed to the base constructor.
                    GarageLayer garageLayer = (GarageLayer)this.Children[0];
                    return garageLayer.BackButtonPressed();
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
