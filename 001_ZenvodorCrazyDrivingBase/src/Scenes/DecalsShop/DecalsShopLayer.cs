/*
 * Runs the decal shop screen for the selected vehicle as a three-step flow. In Selection, a
 * scrolling table lists applied, owned and purchasable decals with Remove, Apply or Buy buttons.
 * In Edit, held buttons rotate and zoom the decal, and in Color a picker and an opacity slider
 * tint it. The list, edit and color panels slide on and off the right side of the screen with
 * prebuilt actions, and SetCurrentStep keeps the step field, the drag hint and the button polling
 * in line. Purchases and applies go through CDContext, after which LoadItems rebuilds the rows and
 * the table reloads. A non-null dlg marks an open dialog, which the back button closes before it
 * steps back through Color and Edit.
 */
#region Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Cocos2D;
using Microsoft.Xna.Framework.Input.Touch;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Domain;

#endregion

namespace Zenvodor.CrazyDrivingBase.Scenes.DecalsShop
{
	public class DecalsShopLayer : BaseShowVehicleLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		/// <summary>
		/// Interval between polls of the held edit buttons. At 1 / 0.15 ≈ 6.67 polls a second,
		/// holding a button gives about 20 rotation units or 0.33 zoom per second.
		/// </summary>
		private const float BTN_UPDATE_INTERVAL = 0.15F; // s
		private const float ROTATE_STEP = 3;
		private const float ZOOM_STEP = 0.05F;

		/// <summary>
		/// Current stage of the flow. It is changed only through SetCurrentStep, so the hint text
		/// and the polling follow it.
		/// </summary>
		private DecalShopSteps step;

		enum DecalShopSteps
		{
			Selection,
			Edit,
			Color
		}
		
		private CCTableView listPanel;
		private CCNode editPanel;

		private CCNode colorPanel;

		/// <summary>
		/// Prebuilt slide actions. Each panel's off position is its on-screen spot shifted one
		/// screen width right. The in-actions wait 0.3 s and then move with an elastic ease; the
		/// out-actions use a back ease, and the list's out-action also waits 0.1 s first.
		/// </summary>
		private CCActionInterval listPanelAnimIn, listPanelAnimOut;
		private CCActionInterval editPanelAnimIn, editPanelAnimOut;
		private CCActionInterval colorPanelAnimIn, colorPanelAnimOut;

		private CDControlButton btnRotateAClock, btnRotateClock;
		private CDControlButton btnZoomIn, btnZoomOut;
		/// <summary>
		/// Repeating wait-then-poll action built in CreateDecalEditPanel and run on this layer only
		/// during the Edit step.
		/// </summary>
		private CCRepeatForever buttonCheck;

		private CCControlColourPicker colorPicker;
		private CCControlSlider colorSlider;

		private CCLabelBMFont editDragText;

		/// <summary>
		/// Table rows in order: applied, then owned but unused, then purchasable. Cell buttons
		/// carry indexes into this list.
		/// </summary>
		private List<DecalListItem> items;
		
		/// <summary>
		/// editingDecalIdx records the row opened for editing. buyingDecalIdx carries the tapped
		/// row from the Buy button to the purchase dialog callback.
		/// </summary>
		private int editingDecalIdx, buyingDecalIdx;

        /// <summary>
        /// Cell size in pixels, taken from the scaled list item sprite in CreateListPanel. Both
        /// table data source methods need it set before the first ReloadData.
        /// </summary>
        private float itemWidth, itemHeight;

        /// <summary>
        /// Open confirmation dialog, or null. Each DialogClosed handler clears it, and
        /// BackButtonPressed closes it before anything else.
        /// </summary>
        private ConfirmDialog dlg;

		/// <summary>
		/// Order matters: items must be loaded before CreateListPanel calls ReloadData, and the
		/// drag label and panels must exist before SetCurrentStep touches them.
		/// </summary>
		public DecalsShopLayer()
		{
			CreateBackgroundStd(false);
			CreateStdTitleBar(CDRes.decalshop_title);
			LoadItems();
			CreateContents();
			SetCurrentStep(DecalShopSteps.Selection);

            ScheduleUpdate();
		}

        /// <summary>
        /// Leaves the screen only when BackButtonPressed had nothing to step back from.
        /// </summary>
        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Steps out one level per press: it closes an open dialog, else goes from Color to Edit,
        /// else from Edit to Selection. It returns false only in Selection with no dialog open.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (dlg != null)
            {
                dlg.Close(false);
                return true;
            }

            if (step == DecalShopSteps.Color)
            {
                CancelColor();
                return true;
            }

