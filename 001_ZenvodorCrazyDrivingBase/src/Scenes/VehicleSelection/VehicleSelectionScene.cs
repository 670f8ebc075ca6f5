/*
 * Wraps a new VehicleSelectionLayer in a BaseScene and adds no behaviour of its own.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection
{
	public class VehicleSelectionScene : BaseScene
	{
		public VehicleSelectionScene()
		: base(new VehicleSelectionLayer())
		{
		}
	}
}
