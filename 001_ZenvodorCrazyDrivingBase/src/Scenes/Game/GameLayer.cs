/*
 * Runs one race of the driving game. The layer builds a Farseer physics world, a terrain and a
 * vehicle; then, each frame, it steps the world, feeds the controls to the vehicle, zooms and
 * scrolls the camera and updates the HUD. A run moves through flags: the help panel or a short
 * delay leads to a countdown, and the countdown starts a 0.2 s timer that drains the remaining
 * time. Reaching the terrain end or running out of time stops input and shows a result dialog.
 * Pause and result dialogs suspend play while their field is set, and their close handlers resume,
 * restart in place or leave the scene. Vehicle events add bonus points to the shared score and
 * show one bonus text at a time, while GameScene wraps the layer and forwards the back button to
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using CocosDenshion;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Game.Items;
using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game
{
    /// <summary>
    /// Reads and writes the race state held in CDGameContext (challenge, score, camera limits), and
    /// clears that state when the layer exits.
    /// </summary>
    public class GameLayer : BaseSceneLayer
    {
        #region Variables
        /// <summary>
        /// Delay before the countdown when no help panel is shown; Update compares
        /// preStartLevelTime against this threshold.
        /// </summary>
        private const float PRE_START_LEVEL_TIME_SEC = 2f;
        /// <summary>
        /// Seconds the world keeps running, with fireworks, after the terrain end is reached and
        /// before the result is computed.
        /// </summary>
        private const float END_LEVEL_SLOW_TIME_SEC = 3f;
        /// <summary>
        /// Period in seconds of GameTimer_Tick; also reused as the duration of each firework
        /// emitter.
        /// </summary>
        private const float GAME_TIMER_INTERVAL = 0.2f;

        /// <summary>
        /// Overlay z-orders: the pause dialog sits above the result dialog, and both sit above the
        /// countdown and bonus texts.
        /// </summary>
        private const int ZORDER_GAME_TEXTS = 50;
        private const int ZORDER_GAME_RESULT = 60;
        private const int ZORDER_GAME_PAUSED = 70;

        /// <summary>
        /// Seconds waited so far before the countdown; set straight to the threshold when the help
        /// panel is shown, so the countdown begins as soon as the panel closes.
        /// </summary>
        private float preStartLevelTime;
        /// <summary>
        /// Seconds elapsed since the terrain end was reached; reset to zero on restart.
        /// </summary>
        private float endLevelSlowTime;

        //state
        private bool showHelpCompleted;
        /// <summary>
        /// True from the end of the countdown until the level is completed; passed to the vehicle
        /// each frame.
        /// </summary>
        private bool gameStarted;
        /// <summary>
        /// Set once StopGame has disabled input, so the end-of-terrain branch calls StopGame only
        /// on its first frame.
        /// </summary>
        private bool gameStopped;
        /// <summary>
        /// While true, Update neither steps physics nor moves the camera.
        /// </summary>
        private bool worldStopped;

        //ui
        private CCParallaxNode parallaxBg;
        /// <summary>
        /// Holds the terrain and the vehicle; its position is shifted each frame to scroll the view
        /// with the vehicle.
        /// </summary>
        private CCNode fixedNode;
        private CCNode fireworksNode;

        private List<RepeatableBackround> bgItems;
        private Background background;
        private VehicleGamePanel vehicle;
        private Terrain terrain;
        private GameControls gameControls;
        private GameHUD gameHud;
        private StartGameText startText;
        private BonusGameText bonusText;
        private GameProgressBar gameProgress;

        //world
        private World world;
        private DebugViewFarseer debugView;

        //dialogs
        private GameResultDialog dlgResult;
        private PauseDialog dlgPause;

        /// <summary>
        /// Last scale applied to the vehicle; UpdateCamera moves it a small step per frame toward a
        /// speed-based target.
        /// </summary>
        private float currentCameraScale;
        #endregion

        /// <summary>
        /// Creation order matters. parallaxBg must exist before CreateBackgroundItems adds layers
        /// to it, and fixedNode before the terrain and vehicle are added. The terrain must exist
        /// before the progress bar reads its MinX and MaxX, and the vehicle before
        /// UpdateCameraScale sets its scale.
        /// </summary>
        public GameLayer()
        {
            TouchEnabled = true;
            IsAdsControllerDisabled = true;

            //reset state
            showHelpCompleted = false;
            gameStarted = false;
            gameStopped = false;
            worldStopped = false;

            //reset context
            CDGameContext.InitCamera();

            //textures
            ClearTexturesCache();

            //setup world
            SetupWorld();

            //init zIndex
            var zIndex = -1;
            // zIndex starts at -1, so the static background is drawn under the parallax, fixed and
            // fireworks nodes (0, 1, 2), followed by controls at 3, HUD at 4, progress bar at 5
            // and help panel at 6. Background layers are counted separately inside parallaxBg.
            var bgZIndex = 0;

            //init music
            SetupMusic();

            //init ui
            CreateBackground(zIndex++);
            CreateParallaxes(ref zIndex);
            CreateBackgroundItems(ref bgZIndex);
            CreateFixedNode();
            CreateGameControls(zIndex++);
            CreateGameHud(ref zIndex);

            //help panel
            CreateHelpPanel(zIndex++);

            //scale down camera by mid by default
            UpdateCameraScale((CDGameContext.CameraMaxScale + CDGameContext.CameraMinScale) / 2f);

            // Starts the per-frame Update calls; nothing moves before this.
            ScheduleUpdate();
        }

        private void SetupMusic()
        {
            // Race types "sp" and "s-sp" get the speed track; every other type gets the points
            // track.
            if (CDGameContext.CurrentChallenge.RaceType == "sp" ||
                CDGameContext.CurrentChallenge.RaceType == "s-sp")
            {
                LayerMusicFile = "sounds/music/music_game_speed";
            }
            else
            {
                LayerMusicFile = "sounds/music/music_game_points";
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Drops the shared race state after the base exit handling.
            CDGameContext.Clear();
        }

        /// <summary>
        /// Handles back or pause. An open result dialog is cancelled, an open pause dialog is
        /// closed as a resume, and otherwise the game is paused. It returns true in every case,
        /// including during a transition when it does nothing, so the scene treats the key as
        /// consumed.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (!IsInTransition)
            {
                if (dlgResult != null)
                {
                    dlgResult.CancelDialog();
                    return true;
                }
                else if (dlgPause != null)
                {
                    dlgPause.Close(false);
                    return true;
                }

                //show pause dialog
                PauseGame();
            }

            return true;
        }

        /// <summary>
        /// Setting dlgPause is what freezes play: Update and GameTimer_Tick both skip their work
        /// while it is not null.
        /// </summary>
        private void PauseGame()
        {
            try
            {
                MusicPause();
                vehicle.StopSoundsLoops();

                dlgPause = new PauseDialog();
                dlgPause.InitDialog(60f, 50f);
                dlgPause.DialogClosed += dlgPause_DialogClosed;

                AddChild(dlgPause, ZORDER_GAME_PAUSED);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Exit leaves the scene, and Restart rebuilds the run in place. Any other close, including
        /// a false result from the back button, resumes the music and vehicle sounds. The finally
        /// block clears dlgPause, which lets Update and the timer continue.
        /// </summary>
        void dlgPause_DialogClosed(bool result)
        {
            try
            {
                if (result && dlgPause.Result == PauseDialog.PauseDialogResults.Exit)
                {
                    ExitGame();
                    MusicStop();
                }
                else if (result && dlgPause.Result == PauseDialog.PauseDialogResults.Restart)
                {
                    RestartGame();
                }
                else
                {
                    MusicResume();
                    vehicle.StartSoundsLoops();
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
            finally
            {
                dlgPause = null;
            }
        }

        /// <summary>
        /// Raising both stop flags before navigating keeps Update from stepping the world or
        /// reacting to the terrain end while the scene leaves.
        /// </summary>
        private void ExitGame()
        {
            worldStopped = true;
            gameStopped = true;
            NavigateBack();
        }
        #region Game
        private void CreateFixedNode()
        {
            var zIndex = 0;
            //add stage
            CreateTerrain(zIndex++);

            //create vehicle
            CreateVehicle(zIndex++);
        }

        /// <summary>
        /// Called by Update after the end slow-down; tuning test runs go straight back without
        /// scoring or a dialog.
        /// </summary>
        private void GameCompleted()
        {
            try
            {
                if (CDGameContext.CurrentChallenge.IsTuningTest)
                {
                    //test return back to test tuning 
                    ExitGame();
                    return;
                }

                //calculate score 
                CDGameContext.CalculateFinalScore();

                //display results
                ShowResultDialog();
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Stops the music and engine loops before the result sound, so that sound plays alone;
        /// errors go to HandleCommonError with a false flag, as in the other in-game error paths.
        /// </summary>
        private void ShowResultDialog()
        {
            try
            {
                MusicStop();
                vehicle.StopSoundsLoops();
                PlayResultSfx();

                dlgResult = new GameResultDialog();
                dlgResult.InitDialog(85f, 80f);
                dlgResult.DialogClosed += dlgResult_DialogClosed;

                AddChild(dlgResult, ZORDER_GAME_RESULT);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this, false);
            }
        }

        private void PlayResultSfx()
        {
            if (CDGameContext.Score.IsTimeExpired)
            {
                UIHelper.PlayEffect("sounds/sfx/sfx_time_expired");
            }
            else
            {
                UIHelper.PlayEffect("sounds/sfx/sfx_chall_completed");
            }
        }

        /// <summary>
        /// A true result repeats the run through RestartGame, and false leaves through ExitGame;
        /// dlgResult is cleared afterwards either way.
        /// </summary>
        void dlgResult_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    //repeat test
                    RestartGame();
                }
                else
                {
                    //exit game test
                    ExitGame();
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
            finally
            {
                dlgResult = null;
            }
        }

        /// <summary>
        /// Rebuilds the run without a new scene: the score and timers are reset, the physics world
        /// is cleared, and the terrain and vehicle are recreated into the same world and fixedNode.
        /// With showHelpCompleted true and gameStarted false, Update starts a new countdown.
        /// preStartLevelTime is not reset, so once it has reached its threshold the countdown
        /// begins on the next frame.
        /// </summary>
        private void RestartGame()
        {
            //reset
            CDGameContext.ResetCurrentScore();
            //also stop all timers
            StopTimers();

            //restart dirty flag
            showHelpCompleted = true;
            gameStarted = false;
            gameStopped = false;
            worldStopped = false;

            // Lets the end-of-terrain slow-down run for its full time again.
            endLevelSlowTime = 0;

            //game world
            world.Clear();
            // Removes the old terrain and vehicle nodes before CreateFixedNode adds new ones built
            // on the cleared world.
            fixedNode.RemoveAllChildrenWithCleanup(true);

            CreateFixedNode();
            vehicle.ResetStats();

            //reset hud
            gameControls.SetEnabled(true);
            gameHud.Reset();

            //reset music & camera
            UpdateCameraScale((CDGameContext.CameraMaxScale + CDGameContext.CameraMinScale) / 2f);

            MusicRewind();
            vehicle.StartSoundsLoops();
        }

        /// <summary>
        /// Besides unscheduling the timer, removes and forgets a countdown text still on screen.
        /// </summary>
        private void StopTimers()
        {
            //timers
            Unschedule(GameTimer_Tick);

            if (startText != null)
            {
                RemoveChild(startText, true);
                startText = null;
            }
        }

        /// <summary>
        /// Stops the time countdown and disables the controls; the world keeps stepping until
        /// worldStopped is set.
        /// </summary>
        private void StopGame(bool showFireworks)
        {
            Unschedule(GameTimer_Tick);
            
            if (showFireworks)
            {
                ShowFireworks();
            }
            gameControls.SetEnabled(false);
        }

        /// <summary>
        /// Only shows the countdown; gameStarted and the timer are set when its CountdownCompleted
        /// event fires.
        /// </summary>
        private void StartGame()
        {
            startText = new StartGameText();
            startText.CountdownCompleted += startText_CountdownCompleted;

            AddChild(startText, ZORDER_GAME_TEXTS);
        }

        /// <summary>
        /// Time ran out. Setting both flags stops the world and the end-of-terrain branch at once,
        /// unlike level completion, which lets the world run on for END_LEVEL_SLOW_TIME_SEC.
        /// </summary>
        private void GameTimeExpired()
        {
            try
            {
                //displayended
                worldStopped = true;
                gameStopped = true;

                StopGame(false);

                if (CDGameContext.CurrentChallenge.IsTuningTest)
                {
                    //test return back to test tuning 
                    ExitGame();
                    return;
                }

                //calculate score 
                CDGameContext.TimeExpired();

                //display results
                ShowResultDialog();
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// A failure to remove the countdown text is ignored; the finally block still marks the
        /// game started and schedules the timer every GAME_TIMER_INTERVAL seconds.
        /// </summary>
        void startText_CountdownCompleted()
        {
            try
            {
                try
                {
                    //remove items
                    RemoveChild(startText, true);
                }
                catch { }
            }
            finally
            {
                startText = null;
                gameStarted = true;

                //timers
                Schedule(GameTimer_Tick, GAME_TIMER_INTERVAL);
            }
        }

        /// <summary>
        /// Converts dt to whole milliseconds (0.2 s gives 200 ms) and moves that amount from
        /// remaining to elapsed time. Only a negative remainder expires the game: at exactly zero
        /// it waits one more tick, and then the remaining time is clamped to zero. Ticks during a
        /// pause are skipped, not counted later.
        /// </summary>
        private void GameTimer_Tick(float dt)
        {
            if (dlgPause == null)
            {
                var ts = new System.TimeSpan(0, 0, 0, 0, (int)(dt * 1000f));
                
                CDGameContext.Score.TimeRemaining = CDGameContext.Score.TimeRemaining.Subtract(ts);
                CDGameContext.Score.TimeElapsed = CDGameContext.Score.TimeElapsed.Add(ts);

                if (CDGameContext.Score.TimeRemaining.Ticks < 0)
                {
                    //time expired
                    CDGameContext.Score.TimeRemaining = System.TimeSpan.Zero;
                    GameTimeExpired();
                }
            }
        }
        #endregion
        #region Init Container Methods
        /// <summary>
        /// The three containers get consecutive z-orders, so the fireworks are drawn over the
        /// vehicle and terrain, which are drawn over the parallax layers.
        /// </summary>
        private void CreateParallaxes(ref int zOrder)
        {
            //para
            parallaxBg = new CCParallaxNode();
            fireworksNode = new CCNode();
            fixedNode = new CCNode();

            //create
            AddChild(parallaxBg, zOrder++);
            AddChild(fixedNode, zOrder++);
            AddChild(fireworksNode, zOrder++);
        }
        #endregion
        #region Background Methods
        /// <summary>
        /// High quality loads the b4_top image, shown together with the parallax layers from
        /// CreateBackgroundItems; low quality loads only bg_full. Both paths are built from the
        /// stage code.
        /// </summary>
        private void CreateBackground(int zOrder)
        {
            //add background
            if (CDContext.Settings.IsHighQuality)
            {
                background = new Background("game/backgrounds/" + CDGameContext.CurrentChallenge.Stage.Code + "/b4_top", true);
            }
            else
            {
                background = new Background("game/backgrounds/" + CDGameContext.CurrentChallenge.Stage.Code + "/bg_full", false);
            }
            AddChild(background, zOrder);
        }

        /// <summary>
        /// Parallax layers exist only in high quality; in low quality the list stays empty and
        /// CenterOnVehicle never touches it. The four layers are added with rising factors from
        /// 0.03 to 0.15 and rising z-order, so the last one (b1_btm) is drawn on top.
        /// </summary>
        private void CreateBackgroundItems(ref int zOrder)
        {
            bgItems = new List<RepeatableBackround>();
            if (CDContext.Settings.IsHighQuality)
            {
                float parallaxBtm = 0.03f;
                bgItems.Add(new RepeatableBackround("game/backgrounds/" + CDGameContext.CurrentChallenge.Stage.Code + "/b3_mid", true, false, true, false, parallaxBtm));

                parallaxBtm = 0.06f;
                bgItems.Add(new RepeatableBackround("game/backgrounds/" + CDGameContext.CurrentChallenge.Stage.Code + "/clouds_top", true, false, false, false, parallaxBtm));

                parallaxBtm = 0.10f;
                bgItems.Add(new RepeatableBackround("game/backgrounds/" + CDGameContext.CurrentChallenge.Stage.Code + "/b2_mid", true, false, true, false, parallaxBtm));

                parallaxBtm = 0.15f;
                bgItems.Add(new RepeatableBackround("game/backgrounds/" + CDGameContext.CurrentChallenge.Stage.Code + "/b1_btm", true, false, false, true, parallaxBtm));

                for (int b = 0; b < bgItems.Count; b++)
                {
                    var bgItem = bgItems[b];
                    // Each layer moves horizontally by its own ParallaxSpeed and never vertically.
                    parallaxBg.AddChild(bgItem, zOrder++, new CCPoint(bgItem.ParallaxSpeed, 0), new CCPoint(0, 0));
                }
            }
        }
        #endregion
        #region Game Item Methods
        private void CreateTerrain(int zOrder)
        {
            // The terrain is built on the shared world, so world.Clear removes its bodies on
            // restart.
            terrain = LevelHelper.GetTerrainByStage(this, world, CDGameContext.CurrentChallenge.Stage);
            fixedNode.AddChild(terrain, zOrder);
        }

        private void CreateGameControls(int zOrder)
        {
            gameControls = new GameControls();
            AddChild(gameControls, zOrder);
        }

        private void CreateGameHud(ref int zOrder)
        {
            gameHud = new GameHUD();
            gameHud.PauseTapped += gameHud_PauseTapped;
            AddChild(gameHud, zOrder++);

            // The progress bar is given the terrain's horizontal extent, so it needs the terrain
            // created by CreateFixedNode first.
            gameProgress = new GameProgressBar(terrain.MinX, terrain.MaxX);
            AddChild(gameProgress, zOrder++);
        }

        /// <summary>
        /// Goes through the same path as the hardware back button; errors here are only logged.
        /// </summary>
        void gameHud_PauseTapped()
        {
            try
            {
                BackButtonPressed();
            }
            catch (Exception ex)
            {
                CCLog.Log("Error on pause tapped: " + ex);
            }
        }

        /// <summary>
        /// The help panel is shown while GameHelpCounter is below 5, and each showing raises the
        /// counter by one; a failed save is ignored. Without the panel, showHelpCompleted is true
        /// at once, and Update waits PRE_START_LEVEL_TIME_SEC before the countdown.
        /// </summary>
        private void CreateHelpPanel(int zOrder)
        {
            if (CDContext.Settings.GameHelpCounter < 5)
            {
                preStartLevelTime = PRE_START_LEVEL_TIME_SEC;
                GameHelpPanel panel = new GameHelpPanel();
                panel.PanelClosed += helpPanel_PanelClosed;
                AddChild(panel, zOrder);

                try
                {
                    CDContext.Settings.GameHelpCounter++;
                    CDContext.Settings.Save();
                }
                catch { }                
            }
            else
            {
                preStartLevelTime = 0;
                showHelpCompleted = true;
            }
        }

        /// <summary>
        /// Lets Update start the countdown on its next frame, since preStartLevelTime is already at
        /// its threshold.
        /// </summary>
        void helpPanel_PanelClosed()
        {
            showHelpCompleted = true;
        }
        #endregion
        #region World
        /// <summary>
        /// In low quality the Farseer velocity iterations are set to 7. This is a static setting,
        /// so it stays set for later worlds too.
        /// </summary>
        private void SetupWorld()
        {
            if (CDContext.Settings.IsHighQuality == false)
            {
                FarseerPhysics.Settings.VelocityIterations = 7;
            }

            CCSize winSize = CCDirector.SharedDirector.WinSize;

            // Gravity acts only on the y axis, using the stage's value.
            world = new World(new Vector2(0f, CDGameContext.CurrentChallenge.Stage.Gravity));

            //shift the physics world right because we need more space for the vehicle
            world.ShiftOrigin(new Vector2(winSize.Width / 32f, 0f));
        }

        /// <summary>
        /// The vehicle starts at height 130, at a point chosen by the terrain, and shares the
        /// physics world. Its trick and crash events drive the bonus score handled below.
        /// </summary>
        private void CreateVehicle(int zOrder)
        {
            var winSize = CCDirector.SharedDirector.WinSize;
            var vehicleY = 130f;
            var startPoint = terrain.GetVehicleStartPosition(vehicleY);

            vehicle = new VehicleGamePanel(
                CDGameContext.Vehicle,
                CDGameContext.TuningConfig,
                world,
                startPoint, vehicleY);

            vehicle.FlipDone += vehicle_FlipDone;
            vehicle.VehicleCrashed += vehicle_VehicleCrashed;
            vehicle.OneWheelDone += vehicle_OneWheelDone;
            vehicle.MaxSpeedDone += vehicle_MaxSpeedDone;
            vehicle.AirTimeDone += vehicle_AirTimeDone;
            vehicle.GoodLandingDone += vehicle_GoodLandingDone;

            fixedNode.AddChild(vehicle, zOrder);
        }

        /// <summary>
        /// A crash always calls RecoverFromCrash. When recovers remain, one is consumed and a
        /// QuickRecover text replaces any current bonus text, without adding score.
        /// </summary>
        void vehicle_VehicleCrashed()
        {
            try
            {
                //recover bonus
                var isQuickRecover = vehicle.Stats.CurrentRecovers > 0;
                if (isQuickRecover)
                {
                    vehicle.Stats.CurrentRecovers--;
                }

                //recover from crash
                vehicle.RecoverFromCrash();

                if (isQuickRecover)
                {
                    RemoveBonusText();
                    bonusText = new BonusGameText(BonusGameText.BonusGameTextTypes.QuickRecover, 0, 0);
                    bonusText.RequestRemove += bonusText_RequestRemove;
                    AddChild(bonusText, ZORDER_GAME_TEXTS);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this, false);
            }
        }

        /// <summary>
        /// Bonus points are a base value times the multiplier: air time 200, max speed 250, one
        /// wheel 350, back flip 150, flip 170. For example, one wheel with multiplier 3 adds 1050.
        /// </summary>
        void vehicle_AirTimeDone(int multiplier)
        {
            var score = 200 * multiplier;
            ShowBonusText(BonusGameText.BonusGameTextTypes.AirTime, multiplier, score);
        }

        void vehicle_MaxSpeedDone(int multiplier)
        {
            var score = 250 * multiplier;
            ShowBonusText(BonusGameText.BonusGameTextTypes.MaxSpeed, multiplier, score);
        }

        void vehicle_OneWheelDone(int multiplier)
        {
            var score = 350 * multiplier;
            ShowBonusText(BonusGameText.BonusGameTextTypes.OneWheel, multiplier, score);
        }

        void vehicle_FlipDone(bool isBackFlip, int multiplier)
        {
            var score = (isBackFlip ? 150 : 170) * multiplier;
            ShowBonusText(isBackFlip ? BonusGameText.BonusGameTextTypes.BackFlip : BonusGameText.BonusGameTextTypes.Flip, multiplier, score);
        }

        /// <summary>
        /// Landings have no multiplier: a perfect landing scores 350 and a good one 200, and the
        /// score is passed in place of the multiplier.
        /// </summary>
        void vehicle_GoodLandingDone(bool isPerfectLanding)
        {
            var score = isPerfectLanding ? 350 : 200;
            ShowBonusText(isPerfectLanding ? BonusGameText.BonusGameTextTypes.PerfectLanding : BonusGameText.BonusGameTextTypes.GoodLanding, score, score);
        }

        /// <summary>
        /// Adds the score to the shared total before building the text, so the points count even if
        /// showing the text fails. Any earlier text is removed first, so only one bonus text is on
        /// screen.
        /// </summary>
        private void ShowBonusText(BonusGameText.BonusGameTextTypes textType, int multiplier, int score)
        {
            RemoveBonusText();
            try
            {
                CDGameContext.Score.CurrentScore += score;

                bonusText = new BonusGameText(textType, multiplier, score);
                bonusText.RequestRemove += bonusText_RequestRemove;
                AddChild(bonusText, ZORDER_GAME_TEXTS);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this, false);
            }
        }

        /// <summary>
        /// Unsubscribes first, so a removed text no longer reaches this layer's handler; every
        /// failure here is ignored.
        /// </summary>
        private void RemoveBonusText()
        {
            try
            {
                if (bonusText != null)
                {
                    try
                    {
                        bonusText.RequestRemove -= bonusText_RequestRemove;
                    }
                    catch { }

                    if (Children.Contains(bonusText))
                    {
                        RemoveChild(bonusText, true);
                    }

                    bonusText = null;
                }
            }
            catch{}
        }

        /// <summary>
        /// Only the current text is still subscribed, so this removes the text that asked to go.
        /// </summary>
        void bonusText_RequestRemove()
        {
            RemoveBonusText();
        }

        /// <summary>
        /// Does nothing while the pause dialog is open, so physics and the camera freeze with it.
        /// Within a frame the order is: start the countdown, handle the terrain end, update the
        /// vehicle with the controls, then the HUD, camera zoom, centring and progress bar, and
        /// finally one physics step.
        /// </summary>
        public override void Update(float dt)
        {
            if (dlgPause == null)
            {
                var gameTime = CCApplication.SharedApplication.GameTime;
                
                // Before the countdown, waits until preStartLevelTime reaches
                // PRE_START_LEVEL_TIME_SEC, then clears showHelpCompleted so StartGame runs only
                // once.
                if (showHelpCompleted && gameStarted == false && worldStopped == false)
                {
                    if (preStartLevelTime < PRE_START_LEVEL_TIME_SEC)
                    {
                        preStartLevelTime += dt;
                    }
                    else
                    {
                        showHelpCompleted = false;
                        StartGame();
                    }
                }
                if (worldStopped == false)
                {
                    //check terrain
                    if (terrain != null && terrain.IsEndReached)
                    {
                        // On the first frame at the end, stops the timer and input and launches
                        // fireworks. The world keeps running for END_LEVEL_SLOW_TIME_SEC more;
                        // then worldStopped ends the frame loop and GameCompleted scores the run.
                        if (gameStopped == false)
                        {
                            gameStopped = true;
                            StopGame(true);
                        }

                        //level complete
                        if (endLevelSlowTime < END_LEVEL_SLOW_TIME_SEC)
                        {
                            endLevelSlowTime += dt;
                        }
                        else
                        {
                            gameStarted = false;
                            worldStopped = true;

                            GameCompleted();
                        }
                    }

                    //update vehice
                    if (vehicle != null)
                    {
                        // The vehicle receives the controls along with whether the race is running
                        // and whether the end is reached.
                        vehicle.Update(dt, gameControls, gameStarted, terrain.IsEndReached);
                    }

                    //hud
                    if (gameHud != null)
                    {
                        gameHud.Update(dt, vehicle);
                    }

                    //camera
                    UpdateCamera(dt);
                    //center camera on vehicle
                    if (vehicle != null)
                    {
                        CenterOnVehicle();
                    }

                    //progress value
                    if (gameProgress != null && vehicle != null)
                    {
                        gameProgress.UpdateProgress(vehicle, dt);
                    }
                    
                    //simulate world
                    const int fpsDivider = 30;
                    // The step uses the game clock's elapsed time capped at 1/30 s. A 50 ms frame,
                    // for example, steps only 0.0333 s, so a slow frame slows the simulation
                    // instead of making one large step.
                    float dtScaled = Math.Min((float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f, (1f / fpsDivider));
                    world.Step(dtScaled);
                }
            }
        }

        /// <summary>
        /// Keeps the vehicle at 20% of the screen width and at mid height, e.g. 160 px on an 800 px
        /// wide screen. The shift is dropped on an axis while the vehicle is left of or below that
        /// point, so the view does not move back past its origin. The terrain is then told the
        /// horizontal offset and the current zoom.
        /// </summary>
        private void CenterOnVehicle()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            float vehicleOffset = 0;
            vehicleOffset = winSize.Width / 10f * 2;

            var vehicleScreenPos = new CCPoint(vehicleOffset, winSize.Center.Y);
            var shift = new CCPoint(vehicleScreenPos.X - vehicle.BodyPositionScaled.X, vehicleScreenPos.Y - vehicle.BodyPositionScaled.Y);

            if (vehicle.BodyPositionScaled.X < vehicleScreenPos.X)
            {
                shift.X = 0;
            }
            if (vehicle.BodyPositionScaled.Y < vehicleScreenPos.Y)
            {
                shift.Y = 0;
            }

            fixedNode.Position = shift;

            //update terrain
            terrain.UpdateOffsetAndScale(-shift.X, currentCameraScale);

            //update parallax background
            shift = new CCPoint(vehicleScreenPos.X - vehicle.BodyPositionUnscaled.X, vehicleScreenPos.Y - vehicle.BodyPositionUnscaled.Y);
            // The parallax layers follow the unscaled body position, so camera zoom does not move
            // them; only high quality has parallax layers.
            if (vehicle.BodyPositionUnscaled.X < vehicleScreenPos.X)
            {
                shift.X = 0;
            }
            if (vehicle.BodyPositionUnscaled.Y < vehicleScreenPos.Y)
            {
                shift.Y = 0;
            }

            if (CDContext.Settings.IsHighQuality)
            {
                parallaxBg.Position = shift;
                foreach (var bg in bgItems)
                {
                    bg.SetOffsetX(shift.X);
                }
            }
        }

        /// <summary>
        /// The target zoom falls linearly from CameraMaxScale at speed 1 to CameraMinScale at the
        /// vehicle's current max speed, rounded to two decimals. For example, max scale 1.0, min
        /// scale 0.5, max speed 21 and speed 11 give 1.0 - 10 × 0.5 / 20 = 0.75. The applied scale
        /// moves toward the target by at most diff per frame, so zoom changes are gradual.
        /// </summary>
        private void UpdateCamera(float dt)
        {
            var minCamScale = CDGameContext.CameraMinScale;
            var maxCamScale = CDGameContext.CameraMaxScale;
            var camScale = maxCamScale;

            if(vehicle != null)
            {
                var maxSpeed = vehicle.Stats.CurrentMaxSpeed;
                var minSpeed = 1f;
                var speed = Math.Abs(vehicle.LinearSpeed);

                speed = MathHelper.Clamp(speed, minSpeed, maxSpeed);
                var speedClamped = speed - minSpeed;

                // dt × 0.06 exceeds the 0.006 floor only when dt is above 0.1 s.
                var diff = Math.Max(dt * 0.060f, 0.006f);
            
                camScale = (maxCamScale - (speedClamped * (maxCamScale - minCamScale)) / (maxSpeed - minSpeed));
                camScale = (float)Math.Round(camScale, 2);

                if (camScale > currentCameraScale)
                {
                    //zoom in
                    camScale = currentCameraScale + Math.Min(diff, camScale - currentCameraScale);
                }
                else if (camScale < currentCameraScale)
                {
                    //zoom out
                    camScale = currentCameraScale - Math.Min(diff, currentCameraScale - camScale);
                }
            }

            UpdateCameraScale(camScale);
        }

        /// <summary>
        /// Only a changed value is applied, to the vehicle and to the debug view when there is one;
        /// the terrain receives the scale separately in CenterOnVehicle.
        /// </summary>
        private void UpdateCameraScale(float cameraScale)
        {
            if (currentCameraScale != cameraScale)
            {
                currentCameraScale = cameraScale;
                vehicle.Scale = cameraScale;

                if (debugView != null)
                {
                    debugView.Scale = cameraScale;
                }
            }
        }

        /// <summary>
        /// Schedules the burst callback every 0.3 s, with a repeat count of 8 and no initial delay.
        /// </summary>
        private void ShowFireworks()
        {
            Schedule(ShowFireworks, 0.3f, 8, 0);
        }

        /// <summary>
        /// Each call adds one short emitter in a random one of six colours. It is placed at a
        /// random x between 15% and 85% of the screen width and a y from 75% to just under 95% of
        /// its height; an 800 px width gives x from 120 to 679. Emitters remove themselves when
        /// finished, and any error is ignored.
        /// </summary>
        private void ShowFireworks(float t)
        {
            try
            {
                Random rndGen = new Random();
                //get color
                List<CCColor4F> colors = new List<CCColor4F>();
                colors.Add(new CCColor4F(1f, 0f, 0f, 1f));
                colors.Add(new CCColor4F(0f, 1f, 0f, 1f));
                colors.Add(new CCColor4F(0f, 0f, 1f, 1f));
                colors.Add(new CCColor4F(160f / 255, 0f, 0f, 1f));
                colors.Add(new CCColor4F(0f, 160f / 255, 0f, 1f));
                colors.Add(new CCColor4F(0f, 0f, 160f / 255, 1f));

                var colorIdx = rndGen.Next(colors.Count);
                var color = colors[colorIdx];

                var winSize = CCDirector.SharedDirector.WinSize;
                CCParticleSystemQuad ps = new CCParticleSystemQuad("particles/my_fireworks");
                ps.StartColor = color;
                 ps.Duration = GAME_TIMER_INTERVAL;
                 ps.Life = 1.5f;
                 ps.LifeVar = 0.5f;
                 ps.EmissionRate = 10000;
                 ps.BlendAdditive = true;
                 ps.AutoRemoveOnFinish = true;

                 float psX = rndGen.Next((int)(winSize.Width / 100d * 15d), (int)(winSize.Width / 100d * 85d));
                 float psY = ((winSize.Height / 100f) * 75) + rndGen.Next(0, (int)(winSize.Height / 100d * 20d));
                 ps.Position = new CCPoint(psX, psY);
                 // Emitter size follows the largest camera scale, not the current zoom.
                 ps.Scale = 1.2f * CDGameContext.CameraMaxScale;
                 fireworksNode.AddChild(ps, 99);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Public entry to the vehicle's speed boost; does nothing before the vehicle exists.
        /// </summary>
        public void BoostVehicle()
        {
            if (vehicle != null)
            {
                vehicle.BoostSpeed();
            }
        }
    }

    /// <summary>
    /// Scene that hosts a single GameLayer as its first child.
    /// </summary>
    public class GameScene : BaseScene
    {
        public GameScene()
            :base(new GameLayer())
        {
        }

        /// <summary>
        /// Forwards the back button to the layer. Returns false when there is no child or any error
        /// occurs, including a first child that is not a GameLayer.
        /// </summary>
        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return ((GameLayer)Children[0]).BackButtonPressed();
                }
            }
            catch{}

            return false;
        }
    }
}
