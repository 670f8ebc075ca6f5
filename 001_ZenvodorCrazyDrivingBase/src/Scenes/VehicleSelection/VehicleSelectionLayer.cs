/*
 * Vehicle-selection screen that shows one vehicle at a time in a sliding panel, lists that
 * vehicle's tuning configurations in a table on the right, and starts a game with both. The
 * constructor first fills allowedVehicles, which may reset the stored selected vehicle, then
 * builds configs from CDContext.SelectedVehicle, so that order must stay. Flicks and
 * ScrollVehicles move currentItemIdx, save the new vehicle code, rebuild configs and animate the
 * vehicle panel. Table touches move the single IsSelected flag in configs, apply the config to the
 * vehicle and save its id. The start button passes the current vehicle and selectedConfig to
 * CDGameContext and navigates to GameScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Microsoft.Xna.Framework.Input.Touch;
using Zenvodor.CrazyDrivingBase.Scenes.Game;
using Zenvodor.CrazyDrivingBase.Online.Entity;


namespace Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection
{
	public class VehicleSelectionLayer : BasePhysicsVehicleLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		/// <summary>
		/// The incoming vehicle slides in over 0.6 s with an exponential ease-out, and the outgoing
		/// one slides out over 0.4 s.
		/// </summary>
		const float SCROLL_TIME_SEC_IN = 0.6f;
		const float SCROLL_TIME_SEC_OUT = 0.4f;

		/// <summary>
		/// Holds the vehicle node; the whole panel is moved when scrolling, and its children are
		/// cleared and rebuilt for each vehicle.
		/// </summary>
		CCNodeRGBA vehiclesPanel;
		CCTableView confListPanel;
		TuningConfiguration selectedConfig;
		/// <summary>
		/// Row 0 is always the default tuning, and the rest follow SelectedVehicle.TuningConfigs;
		/// after LoadConfigs or a touch, exactly one item has IsSelected set.
		/// </summary>
		List<TuningConfigItem> configs;
		/// <summary>
		/// Measured lazily when the first new cell is built; a zero width means it has not been
		/// measured yet.
		/// </summary>
		CCSize configTextSize;
		float confItemWidth;
		float confItemHeight;

		/// <summary>
		/// Index into allowedVehicles; ScrollVehicles wraps it at both ends.
		/// </summary>
		int currentItemIdx;
		List<Domain.Vehicle> allowedVehicles;

		public VehicleSelectionLayer()
		{
			this.CreateBackgroundStd(false);
			this.CreateStdTitleBar(CDRes.vsel_title);

			// Setup vehicles:
			this.LoadAllowedVehicles();

			// With no allowed vehicle, configs and the panels are never created, and the gesture
			// handler's count check keeps scrolling off.
			if(allowedVehicles != null && allowedVehicles.Count > 0)
			{
				// Setup tunings:
				this.LoadConfigs();

				// Create contents:
				this.CreateContents();
			}

		}

		public override void OnEnter()
		{
			base.OnEnter();
			try
			{
				// Only flicks are enabled while this layer is on screen; OnExit turns
				// gestures off and unsubscribes so the shared application event does not keep this
				// layer alive.
				TouchPanel.EnabledGestures = GestureType.Flick;
				CCApplication.SharedApplication.OnGesture += SharedApplication_OnGesture;
			}
			catch
			{ }

		}

		public override void OnExit()
		{
			base.OnExit();
			try
			{
				TouchPanel.EnabledGestures = GestureType.None;
				CCApplication.SharedApplication.OnGesture -= SharedApplication_OnGesture;
			}
			catch
			{ }
		}

		private void LoadAllowedVehicles()
		{
			if(CDGameContext.CurrentChallenge != null 
				&& CDGameContext.CurrentChallenge.IsTournament)
			{
				// Load Vehicles filtered by class/level limits:
				var tournament = (OnlineTournament)CDGameContext.CurrentChallenge;
				allowedVehicles = new List<Vehicle>();
				foreach(var v in CDContext.GameStats.AvailableVehicles)
				{
					// An empty or "*" class means any class, and a level of zero or less means any
					// level. For example, class "B" with level 3 keeps only class-B vehicles at
					// level 3.
					if(String.IsNullOrEmpty(tournament.AllowedVehicleClass) 
						|| tournament.AllowedVehicleClass == "*" || v.VehicleClass == tournament.AllowedVehicleClass)
					{
						if(tournament.AllowedVehicleLevel <= 0 || v.Level == tournament.AllowedVehicleLevel)
						{
							allowedVehicles.Add(v);
						}
					}
				}
			}
			else
			{
				// All vehicles:
				this.allowedVehicles = CDContext.GameStats.AvailableVehicles;
			}

			// Select current:
			bool found = false;
			// Finds the stored selected vehicle in the allowed list by Code.
			for(int i = 0; i < allowedVehicles.Count; i++)
			{
				if(CDContext.SelectedVehicle.Code == allowedVehicles[i].Code)
				{
					currentItemIdx = i;
					found = true;
					break;
				}
			}

			// When the stored vehicle was filtered out (for example by the tournament class), the
			// first allowed vehicle's code becomes the stored selection.
			if(!found && allowedVehicles.Count > 0)
			{
				// Force re-setup:
				currentItemIdx = 0;
				CDContext.SetSelectedVehicleCode(allowedVehicles[0].Code);
			}
		}

		private void LoadConfigs()
		{
			// A fresh list is built on every call, so no selection flag survives from a previous
			// vehicle.
			this.configs = new List<TuningConfigItem>();

			// First one = "Default" tuning:
			var tuningDef = TuningHelper.GetTuningConfig(null);
			// The default entry comes from TuningHelper with a null argument and gets the fixed id
			// "0", which a saved preference can also match.
			tuningDef.Name = CDRes.tuning_default_name;
			tuningDef.UniqueId = "0";
			this.configs.Add(new TuningConfigItem(tuningDef));

			// Now actual configs:
			var list = CDContext.SelectedVehicle.TuningConfigs;
			foreach(var conf in list)
			{
				this.configs.Add(new TuningConfigItem(conf));
			}

			// Select it:
			var foundConfig = false;
			if(!String.IsNullOrEmpty(CDContext.UserPrefs.SelectedTuningConfigId))
			{
				var first = this.configs.Where(x => x.Config.UniqueId == CDContext.UserPrefs.SelectedTuningConfigId).FirstOrDefault();
				if(first != null)
				{
					first.IsSelected = true;
					this.selectedConfig = first.Config;
					foundConfig = true;
				}
			}
			// A saved id that matches none of this vehicle's configs falls back to the default
			// row.
			if(!foundConfig)
			{
				this.configs[0].IsSelected = true; // Selects "Default"
				this.selectedConfig = this.configs[0].Config;
			}
		}

		private void CreateContents()
		{
			// * VEHICLES PANEL
			this.CreateVehiclePanel();

			// * TUNING LIST
			this.CreateConfigsListPanel();

			// Set vheicle tuning:
			this.vehicle.SetTuningConfig(this.selectedConfig);
		}


		private void CreateVehiclePanel()
		{

			CCSize winSize = CCDirector.SharedDirector.WinSize;

			// Vehicle (must show even during scroll):
			//
			vehiclesPanel = new CCNodeRGBA();
			// CreateVehicle replaces this at once, placing the panel one screen width to the right
			// and sliding it to the origin.
			vehiclesPanel.Position = new CCPoint(0, winSize.Height);

			AddChild(vehiclesPanel);
			CreateVehicle(true);

			// Defaults:
			var panel = new CCNode();
			panel.ContentSize = winSize;
			panel.Position = new CCPoint(0,0);


			// * BUTTON: Start Game
			//
			float btnPlayWidth = winSize.Width / 100 * 40;
			float btnPlayHeight = (winSize.Height / 100 * 16);
			float btnPlayPosX = winSize.Width / 100 * 30;
			float btnPlayPosY = (winSize.Height / 100 * 30) - btnPlayHeight / 2;
			var btnStart = CreateFixedSizeButton(
				UIHelper.CI("controls/std_button_green"), 
				btnPlayWidth, btnPlayHeight, 
				btnPlayPosX, btnPlayPosY, 
				CDRes.vsel_start);
			btnStart.OnButtonTap += btnStartGame_OnButtonTap;
			panel.AddChild(btnStart);

			base.AddChild(panel);
		}


		void btnStartGame_OnButtonTap(object sender)
		{
			try
			{
				// Prepare game & Navigate to GameScene:
				if(!this.IsInTransition)
				{
					CDGameContext.PrepareNewGame(CDContext.SelectedVehicle, selectedConfig);

					GameScene gameScene = new GameScene();
					this.NavigateTo(gameScene, false);
				}

			}
			catch(Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		void btnScrollLeft_OnButtonTap(object sender)
		{
			this.ScrollVehicles(false);
		}

		void btnScrollRight_OnButtonTap(object sender)
		{
			this.ScrollVehicles(true);
		}

		void SharedApplication_OnGesture(CCGesture gs)
		{
			try
			{
				if(!this.IsInTransition && allowedVehicles != null && allowedVehicles.Count > 0)
				{
					GestureType gt = gs.GestureType;
					if(gt == GestureType.Flick)
					{
						// One swipe is one flick, so it moves one vehicle. Only flicks that move more
						// sideways than up or down count; flicking left (negative X) moves to the next
						// vehicle.
						if(Math.Abs(gs.Delta.Y) < Math.Abs(gs.Delta.X))
						{
							if(gs.Delta.X < 0f)
							{
								this.ScrollVehicles(true);
							}
							else
							{
								this.ScrollVehicles(false);
							}

						}
					}
				}
			}
			catch(Exception ex)
			{
				CCLog.Log("Error on gestures: " + ex);
			}
		}

		protected void ClearVehicle()
		{
			vehiclesPanel.RemoveAllChildrenWithCleanup(true);
		}

		/// <summary>
		/// Takes an object because CCCallFuncO passes its single argument as object; the value must
		/// be a bool.
		/// </summary>
		protected void CreateVehicle(object objScrollLeft)
		{
			bool scrollLeft = (bool)objScrollLeft;

			base.CreateVehicle(vehiclesPanel, true);

			// Move vehicle from left
			CCSize winSize = CCDirector.SharedDirector.WinSize;
			// With scrollLeft true the vehicle starts one screen width to the right (x = 800 on an
			// 800-wide window), otherwise one width to the left, and then eases to the origin.
			vehiclesPanel.Position = new CCPoint((scrollLeft ? 1 : -1) * winSize.Width, 0);
			var moveIn = new CCMoveTo(SCROLL_TIME_SEC_IN, new CCPoint(0f, 0f));
			var moveInAction = new CCEaseExponentialOut(moveIn);
			vehiclesPanel.RunAction(moveInAction);

		}

		/// <summary>
		/// With fewer than two vehicles nothing happens. The index wraps: with 3 vehicles, 2 + 1
		/// becomes 0 and 0 - 1 becomes 2. The selection and config list change at once, while the
		/// old vehicle is still sliding out.
		/// </summary>
		void ScrollVehicles(bool scrollLeft)
		{
			try
			{
				if(allowedVehicles.Count > 1)
				{
					// Increment/Decrement
					currentItemIdx += scrollLeft ? 1 : -1;
					if(currentItemIdx < 0) currentItemIdx = allowedVehicles.Count - 1;
					if(currentItemIdx >= allowedVehicles.Count) currentItemIdx = 0;

					// Save:
					CDContext.SetSelectedVehicleCode(allowedVehicles[currentItemIdx].Code);

					// Update configs:
					LoadConfigs();
					confListPanel.ReloadData();

					// Move current out, remove 
					var winSize = CCDirector.SharedDirector.WinSize;
					// The old vehicle leaves on the side opposite the one the new vehicle enters
					// from.
					var mooveOut = new CCMoveTo(SCROLL_TIME_SEC_OUT, new CCPoint((scrollLeft ? -1 : 1) * winSize.Width, 0f));
					var removeOut = new CCCallFunc(ClearVehicle);
					var addNew = new CCCallFuncO(CreateVehicle, scrollLeft);


					// Clearing must finish before the new vehicle is created, so the panel never
					// holds two vehicles; both steps wait for the slide-out to end.
					var sequ = new CCSequence(mooveOut, removeOut, addNew);
					vehiclesPanel.RunAction(sequ);

				}
			}
			catch(Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		void CreateConfigsListPanel()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			// On an 800x480 window the list is 280 wide and 307.2 high, at y 86.4 and x 800 - 280
			// - 24 = 496, leaving a 3% right margin.
			float listWidth = winSize.Width / 100 * 35;
			float listHeight = winSize.Height / 100 * 64;
			float listPosY = winSize.Height / 100 * 18;

			float listPosX = winSize.Width - listWidth - winSize.Width / 100 * 3; // to the right

			// Get dims of one item:
			var sample = new CCSprite(UIHelper.CI("controls/list_item_bg01"));
			// The sample is scaled so that its width matches the list width; the row size is read
			// in pixels from the scaled sprite, so rows fill the list and keep the image's aspect
			// ratio.
			sample.Scale =  listWidth / sample.ContentSize.Width;
			confItemWidth = sample.ContentSizeInPixels.Width;
			confItemHeight = sample.ContentSizeInPixels.Height;


			// List for configuration selection
			confListPanel = new CCTableView(this, new CCSize(listWidth, listHeight));
			confListPanel.Direction = CCScrollViewDirection.Vertical;
			confListPanel.Delegate = this;
			confListPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
			confListPanel.Position = new CCPoint(listPosX, listPosY);
			// A z-order of -1 draws the list behind children added at the default order.
			this.AddChild(confListPanel, -1);

			confListPanel.ReloadData();
		}


		#region ICCTableViewDelegate

		public void TableCellHighlight(CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellUnhighlight(CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellWillRecycle(CCTableView table, CCTableViewCell cell)
		{
		}

		public void ScrollViewDidScroll(CCScrollView view)
		{
		}

		public void ScrollViewDidZoom(CCScrollView view)
		{
		}

		#endregion

		#region ICCTableViewDataSource

		public CCSize TableCellSizeForIndex(CCTableView table, int idx)
		{
			return new CCSize(confItemWidth, confItemHeight);
		}

		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
		{
			// A new cell is built in full. A recycled cell only gets its tag, background and text
			// updated. The tag carries the row index that TableCellTouched reads.
			var cell = table.DequeueCell();
			var conf = configs[idx];

			if(cell == null)
			{

                cell = new CCTableViewCell();
                cell.Tag = idx;

				var itemNode = new CCNode();
				itemNode.Position = new CCPoint(confItemWidth / 2, confItemHeight  / 2);

				// Item bgr
				//
				string spriteName = "controls/" + (conf.IsSelected ? "list_item_bg_sel" : "list_item_bg01");
				var itemBg = new CCSprite(UIHelper.CI(spriteName));
				itemBg.Scale = confItemWidth / itemBg.ContentSize.Width;
				// Tags 150 and 200 are how the recycle branch finds the background and the label
				// again.
				itemBg.Tag = 150;
				itemNode.AddChild(itemBg);

				// Text
				//
				if(configTextSize.Width == 0)
				{
					configTextSize = GetConfigTextSize();
				}
				var tx = new CCLabelBMFont(conf.Config.Name, "fonts/std-main-font-export.fnt");
				var h = confItemHeight / 100 * 85;
				var w = confItemWidth / 100 * 90;
				// Scaling against the fixed sample keeps every name at the same scale. For a
				// 280x60 row and a 300x30 sample, scaleX = 252/300 = 0.84 and scaleY = 51/30 =
				// 1.7, so the scale is 0.84.
				var scaleX = w / configTextSize.Width;
				var scaleY = h / configTextSize.Height;
				tx.Scale = Math.Min(scaleX, scaleY);
				tx.Tag = 200;
				itemNode.AddChild(tx);

				cell.AddChild(itemNode);
			}
			else
			{
				// Iten index:
				//
                cell.Tag = idx;
                var itemNode = cell.Children[0];
				// Item bgr
				//
				string spriteName = "controls/" + (conf.IsSelected ? "list_item_bg_sel" : "list_item_bg01");
				var itemBg = (CCSprite)itemNode.GetChildByTag(150);
				if(spriteName != itemBg.TextureFile)
				{
					itemBg.InitWithFile(UIHelper.CI(spriteName));
				}

				// Text
				//
				var tx = (CCLabelBMFont)itemNode.GetChildByTag(200);
				tx.Text = conf.Config.Name;
			}
			
			return cell;
		}

		public void TableCellTouched(CCTableView table, CCTableViewCell cell)
		{
			try
			{
				if(!this.IsInTransition)
				{
					// Set selected:
					int idx = cell.Tag;
					// Touching the row that is already selected changes nothing.
					if(!configs[idx].IsSelected)
					{
						// Update values
						for(int i = 0; i < configs.Count; i++)
						{
							configs[i].IsSelected = false; // Reset all
						}

						configs[idx].IsSelected = true; // Set selected
						this.selectedConfig = configs[idx].Config;

						// Assign selected tuning:
						vehicle.SetTuningConfig(selectedConfig);

						// REFRESH ITEMS:
						for(int i = 0; i < configs.Count; i++)
						{
							// Rows not currently shown return null and pick up the new flag when
							// TableCellAtIndex builds them later.
							if(confListPanel.CellAtIndex(i) != null)
							{
								confListPanel.UpdateCellAtIndex(i);
							}
						}

						// Save selected:
						CDContext.SetSelectedTuningConfigId(selectedConfig.UniqueId);
					}
				}
			}
			catch(Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		CCSize GetConfigTextSize()
		{
			// A fixed 15-character sample in the list font gives the reference box that all labels
			// are scaled to.
			string sampleTxt = "AAAAAAAAAAAAAAA";
			var tx = new CCLabelBMFont(sampleTxt, "fonts/std-main-font-export.fnt");
			return tx.ContentSize;
		}

		public int NumberOfCellsInTableView(CCTableView table)
		{
			return configs.Count;
		}
		#endregion

		#region Inner classes

		/// <summary>
		/// Pairs a tuning configuration with its row's selection flag.
		/// </summary>
		public class TuningConfigItem
		{
			public TuningConfiguration Config { get; set; }
			public bool IsSelected { get; set; }

			public TuningConfigItem(TuningConfiguration config)
			{
				this.Config = config;
			}
		}

		#endregion

	}

}
