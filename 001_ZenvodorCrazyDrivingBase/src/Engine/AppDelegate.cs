/*
 * Starts the Cocos2D application. The constructor registers this instance as the shared
 * application and sets up the display for landscape. On launch it picks a design resolution from
 * the screen's aspect ratio, fixes the frame rate and runs the loading scene. The director is
 * paused when the app goes to the background and resumed when it returns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Loading;

namespace Zenvodor.CrazyDrivingBase.Engine
{
	public class AppDelegate : CCApplication
	{
		public AppDelegate (Game game, GraphicsDeviceManager graphics) 
			: base(game, graphics)
		{
			CCApplication.s_pSharedApplication = this;
			// Both landscape directions are allowed, so the device can be turned either way.
			CCDrawManager.InitializeDisplay(game, graphics, DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight); 
			graphics.PreferMultiSampling = false;
		}

		public override bool ApplicationDidFinishLaunching()
		{
			CCDirector pDirector = CCDirector.SharedDirector;
			pDirector.SetOpenGlView();

			// The float cast avoids integer division. A 1024x768 screen (ratio about 1.33) gets
			// the 800x480 design size, while 1280x800 (ratio 1.6) keeps its own size. Both use
			// fixed height.
			if ((float)GraphicsDevice.Viewport.Width / GraphicsDevice.Viewport.Height < 1.5f)
			{
				CCDrawManager.SetDesignResolutionSize(800, 480, CCResolutionPolicy.FixedHeight);
			}
			else
			{
				CCDrawManager.SetDesignResolutionSize(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, CCResolutionPolicy.FixedHeight);
			}

			pDirector.DisplayStats = false;
			// 1.0 / 30 targets 30 frames per second.
			pDirector.AnimationInterval = 1.0 / 30;

			BaseScene pScene = new LoadingScene();
			pDirector.RunWithScene(pScene);

			return true;
		}

		public override void ApplicationDidEnterBackground()
		{
			CCDirector.SharedDirector.Pause();
		}

		public override void ApplicationWillEnterForeground()
		{
			CCDirector.SharedDirector.Resume();
		}
	}
}
