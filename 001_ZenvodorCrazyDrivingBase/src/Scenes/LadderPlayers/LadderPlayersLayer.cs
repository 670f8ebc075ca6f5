/*
 * Shows the ladder ranking screen: a centered loading panel while the MPClient request runs, then
 * a panel with a header row, the current player's row and a scrolling table of the other players.
 * The constructor builds both panels, hooks the completion event and starts the request.
 * mp_LadderPlayersCompleted then either fills the panel through LoadPlayerPanel or opens an error
 * dialog. The layer is its own table data source and delegate, reading the players list that
 * LoadPlayerPanel stores, and each row's tap opens a player detail dialog. The two dialog fields
 * are set while a dialog is open and cleared by its close handler, and the back button checks
 * them.
 */
namespace Zenvodor.CrazyDrivingBase.Scenes.LadderPlayers
{
	using System;
	using System.Collections.Generic;
	using Zenvodor.CrazyDrivingBase.Common;
	using Zenvodor.CrazyDrivingBase.Online;
	using Zenvodor.CrazyDrivingBase.Online.Entity;
	using Cocos2D;
	using Zenvodor.CrazyDrivingBase.Scenes.Common;
	using Zenvodor.CrazyDrivingBase.Res.Strings;
	using Zenvodor.CrazyDrivingBase.Scenes.Game.Items;
	
	public class LadderPlayersLayer: BaseTitleBarLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		#region Variables
		
		private ServerLoadingPanel loadingPanel;
		private CCNode playerPanel;
		private CCTableView listPanel;
		private float listItemWidth;
		private float listItemHeight;
		/// <summary>
		/// Six column widths filled once in CreatePlayerPanel and shared by the header row, the
		/// my-player row and every table row, so their columns line up.
		/// </summary>
		private float[] columnsWidths;
		private float columnsMarginX;
		private float itemMarginY;
		private ConfirmTextDialog errorDlg;
		private PlayerDetailDialog playerDlg;
		/// <summary>
		/// Rows for the table, null until the first successful result; NumberOfCellsInTableView
		/// treats null as zero rows.
		/// </summary>
		private List<LadderPlayersSingleResult> players;
		private MPClient mp;
		
		#endregion
		
		#region Constructor
		
		public LadderPlayersLayer(): base()
		{
			CreateBackgroundStd(true);
			CreateContents();
			
			// InitOnline must run before LoadPlayers because LoadPlayers calls mp, and
			// CreateContents must run before it because ShowLoading toggles both panels.
			InitOnline();
			
			LoadPlayers();
			
			this.ScheduleUpdate();
		}

		#endregion
		
		#region Public methods
		
		public override void OnBackButtonTap (object sender)
		{
			// The tap falls through to the base back action only when no dialog was open.
			if (!this.BackButtonPressed())
				base.OnBackButtonTap (sender);
		}
		
		/// <summary>
		/// Closes the error dialog first, otherwise the player dialog, and returns true when one
		/// was closed so the caller skips its own back action; the DialogClosed handlers below
		/// clear these fields.
		/// </summary>
		public bool BackButtonPressed()
		{
			if (errorDlg != null)
			{
				errorDlg.Close(false);
				return true;
			}
			
			if (playerDlg != null)
			{
				playerDlg.Close(false);
				return true;
			}
			
			return false;
		}
		
		#endregion
		
		#region Private methods
		
		private void InitOnline()
		{
			mp = new MPClient();
			mp.LadderPlayersCompleted += new Zenvodor.CrazyDrivingBase.Online.MPClient.LadderPlayersCompletedDelegate(mp_LadderPlayersCompleted);
		}
		
		private void CreateContents()
		{
			this.CreateStdTitleBar(CDRes.ladders_title);
			
			this.CreateLoadingPanel();
			this.CreatePlayerPanel();
		}
		
		private void CreateLoadingPanel()
		{
			float width;
			float height;
			CCSize size = CCDirector.SharedDirector.WinSize;
			
			// The panel is 90% by 60% of the window and centered; on an 800x480 window that is
			// 720x288 at (400, 240).
			width = size.Width / 100 * 90;
			height = size.Height / 100 * 60;
			
			this.loadingPanel = new ServerLoadingPanel(width, height, null);
			this.loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
			this.loadingPanel.Position = new CCPoint(size.Width / 2, size.Height / 2);
			
			this.AddChild(this.loadingPanel);
		}
		
		private void EnableLoading(bool enabled)
		{
			if (enabled)
			{
				this.loadingPanel.Visible = true;
				this.loadingPanel.StartLoading();
			}
			else
			{
				this.loadingPanel.StopLoading();
				this.loadingPanel.Visible = false;
			}
		}
		
