/*
 * Shows a scrollable list of past challenges fetched through an online client, together with a
 * loading panel, a no-data label, a refresh button and dialogs for errors and player details. The
 * constructor builds the UI and subscribes to the client's completion event, so the client exists
 * before OnEnter or a refresh calls LoadChallenges. LoadChallenges hides the list and starts the
 * request. The completion handler stores the shared challenges field, reloads the table and shows
 * either the list or the no-data label. The table view pulls its row count and cells from the data
 * source methods, which all read that same field. Tapping a player opens a detail dialog, and the
 * back button closes any open dialog before it leaves the screen.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Game.Items;
using System.Collections.Generic;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d.Controls;
namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryChallenges
{
    public class RaceListOnHistoryChallengesLayer : BaseTitleBarLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
    {
        #region Private Members

        /// <summary>
        /// Stays visible and animating while a request is in flight; ShowLoading and ShowItemsList
        /// toggle it.
        /// </summary>
        private ServerLoadingPanel loadingPanel;
        private CCTableView listPanel;
        private CDControlButton btnRefresh;
        private CCLabelBMFont lblNoData;

        /// <summary>
        /// The row size is set once in CreateItemsList and read by TableCellSizeForIndex and
        /// TableCellAtIndex, so it must be assigned before the table first asks for cells.
        /// </summary>
        private float listItemWidth;
        private float listItemHeight;

        /// <summary>
        /// Non-null only while an error dialog is open; its DialogClosed handler clears it, and
        /// BackButtonPressed checks it.
        /// </summary>
        private ConfirmTextDialog errorDlg;
        /// <summary>
        /// Null before the first load and after a failed load; NumberOfCellsInTableView treats null
        /// as zero rows.
        /// </summary>
        List<ListHistoryChallengesSingleResult> challenges;
        /// <summary>
        /// Non-null while a player dialog is open; this also stops a second dialog from opening on
        /// another tap.
        /// </summary>
        private PlayerDetailDialog playerDlg;
        #endregion

        #region Ctor.
        public RaceListOnHistoryChallengesLayer() : base()
        {
            CreateBackgroundStd(true);
            CreateContents();
            InitOnline();
            ScheduleUpdate();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Every entry into the layer triggers a fresh request, not only the first.
            LoadChallenges();
        }

        public override void OnBackButtonTap(object sender)
        {
            // If a dialog was open, the press only closes it and the layer stays.
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Returns true when it closed a dialog. The error dialog is checked first, so if both are
        /// open, two presses are needed.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (errorDlg != null)
            {
                errorDlg.Close(false);
                return true;
            }
            else if (playerDlg != null)
            {
                playerDlg.Close(false);
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Membership
        private MPClient mp;
        private void InitOnline()
        {
            mp = new MPClient();
            // Results arrive only through this event, so the subscription must exist before any
            // call to ListHistoryChallenges.
            mp.ListHistoryChallengesCompleted += new MPClient.ListHistoryChallengesCompletedDelegate(mp_ListHistoryChallengesCompleted);
        }
        #endregion

        #region Create UI
        private void CreateContents()
        {
            CreateStdTitleBar(CDRes.history_title);

            CreateLoadingPanel();
            CreateItemsList();
        }

        /// <summary>
        /// ShowLoading hides the list, the label and the refresh button before the request starts,
        /// which stops a second refresh while one is pending.
        /// </summary>
        private void LoadChallenges()
        {
            try
            {
                ShowLoading();
                mp.ListHistoryChallenges();
            }
            catch (System.Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }
        private void CreateLoadingPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            // The panel is 90% by 60% of the window, centred. On an 800x480 window it is 720x288,
            // positioned at (400,240).
            float loadPanelWidth = winSize.Width / 100f * 90f;
            float loadPanelHeigth = winSize.Height / 100f * 60f;
            loadingPanel = new ServerLoadingPanel(loadPanelWidth, loadPanelHeigth, null);
            loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            loadingPanel.Position = new CCPoint(winSize.Width / 2f, winSize.Height / 2f);
            AddChild(loadingPanel);
        }

        private void EnableLoading(bool enabled)
        {
            if (enabled)
            {
                loadingPanel.Visible = true;
                loadingPanel.StartLoading();
            }
            else
            {
                loadingPanel.StopLoading();
                loadingPanel.Visible = false;
            }
        }

        private void CreateItemsList()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            // The table takes 82% of the width and 64% of the height, with its bottom at 18%. The
            // x position leaves a 6% right margin: at width 800 the table is 656 wide and x is 800
            // - 656 - 48 = 96.
            float itemsListWidth = winSize.Width / 100 * 82;
            float itemsListHeight = winSize.Height / 100f * 64f;
            float itemsListYpos = winSize.Height / 100f * 18f;
            float itemsListXpos = (winSize.Width - itemsListWidth - winSize.Width / 100f * 6f);

            listItemWidth = itemsListWidth;
            // Each row is 40% of the list height. At height 480 the list is 307.2 and a row is
            // 122.88, so about two and a half rows show at once.
            listItemHeight = itemsListHeight / 100f * 40f;

            listPanel = new CCTableView(this, new CCSize(itemsListWidth, itemsListHeight));
            listPanel.Direction = CCScrollViewDirection.Vertical;
            listPanel.Delegate = this;
            listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
            listPanel.Position = new CCPoint(itemsListXpos, itemsListYpos);
            listPanel.TouchPriority = -1;
            // Z-order -1 draws the table beneath the other children, such as the loading panel,
            // the label and the dialogs.
            AddChild(listPanel, -1);

            //no data lbl
            itemsListWidth = winSize.Width / 100 * 80;
            lblNoData = new CCLabelBMFontFit(CDRes.history_nodata, "fonts/std-text-font-export.fnt", itemsListWidth, itemsListHeight);
            lblNoData.AnchorPoint = new CCPoint(0.5f, 0.5f);
            lblNoData.Position = winSize.Center;
            lblNoData.Visible = false;
            AddChild(lblNoData);

            //refresh
            float btnDim = winSize.Height / 100f * 16f;
            itemsListXpos = winSize.Width / 100f * 1f + btnDim / 2;
            itemsListYpos = winSize.Height / 100f * 1f + btnDim / 2;
            btnRefresh = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_retry"), btnDim, btnDim, itemsListXpos, itemsListYpos, " ");
            btnRefresh.OnButtonTap += new CCButtonTapDelegate(btnRefresh_OnButtonTap);
            AddChild(btnRefresh);
        }

        void btnRefresh_OnButtonTap(object sender)
        {
            LoadChallenges();
        }

        /// <summary>
        /// When enabled, exactly one of the list and the no-data label shows, depending on whether
        /// challenges is non-empty. When disabled, both hide. The refresh button follows the flag
        /// in both its visibility and its enabled state.
        /// </summary>
        private void EnableItemsList(bool enabled)
        {
            if (enabled)
            {
                if (challenges != null && challenges.Count > 0)
                {
                    listPanel.Visible = true;
                    lblNoData.Visible = false;
                }
                else
                {
                    listPanel.Visible = false;
                    lblNoData.Visible = true;
                }
            }
            else
            {
                listPanel.Visible = false;
                lblNoData.Visible = false;
            }
            btnRefresh.Visible = btnRefresh.Enabled = enabled;
        }
        #endregion

        #region Apply Data
        private void ShowLoading()
        {
            EnableLoading(true);
            EnableItemsList(false);
        }

        private void ShowItemsList()
        {
            EnableLoading(false);
            EnableItemsList(true);
        }
        #endregion

        #region Online
        /// <summary>
        /// A cancelled result changes nothing. On error the list is cleared, so the no-data label
        /// shows under the error dialog. ReloadData runs before ShowItemsList so the table already
        /// reflects the new count when it becomes visible.
        /// </summary>
        void mp_ListHistoryChallengesCompleted(ListHistoryChallengesResult result)
        {
            try
            {
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        challenges = result.Challenges;
                    }
                    else
                    {
                        challenges = null;
                        ShowErrorMessage(result.ErrorMessage);
                    }
                    listPanel.ReloadData();
                    ShowItemsList();
                }
            }
            catch (System.Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }
        #endregion

        #region ICCTableViewDataSource
        /// <summary>
        /// These delegate callbacks have empty bodies because the interfaces require them; row taps
        /// are handled by each item's own buttons.
        /// </summary>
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
        public void TableCellTouched(CCTableView table, CCTableViewCell cell)
        {
        }
        /// <summary>
        /// Every row has the same size, whatever its index.
        /// </summary>
        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            return new CCSize(listItemWidth, listItemHeight);
        }
        /// <summary>
        /// A new cell gets a holder node that wraps the item. A recycled cell reuses that holder at
        /// Children[0] and replaces its item with one built for idx. Both branches put the item's
        /// left edge at x = 0 and its middle at half the row height, because the item's content
        /// size equals the row size. Indexing challenges[idx] relies on NumberOfCellsInTableView
        /// returning challenges.Count.
        /// </summary>
        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            CCTableViewCell cell = table.DequeueCell();

            if (cell == null)
            {
                cell = new CCTableViewCell();

                CCNode cellNode = new CCNode();
                cellNode.ContentSize = new CCSize(listItemWidth, listItemHeight);
                cellNode.Position = new CCPoint(0, listItemHeight / 2f);
                cellNode.AnchorPoint = new CCPoint(0, 0.5f);

                RaceOnChallengesHistoryListItem item = new RaceOnChallengesHistoryListItem(challenges[idx], listItemWidth, listItemHeight);
                item.Position = new CCPoint(listItemWidth / 2f, listItemHeight / 2f);
                item.AnchorPoint = new CCPoint(0.5f, 0.5f);
                item.ItemTapped += new RaceOnChallengesHistoryListItem.ItemTappedDelegate(item_ItemTapped);
                cellNode.AddChild(item);

                cell.AddChild(cellNode);
            }
            else
            {
                CCNode cellNode = cell.Children[0];
                // Removing the previous row's item keeps a recycled cell to a single item.
                cellNode.RemoveAllChildrenWithCleanup(true);
                RaceOnChallengesHistoryListItem item = new RaceOnChallengesHistoryListItem(challenges[idx], listItemWidth, listItemHeight);
                item.Position = new CCPoint(0, listItemHeight / 2f);
                item.AnchorPoint = new CCPoint(0, 0.5f);
                item.ItemTapped += new RaceOnChallengesHistoryListItem.ItemTappedDelegate(item_ItemTapped);
                cellNode.AddChild(item);
            }
            return cell;
        }

        /// <summary>
        /// While a player dialog is open, further taps are ignored. The dialog is initialised with
        /// the tapped player id, then sized and attached.
        /// </summary>
        void item_ItemTapped(string challengePlayerId)
        {
            try
            {
                if (playerDlg == null)
                {
                    playerDlg = new PlayerDetailDialog();


                    playerDlg.InitWithChallengePlayerId(challengePlayerId);


                    playerDlg.InitDialog(85f, 80f);
                    playerDlg.DialogClosed += new System.Action<bool>(playerDlg_DialogClosed);
                    AddChild(playerDlg);
                }
            }
            catch (System.Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Clearing the reference lets the next tap open a new dialog, and stops the back button
        /// from targeting the closed one.
        /// </summary>
        void playerDlg_DialogClosed(bool obj)
        {
            playerDlg = null;
        }

        /// <summary>
        /// Returning zero when there is no data means TableCellAtIndex is never called with a null
        /// list.
        /// </summary>
        public int NumberOfCellsInTableView(CCTableView table)
        {
            if (challenges != null)
            {
                return challenges.Count;
            }
            return 0;
        }
        #endregion

        #region Error Dialog
        /// <summary>
        /// The field always holds the most recently shown error dialog.
        /// </summary>
        void ShowErrorMessage(string errorMessage)
        {
            errorDlg = new ConfirmTextDialog(errorMessage, true);
            errorDlg.InitDialog(70f, 50f);
            errorDlg.DialogClosed += new System.Action<bool>(errorDlg_DialogClosed);
            AddChild(errorDlg);
        }

        void errorDlg_DialogClosed(bool obj)
        {
            errorDlg = null;
        }
        #endregion
    }
}
