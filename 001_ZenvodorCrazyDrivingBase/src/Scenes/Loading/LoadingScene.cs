/*
 * Wraps a new LoadingLayer as the scene's content and asks it about back presses. It returns false
 * when there is no child or the cast fails.
 */
namespace Zenvodor.CrazyDrivingBase.Scenes.Loading
{
	using Zenvodor.CrazyDrivingBase.Scenes.Common;
	using Cocos2D;

	public class LoadingScene: BaseScene
	{
		
		public LoadingScene () : base(new LoadingLayer())
		{
		}
		
		public override bool BackButtonPressed ()
		{
			try
			{
				if (this.ChildrenCount > 0)
				{
					return ((LoadingLayer)this.Children[0]).BackButtonPressed();
				}
			}
			catch
			{
			}
			return false;
		}
	}
}