		private void CreatePlayerPanel()
		{
			float panelWidth;
			float panelHeight;
			float panelX;
			float panelY;
			CCSize size = CCDirector.SharedDirector.WinSize;
			
			// The panel takes 94% by 64% of the window, offset 3% of the width from the left and
			// 18% of the height from the bottom.
			panelWidth = size.Width / 100 * 94;
			panelHeight = size.Height / 100 * 64;
			panelY = size.Height / 100 * 18;
			panelX = size.Width / 100 * 3;
			
			this.itemMarginY = panelHeight / 100 * 3;
			this.columnsMarginX = panelWidth / 100 * 3;
			// Six columns leave five gaps, so the gaps come off the width first. With a 752-wide
			// panel the margin is 22.56 and contentWidth is 752 - 112.8 = 639.2. The percentages
			// below sum to 100, so the columns plus the gaps fill the panel width.
			float contentWidth = panelWidth - this.columnsMarginX * 5;
			float itemHeight = panelHeight / 100 * 12;
			
			this.columnsWidths = new float[6];
			this.columnsWidths[0] = contentWidth / 100 * 9;
			this.columnsWidths[1] = contentWidth / 100 * 40;
			this.columnsWidths[2] = contentWidth / 100 * 19;
			this.columnsWidths[3] = contentWidth / 100 * 12;
			this.columnsWidths[4] = contentWidth / 100 * 12;
			this.columnsWidths[5] = contentWidth / 100 * 8;
			
			this.listItemWidth = panelWidth;
			// A row is 12% of the panel height plus a 3% gap, 15% in all. The table's cell size
			// and the fixed rows all use this value.
			this.listItemHeight = itemHeight + this.itemMarginY;
			
			this.playerPanel = new CCNode();
			this.playerPanel.ContentSize = new CCSize(panelWidth, panelHeight);
			this.playerPanel.Position = new CCPoint(panelX, panelY);
			// The z-order of -1 keeps the panel behind the loading panel and behind the dialogs
			// added later.
			this.AddChild(this.playerPanel, -1);
		}
		
		private void LoadPlayerPanel(LadderPlayersResult result)
		{
			float itemY = 0;
			float itemX = 0;
			
			// Clearing the panel keeps a repeated result from stacking a second table and a second
			// set of fixed rows on top of the first.
			this.playerPanel.RemoveAllChildrenWithCleanup(true);
			itemY = -this.listItemHeight;
			
			//-- Players --//
			
			float height = this.playerPanel.ContentSize.Height - this.listItemHeight * 2;
			// The table is two rows shorter than the panel and sits one row below the panel
			// origin, which leaves the top of the panel for the header and my-player rows.
			this.listPanel = new CCTableView(this, new CCSize(this.playerPanel.ContentSize.Width, height));
			this.listPanel.Direction = CCScrollViewDirection.Vertical;
			this.listPanel.Delegate = this;
			this.listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
			this.listPanel.Position = new CCPoint(itemX, itemY);
			
			this.playerPanel.AddChild(this.listPanel);
			
			//-- Headers --/
			
			itemY = this.playerPanel.ContentSize.Height;
			// The header row gets no player data; LadderPlayersListItem draws header captions and
			// no background for it.
			LadderPlayersListItem itemHeader = new LadderPlayersListItem(null, this.listItemWidth, this.listItemHeight, this.columnsWidths, this.columnsMarginX, true, false);
			itemHeader.AnchorPoint = new CCPoint(0, 1);
			itemHeader.Position = new CCPoint(itemX, itemY);
			
			this.playerPanel.AddChild(itemHeader);
			
			//-- MyPlayer --//
			
			itemY = itemY - this.listItemHeight;
			
			// The current player's row is built from result.MyPlayer and uses the highlighted
			// background and font.
			LadderPlayersListItem itemMyPlayer = new LadderPlayersListItem(result.MyPlayer, this.listItemWidth, this.listItemHeight, this.columnsWidths, this.columnsMarginX, false, true);
			itemMyPlayer.AnchorPoint = new CCPoint(0, 1);
			itemMyPlayer.Position = new CCPoint(itemX, itemY);
			
			itemMyPlayer.ItemTapped += new Zenvodor.CrazyDrivingBase.Scenes.LadderPlayers.LadderPlayersListItem.ItemTappedDelegate(playerItem_ItemTapped);
			
			this.playerPanel.AddChild(itemMyPlayer);
			//-- Players List ---/

			this.players = result.Players;
			
			// players must be assigned before ReloadData, because the reload calls
			// NumberOfCellsInTableView and TableCellAtIndex, which both read it.
			this.listPanel.ReloadData();
			
			this.ShowPlayerPanel();
		}
		
		private void EnablePlayerPanel(bool enabled)
		{
			this.playerPanel.Visible = enabled;
		}
		
		#endregion
		
		#region UI methods
		
		private void ShowLoading()
		{
			this.EnableLoading(true);
			this.EnablePlayerPanel(false);
		}
		
		private void ShowPlayerPanel()
		{
			this.EnableLoading(false);
			this.EnablePlayerPanel(true);
		}
		
		#endregion
		
		#region Data loading
		
