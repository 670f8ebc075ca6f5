/*
 * Draws a Farseer world's debug geometry as a Cocos2D node, loading DebugViewXNA content at
 * construction and rendering it whenever the node draws.
 */
using Cocos2D;

using FarseerPhysics.Dynamics;

namespace Zenvodor.CrazyDrivingBase.Scenes.Common
{
	public class DebugViewFarseer : CCNode
	{
		private World _world;
		private DebugViewXNA fsDebugView;

		public DebugViewFarseer(World world)
		{
			_world = world;
			Scale = 1f;
			Init();
		}

		public override float Scale
		{
			get
			{
				return base.Scale;
			}
			set
			{
				// The stored scale is 32 times the value set, and the getter returns the stored
				// value, so setting Scale to 1 reads back as 32.
				base.Scale = value * 32;
			}
		}

		public override bool Init()
		{
			fsDebugView = new DebugViewXNA(_world);
			fsDebugView.LoadContent(CCDrawManager.GraphicsDevice, CCContentManager.SharedContentManager);

			return true;
		}

		public override void Draw()
		{
			if (fsDebugView != null)
			{
				fsDebugView.RenderDebugData();
			}
		}

		public void DrawString(string value)
		{
			fsDebugView.DrawString(20, 0, value);
		}
	}
}
