/*
 * Owns one MPClient whose list and join events switch the screen between a loading panel, the
 * challenge table and an empty-list label. Each enter reloads the list. A tapped row checks the
 * player's gold and points, asks for confirmation and sends the join request; on success the
 * challenge is paid for and made current, and an acceptance dialog opens whose closing moves to
 * vehicle selection. Three dialog fields and isJoiningChallenge record what is open or pending,
 * and the back button and tap handlers check them before acting. Exceptions in these handlers go
 * to CDHelper.HandleCommonError.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenChallenges
{
    /// <summary>
    /// Lists the challenges other players have opened and runs the join flow: funds check, a
    /// confirm dialog, the server join request, payment, then an acceptance dialog that leads to
    /// vehicle selection. The class name is a stored help code (HelpLady): keep it.
    /// </summary>
    public class RaceListOnOpenChallengesLayer : BaseTitleBarLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
    {
        /// <summary>
        /// Visible only between ShowLoading and ShowItemsList.
        /// </summary>
        ServerLoadingPanel loadingPanel;
        CCTableView listPanel;
        CCLabelBMFont lblNoData;

        float listItemWidth;
        float listItemHeight;

        /// <summary>
        /// Each dialog field is non-null only while its dialog is open; its close handler sets it
        /// back to null, and BackButtonPressed relies on that.
        /// </summary>
        ConfirmTextDialog errorDlg;
        ConfirmDialog confirmDlg;
        ConfirmTextDialog acceptedDlg;

        /// <summary>
        /// True from sending the join request until its reply arrives; taps and the back button are
        /// blocked meanwhile.
        /// </summary>
        bool isJoiningChallenge = false;
        /// <summary>
        /// The challenge from the last confirmed tap; the join reply writes its server ids into
        /// this object.
        /// </summary>
        OnlineChallenge selectedChallenge;

        /// <summary>
        /// Null before the first reply and after an error; the table and the empty label both treat
        /// null as no items.
        /// </summary>
        List<OnlineChallenge> challenges;

        MPClient mp;

        public RaceListOnOpenChallengesLayer()
        {
            CreateBackgroundStd(true);
            CreateContents();
            InitOnline();
            ScheduleUpdate();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Requested on every enter, so coming back to this screen shows a fresh list.
            LoadChallenges();
        }

        public override void OnExit()
        {
            base.OnExit();

            try
            {
                // Cancelling makes pending replies come back marked IsCancelled, which the list
                // handler skips entirely; any exception from cancelling is swallowed so the exit
                // goes on.
                mp.CancelAll();
            }
            catch { }
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                // The base class handles the press only when nothing on this screen consumed it.
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Open dialogs close first; while a join request is pending the press is swallowed so the
        /// player cannot leave mid-join.
        /// </summary>
        public bool BackButtonPressed()
        {
            // Dialogs are checked in this order, and only the first open one closes on each press;
            // closing the acceptance dialog this way still navigates, because its handler ignores
            // the result.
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
            if (acceptedDlg != null)
            {
                acceptedDlg.Close(false);
                return true;
            }
            if (isJoiningChallenge)
            {
                return true;
            }
            return false;
        }

        private void InitOnline()
        {
            mp = new MPClient();
            mp.ListOpenChallengesCompleted += mp_ListOpenChallengesCompleted;
            mp.JoinChallengeCompleted += mp_JoinChallengeCompleted;
        }

        private void CreateContents()
        {
            CreateStdTitleBar(CDRes.openchall_title);
            CreateLoadingPanel();
            CreateItemsList();
        }

        private void CreateLoadingPanel()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            // 90% by 60% of the screen, centred.
            loadingPanel = new ServerLoadingPanel(size.Width / 100 * 90, size.Height / 100 * 60, null);
            loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            loadingPanel.Position = new CCPoint(size.Width / 2, size.Height / 2);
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
            CCSize size = CCDirector.SharedDirector.WinSize;
            // The table is 80% of the screen wide and 64% high, starting 18% from the bottom; each
            // row is 30% of the screen height plus a 3% gap.
            float itemWidth = size.Width / 100 * 80;
            float itemHeight = size.Height / 100 * 64;
            float listItemHeightPercent = size.Height / 100 * 30;

            listItemWidth = itemWidth;
            // Row height is 30% of the screen height plus 3% of that amount; e.g. on a screen 480
            // pixels high, 144 + 4.32 = 148.32 pixels.
            listItemHeight = listItemHeightPercent + listItemHeightPercent / 100 * 3;

            listPanel = new CCTableView(this, new CCSize(itemWidth, itemHeight));
            listPanel.Direction = CCScrollViewDirection.Vertical;
            listPanel.Delegate = this;
            listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
            listPanel.Position = new CCPoint(size.Width / 2 - itemWidth / 2, size.Height / 100 * 18);
            // Z-order -1 puts the table behind the loading panel, the empty label and any dialog
            // added later.
            AddChild(listPanel, -1);

            lblNoData = new CCLabelBMFontFit(CDHelper.FormatForPanel(CDRes.openchall_no_data), "fonts/std-text-font-export.fnt", itemWidth, itemHeight);
            lblNoData.AnchorPoint = new CCPoint(0.5f, 0.5f);
            lblNoData.Position = size.Center;
            lblNoData.Visible = false;
            AddChild(lblNoData);
        }

        private void EnableItemsList(bool enabled)
        {
            // With enabled true, exactly one of the table and the no-data label shows, depending
            // on whether there are challenges; with false, both hide.
            bool hasItems = challenges != null && challenges.Count > 0;
            listPanel.Visible = enabled && hasItems;
            lblNoData.Visible = enabled && !hasItems;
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

        private void LoadChallenges()
        {
            try
            {
                // Loading is shown before the request, so the table is hidden and rows cannot be
                // tapped while it runs.
                ShowLoading();
                mp.ListOpenChallenges();
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
        }

        private void mp_ListOpenChallengesCompleted(ListOpenChallengesResult result)
        {
            try
            {
                // A cancelled reply leaves everything as it is, including the loading panel.
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        challenges = result.Challenges;
                    }
                    else
                    {
                        // Clearing the list on error makes the screen show the no-data label
                        // behind the error dialog.
                        challenges = null;
                        ShowErrorMessage(result.ErrorMessage);
                    }

                    // The table is rebuilt from the new list before ShowItemsList makes it
                    // visible.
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

        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            return new CCSize(listItemWidth, listItemHeight);
        }

        /// <summary>
        /// Recycled cells keep their container node as the first child; it is emptied and refilled
        /// for the new index.
        /// </summary>
        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            // DequeueCell returns a recycled cell or null; a new cell gets a container that is
            // centred vertically in the row.
            CCTableViewCell cell = table.DequeueCell();
            CCNode itemPanel;
            if (cell == null)
            {
                cell = new CCTableViewCell();
                itemPanel = new CCNode();
                itemPanel.Position = new CCPoint(0, listItemHeight / 2);
                itemPanel.AnchorPoint = new CCPoint(0, 0.5f);
                cell.AddChild(itemPanel);
            }
            else
            {
                itemPanel = cell.Children[0];
                itemPanel.RemoveAllChildrenWithCleanup(true);
            }

            try
            {
                // A failure while building one row is reported, and the cell is still returned,
                // empty, so the table keeps working.
                var item = new RaceOnOpenChallengesListItem(challenges[idx], listItemWidth, listItemHeight);
                item.Position = new CCPoint(0, 0);
                item.ItemTapped += item_ItemTapped;
                itemPanel.AddChild(item);
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            return cell;
        }

        public int NumberOfCellsInTableView(CCTableView table)
        {
            // Zero rows while the list is null.
            return challenges != null ? challenges.Count : 0;
        }

        #endregion

        void item_ItemTapped(OnlineChallenge item)
        {
            try
            {
                // A tap counts only outside a scene transition, with the list on screen rather
                // than loading, and with no join pending.
                if (!IsInTransition && listPanel.Visible && !isJoiningChallenge)
                {
                    // Both gold and points must cover their prices, whichever currency the
                    // challenge shows; a price of 0 always passes.
                    if (CDContext.UserStats.CurrentGold >= item.GoldPrice && CDContext.UserStats.CurrentPoints >= item.PointsPrice)
                    {
                        selectedChallenge = item;
                        // Price type "g" shows the gold price; any other value shows the points
                        // price.
                        string price = CDHelper.FormatValue(item.ChallengePriceType == "g" ? item.GoldPrice : item.PointsPrice);
                        // A price that formats as "0" is shown with the free label instead.
                        if (price == "0")
                        {
                            price = CDRes.std_price_free;
                        }
                        // Race type "sp" is titled as a speed challenge; any other value as
                        // acrobatic.
                        string title = item.RaceType == "sp" ? CDRes.chall_type_speed_title : CDRes.chall_type_acrobatic_title;
                        confirmDlg = new ConfirmDialog(CDRes.std_buy + " " + title + Environment.NewLine + CDRes.std_buy_for + " " + price + "?");
                        confirmDlg.InitDialog(80, 55);
                        confirmDlg.DialogClosed += confirmJoinDlg_DialogClosed;
                        AddChild(confirmDlg);
                    }
                    else
                    {
                        ShowToastMessage(CDRes.openchall_err_no_amounts);
                    }
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
        }

        void confirmJoinDlg_DialogClosed(bool result)
        {
            try
            {
                // A negative close, or no selected challenge, ends the flow here.
                if (!IsInTransition && result && selectedChallenge != null)
                {
                    ShowLoading();
                    mp.JoinChallenge(selectedChallenge);
                    // Set only after JoinChallenge has returned, so an exception in the call
                    // leaves joining off.
                    isJoiningChallenge = true;
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            finally
            {
                // Cleared whatever the outcome, so BackButtonPressed stops treating the dialog as
                // open.
                confirmDlg = null;
            }
        }

        /// <summary>
        /// On success the server ids are stored on the challenge before it is paid for and made
        /// the current challenge; a closed challenge or an error reloads the list.
        /// </summary>
        void mp_JoinChallengeCompleted(JoinChallengeResult result)
        {
            // Cleared before anything can throw, so no reply leaves taps and the back button
            // blocked.
            isJoiningChallenge = false;
            // Stays true on an error, on a closed challenge and on a cancelled reply, so the
            // finally block reloads the list in each of these cases.
            var reloadList = true;

            try
            {
                if (!IsInTransition && !result.IsCancelled)
                {
                    if (result.HasError)
                    {
                        ShowErrorMessage(result.ErrorMessage);
                    }
                    else if (result.IsClosed)
                    {
                        ShowToastMessage(CDRes.openchall_err_expired);
                    }
                    else
                    {
                        // The ids from the reply are written before BuyOnlineChallenge and
                        // SetCurrentChallenge receive the challenge.
                        selectedChallenge.ChallengeId = result.ChallengeId;
                        selectedChallenge.MyChallengePlayerId = result.ChallengePlayerId;
                        CDContext.BuyOnlineChallenge(selectedChallenge);
                        CDGameContext.SetCurrentChallenge(selectedChallenge);
                        MPContext.IsLoginRequested = true;

                        // The title bar is refreshed after the purchase so it shows the new
                        // balances, and the list replaces the loading panel again.
                        UpdateTitlebarValues();
                        ShowItemsList();

                        // The expiry minutes from the reply are formatted into the accepted
                        // message.
                        acceptedDlg = new ConfirmTextDialog(CDHelper.FormatString(CDRes.openchall_accepted, result.ChallengeExpireTimeMinutes), true);
                        acceptedDlg.InitDialog(80, 55);
                        acceptedDlg.DialogClosed += acceptedDlg_DialogClosed;
                        AddChild(acceptedDlg);

                        // The acceptance dialog leads away from this screen.
                        reloadList = false;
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
                    // The list is requested again, so it reflects what the server currently
                    // reports as open.
                    LoadChallenges();
                }
            }
        }

        void acceptedDlg_DialogClosed(bool result)
        {
            try
            {
                if (!IsInTransition)
                {
                    // Whichever way the dialog closes, the paid challenge goes on to vehicle
                    // selection.
                    NavigateTo(new VehicleSelectionScene(), false);
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            finally
            {
                // Cleared even if navigation throws.
                acceptedDlg = null;
            }
        }

        private void ShowErrorMessage(string errorMessage)
        {
            // Stored so the back button closes it before anything else.
            errorDlg = new ConfirmTextDialog(errorMessage, true);
            errorDlg.InitDialog(80, 55);
            errorDlg.DialogClosed += errorDlg_DialogClosed;
            AddChild(errorDlg);
        }

        void errorDlg_DialogClosed(bool obj)
        {
            // Clearing the field lets the back button move on to its next check.
            errorDlg = null;
        }
    }
}
