/*
 * Runs the in-app purchase screen. The constructor builds a title bar, a loading panel, a
 * two-column product table, a no-data label and a retry button, then asks the shared IAP handler
 * to start loading listings. The public completion methods take the store results. The listing
 * result fills the products list and reloads the table, whose rows build IAPListItem tiles whose
 * taps start purchases. A finished purchase is applied, and its receipt is submitted through
 * MPClient, whose completion event ends loading and shows a confirmation. selectedProduct carries
 * the tapped product across these steps, and errorDlg and confirmDlg record open dialogs for the
 * back button.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Services.Store;
using Zenvodor.Common.Services.Logging;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.IAP
{
    /// <summary>
    /// Serves as its own table data source and delegate, so the table's row count, row size and
    /// cells all come from the products list held here.
    /// </summary>
    public class IAPLayer : BaseTitleBarLayer, ICCTableViewDataSource, ICCTableViewDelegate
    {
        /// <summary>
        /// Items per table row; both the row count in NumberOfCellsInTableView and the index range
        /// in CreateItemPanelItems are derived from it.
        /// </summary>
        private const int ITEMS_PER_ROW = 2;

        private ServerLoadingPanel loadingPanel;

        private CCTableView listPanel;
        private CDControlButton btnRefresh;
        private CCLabelBMFont lblNoData;

        /// <summary>
        /// Size of one table row: the full list width, and one item height plus the vertical gap.
        /// </summary>
        private float listItemWidth;
        private float listItemHeight;

        /// <summary>
        /// Tile size and gaps between tiles, computed once in CreateItemsList and used when laying
        /// out each row.
        /// </summary>
        private float itemWidth;
        private float itemHeight;
        private float itemMarginX;
        private float itemMarginY;

        private ConfirmTextDialog errorDlg;
        private ConfirmTextDialog confirmDlg;

        /// <summary>
        /// When true, BackButtonPressed reports the back tap as handled.
        /// </summary>
        private bool isBuyingProduct;
        /// <summary>
        /// Product from the last tile tap; the purchase callbacks, receipt submission and game
        /// dialog all read it, so it must be set before any of them run.
        /// </summary>
        private ProductListingBase selectedProduct;

        /// <summary>
        /// Listings shown in the table; null until a listing result arrives, which
        /// NumberOfCellsInTableView treats as zero rows.
        /// </summary>
        private List<ProductListingBase> products;
        private MPClient mp;
        

        public IAPLayer()
            : base()
        {
            // Controls must exist before LoadProducts, because ShowLoading toggles the loading
            // panel, table, label and button.
            CreateBackgroundStd(true);
            CreateContents();

            InitOnline();

            LoadProducts();

            this.ScheduleUpdate();
        }
        

        public override void OnEnter()
        {
            // Registers this layer with the shared IAP handler on every entry; OnExit stops the
            // handler.
            GameMainBase.IAPHandler.SetIAPLayer(this);

            base.OnEnter();
        }

        public override void OnExit()
        {
            GameMainBase.IAPHandler.IAPStop();

            base.OnExit();
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Returns true when the back press was consumed: it first closes an open error dialog,
        /// otherwise an open confirm dialog, and also returns true while isBuyingProduct is set.
        /// Only false lets the base class navigate back.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (this.errorDlg != null)
            {
                errorDlg.Close(false);
                return true;
            }
            if (confirmDlg != null)
            {
                confirmDlg.Close(false);
                return true;
            }
            if (this.isBuyingProduct)
            {
                return true;
            }

            return false;
        }

        
        private void InitOnline()
        {
            this.mp = new MPClient();
            // Receipt submission results come back through this event, which ends the loading
            // state that StoreProductReceipt starts.
            this.mp.IAPSubmitCompleted += new MPClient.IAPSubmitCompletedDelegate(mp_IAPSubmitCompleted);
        }

        #region Contents

        private void CreateContents()
        {
            CreateStdTitleBar(CDRes.iap_title);

            CreateLoadingPanel();
            CreateItemsList();
        }

        private void CreateLoadingPanel()
        {
            var winSize = CCDirector.SharedDirector.WinSize;

            // The panel covers 90% of the width and 60% of the height and is centred; on an
            // 800x480 screen it is 720x288 at (400, 240).
            this.loadingPanel = new ServerLoadingPanel(winSize.Width / 100f * 90, winSize.Height / 100f * 60, null);
            this.loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.loadingPanel.Position = new CCPoint(winSize.Width / 2f, winSize.Height / 2f);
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

        /// <summary>
        /// Table size and tile layout scale with the window. On 800x480 the table is 672 by 307.2,
        /// with tiles 319.2 by 107.52 and rows 116.736 high.
        /// </summary>
        private void CreateItemsList()
        {
            var winSize = CCDirector.SharedDirector.WinSize;

            var w = winSize.Width / 100f * 84;
            var h = winSize.Height / 100f * 64;
            
            var starY = winSize.Height / 100f * 18;
            // Right-aligns the table with a 6% right margin; on an 800-wide screen x = 800 - 672 -
            // 48 = 80.
            var x = winSize.Width - w - winSize.Width / 100f * 6;

            this.itemMarginX = w / 100f * 5;
            this.itemMarginY = h / 100f * 3;
            // Two tiles share the width with one gap between them: with w = 672, the gap is 33.6,
            // so each tile is (672 - 33.6) / 2 = 319.2 wide.
            this.itemWidth = (w - this.itemMarginX * 1) / ITEMS_PER_ROW;
            this.itemHeight = h / 100f * 35;
            this.listItemWidth = w;
            this.listItemHeight = this.itemHeight + this.itemMarginY;

            this.listPanel = new CCTableView(this, new CCSize(w, h));
            this.listPanel.Direction = CCScrollViewDirection.Vertical;
            this.listPanel.Delegate = this;
            this.listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
            this.listPanel.Position = new CCPoint(x, starY);
            this.listPanel.TouchPriority = -1;
            // Added at z-order -1, so it draws beneath the layer's other children.
            this.AddChild(this.listPanel, -1);

            #region No Records

            // w is reused as the label width, while h keeps the table height.
            w = winSize.Width / 100f * 80;

            this.lblNoData = new CCLabelBMFontFit(CDHelper.FormatForPanel(CDRes.iap_no_data), "fonts/std-text-font-export.fnt", w, h);
            this.lblNoData.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.lblNoData.Position = winSize.Center;
            this.lblNoData.Visible = false;
            this.AddChild(this.lblNoData);

            #endregion

            #region Retry Button

            // Square retry button, 16% of the screen height on each side; x and starY add half
            // that size to 1% margins, which places it near the bottom-left corner.
            var wb = winSize.Height / 100f * 16;

            x = winSize.Width / 100f * 1 + wb / 2;
            starY = winSize.Height / 100f * 1f + wb / 2; ;

            this.btnRefresh = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_retry"), wb, wb, x, starY, " ");
            this.btnRefresh.OnButtonTap += btnRefresh_OnButtonTap;
            this.AddChild(this.btnRefresh);

            #endregion
        }

        private void btnRefresh_OnButtonTap(object sender)
        {
            LoadProducts();
        }

        /// <summary>
        /// When enabled, shows the table only if there are products, and otherwise shows the
        /// no-data label and an enabled retry button. When disabled, hides all three, as during
        /// loading.
        /// </summary>
        private void EnableItemsList(bool enabled)
        {
            if (enabled)
            {
                if (this.products != null && this.products.Count > 0)
                {
                    this.listPanel.Visible = true;
                    this.lblNoData.Visible = false;
                    this.btnRefresh.Visible = btnRefresh.Enabled = false;
                }
                else
                {
                    this.listPanel.Visible = false;
                    this.lblNoData.Visible = true;
                    this.btnRefresh.Visible = btnRefresh.Enabled = true;
                }
            }
            else
            {
                this.listPanel.Visible = false;
                this.lblNoData.Visible = false;
                this.btnRefresh.Visible = btnRefresh.Enabled = false;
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

        #endregion

        #region IAP
        
        /// <summary>
        /// Enters the loading state, then asks the shared handler to start. If the start throws,
        /// the error is reported and the list state is restored, which brings back the retry button
        /// when there are no products.
        /// </summary>
        private void LoadProducts()
        {
            try
            {
                ShowLoading();
                GameMainBase.IAPHandler.IAPStart(this);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
                ShowItemsList();
            }
        }

        /// <summary>
        /// On Completed, keeps the purchasable listings, drops inactive ones and queues a table
        /// reload. Any status other than Canceled shows the load error. The finally block always
        /// leaves the loading state, so a cancel with no products shows the no-data label and the
        /// retry button.
        /// </summary>
        public void LoadListingInformationAsyncCompleted(IAsyncOperationBase<ListingInformationBase> sender, StoreAsyncStatus status)
        {
            try
            {
                if (status == StoreAsyncStatus.Completed)
                {
                    #region Process products

                    var result = sender.GetResults();

                    this.products = StoreHelper.GetPurchasableProducts(result);

                    IAPHelper.RemoveInactiveProducts(this.products);

                    var task = new CCCallFunc(RefreshProducts);
                    this.RunAction(task);

                    #endregion
                }
                else if (status != StoreAsyncStatus.Canceled)
                {
                    #region Store error

                    ShowErrorMessage(CDRes.iap_err_load);

                    #endregion
                }
            }
            catch (Exception ex)
            {
                #region Failed

                CDHelper.HandleCommonError(ex, this);

                #endregion
            }
            finally
            {
                ShowItemsList();
            }
        }

        /// <summary>
        /// Rebuilds the table from the current products list; row count and cells come from
        /// NumberOfCellsInTableView and TableCellAtIndex.
        /// </summary>
        private void RefreshProducts()
        {
            try
            {
                this.listPanel.ReloadData();
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Appends three built-in listings, creating the list when it is null. The third is added
        /// only while its ID is not recorded as purchased, so it stops appearing once claimed.
        /// </summary>
        private void AddGameProducts()
        {
            if (this.products == null)
            {
                this.products = new List<ProductListingBase>();
            }

            var item1 = new GameProductsListing();
            item1.ProductId = "gm_aquest";
            item1.Name = "Buy Arcane Quest";
            item1.FormattedPrice = "$0.99";
            item1.Description = "Get 10,000 coins";
            this.products.Add(item1);

            var item2 = new GameProductsListing();
            item2.ProductId = "gm_scall";
            item2.Name = "Buy Summoner Call";
            item2.FormattedPrice = "$0.99";
            item2.Description = "Get 10,000 coins";
            this.products.Add(item2);

            if (!CDContext.IsProductPurchased("gm_facebook"))
            {
                var item3 = new GameProductsListing();
                item3.ProductId = "gm_facebook";
                item3.Name = "Like us on Facebook!";
                item3.FormattedPrice = "Free!";
                item3.Description = "Get 2,000 coins";
                this.products.Add(item3);
            }
        }

        #endregion

        #region Table

        /// <summary>
        /// Delegate callbacks required by the table; none needs a response here, because taps
        /// arrive through IAPListItem events.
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
        /// Every row has the same size, set in CreateItemsList.
        /// </summary>
        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            return new CCSize(this.listItemWidth, this.listItemHeight);
        }

        /// <summary>
        /// Reuses a dequeued cell when one exists: its panel is cleared with cleanup and refilled
        /// for the new row, so tiles from an earlier row never remain. A new cell gets a panel at
        /// half the row height, where the tiles' y of 0 places them.
        /// </summary>
        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            var cell = table.DequeueCell();

            if (cell == null)
            {
                cell = new CCTableViewCell();

                var itemPanel = new CCNode()
                {
                    Position = new CCPoint(0, this.listItemHeight / 2),
                    AnchorPoint = new CCPoint(0, 0.5f),
                };
                
                CreateItemPanelItems(itemPanel, idx);

                cell.AddChild(itemPanel);
            }
            else
            {
                // Relies on the panel being the cell's first and only child, as added in the
                // branch above.
                var itemPanel = cell.Children[0];
                itemPanel.RemoveAllChildrenWithCleanup(true);

                CreateItemPanelItems(itemPanel, idx);
            }

            return cell;
        }

        /// <summary>
        /// Row idx shows products from idx*2 up to, but not including, idx*2+2, capped at the list
        /// count; with 5 products, row 2 holds only index 4. Errors are reported instead of
        /// propagating into the table.
        /// </summary>
        private void CreateItemPanelItems(CCNode itemPanel, int idx)
        {
            try
            {
                #region Set positions

                // The first tile is centred half a tile width in, and each later tile steps right
                // by one tile width plus the gap: 159.6, then 159.6 + 319.2 + 33.6 = 512.4.
                var x = this.itemWidth / 2;
                var y = 0;

                for (var i = idx * ITEMS_PER_ROW; i < Math.Min(idx * ITEMS_PER_ROW + ITEMS_PER_ROW, this.products.Count); i++)
                {
                    var item = new IAPListItem(this.products[i], this.itemWidth, this.itemHeight);
                    item.Position = new CCPoint(x, y);
                    // Each tile's tap goes to IAPList_ItemTapped.
                    item.ItemTapped += IAPList_ItemTapped;
                    itemPanel.AddChild(item);

                    x += this.itemWidth + this.itemMarginX;
                }

                #endregion
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Rows are the product count divided by two, rounded up: 5 products give 5 / 2 = 2, plus 1
        /// for the remainder, so 3 rows. A null list gives 0.
        /// </summary>
        public int NumberOfCellsInTableView(CCTableView table)
        {
            if (this.products != null)
            {
                var c = this.products.Count / ITEMS_PER_ROW;
                if (this.products.Count % ITEMS_PER_ROW != 0)
                {
                    c++;
                }
                return c;
            }

            return 0;
        }

        /// <summary>
        /// Ignores taps during a scene transition or while the table is hidden, as during loading.
        /// The product is stored before the purchase request because the completion callbacks read
        /// it. If the request throws, pending products are checked before the error is reported.
        /// </summary>
        private void IAPList_ItemTapped(ProductListingBase product)
        {
            try
            {
                if (!this.IsInTransition && this.listPanel.Visible)
                {
                    this.selectedProduct = product;
                    GameMainBase.IAPHandler.IAPPurchaseProduct(product);
                }
            }
            catch (Exception ex)
            {
                IAPHelper.CheckForPendingProducts();
                CDHelper.HandleCommonError(ex, this);
            }
        }
        
        #endregion

        #region Item Purchase

        /// <summary>
        /// Applies and unlocks the selected product only if it is not already recorded as
        /// purchased, so nothing is granted twice. It is removed from the list either way, and a
        /// receipt prefixed with CUST_PROD: is submitted. A logging failure is swallowed, so the
        /// receipt is still submitted.
        /// </summary>
        private void CustomProductPurchaseCompleted()
        {
            try
            {
                #region Get item

                if (!CDContext.IsProductPurchased(this.selectedProduct.ProductId))
                {
                    IAPHelper.ApplyProduct(this.selectedProduct.ProductId);
                    CDContext.UnlockedItems.UnlockItem(this.selectedProduct.ProductId);
                    UpdateTitlebarValues();
                }

                RemoveProduct(this.selectedProduct.ProductId);

                try
                {
                    LogHelper.LogEvent("CUST_PURCHASE", this.selectedProduct.ProductId);
                }
                catch { }

                StoreProductReceipt("CUST_PROD:" + this.selectedProduct.ProductId);
                #endregion
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Returns true when the selected ID is one of the three built-in listings, after starting
        /// its action: a dialog for the two game listings, or OpenFacebook for the third. False
        /// means it is a store product.
        /// </summary>
        private bool OpenGameProduct()
        {
            if (this.selectedProduct.ProductId == "gm_aquest" || this.selectedProduct.ProductId == "gm_scall")
            {
                ShowPurchaseGameDialog();
                return true;
            }
            else if (this.selectedProduct.ProductId == "gm_facebook")
            {
                OpenFacebook();
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Kept in confirmDlg so the back button can close it; closing it leads to the marketplace
        /// step.
        /// </summary>
        private void ShowPurchaseGameDialog()
        {
            var msg = CDRes.iap_game_info;

            confirmDlg = new ConfirmTextDialog(msg, true);
            confirmDlg.InitDialog(70, 65);
            confirmDlg.DialogClosed += gameDlg_DialogClosed;

            this.AddChild(confirmDlg);
        }

        /// <summary>
        /// Clears confirmDlg first, then maps the selected game listing to a marketplace ID and
        /// opens it. This runs whatever the close result is, because the bool is not read. Any
        /// other product ID opens nothing.
        /// </summary>
        private void gameDlg_DialogClosed(bool obj)
        {
            try
            {
                confirmDlg = null;

                string productId = null;
                if (this.selectedProduct.ProductId == "gm_aquest")
                {
                    productId = "YOUR_AQUEST_APP_ID";
                }
                else if (this.selectedProduct.ProductId == "gm_scall")
                {
                    productId = "YOUR_SCALL_APP_ID";
                }

                if (productId != null)
                {
                    PhoneHelper.OpenMarketplace(productId);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }
        
        /// <summary>
        /// Acts only on Completed. The ads product removes ads, is unlocked and leaves the list,
        /// while any other product is applied and the title bar values are refreshed. The store's
        /// result string is then submitted as the receipt. Other statuses end without a message.
        /// </summary>
        public void RequestProductPurchaseAsyncCompleted(IAsyncOperationBase<String> sender, StoreAsyncStatus status)
        {
            try
            {
                if(status == StoreAsyncStatus.Completed)
                {
                    #region Get item
                    
                    if (this.selectedProduct.ProductId == "ctr_ads_001")
                    {
                        RemoveAds(true);
                        CDContext.UnlockedItems.UnlockItem(this.selectedProduct.ProductId);
                        RemoveProduct(this.selectedProduct.ProductId);
                    }
                    else
                    {
                        IAPHelper.ApplyProduct(this.selectedProduct.ProductId);
                        UpdateTitlebarValues();
                    }

                    try
                    {
                        LogHelper.LogEvent("IAP_PURCHASE", this.selectedProduct.ProductId);
                    }
                    catch { }

                    // Starts the loading state, which mp_IAPSubmitCompleted ends.
                    StoreProductReceipt(sender.GetResults());
                    #endregion
                }
            }
            catch (Exception ex)
            {
                #region Failed
                CDHelper.HandleCommonError(ex, this);
                #endregion
            }
        }

        /// <summary>
        /// Removes only the first listing with the ID, then reloads the table even if no listing
        /// matched.
        /// </summary>
        private void RemoveProduct(string productId)
        {
            for (var i = 0; i < this.products.Count; i++)
            {
                if (this.products[i].ProductId == productId)
                {
                    this.products.RemoveAt(i);
                    break;
                }
            }
            this.listPanel.ReloadData();
        }

        /// <summary>
        /// Enters the loading state and sends the selected product's ID, name, formatted price and
        /// the receipt through MPClient. If sending throws, loading ends and the completion message
        /// is still shown, and then the error is reported with false as the third argument.
        /// </summary>
        private void StoreProductReceipt(string receipt)
        {
            try
            {
                ShowLoading();

                var param = new IAPSubmitParams();
                param.ProductId = this.selectedProduct.ProductId;
                param.ProductName = this.selectedProduct.Name;
                param.ProductPrice = this.selectedProduct.FormattedPrice;
                param.IapReceipt = receipt;

                this.mp.IAPSubmit(param);
            }
            catch (Exception ex)
            {
                #region Failed
                ShowItemsList();

                ShowConfirmMessage(CDRes.iap_complete);

                CDHelper.HandleCommonError(ex, this, false);
                #endregion
            }
        }
        
        /// <summary>
        /// Ends the loading started by StoreProductReceipt and confirms the purchase; the result is
        /// not inspected.
        /// </summary>
        private void mp_IAPSubmitCompleted(IAPSubmitResult result)
        {
            ShowItemsList();

            ShowConfirmMessage(CDRes.iap_complete);
        }
        #endregion

        /// <summary>
        /// Overwrites confirmDlg, so the back button closes only the latest confirm dialog; the
        /// close handler clears the field.
        /// </summary>
        private void ShowConfirmMessage(string message)
        {
            confirmDlg = new ConfirmTextDialog(message, true);
            confirmDlg.InitDialog(65, 40);
            confirmDlg.DialogClosed += confirmDlg_DialogClosed;
            this.AddChild(confirmDlg);
        }

        private void confirmDlg_DialogClosed(bool obj)
        {
            confirmDlg = null;
        }

        /// <summary>
        /// Stored in errorDlg, which BackButtonPressed closes before any confirm dialog; the close
        /// handler clears the field.
        /// </summary>
        private void ShowErrorMessage(string errorMessage)
        {
            errorDlg = new ConfirmTextDialog(errorMessage, true);
            errorDlg.InitDialog(80, 60);
            errorDlg.DialogClosed += errorDlg_DialogClosed;
            this.AddChild(errorDlg);
        }

        private void errorDlg_DialogClosed(bool obj)
        {
            errorDlg = null;
        }
    }
}
