/*
 * Builds one row of the parts shop list for a single upgrade and raises index-carrying events when
 * its buy, apply or remove button is tapped. The constructor stores the row size and calls
 * CreateContents. CreateContents lays out the background, description, part image, three
 * overlapping buttons and a rotated points-lock overlay, tags each child, and then calls
 * UpdateLock. UpdateLock finds those children by tag and shows exactly one of three states:
 * applied, unlocked by points, or locked. Each button carries the row index in UserData, and the
 * tap handlers pass that index on to subscribers.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Common;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.PartsShop
{
    public class PartsShopListItem : CCNode
    {
        /// <summary>
        /// Each event wraps a private delegate field through explicit add/remove accessors, so the
        /// tap handlers can check that field for null before invoking it.
        /// </summary>
        public delegate void BuyItemTappedDelegate(int idx);
        private BuyItemTappedDelegate baBuyItemTapped;
        public event BuyItemTappedDelegate BuyItemTapped
        {
            add { baBuyItemTapped += value; }
            remove { baBuyItemTapped -= value; }
        }

        public delegate void ApplyItemTappedDelegate(int idx);
        private ApplyItemTappedDelegate baApplyItemTapped;
        public event ApplyItemTappedDelegate ApplyItemTapped
        {
            add { baApplyItemTapped += value; }
            remove { baApplyItemTapped -= value; }
        }

        public delegate void RemoveItemTappedDelegate(int idx);
        private RemoveItemTappedDelegate baRemoveItemTapped;
        public event RemoveItemTappedDelegate RemoveItemTapped
        {
            add { baRemoveItemTapped += value; }
            remove { baRemoveItemTapped -= value; }
        }


        /// <summary>
        /// Row size, set once in the constructor; every child size and position is a percentage of
        /// these two values.
        /// </summary>
        private float fItemWidth;
        private float fItemHeight;

        /// <summary>
        /// The size fields are assigned before CreateContents runs because all layout there is
        /// derived from them.
        /// </summary>
        public PartsShopListItem(PartsShopLayer.UpgradeItem upgrade, int idx, float itemWidth, float itemHeight, CCColor3B bodyColor)
        {
            fItemWidth = itemWidth;
            fItemHeight = itemHeight;

            CreateContents(upgrade, idx, bodyColor);
        }

        private void CreateContents(PartsShopLayer.UpgradeItem upgrade, int idx, CCColor3B bodyColor)
        {
            // UpdateLock looks children up with the literal values 300, 301, 302, 305 and 306, so
            // changing a constant here breaks those lookups.
            const int MENU_BUTTON_TAG = 200;
            const int BUY_BUTTON_TAG = 300;
            const int APPLY_BUTTON_TAG = 301;
            const int REMOVE_BUTTON_TAG = 302;
            const int POINTS_LOCK_TAG = 305;

            ContentSize = new CCSize(fItemWidth, fItemHeight);


            // The background sprite keeps its default centred anchor at (0,0), so the row's local
            // origin is its centre and the other positions below are offsets from that centre.
            CCSprite sprBg = new CCSprite(UIHelper.CI("controls/" + (upgrade.IsApplied ? "list_item_bg_sel" : "list_item_bg01")));
            // This resolves to tag 150.
            sprBg.Tag = MENU_BUTTON_TAG - 50;
            sprBg.Scale = fItemWidth / sprBg.ContentSize.Width;
            AddChild(sprBg);


            // Example for a 400x100 row: the description fits within 240x30 and is right-anchored
            // at x = 200 - 20 = 180, y = 8.
            float maxHeight = fItemHeight / 100 * 30;
            float maxWidth = fItemWidth / 100 * 60;
            CCLabelBMFontFit labDescription = new CCLabelBMFontFit(upgrade.Upgrade.Description, "fonts/std-main-font-export.fnt",
                maxWidth, maxHeight);
            float posX, posY;
            posX = fItemWidth / 2 - fItemWidth / 100 * 5;
            posY = fItemHeight / 100 * 8;
            labDescription.Position = new CCPoint(posX, posY);
            labDescription.AnchorPoint = new CCPoint(1, 0.5f);
            labDescription.Tag = MENU_BUTTON_TAG + 10;
            AddChild(labDescription);


            // The part image fits within 40% of the width and 80% of the height and is
            // left-anchored 5% in from the left edge.
            maxHeight = fItemHeight / 100 * 80;
            maxWidth = fItemWidth / 100 * 40;
            CCSpriteFit tmpl = new CCSpriteFit(upgrade.Upgrade.ShopImageName, maxWidth, maxHeight);
            posX = -(fItemWidth / 2) + (fItemWidth / 100 * 5);
            posY = 0;
            tmpl.Tag = MENU_BUTTON_TAG;
            tmpl.AnchorPoint = new CCPoint(0, 0.5f);
            tmpl.Position = new CCPoint(posX, posY);
            // Parts flagged as body colour are tinted with the colour passed in, so the preview
            // matches the car.
            if (upgrade.Upgrade.IsBodyColor)
            {
                tmpl.Color = bodyColor;
            }
            AddChild(tmpl);


            CCScale9SpriteFile btnBg = new CCScale9SpriteFile(UIHelper.CI("controls/btn_buy_item"));
            float btnHeight, btnWidth;
            // The button is 60% of the row height, and its width keeps the image's aspect ratio;
            // for a height of 100 the centre Y is -50 + 30 - 2 = -22.
            btnHeight = fItemHeight / 100 * 60;
            btnWidth = btnHeight * (btnBg.ContentSize.Width / btnBg.ContentSize.Height);
            posX = fItemWidth / 2 + fItemWidth / 100 * 3;
            posY = -(fItemHeight / 2) + (btnHeight / 2) - fItemHeight / 100 * 2;
            CDControlButton btnBuy = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_buy_item"),
                btnWidth, btnHeight,
                posX, posY,
                CDHelper.FormatCost(upgrade.Upgrade.GoldCost, false), new CCSize(7, 40), true);
            btnBuy.OnButtonTap += btnBuyUpgrade_OnButtonTap;
            btnBuy.Tag = BUY_BUTTON_TAG;
            btnBuy.AnchorPoint = new CCPoint(1, 0.5f);
            AddChild(btnBuy);


            // Apply uses the same size and position as Buy; UpdateLock never shows both at once.
            CDControlButton btnApply = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/std_button_blue"),
                btnWidth, btnHeight,
                posX, posY,
                CDRes.std_apply);
            btnApply.OnButtonTap += btnApplyUpgrade_OnButtonTap;
            btnApply.Tag = APPLY_BUTTON_TAG;
            btnApply.AnchorPoint = new CCPoint(1, 0.5f);
            AddChild(btnApply);

            // Remove is 70% of the size and is re-centred so its bottom edge matches the other
            // buttons; for a height of 100 it is 42 tall, with centre Y -50 + 21 - 2 = -31.
            btnWidth *= 0.7f;
            btnHeight *= 0.7f;
            posY = -(fItemHeight / 2) + (btnHeight / 2) - fItemHeight / 100 * 2;
            CDControlButton btnRemove = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/std_button_red"),
                btnWidth, btnHeight,
                posX, posY,
                CDRes.std_remove);
            btnRemove.OnButtonTap += btnRemoveUpgrade_OnButtonTap;
            btnRemove.Tag = REMOVE_BUTTON_TAG;
            btnRemove.AnchorPoint = new CCPoint(1, 0.5f);
            AddChild(btnRemove);

            // The row index is stored as a boxed int on each button, and the tap handlers unbox it
            // from the sender.
            btnBuy.UserData = idx;
            btnApply.UserData = idx;
            btnRemove.UserData = idx;


            // The container is moved to the bottom-left corner, so its children use bottom-left
            // coordinates; the stretched locked background centred at (w/2, h/2) then covers the
            // whole row.
            CCNode pointsLockCont = new CCNode();
            pointsLockCont.Tag = POINTS_LOCK_TAG;
            pointsLockCont.Position = new CCPoint(-fItemWidth / 2, -fItemHeight / 2);

            CCSprite sprPointsBg = new CCSprite(UIHelper.CI("controls/list_item_bg_locked"));
            sprPointsBg.ScaleX = ContentSize.Width / sprPointsBg.ContentSize.Width;
            sprPointsBg.ScaleY = ContentSize.Height / sprPointsBg.ContentSize.Height;
            sprPointsBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
            sprPointsBg.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
            pointsLockCont.AddChild(sprPointsBg);


            CCNode plockCont = new CCNode();
            plockCont.Tag = POINTS_LOCK_TAG + 1;
            CCSprite sprPoints = new CCSprite(UIHelper.CI("controls/points_icon"));
            CCLabelBMFont labPoints = new CCLabelBMFont(CDHelper.FormatValue(upgrade.Upgrade.PointsRequired), "fonts/std-main-font-export.fnt");
            // The icon is scaled to 25% of the row height and the label to 23%, both
            // centre-anchored.
            float ptsHeight = ContentSize.Height / 100 * 25;
            sprPoints.Tag = 101;
            sprPoints.AnchorPoint = new CCPoint(0.5f, 0.5f);
            sprPoints.Scale = ptsHeight / sprPoints.ContentSize.Height;
            ptsHeight = ContentSize.Height / 100 * 23;
            labPoints.Tag = 100;
            labPoints.AnchorPoint = new CCPoint(0.5f, 0.5f);
            labPoints.Scale = ptsHeight / labPoints.ContentSize.Height;
            // The icon's centre is shifted left by half the icon width plus half the label width,
            // so the icon sits just left of the label.
            sprPoints.Position = new CCPoint(-(sprPoints.ContentSizeInPixels.Width / 2 + labPoints.ContentSizeInPixels.Width / 2), 0);
            labPoints.Position = new CCPoint(0, 0);
            plockCont.AddChild(sprPoints);
            plockCont.AddChild(labPoints);
            plockCont.AnchorPoint = new CCPoint(0.5f, 0.5f);
            plockCont.Position = new CCPoint(ContentSize.Width / 100 * 18, ContentSize.Height / 100 * 65);
            // The points badge is tilted by -32 degrees near the upper left of the row.
            plockCont.Rotation = -32;
            pointsLockCont.AddChild(plockCont);

            AddChild(pointsLockCont);


            // This call must come after every tagged child has been added, because UpdateLock
            // looks each one up by tag.
            UpdateLock(upgrade);
        }

        private void btnRemoveUpgrade_OnButtonTap(object sender)
        {
            // Subscribers are only invoked when at least one is attached; the index comes from the
            // tapped button's UserData.
            if (baRemoveItemTapped != null)
            {
                int idx = (int)((sender as CCNode).UserData);
                baRemoveItemTapped(idx);
            }
        }

        private void btnApplyUpgrade_OnButtonTap(object sender)
        {
            if (baApplyItemTapped != null)
            {
                int idx = (int)((sender as CCNode).UserData);
                baApplyItemTapped(idx);
            }
        }

        private void btnBuyUpgrade_OnButtonTap(object sender)
        {
            if (baBuyItemTapped != null)
            {
                int idx = (int)((sender as CCNode).UserData);
                baBuyItemTapped(idx);
            }
        }

        /// <summary>
        /// Chooses the row state: applied first, then unlocked when the player's current points are
        /// at least PointsRequired, otherwise locked.
        /// </summary>
        private void UpdateLock(PartsShopLayer.UpgradeItem upgrade)
        {
            CDControlButton btnBuy = GetChildByTag(300) as CDControlButton;
            CDControlButton btnApply = GetChildByTag(301) as CDControlButton;
            CDControlButton btnRemove = GetChildByTag(302) as CDControlButton;
            CCNode pointsLockCont = GetChildByTag(305);

            // if applied
            if (upgrade.IsApplied)
            {
                pointsLockCont.Visible = false;
                btnApply.Visible = btnApply.Enabled = false;
                btnBuy.Visible = btnBuy.Enabled = false;

                // Applied parts in these five categories cannot be removed, so Remove stays
                // hidden; applied parts in any other category show Remove.
                if (upgrade.Upgrade.CategoryCode == "rims" ||
                    upgrade.Upgrade.CategoryCode == "engines" ||
                    upgrade.Upgrade.CategoryCode == "turbos" ||
                    upgrade.Upgrade.CategoryCode == "nos" ||
                    upgrade.Upgrade.CategoryCode == "recovers")
                {
                    btnRemove.Visible = btnRemove.Enabled = false;
                }
                else
                {
                    btnRemove.Visible = btnRemove.Enabled = true;
                }
            }
            else if (CDContext.UserStats.CurrentPoints >= upgrade.Upgrade.PointsRequired)
            {
                // The points requirement is met, so the lock overlay and Remove are hidden.
                pointsLockCont.Visible = false;
                btnRemove.Visible = btnRemove.Enabled = false;

                // An available upgrade is offered for applying; otherwise it is offered for
                // purchase.
                if (upgrade.IsAvailable)
                {
                    btnApply.Visible = btnApply.Enabled = true;
                    btnBuy.Visible = btnBuy.Enabled = false;
                }
                else
                {
                    btnApply.Visible = btnApply.Enabled = false;
                    btnBuy.Visible = btnBuy.Enabled = true;
                    // The buy title is set again from the current gold cost.
                    btnBuy.SetTitleForState(CDHelper.FormatCost(upgrade.Upgrade.GoldCost, false), CCControlState.Normal);
                }
            }
            else
            {
                // Locked state: the required points are written to the label again.
                CCNode plockCont = pointsLockCont.GetChildByTag(306);
                CCLabelBMFont labPoints = (plockCont.GetChildByTag(100) as CCLabelBMFont);
                labPoints.SetString(CDHelper.FormatValue(upgrade.Upgrade.PointsRequired), true);
                CCNode sprPoints = plockCont.GetChildByTag(101);
                // The label's width may have changed, so the icon is placed again using the same
                // rule as in CreateContents.
                sprPoints.Position = new CCPoint(-(sprPoints.ContentSizeInPixels.Width / 2 + labPoints.ContentSizeInPixels.Width / 2), 0);
                
                pointsLockCont.Visible = true;
                btnBuy.Visible = btnBuy.Enabled = false;
                btnApply.Visible = btnApply.Enabled = false;
                btnRemove.Visible = btnRemove.Enabled = false;
            }
        }
    }
}
