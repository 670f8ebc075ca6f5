/*
 * Shows the player's tournament history as a vertical scrolling list. The constructor builds the
 * title bar, loading panel and table, then starts the list request with the loading panel shown.
 * The completion handler stores the tournaments, reloads the table and swaps the loading panel for
 * either the list or a no-data label. The layer serves as the table's data source and delegate,
 * building one list item per row, and opens a player-detail dialog when a winner is tapped. Open
 * dialogs are kept in fields so the back button closes them first.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Scenes.Game.Items;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryTournaments
{
public class RaceListOnHistoryTournamentsLayer : BaseTitleBarLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate {
	private ServerLoadingPanel loadingPanel;
	
	private CCTableView listPanel;
	private CCLabelBMFont lblNoData;
	
	private float listItemWidth;
	private float listItemHeight;
	
	private ConfirmTextDialog errorDlg;
	
	/// <summary>
	/// Rows shown by the table; null before the first response arrives and after a failed one.
	/// </summary>
	private List<ListHistoryTournamentsSingleResult> tournaments;
	
	private PlayerDetailDialog playerDlg;
	
	private MPClient mp;
	
	/// <summary>
	/// CreateContents must come first because ShowLoading touches the loading panel and the table,
	/// and InitOnline must precede LoadTournaments, which calls into mp.
	/// </summary>
	public RaceListOnHistoryTournamentsLayer() {
		this.CreateBackgroundStd(true);
		
		this.CreateContents();
		
		this.InitOnline();
		this.LoadTournaments();
		
		this.ScheduleUpdate();
	}
	
	public override void OnBackButtonTap(object sender) {
		if (!this.BackButtonPressed()) {
			base.OnBackButtonTap(sender);
		}
	}
	
	/// <summary>
	/// Closes the error dialog if one is open, otherwise the player dialog, and returns true when a
	/// dialog was closed so that the layer is not left. Each dialog's closed handler clears its
	/// field.
	/// </summary>
	public bool BackButtonPressed() {
		if (this.errorDlg != null) {
			this.errorDlg.Close(false);
			return true;
		}
		if (this.playerDlg != null) {
			this.playerDlg.Close(false);
			return true;
		}
		
		return false;
	}
	
	private void InitOnline() {
		this.mp = new MPClient();
		this.mp.ListHistoryTournamentsCompleted += mp_ListHistoryTournamentsCompleted;
	}
	
	private void CreateContents() {
		this.CreateStdTitleBar(CDRes.tour_history_title);
		
		this.CreateLoadingPanel();
		
		this.CreateItemsList();
	}
	
	/// <summary>
	/// An exception while starting the request goes to the common error handler, and nothing here
	/// hides the loading panel again.
	/// </summary>
	private void LoadTournaments() {
		try {
			this.ShowLoading();
			this.mp.ListHistoryTournaments();
		} catch (Exception ex) {
			CDHelper.HandleCommonError(ex, this);
		}
	}
	
	private void CreateLoadingPanel() {
		CCSize ws = CCDirector.SharedDirector.WinSize;
		
		// The panel is 90% of the window width and 60% of its height, centred. On an 800x480
		// window it is 720x288.
		this.loadingPanel = new ServerLoadingPanel(ws.Width / 100 * 90, ws.Height / 100 * 60, null);
		this.loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
		this.loadingPanel.Position = new CCPoint(ws.Width / 2, ws.Height / 2);
		this.AddChild(this.loadingPanel);
	}
	
	private void EnableLoading(bool enabled) {
		if (enabled) {
			this.loadingPanel.Visible = true;
			this.loadingPanel.StartLoading();
		} else {
			this.loadingPanel.StopLoading();
			this.loadingPanel.Visible = false;
		}
	}
	
	/// <summary>
	/// The table covers 84% of the window width and 64% of its height, sits 18% up from the bottom
	/// and is centred horizontally. Each row is as wide as the table and 54% of the window high. On
	/// a 480-high window the table is 307.2 high and a row is 259.2, so one full row shows at a
	/// time.
	/// </summary>
	private void CreateItemsList() {
		CCSize ws = CCDirector.SharedDirector.WinSize;
		
		float listPanelWidth = ws.Width / 100 * 84;
		float listPanelHeight = ws.Height / 100 * 64;
		
		float listPanelBottom = ws.Height / 100 * 18;
		float listPanelLeft = ws.Width / 2 - listPanelWidth / 2;
		
		this.listItemWidth = listPanelWidth;
		this.listItemHeight = ws.Height / 100 * 54;
		
		this.listPanel = new CCTableView(this, new CCSize(listPanelWidth, listPanelHeight));
		this.listPanel.Direction = CCScrollViewDirection.Vertical;
		this.listPanel.Delegate = this;
		this.listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
		this.listPanel.Position = new CCPoint(listPanelLeft, listPanelBottom);
		
		// Z-order -1 keeps the table behind the loading panel and the dialogs added later.
		this.AddChild(this.listPanel, -1);
		
		float nodataWidth = ws.Width / 100 * 80;
		this.lblNoData = new CCLabelBMFontFit(CDRes.tour_history_nodata, "fonts/std-text-font-export.fnt", nodataWidth, listPanelHeight);
		this.lblNoData.AnchorPoint = new CCPoint(0.5f, 0.5f);
		this.lblNoData.Position = ws.Center;
		this.lblNoData.Visible = false;
		this.AddChild(this.lblNoData);
	}
	
	/// <summary>
	/// When enabled, shows the table only if there is at least one tournament, and the no-data
	/// label otherwise. When disabled, hides both, which is the state while loading.
	/// </summary>
	private void EnableItemsList(bool enabled) {
		if (enabled) {
			if (this.tournaments != null && this.tournaments.Count > 0) {
				this.listPanel.Visible = true;
				this.lblNoData.Visible = false;
			} else {
				this.listPanel.Visible = false;
				this.lblNoData.Visible = true;
			}
		} else {
			this.listPanel.Visible = false;
			this.lblNoData.Visible = false;
		}
	}
	
	private void ShowLoading() {
		this.EnableLoading(true);
		this.EnableItemsList(false);
	}
	
	private void ShowItemsList() {
		this.EnableLoading(false);
		this.EnableItemsList(true);
	}

    /// <summary>
    /// A cancelled result is ignored entirely, leaving the loading panel up. On error the list is
    /// cleared and an error dialog opens. The table is still reloaded, so it reports zero rows and
    /// the no-data label appears behind the dialog.
    /// </summary>
    void mp_ListHistoryTournamentsCompleted(ListHistoryTournamentsResult result)
    {
		try {
            if (!result.IsCancelled) {
				if (!result.HasError) {
					this.tournaments = result.Tournaments;
				} else {
					this.tournaments = null;
					this.ShowErrorMessage(result.ErrorMessage);
				}

				this.listPanel.ReloadData();
                this.ShowItemsList();
			}
		} catch (Exception ex) {
			CDHelper.HandleCommonError(ex, this);
		}
	}
	
	/// <summary>
	/// These table and scroll delegate callbacks are required by the interfaces; no behaviour is
	/// attached to them.
	/// </summary>
	public void TableCellHighlight(CCTableView table, CCTableViewCell cell) {
	}
	
	public void TableCellUnhighlight(CCTableView table, CCTableViewCell cell) {
	}
	
	public void TableCellWillRecycle(CCTableView table, CCTableViewCell cell) {
	}
	
	public void ScrollViewDidScroll(CCScrollView view) {
	}
	
	public void ScrollViewDidZoom(CCScrollView view) {
	}
	
	public void TableCellTouched(CCTableView table, CCTableViewCell cell) {
	}
	
	/// <summary>
	/// Every row has the same size, set in CreateItemsList.
	/// </summary>
	public CCSize TableCellSizeForIndex(CCTableView table, int idx) {
		return new CCSize(this.listItemWidth, this.listItemHeight);
	}
	
	/// <summary>
	/// A dequeued cell keeps its wrapper node, which is emptied and given a fresh item for idx. A
	/// new cell gets a new wrapper holding the item. In both branches the item's bottom-left corner
	/// lands at the wrapper's origin; only the anchor used to place it differs. Each new item gets
	/// its own ItemTapped subscription.
	/// </summary>
	public CCTableViewCell TableCellAtIndex(CCTableView table, int idx) {
		CCTableViewCell cell = table.DequeueCell();
		
		if (cell == null) {
			cell = new CCTableViewCell();

            CCNode cellNode = new CCNode();
            cellNode.ContentSize = new CCSize(this.listItemWidth, this.listItemHeight);
            cellNode.Position = new CCPoint(0, this.listItemHeight / 2);
            cellNode.AnchorPoint = new CCPoint(0, 0.5f);

            RaceOnTournamentsHistoryListItem item = new RaceOnTournamentsHistoryListItem(this.tournaments[idx], this.listItemWidth, this.listItemHeight);
			item.Position = new CCPoint(this.listItemWidth / 2, this.listItemHeight / 2);
			item.AnchorPoint = new CCPoint(0.5f, 0.5f);
			
			item.ItemTapped += item_ItemTapped;
			
            cellNode.AddChild(item);
            cell.AddChild(cellNode);
		} else {
			// Relies on the reused cell's first child being the wrapper node created in the branch
			// above.
			CCNode cellNode = cell.Children[0];
			cellNode.RemoveAllChildrenWithCleanup(true);
			
            RaceOnTournamentsHistoryListItem item = new RaceOnTournamentsHistoryListItem(this.tournaments[idx], this.listItemWidth, this.listItemHeight);
			item.Position = new CCPoint(0, this.listItemHeight / 2);
			item.AnchorPoint = new CCPoint(0, 0.5f);
			
			item.ItemTapped += item_ItemTapped;
			
			cellNode.AddChild(item);
		}
		
		return cell;
	}
	
	/// <summary>
	/// Only one player dialog is open at a time. Taps are ignored while a dialog is open, until its
	/// DialogClosed handler clears the field.
	/// </summary>
	private void item_ItemTapped(string tournamentPlayerId) {
		try {
			if (this.playerDlg == null) {
				this.playerDlg = new PlayerDetailDialog();
                this.playerDlg.InitWithTournamentPlayerId(tournamentPlayerId);

				this.playerDlg.InitDialog(85, 80);
				
				this.playerDlg.DialogClosed += playerDlg_DialogClosed;
				this.AddChild(this.playerDlg);
			}
		} catch (Exception ex) {
			CDHelper.HandleCommonError(ex, this);
		}
	}
	
	void playerDlg_DialogClosed(bool obj) {
		this.playerDlg = null;
	}
	
	/// <summary>
	/// Returns zero before any load and after a failed one, so TableCellAtIndex is never asked for
	/// a row that does not exist.
	/// </summary>
	public int NumberOfCellsInTableView(CCTableView table) {
		if (this.tournaments != null) {
			return this.tournaments.Count;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Each call creates a new dialog and stores it in errorDlg, the field that BackButtonPressed
	/// closes.
	/// </summary>
	private void ShowErrorMessage(string errorMessage) {
		this.errorDlg = new ConfirmTextDialog(errorMessage, true);
		this.errorDlg.InitDialog(70, 50);
		this.errorDlg.DialogClosed += errorDlg_DialogClosed;
		this.AddChild(this.errorDlg);
	}
	void errorDlg_DialogClosed(bool obj) {
		this.errorDlg = null;
	}
}
}
