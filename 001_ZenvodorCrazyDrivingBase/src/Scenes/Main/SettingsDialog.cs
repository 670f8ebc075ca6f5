/*
 * Settings dialog with six labelled switches, each in its own row and bound to one
 * CDContext.Settings flag. CreateContent builds the switches with their current values. Each
 * switch's Tag equals its row index, and valueChanged uses it to pick the flag to update; every
 * change is saved at once. Turning music or notifications on or off also calls back into the
 * owning MainLayer, and touches on the switches count as inside the dialog.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.Main
{
    public class SettingsDialog : Zenvodor.CrazyDrivingBase.Scenes.Common.ConfirmDialog
    {
        #region Members
        CCControlSwitch swtSound;
        CCControlSwitch swtMusic;
        CCControlSwitch swtEngine;
        CCControlSwitch swtNotifications;
        CCControlSwitch swtSpeedUnit;
        CCControlSwitch swtHighQuality;
        /// <summary>
        /// The owning main layer, used for the music and notification side effects of switch
        /// changes.
        /// </summary>
        MainLayer parent;
        #endregion

        #region Constructors
        /// <summary>
        /// No message text goes to the ConfirmDialog base; CreateContent adds the dialog's content
        /// instead.
        /// </summary>
        public SettingsDialog(MainLayer parent) : base(null, true)
        {
            this.parent = parent;
        }
        #endregion

        #region BaseDialog implementation

        /// <summary>
        /// Extends the base hit test so a touch on any switch counts as inside the dialog. The null
        /// checks let this run before CreateContent has created the switches.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (base.IsTouchInsideDialog(touch))
                return true;
            if (swtMusic != null && swtMusic.IsTouchInside(touch))
                return true;
            if (swtSound != null && swtSound.IsTouchInside(touch))
                return true;
            if (swtEngine != null && swtEngine.IsTouchInside(touch))
                return true;
            if (swtNotifications != null && swtNotifications.IsTouchInside(touch))
                return true;
            if (swtSpeedUnit != null && swtSpeedUnit.IsTouchInside(touch))
                return true;
            if (swtHighQuality != null && swtHighQuality.IsTouchInside(touch))
                return true;
            return false;
        }

        protected override void CreateContent()
        {
            base.CreateContent();
            // The second argument is both the row index from the top and the Tag that valueChanged
            // dispatches on. The order here and the tag numbers in valueChanged must stay in step.
            swtMusic = CreateSwitch(Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.settings_music, 0, CDContext.Settings.IsMusicOn);
            swtSound = CreateSwitch(Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.settings_sfx, 1, CDContext.Settings.IsSoundOn);
            swtEngine = CreateSwitch(Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.settings_engine_sound, 2, CDContext.Settings.IsEngineSoundOn);
            swtNotifications = CreateSwitch(Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.settings_notifications, 3, CDContext.Settings.IsOnlineNotificationsEnabled);
            swtSpeedUnit = CreateSwitch(Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.settings_speed_unit + " KM/H - MPH", 4, CDContext.Settings.IsSpeedMPH);
            swtHighQuality = CreateSwitch(Zenvodor.CrazyDrivingBase.Res.Strings.CDRes.settings_high_quality, 5, CDContext.Settings.IsHighQuality);
        }
        #endregion

        #region Private methods

        private CCControlSwitch CreateSwitch(string label, int idx, bool isOn)
        {
            return CreateSwitch(label, idx, isOn, null, null);
        }

        private CCControlSwitch CreateSwitch(string label, int idx, bool isOn, string lblOn, string lblOff)
        {
            float pw = DialogPanel.ContentSize.Width;
            float ph = DialogPanel.ContentSize.Height;
            
            float sw = pw / 100.0f * 15.0f;

            // paddingBottomP is the offset of the first row below the panel top. Each further row
            // moves down by one label height plus paddingBetweenP. With ph = 500, the first row's
            // top is at 450, and row 2 is at 450 - 2 * 52.5 = 345.
            float paddingBottomP = ph / 100f * 10f;
            float paddingBetweenP = ph / 100f * 1.5f;

            // The label gets 60% of the panel width and 9% of its height, starting at lsw (15% of
            // the width) from the left edge.
            float lw = pw / 100f * 60f;
            float lh = ph / 100f * 9f;
            float sh = lh;
            float lsw = sw;

            float bx = lsw;
            float by = ph - paddingBottomP;

            by -= (paddingBetweenP+lh) * idx;
            //Label
            CCLabelBMFontFit lbl = new CCLabelBMFontFit(label, "fonts/std-main-font-export.fnt", lw, lh);
            lbl.AnchorPoint = new CCPoint(0f, 1f);
            lbl.Position = new CCPoint(bx, by);
            DialogPanel.AddChild(lbl);
            //Switch
            var swt = new CCControlSwitch(new CCSprite("extensions/switch-mask"), new CCSprite("extensions/switch-on"),
                new CCSprite("extensions/switch-off"), new CCSprite("extensions/switch-thumb"));
            // Scaled so the switch is exactly as tall as a label row.
            swt.Scale = sh / swt.ContentSize.Height;
            swt.AnchorPoint = new CCPoint(0.5f, 0.5f);
            // The switch is centred vertically on the label (label top minus half its pixel
            // height). Its horizontal centre puts the switch's right edge lsw from the panel's
            // right edge, mirroring the label's left margin. With pw = 800 and a switch 100 wide,
            // sx = 800 - 120 - 50 = 630.
            float sy = by - lbl.ContentSizeInPixels.Height / 2f;
            float sx = pw - lsw - swt.ContentSizeInPixels.Width / 2f;
            swt.Position = new CCPoint(sx, sy);
            swt.Tag = idx;
            swt.SetOn(isOn);
            // All switches share valueChanged; the Tag set above tells them apart.
            swt.AddTargetWithActionForControlEvents(this, valueChanged, CCControlEvent.ValueChanged);
            DialogPanel.AddChild(swt);
            return swt;
        }

        /// <summary>
        /// Writes the toggled switch's state to the setting that matches its Tag. Music also plays
        /// or stops through the parent, and notifications load or disable the push channel.
        /// Exceptions are discarded.
        /// </summary>
        public void valueChanged (object sender, CCControlEvent controlEvent)
        {
            try {
                CCControlSwitch sw = (CCControlSwitch)sender;
                if (sw.Tag == 0) {
                    CDContext.Settings.IsMusicOn = sw.IsOn();
                    if(CDContext.Settings.IsMusicOn)
                        parent.MusicPlay();
                    else
                        parent.MusicStop();
                } else if (sw.Tag == 1) {
                    CDContext.Settings.IsSoundOn = sw.IsOn();
                } else if (sw.Tag == 2) {
                    CDContext.Settings.IsEngineSoundOn = sw.IsOn();
                } else if (sw.Tag == 3) {
                    CDContext.Settings.IsOnlineNotificationsEnabled = sw.IsOn();
                    if (CDContext.Settings.IsOnlineNotificationsEnabled)
                        parent.LoadNotificationsInfo();
                    else
                        parent.DisableNotificationsInfo();
                } else if (sw.Tag == 4) {
                    CDContext.Settings.IsSpeedMPH = sw.IsOn();
                } else if (sw.Tag == 5) {
                    CDContext.Settings.IsHighQuality = sw.IsOn();
                }
                // Save runs after any tag, including one outside 0 to 5.
                CDContext.Settings.Save();
            } catch { }
        }
        #endregion
    }
}