            if (step == DecalShopSteps.Edit)
            {
                CancelEdit();
                return true;
            }

            return false;
        }

		/// <summary>
		/// Enters the Color step directly with the first row, skipping Selection and Edit. items
		/// must not be empty, or items[0] throws.
		/// </summary>
		private void TestColor()
		{
			colorPanel.RunAction(colorPanelAnimIn);
			listPanel.RunAction(editPanelAnimOut);
			editingDecalIdx = 0;
			vehicle.StartEditDecal(items[0].Decal);
			SetCurrentStep(DecalShopSteps.Color);
		}

		/// <summary>
		/// The drag hint shows in both Edit and Color, but the held-button polling runs only in
		/// Edit.
		/// </summary>
		private void SetCurrentStep(DecalShopSteps st)
		{
			step = st;
			if (step == DecalShopSteps.Edit)
			{
				editDragText.Visible = true;
				StartButtonsCheck();
			}
			else if (step == DecalShopSteps.Color)
			{
				editDragText.Visible = true;
				StopButtonsCheck();
			}
			else
			{
				editDragText.Visible = false;
				StopButtonsCheck();
			}
		}

		/// <summary>
		/// Replaces the list with a fresh one built from the selected vehicle, so rows and their
		/// indexes can shift after a purchase or an apply. The flags passed here pick each row's
		/// button in TableCellAtIndex.
		/// </summary>
		private void LoadItems()
		{
			items = new List<DecalListItem>();

			//applied decals
			var appl = CDContext.SelectedVehicle.AppliedDecals;
			foreach (var decal in appl)
				items.Add(new DecalListItem(decal, true, false));

			//not used decals
			var unApl = CDContext.SelectedVehicle.AvailableDecals;
			foreach (var decal in unApl)
				items.Add(new DecalListItem(decal, false, true));

            //purchasable decals
            var purchasable = DecalHelper.GetPurchasableDecals(CDContext.SelectedVehicle);
            foreach (var decal in purchasable)
                items.Add(new DecalListItem(decal, false, false));
		}

		private void CreateContents()
		{
			CreateVehicle();
			CreateListPanel();
			CreateDecalEditPanel();
			CreateDecalColorPanel();
		}

		/// <summary>
		/// Row model. IsApplied wins over IsAvailable when buttons are chosen; both false means the
		/// decal is for sale.
		/// </summary>
		class DecalListItem
		{
			public Domain.Decal Decal { get; set; }

			public bool IsApplied { get; set; }

			public bool IsAvailable { get; set; }

			public DecalListItem(Domain.Decal decal, bool isApplied, bool isAvailable)
			{
				Decal = decal;
				IsApplied = isApplied;
				IsAvailable = isAvailable;
			}
		}

		/// <summary>
		/// Adds the drag hint label, scaled by height alone to 8% of the screen. It is centred on a
		/// 60%-wide strip that starts 2% from the left, and placed 22% below the top. On an 800x480
		/// screen its centre lands at (256, 374.4).
		/// </summary>
		protected override void CreateVehicle ()
		{
			base.CreateVehicle ();
		
			CCSize ws = CCDirector.SharedDirector.WinSize;

			float editTextWidth = ws.Width / 100 * 60;
			float editTextHeight = ws.Height / 100 * 8;

			float editTextX = editTextWidth / 2 + ws.Width / 100 * 2;
			float editTextY = ws.Height - ws.Height / 100 * 22;
			editDragText = new CCLabelBMFont(CDRes.decalshop_drag, "fonts/std-main-font-export.fnt");
			editDragText.Scale = editTextHeight / editDragText.ContentSize.Height;
			editDragText.AnchorPoint = new CCPoint(.5F, .5F);
			editDragText.Position = new CCPoint(editTextX, editTextY);
			editDragText.Visible = false;
			AddChild(editDragText);
		}

		/// <summary>
		/// The list panel takes 35% of the width and 64% of the height, sitting 3% from the right
		/// edge and 18% above the bottom.
		/// </summary>
		private void CreateListPanel()
		{
			CCSize ws = CCDirector.SharedDirector.WinSize;
			float itemContainerWidth = ws.Width / 100 * 35;
			float itemContainerHeight = ws.Height / 100 * 64;

			float itY = ws.Height / 100 * 18;
			float itX = ws.Width - itemContainerWidth - ws.Width / 100 * 3;

			//item container
			CCSprite itemSprite = new CCSprite(UIHelper.CI("controls/list_item_bg01"));
			itemSprite.Scale = itemContainerWidth / itemSprite.ContentSize.Width;

			// Uses the pixel size of the scaled background so each cell matches the sprite that
			// TableCellAtIndex draws.
			itemWidth = itemSprite.ContentSizeInPixels.Width;
			itemHeight = itemSprite.ContentSizeInPixels.Height;

			// Delegate and fill order are set before ReloadData so the first load already uses
			// them.
			listPanel = new CCTableView(this, new CCSize(itemContainerWidth, itemContainerHeight));
			listPanel.Direction = CCScrollViewDirection.Vertical;
			listPanel.Delegate = this;
			listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
			listPanel.Position = new CCPoint(itX, itY);
			AddChild(listPanel, -1);
			listPanel.ReloadData();

			CCDelayTime inDelay = new CCDelayTime(0.3F);
			var inAnim = new CCMoveTo(0.6F, new CCPoint(itX, itY));
			var inAnim2 = new CCEaseElasticOut(inAnim);
			listPanelAnimIn = new CCSequence(inDelay, inAnim2);

			CCDelayTime outDelay = new CCDelayTime(0.1F);
			// The out target is the same spot shifted one screen width right, so listPanelAnimIn
			// moving back to (itX, itY) restores the panel.
			var outAnim = new CCMoveTo(0.3F, new CCPoint(itX + ws.Width, itY));
			var outAnim2 = new CCEaseBackIn(outAnim);
			listPanelAnimOut = new CCSequence(outDelay, outAnim2);
		}

		#region TabelViewDelegate

		/// <summary>
		/// Rows are handled through their own buttons, so these table and scroll callbacks stay
		/// empty.
		/// </summary>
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

		#endregion

		#region ScrollViewDelegate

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
			return new CCSize(itemWidth, itemHeight);
		}

		/// <summary>
		/// Returns the cell for row idx, reusing a dequeued one when there is one. A new cell gets
		/// a centred node holding the background, the decal sprite (tag 200) and the Buy, Apply and
		/// Remove buttons (tags 300–302), all stacked at one spot. A reused cell finds these by tag
		/// and has its image, bounds, tint and price refreshed. Both paths then write idx into the
		/// buttons and show just one button.
		/// </summary>
		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
		{
            string strValue = idx.ToString();

            CCTableViewCell cellRef = table.DequeueCell();
            
			DecalListItem item = items[idx];
			//are we reusing a cell?
            CDControlButton btnBuy = null;
			CDControlButton btnApply = null;
			CDControlButton btnRemove = null;
            if (cellRef == null)
            {
                cellRef = new CCTableViewCell();

				CCNode centerNode = new CCNode();
				centerNode.Position = new CCPoint(itemWidth / 2, itemHeight / 2);

				CCSprite bgSprite = new CCSprite(UIHelper.CI("controls/list_item_bg01"));
				bgSprite.Scale = itemWidth / bgSprite.ContentSize.Width;
				centerNode.AddChild(bgSprite);

				// The decal preview fits in 65% of the cell each way and is shifted 10% left and
				// 10% up from the centre. A 200x80 cell, for example, gives a 130x52 box centred
				// at (-20, 8).
				float decalHeight = itemHeight / 100 * 65;
				float decalWidth = itemWidth / 100 * 65;
				var sprDecal = new CCSpriteFit(UIHelper.CI(item.Decal.ShopImageName), decalWidth, decalHeight);
				sprDecal.Color = item.Decal.Color;
				sprDecal.Tag = 200;
				sprDecal.Position = new CCPoint(-(itemWidth / 100 * 10), itemHeight / 100 * 10);
				centerNode.AddChild(sprDecal);

				CCScale9SpriteFile btnSprite = new CCScale9SpriteFile(UIHelper.CI("controls/btn_buy_item"));
				// Buttons are 60% of the cell high, with width following the buy sprite's aspect
				// ratio. All three share this size and position, and only the visible one shows.
				float btnHeight = itemHeight / 100 * 60;
				float btnWidth = btnHeight * (btnSprite.ContentSize.Width / btnSprite.ContentSize.Height);
				float btnX = itemWidth / 2 + itemWidth / 100 * 3;
				float btnY = -(itemHeight / 2) + btnHeight / 2 - itemHeight / 100 * 2;
				btnBuy = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_buy_item"), btnWidth, btnHeight, btnX, btnY, 
                    CDHelper.FormatCost(item.Decal.GoldCost, false), new CCSize(7 * 1, 22 * 2), true);
                btnBuy.OnButtonTap += new CCButtonTapDelegate(btnBuyDecal_OnButtonTap);
				btnBuy.Tag = 300;
				btnBuy.AnchorPoint = new CCPoint(1, .5F);
				centerNode.AddChild(btnBuy);

				//apply
				btnApply = CreateFixedSizeButton(UIHelper.CI("controls/std_button_blue"), btnWidth, btnHeight, btnX, btnY, CDRes.std_apply);
				btnApply.OnButtonTap += new CCButtonTapDelegate(btnApplyDecal_OnButtonTap);
				btnApply.Tag = 301;
				btnApply.AnchorPoint = new CCPoint(1, .5F);
				centerNode.AddChild(btnApply);

				//remove
				btnRemove = CreateFixedSizeButton(UIHelper.CI("controls/std_button_red"), btnWidth, btnHeight, btnX, btnY, CDRes.std_remove);
				btnRemove.OnButtonTap += new CCButtonTapDelegate(btnRemoveDecal_OnButtonTap);
				btnRemove.Tag = 302;
				btnRemove.AnchorPoint = new CCPoint(1, .5F);
				centerNode.AddChild(btnRemove);

				cellRef.AddChild(centerNode);
            }
            else
            {
				// The centre node is the only child a new cell receives, so index 0 finds it.
				var centerNode = cellRef.Children[0];

				Zenvodor.Common.Cocos2d.Controls.CCSpriteFit sprDecal = (Zenvodor.Common.Cocos2d.Controls.CCSpriteFit)centerNode.GetChildByTag(200);
				sprDecal.InitWithFile(UIHelper.CI(item.Decal.ShopImageName));
				float decalHeight = itemHeight / 100 * 65;
				float decalWidth = itemWidth / 100 * 65;
				sprDecal.SetBounds(decalWidth, decalHeight);
				sprDecal.Color = item.Decal.Color;

				btnBuy = (CDControlButton)centerNode.GetChildByTag(300);
				btnApply = (CDControlButton)centerNode.GetChildByTag(301);
				btnRemove = (CDControlButton)centerNode.GetChildByTag(302);
                // Only the Buy title depends on the row; Apply and Remove keep their fixed text.
                btnBuy.SetTitleForState(CDHelper.FormatCost(item.Decal.GoldCost, false), CCControlState.Normal);
            }

			// Written on every call because the buttons of a reused cell still hold the row they
			// showed before.
			btnBuy.UserData = idx;
			btnApply.UserData = idx;
			btnRemove.UserData = idx;
			// Visible and Enabled are set together, so each hidden button is also disabled.
			if (item.IsApplied)
			{
				btnRemove.Visible = btnRemove.Enabled = true;
				btnBuy.Visible = btnBuy.Enabled = false;
				btnApply.Visible = btnApply.Enabled = false;
			}
			else if (item.IsAvailable)
			{
				btnRemove.Visible = btnRemove.Enabled = false;
				btnBuy.Visible = btnBuy.Enabled = false;
				btnApply.Visible = btnApply.Enabled = true;
			}
			else
			{
				btnRemove.Visible = btnRemove.Enabled = false;
				btnBuy.Visible = btnBuy.Enabled = true;
				btnApply.Visible = btnApply.Enabled = false;
			}
            return cellRef;
		}

		public int NumberOfCellsInTableView(CCTableView table)
		{
			return items.Count;
		}

		#endregion

		#region Decal edit panel

		/// <summary>
		/// Lays out a three-row, two-column grid of square buttons in a panel 33% wide and 64%
		/// tall: rotate, then zoom, then cancel and confirm. A button starts as (height − 2 gaps) /
		/// 3 by (width − gap) / 2, and the larger side is clamped to the smaller. On 800x480 that
		/// is 96.256 by 118.8, so both sides become 96.256.
		/// </summary>
		private void CreateDecalEditPanel()
		{
			CCSize ws = CCDirector.SharedDirector.WinSize;
            float btnMargin = ws.Width / 100 * 3F;

			float panelTopMargin = ws.Height / 100 * 18;
			float panelWidth = ws.Width / 100 * 33;
			float panelHeight = ws.Height / 100 * 64;
			float panelSlideInY = ws.Height - panelTopMargin;
			float panelSlideInX = (ws.Width - panelWidth) - btnMargin;

			editPanel = new CCNode();
			// Anchor (0,1) makes Position the panel's top-left corner, 18% below the top of the
			// screen.
			editPanel.AnchorPoint = new CCPoint(0, 1);
			editPanel.ContentSize = new CCSize(panelWidth, panelHeight);
			
			float btnGap = panelHeight / 100 * 3;
			float btnHGap = panelWidth / 100 * 10;

			float btnHeight = (panelHeight - (btnGap * 2)) / 3;
			float btnWidth = (panelWidth - btnHGap) / 2;
			if (btnHeight > btnWidth)
				btnHeight = btnWidth;
			else if (btnWidth > btnHeight)
				btnWidth = btnHeight;

            //first line
			float btnPosY = panelHeight - (btnHeight / 2);
			float btnPosX = btnWidth / 2;

			btnRotateAClock = CreateSquareSizeButton(UIHelper.CI("controls/btn_rotate_aclock"), btnWidth, btnPosX, btnPosY);
			editPanel.AddChild(btnRotateAClock);

			btnPosX += btnWidth + btnHGap;
			btnRotateClock = CreateSquareSizeButton(UIHelper.CI("controls/btn_rotate_clock"), btnWidth, btnPosX, btnPosY);
			editPanel.AddChild(btnRotateClock);

            //second line
			btnPosX = btnWidth / 2;
			btnPosY -= btnHeight + btnGap;
			btnZoomIn = CreateSquareSizeButton(UIHelper.CI("controls/btn_zoom_in"), btnWidth, btnPosX, btnPosY);
			editPanel.AddChild(btnZoomIn);

			btnPosX += btnWidth + btnHGap;
			btnZoomOut = CreateSquareSizeButton(UIHelper.CI("controls/btn_zoom_out"), btnWidth, btnPosX, btnPosY);
			editPanel.AddChild(btnZoomOut);

			btnPosX = btnWidth / 2;
			btnPosY -= btnHeight + btnGap;
			var btnCancel = CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), btnWidth, btnPosX, btnPosY);
			btnCancel.OnButtonTap += new CCButtonTapDelegate(btnCancelEdit_OnButtonTap);
			editPanel.AddChild(btnCancel);

			btnPosX += btnWidth + btnHGap;
			var btnConfirm = CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), btnWidth, btnPosX, btnPosY);
			btnConfirm.OnButtonTap += new CCButtonTapDelegate(btnConfirmEdit_OnButtonTap);
			editPanel.AddChild(btnConfirm);

			// Starts one screen width to the right, off-screen, until editPanelAnimIn runs.
			editPanel.Position = new CCPoint(panelSlideInX + ws.Width, panelSlideInY);

            CCDelayTime inDelay = new CCDelayTime(0.3F);
			var inAnim = new CCMoveTo(0.6F, new CCPoint(panelSlideInX, panelSlideInY));
			var inAnim2 = new CCEaseElasticOut(inAnim);
			editPanelAnimIn = new CCSequence(inDelay, inAnim2);

            var outAnim = new CCMoveTo(0.3F, new CCPoint(panelSlideInX + ws.Width, panelSlideInY));
            editPanelAnimOut = new CCEaseBackIn(outAnim);

			AddChild(editPanel);

			// Builds the polling action: wait BTN_UPDATE_INTERVAL, call CheckButtonsPressed, and
			// repeat forever. StartButtonsCheck and StopButtonsCheck run and stop this single
			// instance.
			CCCallFunc funcCheck = new CCCallFunc(CheckButtonsPressed);
			CCDelayTime waitCheck = new CCDelayTime(BTN_UPDATE_INTERVAL);
			CCSequence seqCheck = new CCSequence(waitCheck, funcCheck);
			buttonCheck = new CCRepeatForever(seqCheck);
		}

		/// <summary>
		/// In Selection, removes the row's decal from the vehicle's applied list, saves stats and
		/// redraws the vehicle, then drops just that row. The row index comes from the button's
		/// UserData.
		/// </summary>
		private void btnRemoveDecal_OnButtonTap(object sender)
		{
			try
			{
                if (step == DecalShopSteps.Selection)
                {
					CDControlButton btn = (CDControlButton)sender;
					int idx = (int)btn.UserData;
                    CDContext.SelectedVehicle.AppliedDecals.Remove(items[idx].Decal);
                    CDContext.GameStats.Save();
                    vehicle.UpdateDecals();

                    items.RemoveAt(idx);
                    listPanel.ReloadData();
                }
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		private void btnApplyDecal_OnButtonTap(object sender)
		{
			try
			{
                if (step == DecalShopSteps.Selection)
                {
                    // Allows at most 10 applied decals. At 10 or more, a warning dialog replaces
                    // entering Edit.
                    if (vehicle.Vehicle.AppliedDecals.Count < 10)
                    {
                        CDControlButton btn = (CDControlButton)sender;
                        int idx = (int)btn.UserData;
                        EditDecal(idx);
                    }
                    else
                    {
                        //warning, cannot apply anymore, must remove something else.
                        dlg = new ConfirmDialog(CDHelper.FormatString(CDRes.decalshop_maxitems, 10), true);
                        dlg.InitDialog(60, 50);
                        dlg.DialogClosed += new Action<bool>(dlgWarning_DialogClosed);
                        AddChild(dlg);
                    }
                }
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		private void btnBuyDecal_OnButtonTap(object sender)
		{
			try
			{
                if (step == DecalShopSteps.Selection)
                {
                    CDControlButton btn = (CDControlButton)sender;
                    // Kept in a field because the row is needed again in dlgBuy_DialogClosed after
                    // the user answers.
                    buyingDecalIdx = (int)btn.UserData;
                    Domain.Decal d = items[buyingDecalIdx].Decal;

                    // Exact gold is enough: with 100 gold, a 100-gold decal offers the purchase.
                    // Otherwise the dialog offers the gold store.
                    if (CDContext.UserStats.CurrentGold >= d.GoldCost)
                    {
                        dlg = new ConfirmDialog(CDHelper.FormatString(CDRes.decalshop_buy,
                            CDHelper.FormatCost(d.GoldCost)));
                        dlg.InitDialog(60, 50);
                        dlg.DialogClosed += new Action<bool>(dlgBuy_DialogClosed);
                        AddChild(dlg);
                    }
                    else
                    {
                        dlg = new ConfirmDialog(CDRes.std_nogold_store);
                        dlg.InitDialog(60, 50);
                        dlg.DialogClosed += new Action<bool>(dlgGetGold_DialogClosed);
                        AddChild(dlg);
                    }
                }
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		/// <summary>
		/// On confirm, buys the stored row's decal through CDContext, then rebuilds the rows and
		/// updates the title bar values. dlg is cleared whatever the outcome.
		/// </summary>
		private void dlgBuy_DialogClosed(bool result)
		{
            try
            {
                if (result)
                {
                    var d = items[buyingDecalIdx].Decal;
                    CDContext.BuyDecal(d);
                    LoadItems();
                    listPanel.ReloadData();

                    UpdateTitlebarValues();
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
            finally
            {
                dlg = null;
            }
		}

        /// <summary>
        /// Opens in-app purchase only if the user accepted the no-gold dialog; dlg is cleared
        /// either way.
        /// </summary>
        private void dlgGetGold_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    OpenIAP();
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
            finally
            {
                dlg = null;
            }
        }

        private void dlgWarning_DialogClosed(bool obj)
        {
            dlg = null;
        }

		/// <summary>
		/// Starts editing the row's decal on the vehicle and seeds the picker and slider from its
		/// current color and opacity, so the Color step opens on those values. The step is still
		/// Selection while seeding, so the value-changed handlers ignore any events this raises.
		/// </summary>
		private void EditDecal(int itemIdx)
		{
			try
			{
				editingDecalIdx = itemIdx;
				vehicle.StartEditDecal(items[itemIdx].Decal);
				colorPicker.SetColor(vehicle.GetEditDecalColor());
				colorSlider.Value = vehicle.GetEditDecalOpacity();
				listPanel.RunAction(listPanelAnimOut);
				editPanel.RunAction(editPanelAnimIn);
				SetCurrentStep(DecalShopSteps.Edit);
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		/// <summary>
		/// Runs the shared polling action; SetCurrentStep calls this on entering Edit.
		/// </summary>
		private void StartButtonsCheck()
		{
			RunAction(buttonCheck);
		}

		/// <summary>
		/// Called for every step other than Edit, including from the constructor before the action
		/// has ever run. Any exception from StopAction is swallowed.
		/// </summary>
		private void StopButtonsCheck()
		{
            try
            {
                StopAction(buttonCheck);
            }
            catch
            {
            }
		}

		private void btnCancelEdit_OnButtonTap(object sender)
		{
			CancelEdit();
		}

		/// <summary>
		/// Moves from Edit to Color and keeps the decal's placement. Nothing is applied until the
		/// Color step is confirmed.
		/// </summary>
		private void btnConfirmEdit_OnButtonTap(object sender)
		{
			try
			{
                if (step == DecalShopSteps.Edit)
                {
                    colorPanel.RunAction(colorPanelAnimIn);
                    editPanel.RunAction(editPanelAnimOut);
                    SetCurrentStep(DecalShopSteps.Color);
                }
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		/// <summary>
		/// Makes one adjustment per poll, checking anticlockwise, clockwise, zoom in and zoom out
		/// in that order. Holding two buttons applies only the first one found.
		/// </summary>
		private void CheckButtonsPressed()
		{
            if (step == DecalShopSteps.Edit)
            {
                if (btnRotateAClock.IsPushed)
                {
                    vehicle.RotateEditDecal(-ROTATE_STEP);
                }
                else if (btnRotateClock.IsPushed)
                {
                    vehicle.RotateEditDecal(ROTATE_STEP);
                }
                else if (btnZoomIn.IsPushed)
                {
                    vehicle.ZoomEditDecal(ZOOM_STEP);
                }
                else if (btnZoomOut.IsPushed)
                {
                    vehicle.ZoomEditDecal(-ZOOM_STEP);
                }
            }
		}

		#endregion
		
		#region Decal color panel

		/// <summary>
		/// Builds the Color panel with the slider on top, the picker below it and cancel and
		/// confirm at the bottom. panelLocY is the screen height minus 17% and 18%, so 65% of it
		/// (312 on a 480-high screen). It serves as the panel's content height and the base for
		/// every vertical measure.
		/// </summary>
		private void CreateDecalColorPanel()
		{

			CCSize ws = CCDirector.SharedDirector.WinSize;
			float btnMargin = ws.Height / 100 * 18;

			float panelHeight = ws.Height / 100 * 17;
			float panelWidth = ws.Width / 100 * 30;
			float panelLocY = ws.Height - panelHeight - btnMargin;
			float panelSlideInY = ws.Height - btnMargin;
			float panelSlideInX = ws.Width - panelWidth - ws.Width / 100 * 3;

			// 3% of the panel height separates the slider from the picker.
			float btnGap = panelLocY / 100 * 3;
			//slider
			colorPanel = new CCNode();
			colorPanel.AnchorPoint = new CCPoint(0, 1);
			colorPanel.ContentSize = new CCSize(panelWidth, panelLocY);

			float sliderAreaHeight = panelLocY / 100 * 12;
			float sliderAreaWidth = panelWidth / 100 * 92;
			float sliderY = panelLocY - sliderAreaHeight / 2;
			float sliderX = panelWidth / 2;

			colorSlider = new CCControlSlider(UIHelper.CI("controls/opacity_slider_track"),
				UIHelper.CI("controls/opacity_slider_prg"), UIHelper.CI("controls/opacity_slider_thumb"));
			float hScale = sliderAreaWidth / colorSlider.ContentSize.Width;
			float vScale = sliderAreaHeight / colorSlider.ContentSize.Height;
			// Scales uniformly by the tighter of the two fits, so the slider keeps its aspect
			// ratio inside the 92% by 12% area. The scaled height then replaces the area height
			// for placing the picker.
			colorSlider.Scale = Math.Min(hScale, vScale);
			sliderAreaHeight = colorSlider.ContentSizeInPixels.Height;
			colorSlider.AnchorPoint = new CCPoint(.5F, .5F);
			colorSlider.Position = new CCPoint(sliderX, sliderY);
			// The 25–255 range fits the byte cast in ColorSliderValueChanged and keeps opacity
			// from dropping below 25.
			colorSlider.MinimumValue = 25;
			colorSlider.MaximumValue = 255;

			colorSlider.AddTargetWithActionForControlEvents(this, ColorSliderValueChanged, CCControlEvent.ValueChanged);            
			colorPanel.AddChild(colorSlider);

			//color picker
			float colorPickerHeight = panelLocY / 100 * 62;
			// The picker centre sits below the slider and the gap, then half of its 62% height
			// further down.
			sliderY = panelLocY - btnGap - sliderAreaHeight - colorPickerHeight / 2;

            colorPicker = new CCControlColourPicker();
            colorPicker.Scale = colorPickerHeight / colorPicker.ContentSize.Height;
            // Both paddings take the same pixel-minus-point height difference, and the picker
            // centre is offset by half of each.
            float spectrumPadding = colorPicker.ContentSizeInPixels.Height - colorPicker.ContentSize.Height; //X and Y padding of sprite
            float huePadding = colorPicker.ContentSizeInPixels.Height - colorPicker.ContentSize.Height; //X and Y padding of sprite
			//according to documentation, contentsize for width has bad calculation, so we need to take the height admit some white space.
			sliderX += huePadding / 2;
			sliderY += spectrumPadding / 2;
			colorPicker.AnchorPoint = new CCPoint(.5F, .5F);            
			colorPicker.Position = new CCPoint(sliderX, sliderY);                        
			colorPicker.AddTargetWithActionForControlEvents(this, ColorPickerValueChanged, CCControlEvent.ValueChanged);            
			colorPanel.AddChild(colorPicker);

            //Cancel/confirm
			float btnHPadding = panelWidth / 100 * 18;
			float btnHeight = panelLocY / 100 * 30;
            // btnGap is reused as the buttons' centre Y, half their height, so they rest on the
            // bottom of the panel's content. sliderX is reused for their X, placing them
            // symmetrically about the middle with btnHPadding between them.
            btnGap = btnHeight / 2;
            sliderX = panelWidth / 2 - btnHPadding / 2 - btnHeight / 2;
			CDControlButton btnCancel = CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), btnHeight, sliderX, btnGap);
			btnCancel.OnButtonTap += new CCButtonTapDelegate(btnCancelColor_OnButtonTap);
			colorPanel.AddChild(btnCancel);

			sliderX = panelWidth / 2 + btnHPadding / 2 + btnHeight / 2;
			CDControlButton btnConfirm = CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), btnHeight, sliderX, btnGap);
            btnConfirm.OnButtonTap += new CCButtonTapDelegate(btnConfirmColor_OnButtonTap);
			colorPanel.AddChild(btnConfirm);

			// Starts off-screen to the right, with its top-left 18% below the screen top like the
			// edit panel.
			colorPanel.Position = new CCPoint(panelSlideInX + ws.Width, panelSlideInY);

			CCDelayTime inDelay = new CCDelayTime(0.3F);
			var inAnim = new CCMoveTo(0.6F, new CCPoint(panelSlideInX, panelSlideInY));
			var inAnim2 = new CCEaseElasticOut(inAnim);
			colorPanelAnimIn = new CCSequence(inDelay, inAnim2);

            var outAnim = new CCMoveTo(0.3F, new CCPoint(panelSlideInX + ws.Width, panelSlideInY));
            colorPanelAnimOut = new CCEaseBackIn(outAnim);

			AddChild(colorPanel);
		}

		/// <summary>
		/// Acts only in Color. The float value is truncated to a byte, so 127.8 becomes 127.
		/// </summary>
		public void ColorSliderValueChanged(object sender, CCControlEvent controlEvent)
		{
			try
			{
				if (step == DecalShopSteps.Color)
				{
					var controlSlider = (CCControlSlider)sender;
					vehicle.SetEditDecalOpacity((byte)controlSlider.Value);
				}
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		/// <summary>
		/// Acts only in Color, passing the picker's current color to the decal being edited.
		/// </summary>
		public void ColorPickerValueChanged(object sender, CCControlEvent controlEvent)
		{
			try
			{
				if (step == DecalShopSteps.Color)
				{
					var controlColourPicker = (CCControlColourPicker) sender;
					CCColor3B c = controlColourPicker.Color;
					vehicle.SetEditDecalColor(c);
				}
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

		private void btnCancelColor_OnButtonTap(object sender)
		{
            CancelColor();
		}

		/// <summary>
		/// Commits the edited decal through CDContext, ends the vehicle's edit session and redraws
		/// its decals. It then rebuilds the rows, slides the list back in and returns to Selection.
		/// </summary>
		private void btnConfirmColor_OnButtonTap(object sender)
		{
			try
			{
				if (step == DecalShopSteps.Color)
				{
                    var decal = vehicle.GetEditDecal();
                    CDContext.ApplyDecal(decal);

					vehicle.CancelEditDecal();
					vehicle.UpdateDecals();

                    LoadItems();
                    listPanel.ReloadData();

					colorPanel.RunAction(colorPanelAnimOut);
					listPanel.RunAction(listPanelAnimIn);
					SetCurrentStep(DecalShopSteps.Selection);
				}
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
		}

        /// <summary>
        /// Steps back from Color to Edit. The edit session stays open, and color and opacity
        /// already sent to the vehicle are kept.
        /// </summary>
        private void CancelColor()
        {
            try
            {
                if (step == DecalShopSteps.Color)
                {
                    colorPanel.RunAction(colorPanelAnimOut);
                    editPanel.RunAction(editPanelAnimIn);

                    SetCurrentStep(DecalShopSteps.Edit);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }   
        }

		#endregion

        /// <summary>
        /// Discards the vehicle's edit session and returns from Edit to the list. Both the back
        /// button and the edit panel's cancel button land here.
        /// </summary>
        private void CancelEdit()
        {
			try
			{
                if (step == DecalShopSteps.Edit)
                {
                    vehicle.CancelEditDecal();

                    listPanel.RunAction(listPanelAnimIn);
                    editPanel.RunAction(editPanelAnimOut);

                    SetCurrentStep(DecalShopSteps.Selection);
                }
			}
			catch (Exception ex)
			{
				CDHelper.HandleCommonError(ex, this);
			}
        }
	}
}
