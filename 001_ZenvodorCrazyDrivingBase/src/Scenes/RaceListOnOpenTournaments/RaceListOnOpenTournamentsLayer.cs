/*
 * Screen layer that lists open online tournaments and lets the player join one. On entry it shows
 * a loading panel and asks MPClient for the list. The completion handler stores the result,
 * reloads the table view, and swaps the loading panel for either the list or a no-data label. The
 * table view pulls cells through the data-source methods, and each cell wraps a
 * RaceCreateOnTournamentListItem. A tap on an item runs local affordability and vehicle checks,
 * then opens a confirm dialog whose acceptance sends a join request. Success records the
 * tournament in the game context and shows a dialog that leads to vehicle selection; other
 * outcomes show a message and mostly reload the list. The dialog fields and isJoiningTournament
 * are also the state the back button consults.
 */
using System;
using System.Collections.Generic;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection;
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenTournaments
{
    public class RaceListOnOpenTournamentsLayer: BaseTitleBarLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
    {
        ServerLoadingPanel loadingPanel;
        CCTableView listPanel;
        CCLabelBMFont lblNoData;
        
        /// <summary>
        /// Computed once in CreateItemsList, these sizes are used both for every table cell and for
        /// the item built inside it.
        /// </summary>
        float listItemWidth;
        float listItemHeight;

        /// <summary>
        /// Non-null while an error dialog is open; its close handler clears it.
        /// </summary>
        ConfirmTextDialog errorDlg;

        /// <summary>
        /// True from the join request until its completion arrives; while set, back presses are
        /// swallowed.
        /// </summary>
        bool isJoiningTournament = false;
        /// <summary>
        /// Set when a tap passes both checks, and read again when the confirm dialog closes and
        /// when the join result arrives.
        /// </summary>
        OnlineTournament selectedTournament;

        /// <summary>
        /// Null before the first load completes and after a failed load. In both cases the table
        /// reports zero cells.
        /// </summary>
        List<OnlineTournament> tournaments;
        ConfirmTextDialog confirmDlg;        

        MPClient mp;

        /// <summary>
        /// The title bar, loading panel and list are created before the online client, and loading
        /// itself waits for OnEnter. Because of this, the list is refetched each time the layer is
        /// entered.
        /// </summary>
        public RaceListOnOpenTournamentsLayer()
        {
            CreateBackgroundStd(true);
            CreateContents();
            InitOnline();
            ScheduleUpdate();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            LoadTournaments();
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Returns true when the back press is consumed. An open error dialog is closed first,
        /// otherwise an open confirm dialog, and while a join is pending the press is simply
        /// ignored.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (errorDlg != null)
            {
                errorDlg.Close(false);
                return true;
            }
            if (confirmDlg != null)
            {
                confirmDlg.Close(false);
                return true;
            }
            if (isJoiningTournament)
            {
                return true;
            }
            return false;
        }

        private void InitOnline()
        {
            mp = new MPClient();
            // Both completion handlers run on this layer and drive all list and join state
            // changes.
            mp.ListOpenTournamentsCompleted += mp_ListOpenTournamentsCompleted;
            mp.JoinTournamentCompleted += mp_JoinTournamentCompleted;
        }

        private void CreateContents()
        {
            CreateStdTitleBar(Res.Strings.CDRes.opentour_title);
            CreateLoadingPanel();
            CreateItemsList();
        }

        private void CreateLoadingPanel()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            // The loading panel covers 90% × 60% of the window and is centred on it.
            loadingPanel = new ServerLoadingPanel(size.Width / 100 * 90, size.Height / 100 * 60, null);
            loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            loadingPanel.Position = new CCPoint(size.Width / 2, size.Height / 2);
            AddChild(loadingPanel);
        }

        private void EnableLoading(bool enabled)
        {
            if (enabled)
            {
                //show
                loadingPanel.Visible = true;
                loadingPanel.StartLoading();
            }
            else
            {
                //hide
                loadingPanel.StopLoading();
                loadingPanel.Visible = false;
            }
        }

        private void CreateItemsList()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            float itemWidth = size.Width / 100 * 80;
            float itemHeight = size.Height / 100 * 64;
            // For a 600-high window, each cell is 264 + 7.92 = 271.92 high. The scroll view is 384
            // high with its bottom at 108, and it is 80% of the window wide, centred horizontally.
            float listItemHeightPercent = size.Height / 100 * 44;
            float listY = size.Height / 100 * 18;
            float listX = size.Width / 2 - itemWidth / 2;
            float scissorTop = listItemHeightPercent / 100 * 3;

            listItemWidth = itemWidth;
            listItemHeight = listItemHeightPercent + scissorTop;

            listPanel = new CCTableView(this, new CCSize(itemWidth, itemHeight));
            listPanel.Direction = CCScrollViewDirection.CCScrollViewDirectionVertical;
            listPanel.Delegate = this;
            listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.CCTableViewFillTopDown;
            listPanel.Position = new CCPoint(listX, listY);
            // The list is added at z-order -1, behind the title bar and dialogs.
            AddChild(listPanel, -1);

            itemWidth = size.Width / 100 * 80;
            lblNoData = new CCLabelBMFontFit(CDHelper.FormatForPanel(Res.Strings.CDRes.opentour_no_data), "fonts/std-text-font-export.fnt", itemWidth, itemHeight);
            lblNoData.AnchorPoint = new CCPoint(0.5f, 0.5f);
            lblNoData.Position = size.Center;
            lblNoData.Visible = false;
            AddChild(lblNoData);
        }

        private void EnableItemsList(bool enabled)
        {
            if (enabled)
            {
                // When enabled with a null or empty list, the no-data label replaces the table.
                if (tournaments != null && tournaments.Count > 0)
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
        }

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

        private void LoadTournaments()
        {
            try
            {
                ShowLoading();
                mp.ListOpenTournaments();
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
        }

        private void mp_ListOpenTournamentsCompleted(ListOpenTournamentsResult result)
        {
            try
            {
                // A cancelled result leaves the list, the loading panel and the stored tournaments
                // unchanged.
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        tournaments = result.Tournaments;
                    }
                    else
                    {
                        // After an error the list is cleared, so the no-data label shows behind
                        // the error dialog.
                        tournaments = null;
                        ShowErrorMessage(result.ErrorMessage);
                    }

                    // ReloadData runs after tournaments is replaced, so NumberOfCellsInTableView
                    // and TableCellAtIndex read the new list.
                    listPanel.ReloadData();
                    ShowItemsList();                    
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
        }

        #region Item Panel Source


        /*
          * We need to respond to the following callbacks
         * TableCellHighlight and TableCellUnhighlight
         * TableCellWillRecycle
         */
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
        /*
         * This currently does nothing
         */
        public void TableCellTouched(CCTableView table, CCTableViewCell cell)
        {
        }

        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            return new CCSize(listItemWidth, listItemHeight);
        }

        /// <summary>
        /// Each cell holds one plain container node as its first child, anchored left-middle at
        /// half the cell height. On reuse, that container's old item is removed and a new item is
        /// built for idx, so cell contents never carry over between rows.
        /// </summary>
        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            CCTableViewCell cell = table.DequeueCell();
            if (cell == null)
            {
                cell = new CCTableViewCell();
                CCNode itemPanel = new CCNode();
                itemPanel.Position = new CCPoint(0, listItemHeight / 2);
                itemPanel.AnchorPoint = new CCPoint(0, 0.5f);

                CreateItemPanelItems(itemPanel, idx);

                cell.AddChild(itemPanel);
            }
            else
            {
                CCNode itemPanel = cell.Children[0];
                itemPanel.RemoveAllChildrenWithCleanup(true);

                CreateItemPanelItems(itemPanel, idx);
            }
            return cell;
        }

        private void CreateItemPanelItems(CCNode itemPanel, int idx)
        {
            try
            {
                float x = 0;
                float y = 0;

                // Each item handler is attached to a freshly built item, and old items are removed
                // with their container's children. An index or data error is passed to the common
                // error handler instead of escaping the table view.
                var item = new RaceCreateOnTournamentListItem(tournaments[idx], listItemWidth, listItemHeight);
                item.Position = new CCPoint(x, y);
                item.ItemTapped += item_ItemTapped;
                itemPanel.AddChild(item);

            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
        }

        public int NumberOfCellsInTableView(CCTableView table)
        {
            if (tournaments != null)
                return tournaments.Count;
            else
                return 0;
        }

        #endregion

        void item_ItemTapped(OnlineTournament item)
        {
            try
            {
                // Taps are ignored during a scene transition, and while the list is hidden for
                // loading or because there is no data.
                if (!IsInTransition && listPanel.Visible)
                {
                    // Affordability is checked before vehicle requirements, so a player who fails
                    // both sees only the amounts message.
                    if (CheckTournamentAmountRequirements(item))
                    {
                        if (CheckTournamentRequirements(item))
                        {
                            selectedTournament = item;
                            confirmDlg = new ConfirmTextDialog(Res.Strings.CDRes.opentour_join_confirm);
                            confirmDlg.InitDialog(80, 55);
                            confirmDlg.DialogClosed += confirmJoinDlg_DialogClosed;
                            AddChild(confirmDlg);
                        }
                        else
                        {
                            ShowToastMessage(Res.Strings.CDRes.opentour_err_no_class_level);
                        }
                    }
                    else
                    {
                        ShowToastMessage(Res.Strings.CDRes.opentour_err_no_amounts);
                    }                    
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
        }

        /// <summary>
        /// A vehicle class of null, empty or "*" means any class, and a level of 0 or below means
        /// any level. One owned vehicle must satisfy both, as vehicle selection filters.
        /// </summary>
        private bool CheckTournamentRequirements(OnlineTournament tournament)
        {
            if (!string.IsNullOrEmpty(tournament.AllowedVehicleClass) && tournament.AllowedVehicleClass != "*")
            {
                var found = false;
                foreach (var v in CDContext.GameStats.AvailableVehicles)
                {
                    if (v.VehicleClass == tournament.AllowedVehicleClass && (tournament.AllowedVehicleLevel <= 0 || v.Level == tournament.AllowedVehicleLevel))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            // When a class is set, the first loop has already required the level on a matching
            // vehicle. This loop is what enforces the level when no class restriction applies.
            if (tournament.AllowedVehicleLevel > 0)
            {
                var found = false;
                foreach (var v in CDContext.GameStats.AvailableVehicles)
                {
                    if (v.Level == tournament.AllowedVehicleLevel)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        private bool CheckTournamentAmountRequirements(OnlineTournament tournament)
        {
            // Both the points price and the gold price must be covered, whichever price type the
            // tournament uses. A price of 0 always passes.
            if (CDContext.UserStats.CurrentPoints >= tournament.PointsPrice &&
                CDContext.UserStats.CurrentGold >= tournament.GoldPrice)
            {
                return true;
            }
            return false;
        }

        void confirmJoinDlg_DialogClosed(bool result)
        {
            try
            {
                if (!IsInTransition)
                {
                    // A declined dialog or a transition sends nothing; in every case the finally
                    // block drops the dialog reference.
                    if (result && selectedTournament != null)
                    {
                        ShowLoading();
                        mp.JoinTournament(selectedTournament);
                        // The flag is raised after the request is sent, and
                        // mp_JoinTournamentCompleted lowers it.
                        isJoiningTournament = true;
                    }
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            finally
            {
                confirmDlg = null;
            }
        }

        void mp_JoinTournamentCompleted(JoinTournamentResult result)
        {
            // The flag is cleared before anything else, so the back button works again even if the
            // rest of the handler throws.
            isJoiningTournament = false;
            var reloadList = true;

            try
            {
                // Cancellation, a transition, a server error, expiry and any exception all leave
                // reloadList true, so the finally block refetches the list.
                if (!IsInTransition && !result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        if (!result.IsExpired)
                        {
                            if (!result.IsPlayingOtherTournament)
                            {

                                // The server-assigned ids are written into the selected tournament
                                // before it is stored in CDContext and set as the current
                                // challenge.
                                selectedTournament.TournamentId = result.TournamentId;
                                selectedTournament.MyTournamentPlayerId = result.TournamentPlayerId;
                                CDContext.BuyOnlineTournament(selectedTournament);
                                CDGameContext.SetCurrentChallenge(selectedTournament);
                                MPContext.IsLoginRequested = true;

                                // While this accepted dialog is open, confirmDlg is non-null, so a
                                // back press closes it instead of leaving the screen.
                                confirmDlg = new ConfirmTextDialog(Res.Strings.CDRes.opentour_accepted, true);
                                confirmDlg.InitDialog(80, 55);
                                confirmDlg.DialogClosed += confirmDlg_DialogClosed;
                                AddChild(confirmDlg);

                                reloadList = false;
                            }
                            else
                            {
                                // No reload when the player is already in another tournament: the
                                // list comes back as it was. An expired tournament or a server
                                // error triggers a reload.
                                reloadList = false;
                                ShowItemsList();
                                ShowToastMessage(Res.Strings.CDRes.opentour_err_other_tournament);
                            }
                        }
                        else
                        {
                            ShowToastMessage(Res.Strings.CDRes.opentour_err_expired);                            
                        }
                    }
                    else
                    {
                        ShowErrorMessage(result.ErrorMessage);                        
                    }
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            finally
            {
                if (reloadList)
                {
                    LoadTournaments();
                }
            }
        }

        void confirmDlg_DialogClosed(bool result)
        {
            try
            {
                // Closing the accepted dialog navigates to vehicle selection whatever the dialog
                // result is.
                if (!IsInTransition)
                {
                    VehicleSelectionScene scene = new VehicleSelectionScene();
                    NavigateTo(scene, false);
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            finally
            {
                confirmDlg = null;
            }
        }

        private void ShowErrorMessage(string errorMessage)
        {            
            // Each call replaces the errorDlg reference with the newest dialog.
            errorDlg = new ConfirmTextDialog(errorMessage, true);
            errorDlg.InitDialog(80, 55);
            errorDlg.DialogClosed += errorDlg_DialogClosed;
            AddChild(errorDlg);
        }

        void errorDlg_DialogClosed(bool obj)
        {
            errorDlg = null;
        }        
    }
}
