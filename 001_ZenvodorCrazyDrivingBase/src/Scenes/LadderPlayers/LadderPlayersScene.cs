/*
 * Wraps a new LadderPlayersLayer as the scene's content and forwards the back button to it. It
 * returns false when there is no child or the first child cannot be handled as that layer.
 */
namespace Zenvodor.CrazyDrivingBase.Scenes.LadderPlayers
{
	using Zenvodor.CrazyDrivingBase.Scenes.Common;
	using Cocos2D;
	
	public class LadderPlayersScene: BaseScene
	{
		#region Constructor
		
		public LadderPlayersScene(): base(new LadderPlayersLayer())
		{
		}

		#endregion
		
		#region Public methods
		
		public override bool BackButtonPressed ()
		{
			try
			{
				if (this.ChildrenCount > 0)
				{
					return ((LadderPlayersLayer)this.Children[0]).BackButtonPressed();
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
