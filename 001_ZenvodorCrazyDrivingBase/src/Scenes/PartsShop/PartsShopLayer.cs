/*
 * Shows a parts shop for the selected vehicle using two table views. One lists upgrade categories,
 * and the other lists the upgrades of the tapped category and slides in as the category list
 * slides out. The layer is the data source and delegate for both tables and tells them apart by
 * reference. Tapping a category rebuilds the upgrade list and swaps the panels. Applying, removing
 * or confirming the purchase of an upgrade updates CDContext and the vehicle's visuals, then swaps
 * back. The fields isShowingItems and dlg record which panel is showing and whether a dialog is
 * open, and the back button unwinds them in that order.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.PartsShop
{
	public class PartsShopLayer : BaseShowVehicleLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
	{
		/// <summary>
		/// Set in TableCellTouched just before ReloadItems, which filters upgrades by its Code.
		/// </summary>
		private ItemCategory selectedCategory;
		/// <summary>
		/// True while the items panel is on screen. It blocks further category taps, gates every
		/// item action, and is cleared whenever the category panel slides back.
		/// </summary>
		private bool isShowingItems = false;

		private CCTableView catListPanel;
		private CCTableView itemsListPanel;

		/// <summary>
		/// Loaded once in the constructor and indexed by category cell tag.
		/// </summary>
		private List<ItemCategory> categories;
		/// <summary>
		/// Starts empty, so the items table reports zero cells until a category is chosen.
		/// </summary>
		private List<UpgradeItem> upgrades;
		/// <summary>
		/// Zero width until the first category cell is built. It then caches the measured size of
		/// the longest category name, so every category label gets the same scale.
		/// </summary>
		private CCSize categoryTextSize;

		/// <summary>
		/// Each of these four sequences is built once per panel and passed to RunAction on every
		/// swap.
		/// </summary>
		private CCActionInterval catListPanelAnimIn;
		private CCActionInterval catListPanelAnimOut;
		private CCActionInterval itemsListPanelAnimIn;
		private CCActionInterval itemsListPanelAnimOut;

		//bounding box size of cell
		private float itemWidth;
		private float itemHeight;

		/// <summary>
		/// Non-null while a confirm dialog is open; the dialog-closed handlers set it back to null.
		/// </summary>
		private ConfirmDialog dlg;

		public PartsShopLayer ( )
		{
			CreateBackgroundStd (false);

			CreateStdTitleBar (Res.Strings.CDRes.upgrades_title);

			// Must run before CreateContents, because the category panel calls ReloadData on
			// creation and that queries categories.Count.
			LoadCategories ();
			CreateContents ();

			ScheduleUpdate ();
		}

		#region behavior

		public override void OnBackButtonTap (object sender)
		{
			if (!BackButtonPressed ()) {
				base.OnBackButtonTap (sender);
			}
		}

		/// <summary>
		/// Returns true when it handled the press itself, either by closing an open dialog or by
		/// returning from items to categories. False lets the base class handle back.
		/// </summary>
		public bool BackButtonPressed ()
		{
			if (dlg != null) {
				dlg.Close (false);
				return true;
			}
			if (isShowingItems) {
				CancelItems ();
				return true;
			}
			return false;
		}

		private void LoadCategories ()
		{
			categories = UpgradeHelper.GetCategories (CDContext.SelectedVehicle);
			upgrades = new List<UpgradeItem> ();
		}

		/// <summary>
		/// Builds the list in two passes. First come the vehicle's available upgrades in the
		/// category, flagged applied or available; then come the purchasable ones. Example:
		/// available A and B with A applied, plus purchasable C, gives A(applied), B(available),
		/// C(neither).
		/// </summary>
		private void ReloadItems ()
		{
			upgrades = new List<UpgradeItem> ();

			List<Upgrade> applied = CDContext.SelectedVehicle.AppliedUpgrades;
			List<Upgrade> available = CDContext.SelectedVehicle.AvailableUpgrades;

			foreach (Upgrade u in available) {
				if (u.CategoryCode == selectedCategory.Code) {
					// Relies on List.Contains, which uses Upgrade's equality.
					bool isApplied = applied.Contains (u);

					upgrades.Add (new UpgradeItem (u, isApplied, !isApplied));
				}
			}
			List<Upgrade> purchasable = UpgradeHelper.GetPurchasableUpgradesByCategory (CDContext.SelectedVehicle, selectedCategory.Code);
			foreach (Upgrade u in purchasable) {
				upgrades.Add (new UpgradeItem (u, false, false));
			}
			// Reloading here makes the table re-query the new count and cells.
			itemsListPanel.ReloadData ();

		}

		#endregion

		#region contents

		private void CreateContents ()
		{
			CreateVehicle ();
			CreateCategoriesListPanel ();
			CreateItemsListPanel ();
		}

		/// <summary>
		/// Example for a 1000x600 window: the width is 350, the height 384, y is 108 and x is
		/// 1000-350-30 = 620.
		/// </summary>
		private void CreateCategoriesListPanel ()
		{
			//35% of screen width
			float panelWidth = CCDirector.SharedDirector.WinSize.Width / 100f * 35f;

			//64% of screen height
			float panelHeight = CCDirector.SharedDirector.WinSize.Height / 100f * 64f;

			//below titlebar
			float panelY = CCDirector.SharedDirector.WinSize.Height / 100f * 18f;

			// is aligned to the right with a small margin
			float panelX = CCDirector.SharedDirector.WinSize.Width
				- panelWidth - CCDirector.SharedDirector.WinSize.Width / 100f * 3f;

			//for proper cell scaling create a background sprite
			CCSprite bgSprite = new CCSprite (UIHelper.CI ("controls/list_item_bg01"));
			// Scales the background image to the panel width; the cell size below is read from
			// this sprite.
			bgSprite.Scale = panelWidth / bgSprite.ContentSize.Width;

			//width and height of a cell to display in list
			itemWidth = bgSprite.ContentSizeInPixels.Width;
			// Both panel builders set itemWidth and itemHeight from the same image, so both tables
			// share one cell size.
			itemHeight = bgSprite.ContentSizeInPixels.Height;

			////////////////////////////////////////////////
			catListPanel = new CCTableView (this, new CCSize (panelWidth, panelHeight));
			catListPanel.Direction = CCScrollViewDirection.kCCScrollViewDirectionVertical;
			catListPanel.Delegate = this;
			catListPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.kCCTableViewFillTopDown;

			catListPanel.Position = new CCPoint (panelX, panelY);

			// Z order -1 draws the panel behind children added at the default order.
			AddChild (catListPanel, -1);

			catListPanel.ReloadData ();

			//prepare animation
			CCDelayTime wait = new CCDelayTime (0.3f);
			// The in-animation waits 0.3s, then elastically returns the panel to its on-screen
			// spot. The out-animation waits 0.1s, then moves it one window width to the right.
			CCMoveTo moveIn = new CCMoveTo (0.5f, new CCPoint (panelX, panelY));
			CCEaseElasticOut elasticIn = new CCEaseElasticOut (moveIn);

			catListPanelAnimIn = new CCSequence (wait, elasticIn);

			CCDelayTime wait1 = new CCDelayTime (0.1f);
			CCMoveTo moveOut = new CCMoveTo (0.3f, new CCPoint (panelX + CCDirector.SharedDirector.WinSize.Width, panelY));
			CCEaseBackIn elasticOut = new CCEaseBackIn (moveOut);

			catListPanelAnimOut = new CCSequence (wait1, elasticOut);
		}

		//almost copy, but is always off screen by default
		private void CreateItemsListPanel ()
		{
			//35% of screen width
			float panelWidth = CCDirector.SharedDirector.WinSize.Width / 100f * 35f;

			//64% of screen height
			float panelHeight = CCDirector.SharedDirector.WinSize.Height / 100f * 64f;

			//below titlebar
			float panelY = CCDirector.SharedDirector.WinSize.Height / 100f * 18f;

			// is aligned to the right with a small margin
			float panelX = CCDirector.SharedDirector.WinSize.Width
				- panelWidth - CCDirector.SharedDirector.WinSize.Width / 100f * 3f;

			//for proper cell scaling create a background sprite
			CCSprite bgSprite = new CCSprite (UIHelper.CI ("controls/list_item_bg01"));
			bgSprite.Scale = panelWidth / bgSprite.ContentSize.Width;

			//width and height of a cell to display in list
			itemWidth = bgSprite.ContentSizeInPixels.Width;
			itemHeight = bgSprite.ContentSizeInPixels.Height;

			/////////////////////////////////////////
			itemsListPanel = new CCTableView (this, new CCSize (panelWidth, panelHeight));
			itemsListPanel.Direction = CCScrollViewDirection.kCCScrollViewDirectionVertical;
			itemsListPanel.Delegate = this;
			itemsListPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.kCCTableViewFillTopDown;

			// Starts one window width to the right, off screen (620+1000 = 1620 in the example
			// above), and only arrives through itemsListPanelAnimIn.
			itemsListPanel.Position = new CCPoint (panelX + CCDirector.SharedDirector.WinSize.Width, panelY);

			AddChild (itemsListPanel, -1);

			//prepare animation
			CCDelayTime wait = new CCDelayTime (0.3f);
			CCMoveTo moveIn = new CCMoveTo (0.5f, new CCPoint (panelX, panelY));
			CCEaseElasticOut elasticIn = new CCEaseElasticOut (moveIn);

			itemsListPanelAnimIn = new CCSequence (wait, elasticIn);

			CCDelayTime wait1 = new CCDelayTime (0.1f);
			CCMoveTo moveOut = new CCMoveTo (0.3f, new CCPoint (panelX + CCDirector.SharedDirector.WinSize.Width, panelY));
			CCEaseBackIn elasticOut = new CCEaseBackIn (moveOut);

			itemsListPanelAnimOut = new CCSequence (wait1, elasticOut);
		}

		public void TableCellHighlight (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellUnhighlight (CCTableView table, CCTableViewCell cell)
		{
		}

		public void TableCellWillRecycle (CCTableView table, CCTableViewCell cell)
		{
		}

		public void ScrollViewDidScroll (CCScrollView view)
		{
		}

		public void ScrollViewDidZoom (CCScrollView view)
		{
		}

		public CCSize TableCellSizeForIndex (CCTableView table, int idx)
		{
			return new CCSize (itemWidth, itemHeight);
		}

		/// <summary>
		/// Category cells keep their node tree when recycled and only swap the icon (tag 210) and
		/// label (tag 200). Item cells are rebuilt from scratch on every call.
		/// </summary>
		public CCTableViewCell TableCellAtIndex (CCTableView table, int idx)
		{
			//first, see if we have a reusable cell, if null, create new and add items
			CCTableViewCell cell = table.DequeueCell ();

			//list of categories
			if (table == catListPanel) {
				// Both index reads assume idx is within the count returned by
				// NumberOfCellsInTableView.
				ItemCategory cat = categories [idx];

				if (null == cell) {
					cell = new CCTableViewCell ();

					//create new cell
					CCNode nd = new CCNode ();
					nd.Position = new CCPoint (itemWidth / 2, itemHeight / 2);

					CCSprite bg = new CCSprite (UIHelper.CI ("controls/list_item_bg01"));
					bg.Scale = itemWidth / bg.ContentSize.Width;
					nd.AddChild (bg);

					//calculate the string cell size
					if (categoryTextSize.Width == 0) {
						categoryTextSize = GetCategoryTextSize ();
					}

					//ideally we wish our text to occupy 60% of the cell's height
					float idealTextHeight = itemHeight / 100 * 60;
					//and 65% of its width to have it well inside the cell
					float idealTextWidth = itemWidth / 100 * 65;

					CCLabelBMFont lbl = new CCLabelBMFont (cat.Name, "fonts/std-main-font-export.fnt");
					//get both scale factors
					float sfx = idealTextWidth / categoryTextSize.Width;
					float sfy = idealTextHeight / categoryTextSize.Height;

					//use the smallest of both to ensure it will fit in the cell
					// and assign the scale
					lbl.Scale = Math.Min (sfx, sfy);

					//position as the center (without considering scale
					float xt = itemWidth / 100 * 10;
					// Shifts the label 10% of the cell width right of the cell centre, leaving
					// room for the icon on the left.
					float yt = 0;
					lbl.Position = new CCPoint (xt, yt);
					lbl.Tag = 200; //id so we can fetch it as needed
					nd.AddChild (lbl);


					//add a small image
					// take 90% of width and height
					float idealIconHeight = itemHeight / 100 * 90;
					float idealIconWidth = itemWidth / 100 * 90;
					CCSpriteFit icon = new CCSpriteFit (UIHelper.CI ("controls/" + cat.IconImage), idealIconWidth, idealIconHeight);

					// With a left-middle anchor, the icon's left edge sits 5% of the cell width
					// beyond the cell's left edge, raised by 5% of its height.
					float xi = -(itemWidth / 2) - itemWidth / 100 * 5;
					float yi = itemHeight / 100 * 5;
					icon.Tag = 210;
					icon.AnchorPoint = new CCPoint (0, 0.5f);
					icon.Position = new CCPoint (xi, yi);
					nd.AddChild (icon);

					//add node to cell
					cell.AddChild (nd);

				} else {
					//retrieve item and update its contents
					CCNode nd = cell.Children [0];
					CCSpriteFit icon = (CCSpriteFit)nd.GetChildByTag (210);
					icon.InitWithFile (UIHelper.CI ("controls/" + cat.IconImage));
					icon.AnchorPoint = new CCPoint (0, 0.5f);

					CCLabelBMFont txt = (CCLabelBMFont)nd.GetChildByTag (200);
					txt.Text = cat.Name;
				}
			} else if (table == itemsListPanel) {
				UpgradeItem upgrade = upgrades [idx];

				if (null == cell) {
					cell = new CCTableViewCell ();
				} else {
					//cell already created. discard previous contents
					cell.RemoveAllChildrenWithCleanup (true);
				}

				// The index is passed so the item's tap events report a position in upgrades.
				PartsShopListItem itemPanel = new PartsShopListItem (upgrade, idx, itemWidth, itemHeight, vehicle.GetColorBody ());
				itemPanel.Position = new CCPoint (itemWidth / 2, itemHeight / 2);
				itemPanel.BuyItemTapped += new PartsShopListItem.BuyItemTappedDelegate (itemPanel_BuyItemTapped);
				itemPanel.ApplyItemTapped += new PartsShopListItem.ApplyItemTappedDelegate (itemPanel_ApplyItemTapped);
				itemPanel.RemoveItemTapped += new PartsShopListItem.RemoveItemTappedDelegate (itemPanel_RemoveItemTapped);

				cell.AddChild (itemPanel);

			}

			// TableCellTouched reads this tag to map a tapped cell back to categories.
			cell.Tag = idx;

			return cell;
		}

		/// <summary>
		/// Only category taps act, and only when no scene transition is running and the items panel
		/// is not already showing. Exceptions are routed to CDHelper.
		/// </summary>
		public void TableCellTouched (CCTableView table, CCTableViewCell cell)
		{
			try {
				if (!IsInTransition
					&& table == catListPanel
					&& !isShowingItems
					) {

					int idx = cell.Tag;
					selectedCategory = categories [idx];

					//prepare items
					ReloadItems ();

					//we swap cat by items categories
					catListPanel.RunAction (catListPanelAnimOut);
					itemsListPanel.RunAction (itemsListPanelAnimIn);

					isShowingItems = true;
				}
			} catch (System.Exception ex) {
				CDHelper.HandleCommonError (ex, this);
			}
		}

		/// <summary>
		/// Picks the longest name by character count, not rendered width, skipping null names. On a
		/// tie, the earlier name wins.
		/// </summary>
		private CCSize GetCategoryTextSize ()
		{
			//find the larget string and create a label with its contents to measure final size
			String larget = "";
			foreach (var item in categories) {
				if (null != item.Name) {
					if (item.Name.Length > larget.Length) {
						larget = item.Name;
					}
				}
			}

			CCLabelBMFont txt = new CCLabelBMFont (larget, "fonts/std-main-font-export.fnt");

			return txt.ContentSize;

		}

		/// <summary>
		/// Any table other than these two gets zero cells.
		/// </summary>
		public int NumberOfCellsInTableView (CCTableView table)
		{
			if (table == catListPanel) {
				return categories.Count;
			} 
			if (table == itemsListPanel) {
				return upgrades.Count;
			}

			return 0;
		}
		#endregion

		#region hanlde item action

		/// <summary>
		/// Removes the upgrade from the vehicle, refreshes the visuals for its category, and
		/// returns to the category list.
		/// </summary>
		private void itemPanel_RemoveItemTapped (int idx)
		{
			try {
				if (isShowingItems) {
					CDContext.RemoveUpgrade (upgrades [idx].Upgrade);
					vehicle.InitOrUpdateVisualUpgrades (upgrades [idx].Upgrade.CategoryCode);
					//go back to category panel
					catListPanel.RunAction (catListPanelAnimIn);
					itemsListPanel.RunAction (itemsListPanelAnimOut);
					isShowingItems = false;
				}
			} catch (System.Exception ex) {
				CDHelper.HandleCommonError (ex, this);
			}
		}

		/// <summary>
		/// Mirrors the remove handler but applies the upgrade instead.
		/// </summary>
		private void itemPanel_ApplyItemTapped (int idx)
		{
			try {
				if (isShowingItems) {
					CDContext.ApplyUpgrade (upgrades [idx].Upgrade);
					vehicle.InitOrUpdateVisualUpgrades (upgrades [idx].Upgrade.CategoryCode);
					//go back to category panel
					catListPanel.RunAction (catListPanelAnimIn);
					itemsListPanel.RunAction (itemsListPanelAnimOut);
					isShowingItems = false;
				}
			} catch (System.Exception ex) {
				CDHelper.HandleCommonError (ex, this);
			}
		}

		/// <summary>
		/// Holds the tapped index between the buy tap and the confirm dialog's callback.
		/// </summary>
		private int buyingUpgradeIdx;

		private void itemPanel_BuyItemTapped (int idx)
		{
			try {
				if (isShowingItems) {
					//confirm the dialogue
					buyingUpgradeIdx = idx;
					Upgrade u = upgrades [buyingUpgradeIdx].Upgrade;

					// With enough gold, the dialog asks to confirm the formatted cost. Otherwise a
					// different dialog offers the store.
					if (CDContext.UserStats.CurrentGold >= u.GoldCost) {

						dlg = new ConfirmDialog (CDHelper.FormatString (Res.Strings.CDRes.upgrades_buy
							, new object[]{ CDHelper.FormatCost (u.GoldCost) }));
						dlg.InitDialog (60f, 50f);
						dlg.DialogClosed += new Action<bool> (dlgBuy_DialogClosed);

						AddChild (dlg);
					} else {
						//no gold
						dlg = new ConfirmDialog (Res.Strings.CDRes.std_nogold_store);
						dlg.InitDialog (60f, 50f);
						dlg.DialogClosed += new Action<bool> (dlgGetGold_DialogClosed);

						AddChild (dlg);
					}
				}
			} catch (System.Exception ex) {
				CDHelper.HandleCommonError (ex, this);
			}
		}

		/// <summary>
		/// Only a positive result acts. Purchase comes before apply, and the title bar is refreshed
		/// after the purchase.
		/// </summary>
		private void dlgBuy_DialogClosed (bool result)
		{
			try {
				if (result) {
					Upgrade u = upgrades [buyingUpgradeIdx].Upgrade;
					CDContext.BuyUpgrade (u);

					UpdateTitlebarValues ();
					//keep the logic of behaviour equal than in OnCellTap, because user
					//also expect the item the apply
					CDContext.ApplyUpgrade (u);
					vehicle.InitOrUpdateVisualUpgrades (u.CategoryCode);
					//go back to category panel
					catListPanel.RunAction (catListPanelAnimIn);
					itemsListPanel.RunAction (itemsListPanelAnimOut);
					isShowingItems = false;

				}
			} catch (System.Exception ex) {
				CDHelper.HandleCommonError (ex, this);
			} finally {
				// Cleared in finally, so BackButtonPressed stops treating a dialog as open even if
				// the purchase throws.
				dlg = null;
			}
		}

		/// <summary>
		/// A positive answer opens the in-app purchase screen; dlg is cleared either way.
		/// </summary>
		private void dlgGetGold_DialogClosed (bool result)
		{
			try {
				if (result) {
					//go to shop
					OpenIAP ();
				}
			} catch (System.Exception ex) {
				CDHelper.HandleCommonError (ex, this);
			} finally {
				dlg = null;
			}
		}

		private void dlgWarning_DialogClosed (bool obj)
		{
			dlg = null;
		}

		/// <summary>
		/// Same slide-back as after an item action, but leaves the vehicle and its upgrades
		/// unchanged.
		/// </summary>
		private void CancelItems ()
		{
			try {
				if (isShowingItems) {
					isShowingItems = false;

					catListPanel.RunAction (catListPanelAnimIn);
					itemsListPanel.RunAction (itemsListPanelAnimOut);
				}
			} catch (System.Exception ex) {
				CDHelper.HandleCommonError (ex, this);
			}
		}
		#endregion

		/// <summary>
		/// Row model for the items table. ReloadItems creates three kinds: applied (true, false),
		/// available but not applied (false, true), and purchasable (false, false).
		/// </summary>
		public class UpgradeItem
		{
			public Upgrade Upgrade { get; set; }

			public bool IsApplied { get; set; }

			public bool IsAvailable { get; set; }

			public UpgradeItem (Upgrade upgrade, bool isApplied, bool isAvailable)
			{
				Upgrade = upgrade;
				IsApplied = isApplied;
				IsAvailable = isAvailable;
			}
		}
	}
}
