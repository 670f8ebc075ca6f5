/*
 * Garage screen: shows the selected vehicle, which a horizontal flick changes, and offers a main
 * menu, a customize submenu and a stats panel that slides in from the right. Button taps arrive in
 * OnButtonTap by tag. isShowingSubmenu and isShowingStats decide which buttons are live, how the
 * back button unwinds, and whether scrolling refreshes the stats. Changing vehicles slides the old
 * one out, rebuilds it through the base class's CreateVehicle, and slides the new one in from the
 * opposite side.
 */
namespace Zenvodor.CrazyDrivingBase.Scenes.Garage
{
    using System;
    using Cocos2D;
    using Microsoft.Xna.Framework.Input.Touch;
    using Zenvodor.CrazyDrivingBase.Common;
    using Zenvodor.CrazyDrivingBase.Res.Strings;
    using Zenvodor.CrazyDrivingBase.Scenes.Common;
    using Zenvodor.CrazyDrivingBase.Scenes.Controls;
    using Zenvodor.CrazyDrivingBase.Scenes.DecalsShop;
    using Zenvodor.CrazyDrivingBase.Scenes.Main;
    using Zenvodor.CrazyDrivingBase.Scenes.PaintShop;
    using Zenvodor.CrazyDrivingBase.Scenes.PartsShop;
    using Zenvodor.CrazyDrivingBase.Scenes.Tuning;
    using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;
    using Zenvodor.Common.Cocos2d.Controls;

    /// <summary>
    /// Uses the base vehicle layer's button, animation and navigation helpers. The menu indices
    /// below must match the order of the labels passed in CreateContents.
    /// </summary>
    public class GarageLayer : BaseShowVehicleLayer
    {
        /// <summary>
        /// Slide-in and slide-out durations for the vehicle and stats panels. The stats slide-in
        /// also waits SCROLL_TIME_SEC_OUT before it starts.
        /// </summary>
        private const float SCROLL_TIME_SEC_IN = 0.5F;
        private const float SCROLL_TIME_SEC_OUT = 0.3F;

        /// <summary>
        /// Tags of the main menu buttons, in the order of their labels.
        /// </summary>
        private const int IDX_CAR_PARTS = 0;
        private const int IDX_TUNING = 1;
        private const int IDX_CUSTOMIZE = 2;
        private const int IDX_STATS = 3;
        /// <summary>
        /// Submenu tags after IDX_SUBMENU_BUTTONS is subtracted in OnButtonTap: colors, vinyls,
        /// back.
        /// </summary>
        private const int IDX_CUST_PAINT = 0;
        private const int IDX_CUST_DECALS = 1;
        private const int IDX_CUST_BACK = 2;

        /// <summary>
        /// Container that is rebuilt for each vehicle; its position drives the scroll animations.
        /// </summary>
        private CCNodeRGBA vehiclesPanel;
        /// <summary>
        /// True while the customize submenu replaces the main buttons.
        /// </summary>
        private bool isShowingSubmenu;

        /// <summary>
        /// True from ShowStats until HideStats. While it is set, ScrollVehicles refreshes
        /// attrsPanel.
        /// </summary>
        private bool isShowingStats;
        private CCNode statsPanel;

        /// <summary>
        /// Built once in CreateStatsPanel and run again on each show or hide, after StopAllActions.
        /// </summary>
        private CCActionInterval statsPanelAnimIn;
        private CCActionInterval statsPanelAnimOut;

        private VehicleAttributesPanel attrsPanel;

        public GarageLayer()
            : base()
        {
            this.CreateBackgroundStd(false);
            this.CreateStdTitleBar(CDRes.garage_title);
            this.CreateContents();
        }

        /// <summary>
        /// Flicks are enabled only while this layer is on screen, and OnExit resets the
        /// gestures to None. An exception from gesture setup is swallowed so that the vehicle still
        /// refreshes.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            try
            {
                TouchPanel.EnabledGestures = GestureType.Flick;
                CCApplication.SharedApplication.OnGesture += this.SharedApplication_OnGesture;
            }
            catch
            {                
            }

            if (this.vehicle != null)
            {
                this.vehicle.UpdateAll();
            }
        }

