/*
 * Builds a vehicle preview as a tree of cocos2d nodes and keeps that tree in step with the
 * vehicle's upgrades, colors and decals. The constructor must run its steps in order. InitPanel
 * creates the body sprites and sets ContentSize from the body_back frame. The title and the
 * overall Scale are then derived from that size. Colors, decals and the in-game NOS effect are
 * applied last, because they need the body sprites. In EditDecal mode, touches drag a cloned decal
 * sprite that must stay inside the body rectangle, and GetEditDecal turns that sprite back into
 * percentages of the body size.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.Vehicles
{
    public class VehicleShowPanel: CCNode
    {
        /// <summary>
        /// Show draws the vehicle only; EditDecal makes TouchBegan and TouchMoved drag the decal
        /// being edited.
        /// </summary>
        public enum VehicleShowModes { Show, EditDecal }

        protected CCSprite spriteBodyBack;
        protected CCSprite spriteWheelsHolder;
        protected CCSprite spriteBodyFixedColor;
        protected CCSprite spriteGlass;
        protected CCSprite spriteBodyFront;
        protected CCSprite spriteWheelRear;
        protected CCSprite spriteWheelFront;
        protected CCSprite spriteRimRear;
        protected CCSprite spriteRimFront;
        /// <summary>
        /// Root for all body layers. Children added to it draw in order: effects, back upgrades,
        /// body back, decals, wheels holder, fixed color, glass, body front, front upgrades. Wheels
        /// and rims are added to the panel itself after bodyPanel, so they draw over the whole
        /// body.
        /// </summary>
        protected CCNode bodyPanel;
        protected CCNode decalsPanel;
        protected CCNode upgradesBackPanel;
        protected CCNode upgradesFrontPanel;
        protected CCNode effectsBackPanel;
        /// <summary>
        /// Working copy of the decal being edited and its sprite; both are null outside EditDecal
        /// mode.
        /// </summary>
        protected Decal editingDecal;
        protected CCSprite editingDecalSprite;
        /// <summary>
        /// Set when a touch begins on the editing decal sprite; TouchMoved only moves the decal
        /// while this is true.
        /// </summary>
        protected bool isDecalSelected;
        protected Upgrade currentRimUpgrade;
        /// <summary>
        /// Created only when IsInGame; the NOS methods do nothing while it is null.
        /// </summary>
        protected CCSprite nosEffectSprite;
        /// <summary>
        /// Built once in InitEffects and run again on every ShowNosEffect call.
        /// </summary>
        protected CCSequence nosEffectAnimation;



        public VehicleShowModes Mode
        { get; set; }

        public Vehicle Vehicle
        { get; set; }

        /// <summary>
        /// Picks game or show sprite sheets and image names everywhere, and turns on the NOS
        /// effect.
        /// </summary>
        public bool IsInGame
        { get; set; }

        /// <summary>
        /// When true, InitPanel moves each wheel by 70% of its own Y location.
        /// </summary>
        public bool IsShowOnly
        { get; set; }

        public bool IsShowTitle
        { get; set; }

        public bool IsArrowLeftEnabled
        { get; set; }

        public bool IsArrowRightEnabled
        { get; set; }

        /// <summary>
        /// Keyed by category code; holds at most one drawn sprite per category, so a refresh can
        /// find and remove the old sprite.
        /// </summary>
        protected Dictionary<string, AppliedUpgrade> AppliedUpgrades;

        /// <summary>
        /// Pairs a drawn sprite with its upgrade, so SetColorBody can find the sprites whose
        /// upgrade takes the body color.
        /// </summary>
        public class AppliedUpgrade
        {
            public CCSprite Sprite { get; set; }
            public Upgrade Upgrade { get; set; }

            public AppliedUpgrade()
            { }

            public AppliedUpgrade(CCSprite sprite, Upgrade upgrade)
            {
                Sprite = sprite;
                Upgrade = upgrade;
            }
        }

        /// <summary>
        /// Base path of the sprite sheet; OnExit also uses it as the texture cache key.
        /// </summary>
        string spriteSheetFileName;

        /// <summary>
        /// Scale maps the body_back width onto the requested width: a body 400 pixels wide with
        /// width 200 gives Scale 0.5. ContentSize stays the body's unscaled size, so all child
        /// layout below is in body pixels.
        /// </summary>
        public VehicleShowPanel(Vehicle vehicle, CCPoint position, float width, bool isInGame, bool isShowOnly, bool isShowTitle, bool isArrowLeftEnabled, bool isArrowRightEnabled)
        {
            this.Position = position;
            this.Vehicle = vehicle;
            this.IsInGame = isInGame;
            this.IsShowOnly = isShowOnly;
            this.IsShowTitle = isShowTitle;
            this.IsArrowLeftEnabled = isArrowLeftEnabled;
            this.IsArrowRightEnabled = isArrowRightEnabled;

            Mode = VehicleShowModes.Show;

            // Needed so the overridden touch handlers receive touches while a decal is being
            // edited.
            TouchEnabled = true;

            // Must exist before InitPanel, which fills it through InitOrUpdateVisualUpgrades.
            AppliedUpgrades = new Dictionary<string, AppliedUpgrade>();

            InitPanel();

            CreateTitle();

            // Comes after CreateTitle, so the title is laid out in unscaled units and scaled along
            // with the body.
            this.Scale = width / this.ContentSize.Width;

            // Runs after InitPanel because it tints and fills sprites that InitPanel creates.
            InitCustomisations();

            InitEffects();

            ScheduleUpdate();
        }

        #region Title
        /// <summary>
        /// Only the showroom view with IsShowTitle draws a title. The header sits on a node
        /// anchored at its bottom centre, placed at the middle of the panel.
        /// </summary>
        private void CreateTitle()
        {
            if (!IsInGame && IsShowTitle)
            {
                CCNode title = new CCNode();

                // All sizes are percentages of the panel height. For a height of 200: menuHeight
                // 48, titleHeight 26, nameHeight 44, and headerHeight is 85% of 70, which is 59.5.
                // The labels may then be 96 units narrower than the panel.
                float menuHeight = ContentSize.Height / 100f * 24;
                float labelMaxWidth = ContentSize.Width - (menuHeight * 2);
                float titleHeight = ContentSize.Height / 100f * 13;
                float nameHeight = ContentSize.Height / 100f * 22;
                float headerHeight = (titleHeight + nameHeight) / 100f * 85;

                CCLabelBMFontFit titleClass = new CCLabelBMFontFit(GetClassDescription(), "fonts/std-main-font-export.fnt", labelMaxWidth, titleHeight);
                // The class line hangs down from the top of the header, and the name line sits on
                // its bottom edge.
                titleClass.AnchorPoint = new CCPoint(0.5f, 1f);
                titleClass.Position = new CCPoint(0f, headerHeight);
                title.AddChild(titleClass);

                CCLabelBMFontFit titleName = new CCLabelBMFontFit(Vehicle.Name, "fonts/std-main-font-export.fnt", labelMaxWidth, nameHeight);
                titleName.AnchorPoint = new CCPoint(0.5f, 0f);
                titleName.Position = new CCPoint(0, 0);
                title.AddChild(titleName);

                labelMaxWidth = titleName.ContentSize.Width;

                if (IsArrowLeftEnabled)
                {
                    // The left arrow uses the right-arrow image turned 180 degrees. Both arrows
                    // are scaled to menuHeight and centred on half the header height.
                    CCSprite arrowLeft = new CCSprite(UIHelper.CI("controls/arrows_right"));
                    arrowLeft.Scale = menuHeight / arrowLeft.ContentSize.Height;
                    arrowLeft.AnchorPoint = new CCPoint(0f, 0.5f);
                    arrowLeft.Position = new CCPoint(-ContentSize.Width / 2f + arrowLeft.ContentSizeInPixels.Width, headerHeight / 2);
                    arrowLeft.Rotation = 180;

                    title.AddChild(arrowLeft);
                }

                if (IsArrowRightEnabled)
                {
                    CCSprite arrowRight = new CCSprite(UIHelper.CI("controls/arrows_right"));
                    arrowRight.Scale = menuHeight / arrowRight.ContentSize.Height;
                    arrowRight.AnchorPoint = new CCPoint(1f, 0.5f);
                    arrowRight.Position = new CCPoint(ContentSize.Width / 2f, headerHeight / 2);

                    title.AddChild(arrowRight);
                }

                title.ContentSize = new CCSize(ContentSize.Width, headerHeight);
                title.AnchorPoint = new CCPoint(0.5f, 0f);
                title.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);

                AddChild(title);
            }
        }

        /// <summary>
        /// Builds the class label, the localized class name and the level, for example a label for
        /// class, then ": ", the city name, three spaces, the level label, ": " and 3 for a city
        /// vehicle at level 3. An unknown class code adds no class name, but the level part is
        /// still appended.
        /// </summary>
        private string GetClassDescription()
        {
            string cl = "";

            cl += Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.vehicle_class + ": ";
            if (Vehicle.VehicleClass == "city")
            {
                cl += Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.vehicle_class_city;
            }
            else if (Vehicle.VehicleClass == "mini")
            {
                cl += Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.vehicle_class_mini;
            }
            else if (Vehicle.VehicleClass == "jeep")
            {
                cl += Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.vehicle_class_jeep;
            }
            else if (Vehicle.VehicleClass == "sport")
            {
                cl += Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.vehicle_class_sport;
            }
            else if (Vehicle.VehicleClass == "truck")
            {
                cl += Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.vehicle_class_truck;
            }

            cl += "   " + Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.vehicle_level + ": " + Vehicle.Level;

            return cl;
        }
        #endregion

        #region Show Panel
        /// <summary>
        /// Initializes the panel.
        /// </summary>
        protected void InitPanel()
        {
            bodyPanel = new CCNode();
            this.AddChild(bodyPanel);

            effectsBackPanel = new CCNode();
            effectsBackPanel.Position = new CCPoint(0, 0);
            bodyPanel.AddChild(effectsBackPanel);
                
            // Game and show views load differently sized art from separate folders, but use the
            // same frame names.
            if (IsInGame)
            {
                spriteSheetFileName = "vehicles/game/" + Vehicle.Code + "/sprites";
            }
            else
            {
                spriteSheetFileName = "vehicles/show/" + Vehicle.Code + "/sprites";
            }

            // The .plist describes the frames and the second argument names the texture; every
            // body layer below comes from this one sheet.
            CCSpriteSheet spriteSheet = new CCSpriteSheet(spriteSheetFileName + ".plist", spriteSheetFileName);

            spriteBodyBack = new CCSprite(spriteSheet.SpriteFrameByName("body_back"));
            spriteBodyBack.Position = new CCPoint(0, 0);

            // Added before spriteBodyBack, so spoilers and exhausts draw behind the body.
            upgradesBackPanel = new CCNode();
            upgradesBackPanel.Position = new CCPoint(0, 0);
            bodyPanel.AddChild(upgradesBackPanel);

            bodyPanel.AddChild(spriteBodyBack);
            bodyPanel.ContentSize = new CCSize(spriteBodyBack.ContentSize.Width, spriteBodyBack.ContentSize.Height);

            // The body_back frame decides the panel's size. Decal percentages, upgrade positions
            // and the decal bounds check all measure against this sprite.
            this.ContentSize = bodyPanel.ContentSize;

            decalsPanel = new CCNode();
            // Sprites in the panels below all sit at the origin, like bodyPanel, so the decals
            // panel shares the coordinate space of this node. TouchBegan relies on that.
            decalsPanel.ContentSize = spriteBodyBack.ContentSize;
            decalsPanel.Position = new CCPoint(0f, 0f);
            bodyPanel.AddChild(decalsPanel);

            spriteWheelsHolder = new CCSprite(spriteSheet.SpriteFrameByName("wheels_holder"));
            spriteWheelsHolder.Position = new CCPoint(0, 0);
            bodyPanel.AddChild(spriteWheelsHolder);

            spriteBodyFixedColor = new CCSprite(spriteSheet.SpriteFrameByName("fixed_color"));
            spriteBodyFixedColor.Position = new CCPoint(0, 0);
            bodyPanel.AddChild(spriteBodyFixedColor);

            spriteGlass = new CCSprite(spriteSheet.SpriteFrameByName("glass"));
            spriteGlass.Position = new CCPoint(0, 0);
            bodyPanel.AddChild(spriteGlass);

            spriteBodyFront = new CCSprite(spriteSheet.SpriteFrameByName("body_front"));
            spriteBodyFront.Position = new CCPoint(0, 0);
            bodyPanel.AddChild(spriteBodyFront);

            upgradesFrontPanel = new CCNode();
            upgradesFrontPanel.Position = new CCPoint(0, 0);
            bodyPanel.AddChild(upgradesFrontPanel);

            CCPoint distance = CCPoint.Zero;
            // In show-only mode the Y location becomes 1.7 times its value: a Y of -20 turns into
            // -34, which moves the wheel further from the body centre.
            if (IsShowOnly)
            {
                distance = new CCPoint(0, Vehicle.PartsLocation.WheelRearLocation.Y * 0.7f);
            }

            spriteWheelRear = new CCSprite(UIHelper.CI(VehicleHelper.GetWheelsImage(Vehicle, !IsInGame)));
            spriteWheelRear.Position = new CCPoint(VehicleHelper.GetAbsolutePosition(spriteBodyBack.ContentSizeInPixels, Vehicle.PartsLocation.WheelRearLocation + distance, true));
            // The wheel's absolute width divided by the texture width gives the scale that makes
            // the image that wide.
            spriteWheelRear.Scale = VehicleHelper.GetAbsoluteSize(ContentSize, Vehicle.PartsLocation.WheelRearSize).X / spriteWheelRear.ContentSize.Width;
            this.AddChild(spriteWheelRear);

            distance = CCPoint.Zero;
            if (IsShowOnly)
            {
                distance = new CCPoint(0, Vehicle.PartsLocation.WheelFrontLocation.Y * 0.7f);
            }

            spriteWheelFront = new CCSprite(UIHelper.CI(VehicleHelper.GetWheelsImage(Vehicle, !IsInGame)));
            spriteWheelFront.Position = new CCPoint(VehicleHelper.GetAbsolutePosition(spriteBodyBack.ContentSizeInPixels, Vehicle.PartsLocation.WheelFrontLocation + distance, true));
            spriteWheelFront.Scale = VehicleHelper.GetAbsoluteSize(ContentSize, Vehicle.PartsLocation.WheelFrontSize).X / spriteWheelFront.ContentSize.Width;
            this.AddChild(spriteWheelFront);

            // Creates the rim sprites when the vehicle has a rim upgrade; the two AddChild calls
            // below need them.
            InitOrUpdateVisualUpgrades();

            this.AddChild(spriteRimRear);
            this.AddChild(spriteRimFront);
        }

        /// <summary>
        /// Initializes the or update visual upgrades.
        /// </summary>
        public void InitOrUpdateVisualUpgrades()
        {
            // Engines, turbos and nos reach the default case of the per-category method and draw
            // nothing here.
            InitOrUpdateVisualUpgrades("engines");
            InitOrUpdateVisualUpgrades("turbos");
            InitOrUpdateVisualUpgrades("nos");
            InitOrUpdateVisualUpgrades("airscoops_f");
            InitOrUpdateVisualUpgrades("airscoops_t");
            InitOrUpdateVisualUpgrades("bumpers_f");
            InitOrUpdateVisualUpgrades("bumpers_m");
            InitOrUpdateVisualUpgrades("bumpers_r");
            InitOrUpdateVisualUpgrades("exhausts");
            InitOrUpdateVisualUpgrades("rims");
            InitOrUpdateVisualUpgrades("spoilers");
        }

        /// <summary>
        /// Initializes the or update visual upgrades.
        /// </summary>
        /// <param name="categoryCode">The category code.</param>
        public void InitOrUpdateVisualUpgrades(string categoryCode)
        {
            // Spoilers and exhausts go behind the body; airscoops and bumpers go in front. Each
            // passes its own location, rotation and scale from the vehicle's part layout.
            switch (categoryCode)
            {
                case "rims":
                    InitOrUpdateRims();
                    break;
                case "spoilers":
                    InitOrUpdateUpgrade(categoryCode, upgradesBackPanel, Vehicle.PartsLocation.SpoilerLocation, Vehicle.PartsLocation.SpoilerRotation, Vehicle.PartsLocation.SpoilerScale);
                    break;
                case "exhausts":
                    InitOrUpdateUpgrade(categoryCode, upgradesBackPanel, Vehicle.PartsLocation.ExhaustLocation, Vehicle.PartsLocation.ExhaustRotation, Vehicle.PartsLocation.ExhaustScale);
                    break;
                case "airscoops_f":
                    InitOrUpdateUpgrade(categoryCode, upgradesFrontPanel, Vehicle.PartsLocation.AirFrontLocation, Vehicle.PartsLocation.AirFrontRotation, Vehicle.PartsLocation.AirFrontScale);
                    break;
                case "airscoops_t":
                    InitOrUpdateUpgrade(categoryCode, upgradesFrontPanel, Vehicle.PartsLocation.AirTopLocation, Vehicle.PartsLocation.AirTopRotation, Vehicle.PartsLocation.AirTopScale);
                    break;
                case "bumpers_f":
                    InitOrUpdateUpgrade(categoryCode, upgradesFrontPanel, Vehicle.PartsLocation.BumperFrontLocation, Vehicle.PartsLocation.BumperFrontRotation, Vehicle.PartsLocation.BumperFrontScale);
                    break;
                case "bumpers_r":
                    InitOrUpdateUpgrade(categoryCode, upgradesFrontPanel, Vehicle.PartsLocation.BumperRearLocation, Vehicle.PartsLocation.BumperRearRotation, Vehicle.PartsLocation.BumperRearScale);
                    break;
                case "bumpers_m":
                    InitOrUpdateUpgrade(categoryCode, upgradesFrontPanel, Vehicle.PartsLocation.BumperMiddleLocation, Vehicle.PartsLocation.BumperMiddleRotation, Vehicle.PartsLocation.BumperMiddleScale);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Initializes the or update upgrade.
        /// </summary>
        /// <param name="categoryCode">The category code.</param>
        /// <param name="container">The container.</param>
        /// <param name="position">The position.</param>
        /// <param name="rotation">The rotation.</param>
        /// <param name="scale">The scale.</param>
        private void InitOrUpdateUpgrade(string categoryCode, CCNode container, CCPoint position, float rotation, float scale)
        {
            // The old sprite is removed first, so repeated refreshes replace the sprite instead of
            // stacking copies. If the vehicle no longer has an upgrade in the category, the
            // category simply ends up empty.
            if (AppliedUpgrades.ContainsKey(categoryCode))
            {
                container.RemoveChild(AppliedUpgrades[categoryCode].Sprite);
                AppliedUpgrades.Remove(categoryCode);
            }

            Upgrade upgrade = Vehicle.GetAppliedUpgradeByCategory(categoryCode);

            if (upgrade != null)
            {
                var sprite = new CCSprite(UIHelper.CI(IsInGame ? upgrade.CarGameImageName : upgrade.CarShowImageName));
                sprite.Position = new CCPoint(VehicleHelper.GetAbsolutePosition(spriteBodyBack.ContentSizeInPixels, position, true));
                // Body-colored parts take the current tint of body_back, so an upgrade added after
                // a recolor still matches the body.
                if (upgrade.IsBodyColor) { sprite.Color = GetColorBody(); }
                // A zero rotation or scale means "keep the sprite default", so a scale of exactly
                // 0 can never be applied.
                if (rotation != 0) { sprite.Rotation = rotation; }
                if (scale != 0) { sprite.Scale = scale; }
                container.AddChild(sprite);

                AppliedUpgrades.Add(categoryCode, new AppliedUpgrade(sprite, upgrade));
            }
        }

        /// <summary>
        /// Initializes the rims.
        /// </summary>
        private void InitOrUpdateRims()
        {
            // With no rim upgrade, the rim sprites and currentRimUpgrade keep nothing new: the
            // sprites stay as they were.
            currentRimUpgrade = Vehicle.GetAppliedUpgradeByCategory("rims");

            if (currentRimUpgrade != null)
            {
                // An existing sprite is re-initialized in place rather than replaced, because
                // InitPanel has already added it to the panel and a new object would not be drawn.
                if (spriteRimRear == null)
                {
                    spriteRimRear = new CCSprite(UIHelper.CI(IsInGame ? currentRimUpgrade.CarGameImageName : currentRimUpgrade.CarShowImageName));
                }
                else
                {
                    spriteRimRear.InitWithFile(UIHelper.CI(IsInGame ? currentRimUpgrade.CarGameImageName : currentRimUpgrade.CarShowImageName));
                }
                spriteRimRear.Position = spriteWheelRear.Position;
                // The rim fills RimSize of the wheel's pixel width. A wheel 100 pixels wide,
                // RimSize 0.6 and a rim texture 120 wide give 60 / 120, a scale of 0.5.
                spriteRimRear.Scale = spriteWheelRear.ContentSizeInPixels.Width * currentRimUpgrade.RimSize / spriteRimRear.ContentSize.Width;

                if (spriteRimFront == null)
                {
                    spriteRimFront = new CCSprite(UIHelper.CI(IsInGame ? currentRimUpgrade.CarGameImageName : currentRimUpgrade.CarShowImageName));
                }
                else
                {
                    spriteRimFront.InitWithFile(UIHelper.CI(IsInGame ? currentRimUpgrade.CarGameImageName : currentRimUpgrade.CarShowImageName));
                }
                spriteRimFront.Position = spriteWheelFront.Position;
                spriteRimFront.Scale = spriteWheelFront.ContentSizeInPixels.Width * currentRimUpgrade.RimSize / spriteRimFront.ContentSize.Width;

                // InitWithFile can reset the sprite's tint, so the saved rim color is applied
                // again after each refresh.
                PartColor pc = Vehicle.GetPartColor("rims");
                if (pc != null)
                {
                    SetColorRims(pc.Color);
                }
            }
        }

        #endregion

        #region Customisation
        protected void InitCustomisations()
        {
            UpdateColors();
            UpdateDecals();
        }

        /// <summary>
        /// Updates all.
        /// </summary>
        public void UpdateAll()
        {
            // Upgrades come first, so body-colored upgrade sprites created here are recolored by
            // UpdateColors.
            InitOrUpdateVisualUpgrades();
            UpdateColors();
            UpdateDecals();
        }

        /// <summary>
        /// Sets the color of the body.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetColorBody(CCColor3B color)
        {
            // Body color lives on both body halves and on every applied upgrade marked
            // IsBodyColor; GetColorBody reads it back from body_back only.
            spriteBodyBack.Color = color;
            spriteBodyFront.Color = color;

            foreach (var kvp in AppliedUpgrades)
            {
                if (kvp.Value.Upgrade.IsBodyColor) { kvp.Value.Sprite.Color = color; }
            }
        }

        /// <summary>
        /// Gets the color of the body.
        /// </summary>
        /// <returns></returns>
        public CCColor3B GetColorBody()
        {
            return spriteBodyBack.Color;
        }

        /// <summary>
        /// Sets the color of the glass.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetColorGlass(CCColor3B color)
        {
            spriteGlass.Color = color;
        }

        /// <summary>
        /// Gets the color of the glass.
        /// </summary>
        /// <returns></returns>
        public CCColor3B GetColorGlass()
        {
            return spriteGlass.Color;
        }

        /// <summary>
        /// Sets the color of the rims.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetColorRims(CCColor3B color)
        {
            spriteRimFront.Color = color;
            spriteRimRear.Color = color;
        }

        /// <summary>
        /// Gets the color of the rims.
        /// </summary>
        /// <returns></returns>
        public CCColor3B GetColorRims()
        {
            // Both rims always get the same color, so reading the front one is enough.
            return spriteRimFront.Color;
        }

        /// <summary>
        /// Insert all colors (body, glass, rims).
        /// </summary>
        public void UpdateColors()
        {
            // A part with no saved color keeps its current tint.
            PartColor pc = Vehicle.GetPartColor("body");
            if (pc != null) { SetColorBody(pc.Color); }

            pc = Vehicle.GetPartColor("glass");
            if (pc != null) { SetColorGlass(pc.Color); }

            pc = Vehicle.GetPartColor("rims");
            if (pc != null) { SetColorRims(pc.Color); }
        }

        /// <summary>
        /// Retrieves all colors (body, glass, rims).
        /// </summary>
        /// <returns></returns>
        public List<PartColor> GetPartsColors()
        {
            // Always returns three entries in the fixed order body, glass, rims, built from the
            // current sprite tints.
            List<PartColor> partColors = new List<PartColor>();

            partColors.Add(new PartColor("body", GetColorBody()));
            partColors.Add(new PartColor("glass", GetColorGlass()));
            partColors.Add(new PartColor("rims", GetColorRims()));

            return partColors;
        }

        /// <summary>
        /// Starts the edit of the decal.
        /// </summary>
        /// <param name="decal">The decal.</param>
        public void StartEditDecal(Decal decal)
        {
            Mode = VehicleShowModes.EditDecal;

            // The XML clone lets edits leave the caller's decal untouched, and the new UniqueId
            // makes the saved result a separate entry.
            editingDecal = ObjectHelper<Decal>.XmlClone(decal);
            editingDecal.UniqueId = Guid.NewGuid().ToString();
            DecalHelper.RestoreDecal(editingDecal);
            editingDecalSprite = new CCSprite(UIHelper.CI(IsInGame ? editingDecal.CarGameImageName : editingDecal.CarShowImageName));
            // Starts at the centre of the body. UpdateDecals clears every child of decalsPanel,
            // this sprite included, so a refresh during editing removes it.
            editingDecalSprite.Position = new CCPoint(0f, 0f);
            editingDecalSprite.Color = editingDecal.Color;

            decalsPanel.AddChild(editingDecalSprite);
        }

        public void CancelEditDecal()
        {
            Mode = VehicleShowModes.Show;

            // Only the editing sprite is removed; the applied decals drawn by UpdateDecals stay.
            decalsPanel.RemoveChild(editingDecalSprite);
            editingDecal = null;
            editingDecalSprite = null;
        }

        /// <summary>
        /// Touches the began.
        /// </summary>
        /// <param name="touch">The touch.</param>
        /// <returns></returns>
        public override bool TouchBegan(CCTouch touch)
        {
            try
            {
                if (Mode == VehicleShowModes.EditDecal)
                {
                    CCPoint localPoint = this.ConvertTouchToNodeSpace(touch);

                    // The touch point is in this node's space while BoundingBox is in
                    // decalsPanel's space; both panels sit at the origin, so the two agree.
                    if (editingDecalSprite.BoundingBox.ContainsPoint(localPoint))
                    {
                        isDecalSelected = true;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }

            return false;
        }

        /// <summary>
        /// Touches the moved.
        /// </summary>
        /// <param name="touch">The touch.</param>
        public override void TouchMoved(CCTouch touch)
        {
            try
            {
                if (isDecalSelected)
                {
                    CCPoint position = this.ConvertTouchToNodeSpace(touch);
                    // The previous location is in view coordinates. It goes through GL space into
                    // node space so both points share a space. A touch now at (110,50) that was at
                    // (100,48) gives a translation of (10,2).
                    CCPoint previousPoint = touch.PreviousLocationInView;
                    previousPoint = Cocos2D.CCDirector.SharedDirector.ConvertToGl(previousPoint);
                    previousPoint = this.ConvertToNodeSpace(previousPoint);

                    CCPoint translation = position.Sub(ref previousPoint);
                    CCPoint newPosition = editingDecalSprite.Position + translation;
                    // A move that would push any corner outside the body is dropped whole rather
                    // than clamped, so the decal stops at the edge.
                    if (CheckPositionAllowed(newPosition))
                    {
                        editingDecalSprite.Position = editingDecalSprite.Position + translation;
                    }
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Checks the position allowed.
        /// </summary>
        /// <param name="newPosition">The new position.</param>
        /// <returns></returns>
        private bool CheckPositionAllowed(CCPoint newPosition)
        {
            // The corners come from the pixel size, which includes the sprite's scale but not its
            // rotation.
            CCPoint[] corners = new CCPoint[]{
                                                new CCPoint(
                                                    newPosition.X - (editingDecalSprite.ContentSizeInPixels.Width / 2), 
                                                    newPosition.Y - (editingDecalSprite.ContentSizeInPixels.Height / 2)),
                                                new CCPoint(
                                                    newPosition.X + (editingDecalSprite.ContentSizeInPixels.Width / 2), 
                                                    newPosition.Y - (editingDecalSprite.ContentSizeInPixels.Height / 2)),
                                                new CCPoint(
                                                    newPosition.X - (editingDecalSprite.ContentSizeInPixels.Width / 2), 
                                                    newPosition.Y + (editingDecalSprite.ContentSizeInPixels.Height / 2)),
                                                new CCPoint(
                                                    newPosition.X + (editingDecalSprite.ContentSizeInPixels.Width / 2), 
                                                    newPosition.Y + (editingDecalSprite.ContentSizeInPixels.Height / 2))
                                                };

            bool allowed = true;

            // body_back sits at the origin, so for a 400 by 200 body the allowed area is -200..200
            // by -100..100. A decal 60 wide centred at x 180 reaches 210 and is rejected.
            CCRect panelRect = new CCRect(spriteBodyBack.PositionX - spriteBodyBack.ContentSizeInPixels.Width / 2, spriteBodyBack.PositionY - spriteBodyBack.ContentSizeInPixels.Height / 2, spriteBodyBack.ContentSizeInPixels.Width, spriteBodyBack.ContentSizeInPixels.Height);

            foreach (CCPoint point in corners)
            {
                if (!panelRect.ContainsPoint(point))
                {
                    allowed = false;
                    break;
                }
            }

            return allowed;
        }

        /// <summary>
        /// Rotates the edit decal.
        /// </summary>
        /// <param name="step">The step.</param>
        public void RotateEditDecal(float step)
        {
            if (editingDecalSprite != null)
            {
                editingDecalSprite.Rotation += step;
            }
        }

        /// <summary>
        /// Zooms the edit decal.
        /// </summary>
        /// <param name="step">The step.</param>
        public void ZoomEditDecal(float step)
        {
            if (editingDecalSprite != null)
            {
                float actualScale = editingDecalSprite.Scale;
                // Only growing is checked. A zoom from 1.0 to 1.1 that pushes a corner outside the
                // body is undone back to 1.0, while shrinking is always kept.
                editingDecalSprite.Scale += step;

                if (step > 0)
                {
                    if (!CheckPositionAllowed(editingDecalSprite.Position))
                    {
                        editingDecalSprite.Scale = actualScale;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the color of the edit decal.
        /// </summary>
        /// <param name="color">The color.</param>
        public void SetEditDecalColor(CCColor3B color)
        {
            if (editingDecalSprite != null)
            {
                editingDecalSprite.Color = color;
            }
        }

        /// <summary>
        /// Sets the edit decal opacity.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetEditDecalOpacity(byte value)
        {
            if (editingDecalSprite != null)
            {
                editingDecalSprite.Opacity = value;
            }
        }

        /// <summary>
        /// Gets the color of the edit decal.
        /// </summary>
        /// <returns></returns>
        public CCColor3B GetEditDecalColor()
        {
            if (editingDecalSprite != null)
            {
                return editingDecalSprite.Color;
            }
            else
            {
                // With no decal being edited, the getters return neutral defaults: white and fully
                // opaque.
                return CCColor3B.White;
            }
        }

        /// <summary>
        /// Gets the edit decal opacity.
        /// </summary>
        /// <returns></returns>
        public byte GetEditDecalOpacity()
        {
            if (editingDecalSprite != null)
            {
                return editingDecalSprite.Opacity;
            }
            else
            {
                return 255;
            }
        }

        /// <summary>
        /// Gets the edit decal.
        /// </summary>
        /// <returns></returns>
        public Decal GetEditDecal()
        {
            editingDecal.PosXPct = GetPct(editingDecalSprite.Position.X, spriteBodyBack.ContentSizeInPixels.Width);
            editingDecal.PosYPct = GetPct(editingDecalSprite.Position.Y, spriteBodyBack.ContentSizeInPixels.Height);
            // The size in pixels includes the sprite's scale, so a zoom applied while editing is
            // part of WidthPct.
            editingDecal.WidthPct = GetPct(editingDecalSprite.ContentSizeInPixels.Width, spriteBodyBack.ContentSizeInPixels.Width);
            editingDecal.HeightPct = GetPct(editingDecalSprite.ContentSizeInPixels.Height, spriteBodyBack.ContentSizeInPixels.Height);
            editingDecal.Rotation = editingDecalSprite.Rotation;
            editingDecal.Color = editingDecalSprite.Color;
            editingDecal.Opacity = editingDecalSprite.Opacity;

            return editingDecal;
        }

        /// <summary>
        /// Updates the decals.
        /// </summary>
        public void UpdateDecals()
        {
            decalsPanel.RemoveAllChildrenWithCleanup(true);

            foreach (Decal decal in Vehicle.AppliedDecals)
            {
                CCSprite vehicleDecal = new CCSprite(UIHelper.CI(IsInGame ? decal.CarGameImageName : decal.CarShowImageName));

                vehicleDecal.Position = new CCPoint(GetValue(decal.PosXPct, spriteBodyBack.ContentSizeInPixels.Width), GetValue(decal.PosYPct, spriteBodyBack.ContentSizeInPixels.Height));
                vehicleDecal.Scale = GetValue(decal.WidthPct, spriteBodyBack.ContentSizeInPixels.Width) / vehicleDecal.ContentSize.Width;
                vehicleDecal.Rotation = decal.Rotation;
                vehicleDecal.Color = decal.Color;
                vehicleDecal.Opacity = decal.Opacity;

                decalsPanel.AddChild(vehicleDecal);
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="pct">The TPC.</param>
        /// <param name="tot">The tot.</param>
        /// <returns></returns>
        protected float GetValue(float pct, float tot)
        {
            return (tot / 100f) * pct;
        }

        /// <summary>
        /// Gets the TPC.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="tot">The tot.</param>
        /// <returns></returns>
        protected float GetPct(float value, float tot)
        {
            // A zero tot yields an infinite or NaN float rather than an exception.
            return (100f / tot) * value;
        }

        #endregion

        #region effects
        /// <summary>
        /// Inits the effects.
        /// </summary>
        protected void InitEffects()
        {
            if (IsInGame)
            {
                //create nos effect
                var textureCache = CCTextureCache.SharedTextureCache;
                CCTexture2D texExplosion = textureCache.AddImage("game/effects/fire_explosion");

                float fxWidth = texExplosion.PixelsWide / 8;
                float fxHeight = texExplosion.PixelsHigh;

                var frameList = new List<CCSpriteFrame>(8);
                for (int i = 0; i < 8; i++)
                {
                    var texFrame = new CCSpriteFrame(texExplosion, new CCRect(i * fxWidth, 0, fxWidth, fxHeight));
                    frameList.Add(texFrame);

                    // The sprite is created from the first frame and the animation then replaces
                    // its frames.
                    if (nosEffectSprite == null) { nosEffectSprite = new CCSprite(texFrame); }
                }


                CCPoint position = new CCPoint(VehicleHelper.GetAbsolutePosition(spriteBodyBack.ContentSizeInPixels, Vehicle.PartsLocation.ExhaustLocation, true));
                // Shifts the flame left from the exhaust by the strip height divided by 1.8. The
                // -90 rotation points the flame backwards.
                position.X = position.X - (texExplosion.PixelsHigh / 1.8f);

                nosEffectSprite.Rotation = -90;
                nosEffectSprite.Visible = false;
                nosEffectSprite.Position = position;

                effectsBackPanel.AddChild(nosEffectSprite);

                // Eight frames at 0.05 seconds each play for 0.4 seconds, then the callback hides
                // the sprite.
                CCAnimation nosAnimation = new CCAnimation(frameList, 0.05f);
                CCAnimate nosExplosion = new CCAnimate(nosAnimation);
                CCCallFunc frameCompleteCallback = new CCCallFunc(HideNosEffect);

                nosEffectAnimation = new CCSequence(nosExplosion, frameCompleteCallback);
            }
        }

        private void HideNosEffect()
        {
            // Stopping the sequence lets ShowNosEffect's running-action check pass next time.
            if (nosEffectSprite != null)
            {
                nosEffectSprite.StopAction(nosEffectAnimation);
                nosEffectSprite.Visible = false;
            }
        }

        public void ShowNosEffect()
        {
            // Calls made while the flame is still playing are ignored, so each burst plays its
            // eight frames once.
            if (nosEffectSprite != null && nosEffectSprite.NumberOfRunningActions() == 0)
            {
                nosEffectSprite.RunAction(nosEffectAnimation);
                nosEffectSprite.Visible = true;
            }
        }
        #endregion

        public override void OnExit()
        {
            base.OnExit();

            try
            {
                // Frees the sheet texture under the path used when it was loaded; any failure
                // while removing it is ignored.
                CCTextureCache.SharedTextureCache.RemoveTextureForKey(this.spriteSheetFileName);
            }
            catch { }
        }
    }
}