		private void LoadPlayers()
		{
			try
			{
				this.ShowLoading();
				
				this.mp.LadderPlayers();
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}
		
		#endregion
		
		#region Online
		
		void mp_LadderPlayersCompleted (LadderPlayersResult result)
		{
			try
			{
				// A cancelled result leaves the loading panel showing and changes nothing else.
				if (!result.IsCancelled)
				{
					if (!result.HasError)
					{
						this.LoadPlayerPanel(result);
					}
					else
					{
						this.ShowErrorMessage(result.ErrorMessage);
						// On error the player panel is shown anyway. On a first load it has no
						// children yet, so only the error dialog appears over it.
						this.ShowPlayerPanel();
					}
				}
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}
		
		#endregion
		
		#region ICCTableViewDataSource methods
		
		public void TableCellHighlight (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellUnhighlight (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellWillRecycle (CCTableView table, CCTableViewCell cell)
		{
		}
		
		#endregion
		
		#region ICCScrollViewDelegate methods
		
		public void ScrollViewDidScroll (CCScrollView view)
		{
		}

		public void ScrollViewDidZoom (CCScrollView view)
		{
		}
		
		#endregion
		
		#region ICCTableViewDelegate methods
		
		public void TableCellTouched (CCTableView table, CCTableViewCell cell)
		{
		}
		
		public CCSize TableCellSizeForIndex (CCTableView table, int idx)
		{
			// Every cell has the same size, which matches the fixed rows above the table.
			return new CCSize(this.listItemWidth, this.listItemHeight);
		}
		
		public CCTableViewCell TableCellAtIndex (CCTableView table, int idx)
		{
			// A new cell gets a wrapper node plus the item. A recycled cell keeps the wrapper it
			// was given when it was created, so only its item is replaced.
			CCTableViewCell cell = table.DequeueCell();
			
			if (cell == null)
			{
				cell = new CCTableViewCell();
				
				CCNode itemParent = new CCNode();
				itemParent.Position = new CCPoint(0, this.listItemHeight / 2);
				itemParent.AnchorPoint = new CCPoint(0, 0.5f);
				
				LadderPlayersListItem item = new LadderPlayersListItem(this.players[idx], this.listItemWidth, this.listItemHeight, this.columnsWidths, this.columnsMarginX, false, false);
				item.AnchorPoint = new CCPoint(0, 0);
				item.Position = new CCPoint(0, this.listItemHeight / 2);
				
				item.ItemTapped += new Zenvodor.CrazyDrivingBase.Scenes.LadderPlayers.LadderPlayersListItem.ItemTappedDelegate(playerItem_ItemTapped);
				
				itemParent.AddChild(item);
				
				cell.AddChild(itemParent);
			}
			else
			{
				CCNode itemParent = cell.Children[0];
				// The old item is removed with cleanup and a fresh one is built for idx, so the
				// recycled cell never shows the player it held before.
				itemParent.RemoveAllChildrenWithCleanup(true);
				
				LadderPlayersListItem item = new LadderPlayersListItem(this.players[idx], this.listItemWidth, this.listItemHeight, this.columnsWidths, this.columnsMarginX, false, false);
				item.AnchorPoint = new CCPoint(0, 0);
				item.Position = new CCPoint(0, this.listItemHeight / 2);
				
				item.ItemTapped += new Zenvodor.CrazyDrivingBase.Scenes.LadderPlayers.LadderPlayersListItem.ItemTappedDelegate(playerItem_ItemTapped);
				
				itemParent.AddChild(item);
			}
			
			return cell;
		}
		
		public int NumberOfCellsInTableView (CCTableView table)
		{
			if (this.players != null)
				return this.players.Count;
			
			return 0;
		}

		#endregion
		
		#region Player item events handling
		
		private void playerItem_ItemTapped (LadderPlayersSingleResult item)
		{
			try
			{
				// Taps during a scene transition are ignored. The dialog is kept in playerDlg so
				// the back button can close it.
				if (!this.IsInTransition)
				{
					this.playerDlg = new PlayerDetailDialog();
					this.playerDlg.InitWithPlayerName(item.PlayerName);
					
					this.playerDlg.InitDialog(85, 80);
					this.playerDlg.DialogClosed += new Action<bool>(playerDlg_DialogClosed);
					this.AddChild(this.playerDlg);
				}
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}
		
		void playerDlg_DialogClosed (bool result)
		{
			playerDlg = null;
		}
		
		#endregion
		
		#region Error dlg events handling
		
		/// <summary>
		/// The dialog is kept in errorDlg so BackButtonPressed closes it before anything else.
		/// </summary>
		private void ShowErrorMessage(string errorMessage)
		{
			this.errorDlg = new ConfirmTextDialog(errorMessage, true);
			this.errorDlg.InitDialog(70, 50);
				
			this.errorDlg.DialogClosed += new Action<bool>(errorDlg_DialogClosed);
			this.AddChild(this.errorDlg);
		}

		void errorDlg_DialogClosed (bool obj)
		{
			this.errorDlg = null;
		}
		
		#endregion
	}
}
