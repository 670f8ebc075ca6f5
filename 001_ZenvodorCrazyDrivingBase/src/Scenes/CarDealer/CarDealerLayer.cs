/*
 * Shows a shop screen that pages through the purchasable vehicles one at a time and lets the
 * player buy the one on screen. The vehicle list is loaded in the constructor and reloaded after
 * each purchase. CreateVehicle builds the entry at currentItemIdx into two containers:
 * vehiclesPanel, which slides, and attributesPanel, which holds the buy button, the lock badge and
 * the stats. Horizontal flicks, handled only while the layer is on stage, call ScrollVehicles,
 * which slides the old entry out, clears both containers and builds the new one sliding in from
 * the opposite side. A buy tap opens a ConfirmDialog held in dlg; while dlg is set, flicks are
 * ignored and the back button closes it, and every close handler clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework.Input.Touch;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Game;
using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Services.Game;

namespace Zenvodor.CrazyDrivingBase.Scenes.CarDealer
{
    public class CarDealerLayer : BaseTitleBarLayer
    {
        /// <summary>
        /// Slide-in time for the new vehicle, eased exponentially; the outgoing slide below is
        /// shorter, so the rebuild starts sooner.
        /// </summary>
        private const float SCROLL_TIME_SEC_IN = 0.5f;
        private const float SCROLL_TIME_SEC_OUT = 0.3f;

        /// <summary>
        /// Only this container moves during a scroll; attributesPanel stays put, so its contents
        /// switch instantly rather than sliding.
        /// </summary>
        private CCNodeRGBA vehiclesPanel;
        private CCNodeRGBA attributesPanel;
        protected VehicleShowPanel vehiclePanel;

        /// <summary>
        /// Always vehicles[currentItemIdx] as of the last CreateVehicle call; the buy handlers read
        /// this, not the index, which ScrollVehicles changes before the rebuild runs.
        /// </summary>
        private Vehicle currentVehicle;
        private int currentItemIdx;

        /// <summary>
        /// Null until LoadItems runs; after a purchase it is replaced with a new list rather than
        /// edited in place.
        /// </summary>
        private List<Vehicle> vehicles;

        /// <summary>
        /// Non-null while a confirm dialog is open; used as the modal flag by the gesture handler
        /// and the back button.
        /// </summary>
        private ConfirmDialog dlg;
        /// <summary>
        /// Kept so ScrollVehicles can hide them during a slide; lockPanel exists only when the
        /// player lacks the required points, and ClearVehicle nulls both.
        /// </summary>
        private CDControlButton btnBuy;
        private CCNode lockPanel;

        /// <summary>
        /// LoadItems must run before CreateContents, which reads vehicles.Count to choose between
        /// the carousel and the empty message.
        /// </summary>
        public CarDealerLayer()
        {
            CreateBackgroundStd(false);
            CreateStdTitleBar(CDRes.cardealer_title);
            LoadItems();
            CreateContents();
        }

        /// <summary>
        /// Turns on flick recognition only and subscribes to the application-wide gesture event;
        /// OnExit undoes both, so flicks reach this layer only while it is running. Any failure
        /// here is silently ignored.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            try
            {
                TouchPanel.EnabledGestures = GestureType.Flick;
                CCApplication.SharedApplication.OnGesture += SharedApplication_OnGesture;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unsubscribing is required because the shared application keeps a delegate to this layer;
        /// without it flicks would still drive a layer that has left the scene. Gestures are turned
        /// off globally, not just for this layer.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            try
            {
                TouchPanel.EnabledGestures = GestureType.None;
                CCApplication.SharedApplication.OnGesture -= SharedApplication_OnGesture;
            }
            catch
            {
            }
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
                base.OnBackButtonTap(sender);
        }

        /// <summary>
        /// Returns true when the press was used to dismiss the open dialog. dlg is not cleared
        /// here; the dialog's close handler clears it once the closing animation finishes, and
        /// BaseDialog.Close ignores repeat presses during that time through IsClosing.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (dlg != null)
            {
                dlg.Close(false);
                return true;
            }

            return false;
        }

        #region LoadItems

        private void LoadItems()
        {
            vehicles = VehicleHelper.GetPurchasableVehicles();
        }

        #endregion

        #region UI

        /// <summary>
        /// With an empty list only a message is built and both panels stay null; the gesture
        /// handler checks the count first, so ScrollVehicles never touches them.
        /// </summary>
        private void CreateContents()
        {
            if (vehicles.Count > 0)
            {
                currentItemIdx = 0;
                CreateVehiclePanel();
            }
            else
            {
                CreateNoVehiclesPanel();
            }
        }

        private void CreateVehiclePanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            vehiclesPanel = new CCNodeRGBA();
            // CreateVehicle replaces this starting position right away with a horizontal offscreen
            // one.
            vehiclesPanel.Position = new CCPoint(0, winSize.Height);
            AddChild(vehiclesPanel);

            attributesPanel = new CCNodeRGBA();
            attributesPanel.Position = new CCPoint(0, 0);
            AddChild(attributesPanel);

            // The first vehicle enters from the right, as if the player had scrolled forward.
            CreateVehicle(true);
        }

        /// <summary>
        /// Also used after a purchase empties the list; then the cleared panels remain as empty
        /// children under the message.
        /// </summary>
        private void CreateNoVehiclesPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            //create panel with text
            float width = winSize.Width / 100 * 90;
            float labelY = winSize.Height / 2;
            float labelX = winSize.Width / 2;

            CCLabelBMFont lblNoVehicles = new CCLabelBMFont(CDRes.cardealer_noitems, "fonts/std-main-font-export.fnt");
            lblNoVehicles.Scale = width / lblNoVehicles.ContentSize.Width;
            lblNoVehicles.Position = new CCPoint(labelX, labelY);
            AddChild(lblNoVehicles);
        }

        private void SharedApplication_OnGesture(CCGesture gs)
        {
            try
            {
                // Flicks during a scene transition or while a dialog is open are ignored.
                if (!IsInTransition && dlg == null)
                {
                    if (vehicles != null && vehicles.Count > 0)
                    {
                        GestureType type = gs.GestureType;

                        // Only flicks that are more horizontal than vertical count: a delta of
                        // (-300, 40) goes forward, a delta of (50, 200) is ignored.
                        if (type == GestureType.Flick && Math.Abs(gs.Delta.Y) < Math.Abs(gs.Delta.X))
                        {
                            // A leftward flick (negative X) advances to the next vehicle, a
                            // rightward one goes back.
                            if (gs.Delta.X < 0)
                            {
                                ScrollVehicles(true);
                            }
                            else
                            {
                                ScrollVehicles(false);
                            }
                        }
                    }
                }
            }
            catch (Exception es)
            {
                // Errors are logged and not rethrown, so a bad flick cannot break the gesture
                // event.
                CCLog.Log("Error on gestures: " + es);
            }
        }

        /// <summary>
        /// Runs as the middle step of the scroll sequence, after the old entry is off screen.
        /// Nulling btnBuy and lockPanel keeps ScrollVehicles from toggling nodes that are no longer
        /// attached.
        /// </summary>
        protected void ClearVehicle()
        {
            vehiclesPanel.RemoveAllChildrenWithCleanup(true);
            btnBuy = null;
            lockPanel = null;
            attributesPanel.RemoveAllChildrenWithCleanup(true);
        }

        /// <summary>
        /// Takes an object because CCCallFuncO passes its argument as one; it must be a boxed bool
        /// or the cast throws. The caller must keep currentItemIdx inside the list. With scrollLeft
        /// true on an 800 px wide screen, the panel starts at x = 800 and eases to 0 over 0.5 s.
        /// </summary>
        protected void CreateVehicle(object objScrollLeft)
        {
            bool scrollLeft = (bool)objScrollLeft;

            currentVehicle = vehicles[currentItemIdx];

            CreateShowVehiclePanel();
            CreateBuyButton();

            CreateAttributesPanel();

            CCSize winSize = CCDirector.SharedDirector.WinSize;

            vehiclesPanel.Position = new CCPoint((scrollLeft ? 1 : -1) * winSize.Width, 0f);

            CCMoveTo scroll = new CCMoveTo(SCROLL_TIME_SEC_IN, new CCPoint(0, 0));
            CCEaseExponentialOut ease = new CCEaseExponentialOut(scroll);
            vehiclesPanel.RunAction(ease);
        }

        protected void CreateShowVehiclePanel()
        {
            // The show panel takes 58% of the width with a 2% left margin: on 800 px it is 464 px
            // wide, centred at x = 232 + 16 = 248, which is 31% of the width.
            float panelWidthPct = 58;

            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float panelWidth = winSize.Width / 100 * panelWidthPct;

            float panelX = panelWidth / 2 + winSize.Width / 100 * 2;
            float panelY = winSize.Height / 2;

            // Both arrows appear together because scrolling wraps in both directions; a single
            // vehicle gets none.
            bool hasLeftArrow = vehicles.Count > 1;
            bool hasRightArrow = hasLeftArrow;

            CCNode panel = new VehicleShowPanel(currentVehicle, new CCPoint(panelX, panelY), panelWidth, false, true, true, hasLeftArrow, hasRightArrow);

            vehiclesPanel.AddChild(panel);
        }

        private void CreateBuyButton()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            // The button's enabled state depends only on points; gold is checked later, when the
            // button is tapped.
            bool hasPoints = CDContext.UserStats.CurrentPoints >= currentVehicle.PointsRequired;

            // The button is 18% of the screen height and keeps its image's aspect ratio: on a 480
            // px tall screen it is 86.4 px high, and a 200x100 image makes it 172.8 px wide.
            float labelHeight = winSize.Height / 100 * 18;

            CCScale9SpriteFile bgButton = new CCScale9SpriteFile(UIHelper.CI("controls/" + (hasPoints ? "btn_buy" : "std_button_disabled")));
            bgButton.CapInsets = new CCRect(0, 0, bgButton.ContentSize.Width, bgButton.ContentSize.Height);

            float buttonWidth = labelHeight * (bgButton.ContentSize.Width / bgButton.ContentSize.Height);

            CCLabelBMFont label = new CCLabelBMFont(CDHelper.FormatValue(currentVehicle.GoldCost), "fonts/std-main-font-export.fnt");
            btnBuy = new CDControlButton(label, bgButton, buttonWidth, labelHeight, new CCSize(6, 48), false);

            // 31% of the width is the show panel's centre, so the button and the lock badge sit
            // centred under the vehicle.
            float x = winSize.Width / 100 * 31;
            float y = winSize.Height / 100 * 26;
            btnBuy.AnchorPoint = new CCPoint(.5f, .5f);
            btnBuy.Position = new CCPoint(x, y);
            attributesPanel.AddChild(btnBuy);

            // The tap handler is attached only when the player has the points; otherwise the
            // button is disabled and the lock badge covers the area above it.
            if (hasPoints)
            {
                btnBuy.OnButtonTap += btnBuy_OnButtonTap;
            }
            else
            {
                btnBuy.Enabled = false;

                AddLockPanel();
            }
        }

        private void AddLockPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            // The badge is 55% by 20% of the screen, centred at (31%, 46%), the same x as the buy
            // button.
            float width = winSize.Width / 100 * 55;
            float height = winSize.Height / 100 * 20;

            float x = winSize.Width / 100 * 31;
            float y = winSize.Height / 100 * 46;

            lockPanel = new CCNode();
            lockPanel.ContentSize = new CCSize(width, height);
            lockPanel.Position = new CCPoint(x, y);
            lockPanel.AnchorPoint = new CCPoint(.5f, .5f);

            CCSprite bgLockPanel = new CCSprite(UIHelper.CI("controls/points_required_bg"));

            bgLockPanel.ScaleX = width / bgLockPanel.ContentSize.Width;
            bgLockPanel.ScaleY = height / bgLockPanel.ContentSize.Height;

            bgLockPanel.AnchorPoint = new CCPoint(.5f, .5f);
            bgLockPanel.Position = new CCPoint(width / 2, height / 2);
            lockPanel.AddChild(bgLockPanel);

            // This node has zero content size, so its centre anchor adds no offset; its children
            // are placed around its origin, which lands on the badge centre.
            CCNode lockElementsPanel = new CCNode();

            CCLabelBMFont label = new CCLabelBMFont(CDRes.cardealer_required, "fonts/std-main-font-export.fnt");

            // Both text lines are 45% of the badge height and sit 10% above and below the centre:
            // on a 480 px tall screen the badge is 96 px high, the text 43.2 px high, the offsets
            // ±9.6 px.
            float fontHeight = height / 100 * 45;

            float offsetY = height * 0.1f;

            label.AnchorPoint = new CCPoint(.5f, 0);
            label.Scale = fontHeight / label.ContentSize.Height;
            label.Position = new CCPoint(0, offsetY);
            lockElementsPanel.AddChild(label);

            offsetY = -height * 0.1f;

            CCLabelBMFont labelPoints = new CCLabelBMFont(CDHelper.FormatValue(currentVehicle.PointsRequired), "fonts/std-main-font-export.fnt");
            labelPoints.AnchorPoint = new CCPoint(.5f, .5f);
            labelPoints.Scale = fontHeight / labelPoints.ContentSize.Height;
            labelPoints.Position = new CCPoint(0, offsetY);

            float spaceX = fontHeight * 1;

            CCSprite sprPoints = new CCSprite(UIHelper.CI("controls/points_icon"));
            sprPoints.AnchorPoint = new CCPoint(.5f, .5f);
            sprPoints.Scale = spaceX / sprPoints.ContentSize.Height;
            // The icon is scaled to the text height and moved left by half its own pixel width
            // plus half the number's, so it sits to the left of the number on the same row.
            sprPoints.Position = new CCPoint(-(sprPoints.ContentSizeInPixels.Width / 2 + labelPoints.ContentSizeInPixels.Width / 2), offsetY);

            lockElementsPanel.AddChild(sprPoints);
            lockElementsPanel.AddChild(labelPoints);

            lockElementsPanel.AnchorPoint = new CCPoint(.5f, 0.5f);
            lockElementsPanel.Position = new CCPoint(width / 2, height / 2);
            lockPanel.AddChild(lockElementsPanel);

            // Cocos2D rotation is clockwise, so this tilts the badge 32 degrees counter-clockwise.
            lockPanel.Rotation = -32;

            attributesPanel.AddChild(lockPanel);
        }

        protected void CreateAttributesPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            float panelWidth = winSize.Width / 100 * 33;
            float panelHeight = winSize.Height / 100 * 56;

            // The stats panel is 33% wide with its right edge 2% from the screen edge: on 800 px
            // its left edge is at 800 − 264 − 16 = 520, anchored there at 54% of the height.
            float panelX = winSize.Width - panelWidth - winSize.Width / 100 * 2;
            float panelY = winSize.Height / 100 * 54;

            VehicleAttributesPanel panel = new VehicleAttributesPanel(currentVehicle, panelWidth, panelHeight);
            panel.AnchorPoint = new CCPoint(0, .5f);
            panel.Position = new CCPoint(panelX, panelY);
            attributesPanel.AddChild(panel);
        }

        #endregion

        private void ScrollVehicles(bool scrollLeft)
        {
            try
            {
                if (vehicles.Count > 0)
                {
                    // The index wraps: with 3 vehicles, forward from index 2 gives 0, and back
                    // from index 0 gives 2.
                    currentItemIdx += scrollLeft ? 1 : -1;
                    if (currentItemIdx < 0)
                    {
                        currentItemIdx = vehicles.Count - 1;
                    }
                    if (currentItemIdx >= vehicles.Count)
                    {
                        currentItemIdx = 0;
                    }

                    CCSize winSize = CCDirector.SharedDirector.WinSize;

                    // The old entry leaves toward the flick's direction, and CreateVehicle with
                    // the same flag brings the new one in from the opposite side.
                    CCMoveTo scroll = new CCMoveTo(SCROLL_TIME_SEC_OUT, new CCPoint((scrollLeft ? -1 : 1) * winSize.Width, 0));

                    CCCallFunc clear = new CCCallFunc(ClearVehicle);
                    CCCallFuncO create = new CCCallFuncO(CreateVehicle, scrollLeft);

                    CCSequence seq = new CCSequence(scroll, clear, create);

                    vehiclesPanel.RunAction(seq);

                    // These live in the non-sliding attributesPanel, so they are hidden at once;
                    // otherwise they would stay on screen for the old vehicle until ClearVehicle
                    // runs.
                    if (btnBuy != null)
                    {
                        btnBuy.Visible = false;
                    }
                    if (lockPanel != null)
                    {
                        lockPanel.Visible = false;
                    }
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
        }

        private void btnBuy_OnButtonTap(object sender)
        {
            try
            {
                // Points are checked again at tap time; with too few points nothing happens.
                if (CDContext.UserStats.CurrentPoints >= currentVehicle.PointsRequired)
                {
                    // Demo builds never reach a purchase: they get an upgrade prompt at 80% by 65%
                    // of the screen instead.
                    if (CDContext.IsDemoVersion)
                    {
                        dlg = new ConfirmDialog(CDRes.std_locked_demo);
                        dlg.InitDialog(80, 65);
                        dlg.DialogClosed += OnOpenUpgradeToFullVersion_DialogClosed;
                        AddChild(dlg);
                    }
                    else if (CDContext.UserStats.CurrentGold >= currentVehicle.GoldCost)
                    {
                        dlg = new ConfirmDialog(CDRes.std_buy + " " + currentVehicle.Name + Environment.NewLine + CDRes.std_buy_for + " " + CDHelper.FormatCost(currentVehicle.GoldCost) + "?");
                        dlg.InitDialog(60, 50);
                        dlg.DialogClosed += dlgBuy_DialogClosed;
                        AddChild(dlg);
                    }
                    else
                    {
                        dlg = new ConfirmDialog(CDRes.std_nogold_store);
                        dlg.InitDialog(60, 50);
                        dlg.DialogClosed += dlgGetGold_DialogClosed;
                        AddChild(dlg);
                    }
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
        }

        /// <summary>
        /// On confirm, the in-app purchase screen opens. The finally block clears dlg even when
        /// this fails, so flicks and the back button work again.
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
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            finally
            {
                dlg = null;
            }
        }

        /// <summary>
        /// On confirm, the marketplace opens; dlg is cleared either way.
        /// </summary>
        private void OnOpenUpgradeToFullVersion_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    PhoneHelper.OpenMarketplace(null);
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            finally
            {
                dlg = null;
            }
        }

        private void dlgBuy_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    // After buying, the list is reloaded and the screen rebuilt rather than
                    // patched, so the shown entries come from VehicleHelper.
                    CDContext.BuyVehicle(currentVehicle);
                    LoadItems();
                    ClearVehicle();

                    if (vehicles.Count > 0)
                    {
                        // If the reloaded list is shorter and the index falls past its end, e.g.
                        // index 2 with 2 entries left, it moves to the last entry, 1.
                        if (currentItemIdx < 0 || currentItemIdx >= vehicles.Count)
                        {
                            currentItemIdx = vehicles.Count - 1;
                        }
                        CreateVehicle(true);
                    }
                    else
                    {
                        CreateNoVehiclesPanel();
                    }

                    UpdateTitlebarValues();

                    // Selects the last entry of AvailableVehicles after the purchase.
                    CDContext.SetSelectedVehicleIndex(CDContext.GameStats.AvailableVehicles.Count - 1);
                }
            }
            catch (Exception e)
            {
                CDHelper.HandleCommonError(e, this);
            }
            finally
            {
                dlg = null;
            }
        }

        private void dlgWarning_DialogClosed(bool obj)
        {
            // Only releases the dialog slot; no other state changes.
            dlg = null;
        }
    }
}
