/*
 * Lays out the single-player challenges as a vertically scrolling grid of tiles, five per table
 * row, and opens a details dialog when a playable tile is tapped. Layout sizes are computed once
 * in the constructor from the window size. The challenge list is loaded on every OnEnter and then
 * the table is reloaded. The table calls back through the data-source methods for row count, row
 * size and row cells, and each row builds its own tiles from the shared challenges list. At most
 * one of the two dialog fields is normally set. Each field is cleared in its close handler, and
 * BackButtonPressed uses them to decide whether a back press only closes a dialog.
 */
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.Common.Services.Game;
using System;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceSingle
{
    public class RaceSingleLayer : BaseTitleBarLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
    {
        #region Constants

        /// <summary>
        /// Drives the grid maths: the row count, the tile width and which challenges each row
        /// shows.
        /// </summary>
        const int ITEMS_PER_ROW = 5;


        #endregion

        #region Fields

        private float totItemsWidth;
        private float totItemsHeight;

        private float itemWidth;
        private float itemHeight;
        private float itemMarginX;
        private float itemMarginY;

        private List<SinglePlayerChallenge> challenges;
        /// <summary>
        /// Remembered when the details dialog opens, so its close handler knows which challenge to
        /// start.
        /// </summary>
        private SinglePlayerChallenge selectedChallenge;

        private CCTableView listPanel;
        private RaceSingleDetailsDialog dlg;
        private ConfirmDialog warnDlg;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// CreateContents must run before OnEnter, because LoadItems calls ReloadData on the table
        /// it creates.
        /// </summary>
        public RaceSingleLayer()
        {
            CreateBackgroundStd(true);

            CreateContents();

            ScheduleUpdate();
        }

        #endregion

        #region Methods

        public override void OnBackButtonTap(object sender)
        {
            // A press that closed a dialog is consumed; otherwise the base back behaviour runs.
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        public bool BackButtonPressed()
        {
            // The details dialog is checked first, so if both dialogs were set only it would be
            // closed.
            if (dlg != null)
            {
                dlg.Close(false);
                return true;
            }

            if (warnDlg != null)
            {
                warnDlg.Close(false);
                return true;
            }

            return false;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Reloading here, not in the constructor, refreshes tile states each time the layer
            // enters the stage.
            LoadItems();
        }

        private void LoadItems()
        {
            try
            {                
                challenges = SinglePlayerHelper.GetSinglePlayerChallenges();

                listPanel.ReloadData();
            }
            catch (Exception e)
            {
                e.HandleCommonError(this);
            }
        }

        private void CreateContents()
        {
            CreateStdTitleBar(CDRes.single_title);
            CreateItemsList();
        }

        private void CreateItemsList()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;

            // Example for an 800x480 window: the panel is 688x307.2, placed at x 72 (5% right
            // margin) and y 86.4.
            float panelWidth = (size.Width/100)*86;
            float panelHeight = (size.Height/100)*64;

            float paddingY = (size.Height/100)*18;

            float startX = size.Width - panelWidth - (size.Width/100)*5;

            itemMarginX = panelWidth/100*5;
            itemMarginY = panelHeight/100*5;

            // Continuing the example: margins are 34.4 and 15.36. Each tile is (688 - 4*34.4)/5 =
            // 110.08 square, so each row is 125.44 high.
            itemWidth = (panelWidth - (itemMarginX * (ITEMS_PER_ROW - 1))) / ITEMS_PER_ROW;
            itemHeight = itemWidth;

            totItemsWidth = panelWidth;
            totItemsHeight = itemHeight + itemMarginY;     

            listPanel = new CCTableView(this, new CCSize(panelWidth, panelHeight));
            listPanel.Direction = CCScrollViewDirection.Vertical;
            listPanel.Delegate = this;
            listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
            listPanel.Position = new CCPoint(startX, paddingY);
            listPanel.TouchPriority = -1;
            AddChild(listPanel, -1);
        }

        public void TableCellTouched(CCTableView table, CCTableViewCell cell)
        {
        }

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

        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            return new CCSize(totItemsWidth, totItemsHeight);
        }

        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            // Cells are reused, so a dequeued cell still holds the panel and tiles of the row it
            // last showed.
            CCTableViewCell cell = table.DequeueCell();

            if (cell == null)
            {
                cell = new CCTableViewCell();
                
                CCNode itemPanel = new CCNode();

                // Vertically centres the row's panel within the cell height.
                itemPanel.Position = new CCPoint(0, totItemsHeight / 2);
                itemPanel.AnchorPoint = new CCPoint(0f, .5f);

                CreateItemPanelItems(itemPanel, idx);

                cell.AddChild(itemPanel);
            }
            else
            {                
                // Assumes the panel is the cell's first child, as it is the only child ever added
                // above.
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
                // Tiles start half a tile width in and advance by tile width plus margin. y stays
                // 0 because the panel itself is already centred in the row.
                float x = itemWidth/2;
                float y = 0;

                // Row idx covers challenges idx*5 up to the list end. With 12 challenges, row 2
                // gets only indexes 10 and 11.
                for (int k = idx * ITEMS_PER_ROW; k < Math.Min(idx * ITEMS_PER_ROW + ITEMS_PER_ROW, challenges.Count); k++)
                {
                    RaceSingleItem item = new RaceSingleItem(challenges[k], itemWidth, itemHeight);
                    item.Position = new CCPoint(x, y);
                    item.ItemTapped += item_ItemTapped;

                    itemPanel.AddChild(item);

                    x += itemWidth + itemMarginX;
                }

            }
            catch (Exception e)
            {
                e.HandleCommonError(this);
            }
        }

        public int NumberOfCellsInTableView(CCTableView table)
        {
            if (challenges != null)
            {
                // Rounds the row count up, e.g. 12 challenges give 2 full rows plus 1 partial row,
                // which is 3. An empty list gives 0.
                int numberOfRows = challenges.Count/ITEMS_PER_ROW;

                if (challenges.Count % ITEMS_PER_ROW != 0)
                {
                    numberOfRows++;
                }

                return numberOfRows;
            }

            return 0;
        }

        private void item_ItemTapped(SinglePlayerChallenge item)
        {
            try
            {
                // Repeats the enabled check the tile's button already applies, and also ignores
                // taps while a scene transition runs.
                if (!IsInTransition && item.IsAvailable && !item.IsCompleted)
                {
                    // Since Number is zero-based, the demo version allows only the first four
                    // challenges, displayed as 1 to 4.
                    if (CDContext.IsDemoVersion && item.Number > 3)
                    {
                        warnDlg = new ConfirmDialog(CDRes.std_locked_demo);
                        warnDlg.InitDialog(80f, 65f);

                        warnDlg.DialogClosed += warnDlg_DialogClosed;
                        // A high z-order keeps the warning above the table and title bar.
                        AddChild(warnDlg, 1000);

                    }
                    else
                    {
                        selectedChallenge = item;

                        dlg = new RaceSingleDetailsDialog(item);
                        dlg.InitDialog(80f, 70f);

                        dlg.DialogClosed += dlg_DialogClosed;
                        AddChild(dlg);
                    }
                }
            }
            catch (Exception e)
            {
                e.HandleCommonError(this);
            }
        }

        private void warnDlg_DialogClosed(bool result)
        {
            try
            {
                // A positive answer on the demo warning opens the marketplace.
                if (result)
                {
                    PhoneHelper.OpenMarketplace();
                }
            }
            catch (Exception e)
            {
                e.HandleCommonError(this);
            }
            finally
            {
                // Cleared in finally so a back press is no longer routed to this dialog, even if
                // opening the marketplace threw.
                warnDlg = null;
            }
        }

        void dlg_DialogClosed(bool result)
        {

            try
            {
                if (result)
                {
                    // The chosen challenge must be stored in the game context before vehicle
                    // selection is built and shown.
                    CDGameContext.SetCurrentChallenge(selectedChallenge);

                    VehicleSelectionScene scene = new VehicleSelectionScene();
                    NavigateTo(scene, true);
                }
            }
            catch (Exception e)
            {
                e.HandleCommonError(this);
            }
            finally
            {
                // Cleared regardless of the result or any exception, matching the warning dialog's
                // handler.
                dlg = null;
            }
        }

        #endregion
    }
}
