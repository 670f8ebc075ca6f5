/*
 * Shows a loading screen with a progress bar while a BackgroundWorker preloads a fixed list of
 * assets into the shared caches, then moves on to the main scene. The constructor first empties
 * the content, sprite frame and texture caches, then builds the bar and starts the worker.
 * Progress reports set the bar's percentage. On completion it waits until at least
 * MIN_SHOW_TIME_MS has passed since startTime, which CreateWorker sets, before navigating.
 */
namespace Zenvodor.CrazyDrivingBase.Scenes.Loading
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Threading;
	using Cocos2D;
	using CocosDenshion;
	using Zenvodor.CrazyDrivingBase.Scenes.Common;
	using Zenvodor.CrazyDrivingBase.Scenes.Controls;
	using Zenvodor.CrazyDrivingBase.Scenes.Main;
	using Microsoft.Xna.Framework.Content;
	
	public class LoadingLayer: BaseSceneLayer
	{
		#region Constants
		
		/// <summary>
		/// Minimum time in milliseconds the loading screen stays up, counted from CreateWorker.
		/// </summary>
		const int MIN_SHOW_TIME_MS = 2000;
		
		#endregion
		
		#region Variables
		
		private CCProgressTimer prgBar;
		private DateTime startTime;
		
		#endregion

		#region Constructor
		
		public LoadingLayer(): base()
		{
			try
			{
				// The cache purges run before anything on this screen is created. A failure in any
				// of them is ignored, so the screen still builds.
				CCContentManager.SharedContentManager.Unload();
				CCSpriteFrameCache.SharedSpriteFrameCache.RemoveSpriteFrames();
				CCTextureCache.SharedTextureCache.RemoveAllTextures();
			}
			catch
			{
			}
			
			this.CreateBackground("backgrounds/bg_loading");
			this.CreateContents();
			this.CreateWorker();
			this.ScheduleUpdate();
		}
		
		#endregion
		
		#region Public methods
		
		public bool BackButtonPressed()
		{
			// Always false, so this layer never consumes the back button while loading.
			return false;	
		}
		
		#endregion
		
		#region Private methods
		
		private void CreateContents()
		{
			float width = 0;
			float y = 0;
			
			CCSize size = CCDirector.SharedDirector.WinSize;
			
			width = size.Width * 0.6f;
			y = size.Height / 100 * 15;
			
			CCSprite prgBarHolder = new CCSprite("controls/loading-prg-holder");
			// The holder and the fill are both scaled to 60% of the window width and placed at the
			// same point 15% up the screen, so the fill lines up over the holder.
			prgBarHolder.Scale = width / prgBarHolder.ContentSize.Width;
			prgBarHolder.Position = new CCPoint(size.Width / 2, y);
			this.AddChild(prgBarHolder);
			
			CCSprite spr = new CCSprite("controls/loading-prg-fill");
			this.prgBar = new CCProgressTimer(spr);
			this.prgBar.Scale = width / this.prgBar.ContentSize.Width;
			this.prgBar.Type = CCProgressTimerType.Bar;
			// A midpoint on the left edge and a change rate of (1, 0) make the bar grow
			// horizontally from left to right as Percentage rises.
			this.prgBar.Midpoint = new CCPoint(0, 0.5f);
			this.prgBar.BarChangeRate = new CCPoint(1, 0);
			this.prgBar.Position = new CCPoint(size.Width / 2, y);
			this.AddChild(this.prgBar);
		}
		
		#endregion
		
		#region Worker methods
		
		private List<string> GetAssetsList()
		{
			List<string> assets = new List<string>();
			
			assets.Add("backgrounds/bg_dialog");
			assets.Add("backgrounds/bg_main");
			assets.Add("backgrounds/bg_opacity");
			assets.Add("backgrounds/bg_std_bottom");
			assets.Add("backgrounds/bg_std_main_center");
			assets.Add("backgrounds/bg_std_main_left");
			assets.Add("backgrounds/bg_std_top");
			
			return assets;
		}
		
		private void CreateWorker()
		{
			this.startTime = DateTime.Now;
			
			BackgroundWorker bw = new BackgroundWorker();
			bw.WorkerSupportsCancellation = true;
			bw.WorkerReportsProgress = true;
			bw.DoWork += new global::System.ComponentModel.DoWorkEventHandler(bw_DoWork);
			bw.ProgressChanged += new global::System.ComponentModel.ProgressChangedEventHandler(bw_ProgressChanged);
			bw.RunWorkerCompleted += new global::System.ComponentModel.RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			bw.RunWorkerAsync();
		}
		
		private void bw_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;
			List<string> assets = this.GetAssetsList();
			
			for (int i = 0; i < assets.Count; i++)
			{
				try
				{
					if (worker.CancellationPending)
					{
						e.Cancel = true;
						break;
					}
					else
					{
						// The loader is chosen by name: a .plist suffix loads sprite frames, a
						// sounds prefix preloads an audio effect, and anything else loads a
						// texture.
						if (assets[i].EndsWith(".plist"))
							CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFramesWithFile(assets[i]);
						else if (assets[i].StartsWith("sounds"))
							CCSimpleAudioEngine.SharedEngine.PreloadEffect(assets[i]);
						else
							CCTextureCache.SharedTextureCache.AddImage(assets[i]);
						
						// Progress counts finished assets. With 7 assets the third reports (3 *
						// 100) / 7 = 42.86, truncated to 42, and the last reports 100. An asset
						// that throws skips its report, and the loop goes on.
						worker.ReportProgress((int)(((i + 1) * 100f) / assets.Count));
					}
				}
				catch
				{
				}
			}
		}

		private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			try
			{
				// The value is clamped to 100 before it reaches the bar.
				this.prgBar.Percentage = Math.Min(100, e.ProgressPercentage);
			}
			catch
			{
			}
		}
		
		private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				DateTime now = DateTime.Now;
				
				// If loading took 1500 ms, the thread sleeps 500 ms more, so the screen shows for
				// 2000 ms in total.
				int elapsedMS = (int)((now - startTime).TotalMilliseconds);
				if (elapsedMS < MIN_SHOW_TIME_MS)
				{
					Thread.Sleep(MIN_SHOW_TIME_MS - elapsedMS);
				}
			}
			catch
			{
			}

			// Navigation happens whether or not the worker was cancelled or any asset failed.
			MainScene scene = new MainScene();
			this.NavigateTo(scene, false);
		}
		#endregion
	}
}