        /// <summary>
        /// Undoes exactly what OnEnter set up.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            try
            {
                TouchPanel.EnabledGestures = GestureType.None;
                CCApplication.SharedApplication.OnGesture -= this.SharedApplication_OnGesture;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The base back handling runs only when BackButtonPressed did not consume the press.
        /// </summary>
        public override void OnBackButtonTap(object sender)
        {
            if (!this.BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Unwinds one level per press: the stats panel first, then the submenu. Returns false when
        /// neither is open.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (this.isShowingStats)
            {
                this.HideStats();
                return true;
            }

            if (this.isShowingSubmenu)
            {
                this.isShowingSubmenu = false;
                this.HideCustomizeOptions();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The label arrays fix the tag order that OnButtonTap compares against.
        /// </summary>
        private void CreateContents()
        {
            this.CreateVehiclePanel();
            this.CreateStatsPanel();
            this.CreateMenuButtons(
                15,
                new string[]
                {
                    CDRes.garage_car_parts,
                    CDRes.garage_tuning,
                    CDRes.garage_customize,
                    CDRes.garage_stats
                });

            this.CreateSubMenuButtons(
                19,
                new string [] {
                    CDRes.garage_colors,
                    CDRes.garage_vinyls,                    
                    CDRes.garage_back
                });
        }

        private void CreateVehiclePanel()
        {
            var ws = CCDirector.SharedDirector.WinSize;

            this.vehiclesPanel = new CCNodeRGBA();
            // This start position is replaced straight away by CreateVehicle(true), which places
            // the panel one screen width to the right and slides it in.
            this.vehiclesPanel.Position = new CCPoint(0, ws.Height);

            base.AddChild(this.vehiclesPanel);            

            this.CreateVehicle(true);
        }

        /// <summary>
        /// Builds the stats panel off screen to the right and prepares its in and out actions.
        /// </summary>
        private void CreateStatsPanel()
        {
            var ws = CCDirector.SharedDirector.WinSize;

            // The title bar and the gap above the panel are each 17% of the height. The panel's
            // top sits at 83% of the height and its content height (panelY) is 66%. Example at
            // 800x480: panelY 316.8, top 398.4, width 272.
            float panelHeight = ws.Height / 100 * 17;
            float titleHeight = ws.Height / 100 * 17;

            float panelWidth = ws.Width / 100 * 34;
            float panelY = ws.Height - titleHeight - panelHeight;
            float panelYaux = ws.Height - panelHeight;

            // Right-aligned with a 3% margin; at 800 wide this gives 504. The hidden position adds
            // one window width, so it starts at 1304.
            float panelX = ws.Width - panelWidth - ws.Width / 100 * 3;

            this.statsPanel = new CCNode();
            this.statsPanel.AnchorPoint = new CCPoint(0, 1);
            // Anchored top-left, so Position sets the top edge and children are laid out from the
            // top down.
            this.statsPanel.ContentSize = new CCSize(panelWidth, panelY);            

            float w = panelWidth;
            // The attributes take the upper 78% of the panel and the back button takes the lower
            // 20%.
            float h = panelY / 100 * 78;
            float y = panelY;

            this.attrsPanel = new VehicleAttributesPanel(null, w, h);
            this.attrsPanel.AnchorPoint = new CCPoint(0, 1);
            this.attrsPanel.Position = new CCPoint(0, y);
            this.statsPanel.AddChild(this.attrsPanel);

            // The button is 80% of the panel width and is centred horizontally at half the panel
            // width.
            float btnWidth = panelWidth / 100 * 80;
            float btnHeight = panelY / 100 * 20;                        

            float posBtnX = panelWidth / 2;
            float posBtnY = btnHeight / 2;

            var btnStatsBack = UIHelper.CreateFixedSizeButton(
                UIHelper.CI("controls/std_button_red"),
                btnWidth,
                btnHeight,
                posBtnX,
                posBtnY,
                CDRes.garage_back);
            btnStatsBack.OnButtonTap += this.btnStatsBack_OnButtonTap;
            this.statsPanel.AddChild(btnStatsBack);

            // Parked one window width to the right, out of view, until ShowStats runs.
            this.statsPanel.Position = new CCPoint(panelX + ws.Width, panelYaux);

            // The slide-in waits SCROLL_TIME_SEC_OUT before an elastic move into place.
            CCDelayTime delay = new CCDelayTime(SCROLL_TIME_SEC_OUT);

            CCMoveTo moveTo = new CCMoveTo(SCROLL_TIME_SEC_IN, new CCPoint(panelX, panelYaux));
            CCEaseElasticOut easeElastinOut = new CCEaseElasticOut(moveTo);

            this.statsPanelAnimIn = new CCSequence(delay, easeElastinOut);

            // The slide-out uses a back-in ease to the hidden position, then ClearStats empties
            // the panel after it has left the screen.
            CCMoveTo moveOut = new CCMoveTo(SCROLL_TIME_SEC_OUT, new CCPoint(panelX + ws.Width, panelYaux));
            CCEaseBackIn easeBackIn = new CCEaseBackIn(moveOut);
            CCCallFunc callClearStats = new CCCallFunc(ClearStats);

            this.statsPanelAnimOut = new CCSequence(easeBackIn, callClearStats);

            this.AddChild(this.statsPanel);
        }

        private void btnStatsBack_OnButtonTap(object sender)
        {
            try
            {
                this.HideStats();
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Swipes are ignored while the scene is in transition or when the player owns no vehicles.
        /// A swipe is one flick, so it moves one car; it counts only when it is more horizontal than
        /// vertical, and a leftward flick (negative X) moves to the next car.
        /// </summary>
        private void SharedApplication_OnGesture(CCGesture gs)
        {
            try
            {
                if (!this.IsInTransition &&
                    CDContext.GameStats.AvailableVehicles.Count > 0)
                {
                    GestureType gestureType = gs.GestureType;

                    if (gestureType == GestureType.Flick &&
                        Math.Abs(gs.Delta.Y) < Math.Abs(gs.Delta.X))
                    {
                        if (gs.Delta.X < 0)
                        {
                            this.ScrollVehicles(true);
                        }
                        else
                        {
                            this.ScrollVehicles(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error on gestures: " + ex);
            }
        }

        /// <summary>
        /// Destroys the current vehicle nodes. It is run as the middle step of the scroll sequence,
        /// after the old car has slid off.
        /// </summary>
        protected void ClearVehicle()
        {
            this.vehiclesPanel.RemoveAllChildrenWithCleanup(true);
        }

        /// <summary>
        /// Takes an object because CCCallFuncO passes its argument untyped. A value that is not a
        /// bool throws at the cast.
        /// </summary>
        protected void CreateVehicle(object objScrollLeft)
        {
            bool scrollLeft = (bool)objScrollLeft;

            base.CreateVehicle(vehiclesPanel, true);

            var ws = CCDirector.SharedDirector.WinSize;
            // true starts the new car one screen width to the right and false starts it one width
            // to the left. It then slides to x = 0 with an exponential ease-out.
            this.vehiclesPanel.Position = (new CCPoint((scrollLeft ? 1 : -1) * ws.Width, 0));
            CCMoveTo moveTo = new CCMoveTo(SCROLL_TIME_SEC_IN, new CCPoint(0, 0));
            CCEaseExponentialOut ease = new CCEaseExponentialOut(moveTo);
            this.vehiclesPanel.RunAction(ease);
        }

        /// <summary>
        /// Moves the selection one step with wrap-around, then animates the change.
        /// </summary>
        private void ScrollVehicles(bool scrollLeft)
        {
            try
            {
                int selected = CDContext.UserPrefs.SelectedVehicleIndex;

                // With one vehicle or none nothing happens, not even an animation.
                if (CDContext.GameStats.AvailableVehicles.Count > 1)
                {
                    // Wraps at both ends. Example with 3 cars: index 2 going left becomes 3, then
                    // 0; index 0 going right becomes -1, then 2.
                    selected += scrollLeft ? 1 : -1;
                    if (selected < 0)
                    {
                        selected = CDContext.GameStats.AvailableVehicles.Count - 1;
                    }

                    if (selected >= CDContext.GameStats.AvailableVehicles.Count)
                    {
                        selected = 0;
                    }

                    CDContext.SetSelectedVehicleIndex(selected);

                    // The stats show the new vehicle at once, before the slide animation has
                    // finished.
                    if (this.isShowingStats)
                    {
                        this.attrsPanel.SetVehicle(CDContext.SelectedVehicle);
                    }

                    var ws = CCDirector.SharedDirector.WinSize;

                    // The old car leaves toward the side opposite the one the new car enters from.
                    // For scrollLeft it leaves to -ws.Width and the new car comes in from
                    // +ws.Width.
                    CCMoveTo moveTo = new CCMoveTo(SCROLL_TIME_SEC_OUT, new CCPoint((scrollLeft ? -1 : 1) * ws.Width, 0));
                    CCCallFunc callClear = new CCCallFunc(this.ClearVehicle);
                    CCCallFuncO callCreate = new CCCallFuncO(this.CreateVehicle, scrollLeft);

                    // The order matters: slide out, then clear, then build and slide in the newly
                    // selected vehicle.
                    CCSequence sequence = new CCSequence(moveTo, callClear, callCreate);
                    this.vehiclesPanel.RunAction(sequence);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Taps during a scene transition are ignored. Customize, Stats and submenu Back change the
        /// panels in place and leave targetScreen null, so no navigation happens.
        /// </summary>
        protected override void OnButtonTap(object sender)
        {
            try
            {
                if (!this.IsInTransition)
                {
                    int tag = ((CCNode)sender).Tag;

                    CCScene targetScreen = null;

                    if (!this.isShowingSubmenu)
                    {
                        if (tag == IDX_CAR_PARTS)
                        {
                            targetScreen = new PartsShopScene();
                        }
                        else if (tag == IDX_TUNING)
                        {
                            targetScreen = new TuningScene();
                        }
                        else if (tag == IDX_CUSTOMIZE)
                        {
                            this.ShowCustomizeOptions();
                        }
                        else if (tag == IDX_STATS)
                        {
                            this.ShowStats();
                        }
                    }
                    else
                    {
                        // Submenu buttons carry tags offset by IDX_SUBMENU_BUTTONS, and
                        // subtracting it gives the IDX_CUST_* values.
                        tag -= IDX_SUBMENU_BUTTONS;

                        if (tag == IDX_CUST_BACK)
                        {
                            this.HideCustomizeOptions();
                        }
                        else if (tag == IDX_CUST_PAINT)
                        {
                            targetScreen = new PaintShopScene();
                        }
                        else if (tag == IDX_CUST_DECALS)
                        {
                            targetScreen = new DecalsShopScene();
                        }
                    }

                    if (targetScreen != null)
                    {
                        this.NavigateTo(targetScreen, true);
                    }
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Swaps the main buttons for the submenu buttons. HideCustomizeOptions passes the opposite
        /// arguments to undo this.
        /// </summary>
        private void ShowCustomizeOptions()
        {
            try
            {
                this.StartAnimationsOut(false);
                this.StartAnimationsIn(true);
                this.isShowingSubmenu = true;
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        private void HideCustomizeOptions()
        {
            try
            {
                this.StartAnimationsOut(true);
                this.StartAnimationsIn(false);
                this.isShowingSubmenu = false;
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Run at the end of the slide-out, so the panel is emptied only after it is off screen.
        /// </summary>
        private void ClearStats()
        {
            this.attrsPanel.SetVehicle(null);
        }

        private void HideStats()
        {
            // The flag is cleared before the out animation so that swipes stop refreshing the
            // stats panel. The main buttons come back at the same time as the panel leaves. A
            // slide-in still pending is stopped first.
            this.isShowingStats = false;
            this.statsPanel.StopAllActions();
            this.statsPanel.RunAction(this.statsPanelAnimOut);
            this.StartAnimationsIn(false);
        }

        /// <summary>
        /// Fills the panel before the slide-in and hides the main buttons while it enters.
        /// </summary>
        private void ShowStats()
        {
            this.attrsPanel.SetVehicle(CDContext.SelectedVehicle);
            this.StartAnimationsOut(false);
            // Stops a slide-out that is still running so the two moves do not fight over the
            // position.
            this.statsPanel.StopAllActions();
            this.statsPanel.RunAction(this.statsPanelAnimIn);
            this.isShowingStats = true;
        }
    }
}
