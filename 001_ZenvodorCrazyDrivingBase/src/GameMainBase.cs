/*
 * Sets up a full-screen, fixed-step XNA game that hosts a Cocos2D application as a game component
 * and leaves ads to subclasses. The back button arrives two ways, from the application's game-pad
 * event and from polling in Update, and both go to ProcessBackClick. That method lets the running
 * BaseScene handle back first, then pops a scene or exits. On activation, pending store purchases
 * are rechecked.
 */
#region Using Directives

using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zenvodor.Common.Services.Store;
using Zenvodor.CrazyDrivingBase.Common.IFaces;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

#endregion

namespace Zenvodor.CrazyDrivingBase
{
	public abstract class GameMainBase : Microsoft.Xna.Framework.Game
	{
		#region Fields - Begin

		private GraphicsDeviceManager	graphics;
		private SpriteBatch				spriteBatch;		
		/// <summary>
		/// Static, so it is shared by every instance and reachable without one.
		/// </summary>
		public static IIAPHandler IAPHandler;

		#endregion
		#region Methods - Begin

	    /// <summary>
	    /// Subclasses supply the ad behaviour, since this base has no ad code.
	    /// </summary>
	    public abstract void SetAdsEnabled(CCScene scene, bool enabled);
	    public abstract void RemoveAds(CCScene scene, bool disableAds);
        public abstract void ShowInterstitial();
		public GameMainBase()
		{
			graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";	            
            
            graphics.IsFullScreen = true;
            graphics.PreferMultiSampling = true;

			// A tick is 100 ns, so 333333 ticks is about 33.33 ms per frame.
			TargetElapsedTime = TimeSpan.FromTicks(333333); // 30 fps
			IsFixedTimeStep = true;
			InactiveSleepTime = TimeSpan.FromSeconds(1);

			// Added to Components, so the Cocos2D application is updated and drawn by the base
			// Update and Draw calls.
			CCApplication application = new AppDelegate(this, graphics);			
			Components.Add(application);

			CCDirector.SharedDirector.GamePadEnabled = false;

			application.GamePadButtonUpdate += application_GamePadButtonUpdate;
		}

		protected override void OnActivated(object sender, EventArgs args)
		{
			base.OnActivated(sender, args);
			try
			{
				// When the running scene is a BaseScene, the recheck goes through its delayed
				// method; otherwise IAPHelper checks at once. Any exception is swallowed.
				if (StoreHelper.IsStoreEnabled)
				{
					if (CCDirector.SharedDirector != null &&
						CCDirector.SharedDirector.RunningScene != null &&
						CCDirector.SharedDirector.RunningScene is BaseScene)
					{
						BaseScene scene = (BaseScene)CCDirector.SharedDirector.RunningScene;
						scene.CheckForPendingProductsDelayed();
					}
					else
					{
						IAPHelper.CheckForPendingProducts();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void application_GamePadButtonUpdate(CCGamePadButtonStatus backButton, CCGamePadButtonStatus startButton, CCGamePadButtonStatus systemButton, CCGamePadButtonStatus aButton, CCGamePadButtonStatus bButton, CCGamePadButtonStatus xButton, CCGamePadButtonStatus yButton, CCGamePadButtonStatus leftShoulder, CCGamePadButtonStatus rightShoulder, PlayerIndex player)
		{
			if (backButton == CCGamePadButtonStatus.Pressed)
            {
				ProcessBackClick();
            }
		}

		private void ProcessBackClick()
		{
			try
			{
				// Back is ignored during a scene transition.
				if (CCDirector.SharedDirector.RunningScene != null &&
                    CCDirector.SharedDirector.RunningScene.IsTransition)
                    return;

				bool buttonRecognized = false;

				if (CCDirector.SharedDirector.RunningScene != null &&
					CCDirector.SharedDirector.RunningScene is BaseScene)
				{
					buttonRecognized = ((BaseScene)CCDirector.SharedDirector.RunningScene).BackButtonPressed();
				}

				// Only when no BaseScene handled back: pop with a 0.7 s fade if the stack allows,
				// otherwise exit the game.
				if (!buttonRecognized)
			    {
				    if (CCDirector.SharedDirector.CanPopScene)
				    {
                        CCTransitionScene transition = new CCTransitionFade(0f, new CCScene());
                        CCDirector.SharedDirector.PopScene(0.7f, transition);
                    }
                    else
                    {
                        Exit();
                    }			        
			    }
			}
			catch (Exception)
			{
			    
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
		}

		protected override void UnloadContent()
		{
			
		}

		protected override void Update(GameTime gameTime)
		{
			// Polls player one's Back button on every frame.
			if (Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
			{
				ProcessBackClick();
			}

			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			// Clears to black before the components draw.
			GraphicsDevice.Clear(Color.Black);

			base.Draw(gameTime);
		}
		#endregion
	}
}
