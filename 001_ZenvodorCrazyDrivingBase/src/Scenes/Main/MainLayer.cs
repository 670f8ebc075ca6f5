/*
 * Builds the main menu screen. It shows a background, three menu buttons that open the race,
 * garage and car dealer scenes, and a top row of settings, rate and Facebook buttons. The
 * constructor also checks pending purchases, starts the push notification channel when it is
 * enabled, may add a review prompt, calls HelpLady.Show and then schedules updates. The three
 * dialog fields also act as open flags: each is set when its dialog is added and cleared in its
 * close handler. BackButtonPressed reads those flags to close an open dialog before it offers the
 * exit prompt. SettingsDialog calls back into LoadNotificationsInfo and DisableNotificationsInfo.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.CarDealer;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Garage;
using Zenvodor.CrazyDrivingBase.Scenes.RaceMain;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Services.Logging;

namespace Zenvodor.CrazyDrivingBase.Scenes.Main
{
    public class MainLayer : BaseRightMenuLayer
    {
        #region Constants
        /// <summary>
        /// OnButtonTap compares these with the Tag of the tapped menu button. A tag that matches
        /// none of the three does nothing.
        /// </summary>
        const int IDX_RACE = 0;
        const int IDX_GARAGE = 1;
        const int IDX_CAR_DEALER = 2;
        #endregion

        #region Members
        /// <summary>
        /// Non-null only from the settings tap until settingsDlg_DialogClosed clears it.
        /// </summary>
        SettingsDialog settingsDlg;
        /// <summary>
        /// Set by ShowConfirmExit and cleared in the finally block of exitDlg_DialogClosed, so it
        /// is reset even if exiting the game throws.
        /// </summary>
        ConfirmDialog exitDlg;
        /// <summary>
        /// Set only when CheckPromptReview decides a review is due, and cleared in the finally
        /// block of reviewDlg_DialogClosed.
        /// </summary>
        ConfirmDialog reviewDlg;
        #endregion

        #region Constructors
        public MainLayer()
        {
            CreateBackground("backgrounds/bg_main");
            CreateMainMenu();
            CreateTopMenu();
            IAPHelper.CheckForPendingProducts();
            LoadNotificationsInfo();
            CheckPromptReview();
            CheckNewVersionLadyHelp();
            ScheduleUpdate();
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Runs each time the layer enters the running scene, and flags a login request in
        /// MPContext on every entry.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            Online.MPContext.IsLoginRequested = true;
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
                base.OnBackButtonTap(sender);
        }

        /// <summary>
        /// Checks in a fixed order: an open exit dialog, then settings, then review. If none is
        /// open, it shows the exit prompt. It returns false only when nothing was open and the exit
        /// prompt could not be built, so OnBackButtonTap and MainScene then fall back to the
        /// default back handling.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (exitDlg != null) {
                exitDlg.Close(true);
                return true;
            } else if (settingsDlg != null) {
                settingsDlg.Close(false);
                return true;
            } else if (reviewDlg != null) {
                reviewDlg.Close(false);
                return true;
            } else if (this.ShowConfirmExit()) {
                return true;
            }
            return false;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns true once the dialog is added. Any exception while building it yields false
        /// instead of propagating.
        /// </summary>
        private bool ShowConfirmExit()
        {
            try {
                exitDlg = new ConfirmDialog(CDRes.main_confirm_exit);
                exitDlg.InitDialog(65.0f, 50.0f);
                exitDlg.DialogClosed += exitDlg_DialogClosed;
                AddChild(exitDlg);
                return true;
            } catch { }
            return false;
        }

        /// <summary>
        /// A true result exits the game. Whatever the result, exitDlg is cleared, so the next back
        /// press builds a new prompt.
        /// </summary>
        private void exitDlg_DialogClosed (bool result)
        {
            try {
                if (result) {
                    CCApplication.SharedApplication.Game.Exit();
                }
            } catch { } finally {
                exitDlg = null;
            }
        }

        void CreateMainMenu()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;
            CreateMainMenuButtons(20f, CDRes.main_race, CDRes.main_garage, CDRes.main_cardealer);
        }

        void CreateTopMenu()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;

            // Sizes are percentages of the window. With 1280x720: bx = 19.2 and by = 21.6 are the
            // left and top margins, btw = 6.4 is the gap, and bts = 93.6 is the square button
            // side. The first centre is x = 19.2 + 46.8 = 66 and y = 720 - (21.6 + 46.8) = 651.6,
            // so with the centred anchor the button's corner sits on the margins.
            float bx = wsize.Width / 100.0f * 1.5f;
            float by = wsize.Height / 100f * 3.0f;
            float btw = wsize.Width / 100.0f * 0.5f;
            float bts = wsize.Height / 100f * 13.0f;

            float x = bx + bts / 2f;
            float y = wsize.Height - (by + bts / 2f);
            CDControlButton btnSettings = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_settings"), bts, bts, x, y, " ");
            btnSettings.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnSettings.OnButtonTap += btnSettings_OnButtonTap;
            AddChild(btnSettings);
            // The next centre moves right by this button's pixel width plus btw, so the three
            // buttons line up left to right along the top.
            x += btnSettings.ContentSizeInPixels.Width;
            x += btw;

            CDControlButton btnRate = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_rate"), bts, bts, x, y, " ");
            btnRate.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnRate.OnButtonTap += btnRate_OnButtonTap;
            AddChild(btnRate);
            x += btnRate.ContentSizeInPixels.Width;
            x += btw;

			CDControlButton btnFacebook = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/btn_facebook"), bts, bts, x, y, " ");
            btnFacebook.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnFacebook.OnButtonTap += btnFacebook_OnButtonTap;
            AddChild(btnFacebook);
        }

		void btnFacebook_OnButtonTap (object sender)
		{
			OpenFacebook();
		}

		void btnRate_OnButtonTap(object sender)
        {
            try {
                PhoneHelper.OpenRate();
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        void btnSettings_OnButtonTap(object sender)
        {
            try {
                settingsDlg = new SettingsDialog(this);
                settingsDlg.InitDialog(80.0f, 70.0f);
                settingsDlg.DialogClosed += settingsDlg_DialogClosed;
                AddChild(settingsDlg);
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        void settingsDlg_DialogClosed (bool result)
        {
            settingsDlg = null;
        }

        #endregion

        #region AppMenuLayer implementation
        /// <summary>
        /// Taps are ignored while a scene transition runs; otherwise the button's Tag picks the
        /// scene to open. Each Open method catches its own errors, so the catch here covers the
        /// cast and the tag read.
        /// </summary>
        override protected void OnButtonTap(object sender)
        {
            try {
                if (IsInTransition == false) {
                    int idx = ((CCControlButton)sender).Tag;
                    if (idx == IDX_RACE) {
                        OpenRace();
                    } else if (idx == IDX_GARAGE) {
                        OpenGarage();
                    } else if (idx == IDX_CAR_DEALER) {
                        OpenCarDealer();
                    }
                }
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        void OpenRace()
        {
            try {
                RaceMainScene scene = new RaceMainScene();
                NavigateTo(scene, true);
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        void OpenGarage()
        {
            try {
                GarageScene scene = new GarageScene();
                NavigateTo(scene, true);
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        void OpenCarDealer()
        {
            try {
                CarDealerScene scene = new CarDealerScene();
                NavigateTo(scene, true);
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        /// <summary>
        /// Builds a fresh engine with the same channel name that LoadNotificationsInfo uses, and
        /// disables notifications if they are active. SettingsDialog calls it when notifications
        /// are switched off, and any error is discarded.
        /// </summary>
        public void DisableNotificationsInfo()
        {
            try {
                NotificationEngine engine = new NotificationEngine("nexcartuningpn");
                engine.DisableNotificationsIfActive();
            } catch { }
        }

        /// <summary>
        /// Does nothing unless online notifications are enabled in the settings. It runs from the
        /// constructor and from SettingsDialog, and each call creates a new engine and subscribes
        /// the handlers again. The handlers are attached before LoadPushChannel is called, which
        /// matters if the engine raises them during that call.
        /// </summary>
        public void LoadNotificationsInfo()
        {
            try {
                if (CDContext.Settings.IsOnlineNotificationsEnabled) {
                    NotificationEngine engine = new NotificationEngine("nexcartuningpn");
                    engine.ChannelUriLoaded += engine_ChannelUriLoaded;
                    engine.ChannelUriError += engine_ChannelUriError;
                    engine.ToastReceived += engine_ToastReceived;
                    engine.LoadPushChannel();
                }
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this, false);
            }
        }

        /// <summary>
        /// Flags a login request first. It then shows the message as a toast on the running scene's
        /// main layer. It skips the toast while a GameScene runs, or when the scene is not a
        /// BaseScene or the layer is not a BaseSceneLayer.
        /// </summary>
        private void engine_ToastReceived(string message)
        {
            try {
                Online.MPContext.IsLoginRequested = true;
                if (CCDirector.SharedDirector.RunningScene != null && CCDirector.SharedDirector.RunningScene is BaseScene) {
                    BaseScene scene = (BaseScene)CCDirector.SharedDirector.RunningScene;
                    if (scene is Scenes.Game.GameScene == false) {
                        var layer = scene.GetMainLayer();
                        if (layer != null && layer is BaseSceneLayer) {
                            ((BaseSceneLayer)layer).ShowToastMessage(message);
                        }
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Clears the stored channel URI so no earlier value remains, and logs the error text
        /// wrapped in an exception.
        /// </summary>
        private void engine_ChannelUriError(string errorMessage)
        {
            try {
                Online.MPContext.NotificationChannelUri = null;
                LogHelper.LogException(new Exception(errorMessage));
            } catch { }
        }

        /// <summary>
        /// Stores the loaded URI in MPContext for use elsewhere.
        /// </summary>
        private void engine_ChannelUriLoaded(string channelUri)
        {
            Online.MPContext.NotificationChannelUri = channelUri;
        }

        private void CheckNewVersionLadyHelp()
        {
            try {
                HelpLady.Show(this, typeof(MainLayer).Name + "200", false, false, false);
            } catch { }
        }

        private void CheckPromptReview ()
        {
            try {
                // The prompt appears only when the user preferences say a review is due. The
                // answer is recorded in reviewDlg_DialogClosed.
                if (CDContext.UserPrefs.ShouldPromptReview()) {
                    reviewDlg = new ConfirmDialog(CDRes.main_review_prompt, false);
                    reviewDlg.InitDialog(80.0f, 65.0f);
                    reviewDlg.DialogClosed += reviewDlg_DialogClosed;
                    AddChild(reviewDlg);
                }
            } catch { }
        }

        /// <summary>
        /// Records the answer whether it is yes or no, and a yes also opens the rate page. Clearing
        /// reviewDlg in finally means BackButtonPressed stops treating the prompt as open.
        /// </summary>
        private void reviewDlg_DialogClosed(bool result)
        {
            try {
                CDContext.UserPrefs.SetReviewAnswer(result);
                if (result) {
                    PhoneHelper.OpenRate();
                }
            } catch { } finally {
                reviewDlg = null;
            }
        }

        #endregion
    }
}
