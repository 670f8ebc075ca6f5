/*
 * Guides the user through creating an online challenge: choose a challenge type, then a stage,
 * then a prize, and finally send a create request to the server. The step field acts as a state
 * machine. Each panel event is acted on only when step matches that event and no scene transition
 * is running, and the back button walks the steps backward. On success, the challenge is bought
 * locally and made current, and closing the confirmation dialog moves on to vehicle selection. A
 * single MPClient is subscribed when the layer is built and cancelled in OnExit.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceCreateOnChallenge
{
	public class RaceCreateOnChallengeLayer : BaseTitleBarLayer
	{
		public enum RaceCreateOnChallengeSteps
		{
			Loading,
			ChallengeTypeSelection,
			StageSelection,
			PrizeSelection,
			Confirming,
			Confirmed
		}

		/// <summary>
		/// The step shared by every panel handler and by BackButtonPressed.
		/// </summary>
		RaceCreateOnChallengeSteps step;

		ServerLoadingPanel loadingPanel;

		SelChallengeTypePanel selChallengeTypePanel;
		SelStagePanel selStagePanel;
		SelPrizePanel selPrizePanel;

		string selectedChallengeType;
		Stage selectedStage;

		OnlineChallenge selectedChallenge;

		List<OnlineChallenge> challenges;

		MPClient mp;

		ConfirmTextDialog errorDlg;
		ConfirmTextDialog confirmDlg;

		public RaceCreateOnChallengeLayer ():base()
		{
			step = RaceCreateOnChallengeSteps.Loading;

			CreateBackgroundStd (true);
			// Contents must exist before LoadChallenges runs, because it fills selPrizePanel and
			// shows selChallengeTypePanel.
			CreateContents ();

			InitOnline ();

			LoadChallenges ();
			ScheduleUpdate();
		}
			
		public override void OnExit ()
		{
			base.OnExit ();

			try {
				if (mp != null) {
					mp.CancelAll ();
				}			
			} catch {
			}
		}

		public override void OnBackButtonTap (object sender)
		{
			if (!BackButtonPressed ()) {
				base.OnBackButtonTap (sender);
			}
		}

		/// <summary>
		/// Returns true when the back press was handled here. Checks run in this order: close an
		/// open error dialog, close the confirmation dialog, ignore the press while the request is
		/// pending, then step back one panel. For any other step, the caller handles the press.
		/// </summary>
		public bool BackButtonPressed()
		{
			try {
				if (errorDlg != null) {
					errorDlg.Close (false);
					return true;
				} 

				if (confirmDlg != null) {
					confirmDlg.Close (false);
					return true;
				} 

				if (step == RaceCreateOnChallengeSteps.Confirming) {
					return true;
				} 

				if (step == RaceCreateOnChallengeSteps.PrizeSelection) {
					step = RaceCreateOnChallengeSteps.StageSelection;

					selPrizePanel.HidePanel ();
					selStagePanel.ShowPanel ();

					return true;
				} 

				if (step == RaceCreateOnChallengeSteps.StageSelection) {
					step = RaceCreateOnChallengeSteps.ChallengeTypeSelection;

					selStagePanel.HidePanel ();
					selChallengeTypePanel.ShowPanel ();

					return true;
				} 
			} catch {
			}

			return false;
		}

		private void InitOnline()
		{
			mp = new MPClient ();

			mp.CreateChallengeCompleted += mp_CreateChallengeCompleted;
		}

		private void CreateContents()
		{
			CreateStdTitleBar (CDRes.newchall_title);
			CreateLoadingPanel ();
			CreateSelelectionPanels ();
		}

		private void CreateLoadingPanel()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			loadingPanel = new ServerLoadingPanel (winSize.Width / 100 * 90, winSize.Height / 100 * 60, null);
			loadingPanel.AnchorPoint = ccp (0.5f, 0.5f);
			loadingPanel.Position = ccp (winSize.Width / 2, winSize.Height / 2);

			AddChild (loadingPanel);
		}

		private void EnableLoading(bool enabled)
		{
			if (enabled) {
				loadingPanel.Visible = true;
				loadingPanel.StartLoading ();

			} else {
				loadingPanel.StopLoading ();
				loadingPanel.Visible = false;
			}
		}


		private void CreateSelelectionPanels()
		{
			var winSize=CCDirector.SharedDirector.WinSize;

			var panelWidth=winSize.Width;
			// All three panels share one size (full width, 64% of the height) and one centre, and
			// each starts offscreen until ShowPanel is called.
			var panelHeight=winSize.Height/100*64;
			var x = winSize.Width / 2;
			var y = winSize.Height / 2;

			selChallengeTypePanel = new SelChallengeTypePanel (panelWidth, panelHeight, x,y);
			selChallengeTypePanel.ChallengeTypeSelected += selChallengeTypePanel_ChallengeTypeSelected;

			AddChild (selChallengeTypePanel);

			selStagePanel = new SelStagePanel (panelWidth, panelHeight, x,y);
			selStagePanel.StageSelected += selStagePanel_StageSelected;

			AddChild (selStagePanel);


			selPrizePanel = new SelPrizePanel (panelWidth, panelHeight, x,y);
			selPrizePanel.PrizeSelected += selPrizePanel_PrizeSelected;

			AddChild (selPrizePanel);
		}

		void selPrizePanel_PrizeSelected (OnlineChallenge challenge)
		{
			try 
			{
				// Stage, type and time limit are written onto the chosen challenge before it is
				// sent. step becomes Confirming before the request, so further taps and back
				// presses are ignored until the reply arrives.
				if (!IsInTransition && step==RaceCreateOnChallengeSteps.PrizeSelection) {
					if (CheckData(challenge)) {
						selectedChallenge = challenge;

						selectedChallenge.Stage = selectedStage;
						selectedChallenge.RaceType = selectedChallengeType;
						selectedChallenge.LimitTimeElapsed = LevelHelper.GetLimitTimeByStage (selectedStage);

						step = RaceCreateOnChallengeSteps.Confirming;
						mp.CreateChallenge (selectedChallenge);

						selPrizePanel.Visible = false;
						EnableLoading (true);
					}
				}
			} 
			catch (Exception exc)
			{
				CDHelper.HandleCommonError (exc, this);
				try {
					// Returns to prize selection so the user can try again after a failure.
					step = RaceCreateOnChallengeSteps.PrizeSelection;
					selPrizePanel.Visible = true;
					EnableLoading (false);
				} catch {
				}
			}
		}

		private bool CheckData(OnlineChallenge challenge)
		{
			// Both balances must cover the prices, and equal amounts pass; for example, 100 gold
			// meets a price of 100.
			if (CDContext.UserStats.CurrentGold >= challenge.GoldPrice && CDContext.UserStats.CurrentPoints >= challenge.PointsPrice )
				return true;

			ShowErrorMessage (CDRes.newchall_err_no_requirement);
			return false;
		}

		void mp_CreateChallengeCompleted (CreateChallengeResult result)
		{
			try {
				if (!IsInTransition && !result.IsCancelled) {
					if (!result.HasError) {
						// The server ids are stored on the challenge before it is bought and made
						// current.
						selectedChallenge.ChallengeId = result.ChallengeId;
						selectedChallenge.MyChallengePlayerId = result.ChallengePlayerId;
						CDContext.BuyOnlineChallenge (selectedChallenge);
						CDGameContext.SetCurrentChallenge (selectedChallenge);

						MPContext.IsLoginRequested = true;

						UpdateTitlebarValues ();

						step = RaceCreateOnChallengeSteps.Confirmed;

						confirmDlg = new ConfirmTextDialog (CDHelper.FormatString (CDRes.newchall_created, result.ChallengeExpireTimeMinutes), true);
						confirmDlg.InitDialog (80, 60);
						confirmDlg.DialogClosed += confirmDlg_DialogClosed;					

						AddChild (confirmDlg);
					} else {
						this.ShowErrorMessage (result.ErrorMessage);
					}
				} 
			} catch (Exception exc) {
				CDHelper.HandleCommonError (exc, this);
			} finally {
				// The finally block always hides the loading panel. Any outcome other than
				// Confirmed (error, cancellation, exception or a running transition) returns to
				// prize selection with the panel visible again.
				try {
					EnableLoading (false);
					if (step != RaceCreateOnChallengeSteps.Confirmed) {
						step = RaceCreateOnChallengeSteps.PrizeSelection;
						selPrizePanel.Visible = true;
					}
				} catch {
				}
			}
		}

		void confirmDlg_DialogClosed (bool result)
		{
			try 
			{
				// Moves on to vehicle selection whatever result the dialog reports.
				if (!IsInTransition) {
					var vehicleSelectionScene=new VehicleSelectionScene();
					NavigateTo(vehicleSelectionScene,false);
				}
			} catch(Exception exc) {
				CDHelper.HandleCommonError (exc, this);
			}
		}

		void selStagePanel_StageSelected (Stage stage)
		{
			try 
			{
				if (!IsInTransition && step==RaceCreateOnChallengeSteps.StageSelection) {
					this.selectedStage = stage;

					step = RaceCreateOnChallengeSteps.PrizeSelection;

					selStagePanel.HidePanel ();
					selPrizePanel.ShowPanel ();
				}
			} catch (Exception exc)
			{
				CDHelper.HandleCommonError (exc, this);
			}
		}
	

		void selChallengeTypePanel_ChallengeTypeSelected (string challengeType)
		{
			try 
			{
				if (!IsInTransition && step==RaceCreateOnChallengeSteps.ChallengeTypeSelection) {
					this.selectedChallengeType = challengeType;

					step = RaceCreateOnChallengeSteps.StageSelection;

					selChallengeTypePanel.HidePanel ();
					selStagePanel.ShowPanel ();
				}
			} catch (Exception exc)
			{
				CDHelper.HandleCommonError (exc, this);
			}
		}

		private void ShowLoading()
		{
			step = RaceCreateOnChallengeSteps.Loading;
			EnableLoading (true);
		}


		private void LoadChallenges()
		{
			try 
			{
				EnableLoading (false);

				// Challenge types come from MPContext with no server call, so the loading panel is
				// hidden at once.
				challenges=MPContext.ChallengeTypes;

				selPrizePanel.LoadChallenges (challenges);

				step = RaceCreateOnChallengeSteps.ChallengeTypeSelection;

				selChallengeTypePanel.ShowPanel ();

			} catch(Exception exc) {
				CDHelper.HandleCommonError (exc, this);
			}

		}

		private void ShowErrorMessage(string errorMessage)
		{
			// errorDlg stays set until the dialog closes, so BackButtonPressed closes it before
			// doing anything else.
			errorDlg = new ConfirmTextDialog (errorMessage,true);
			errorDlg.InitDialog (70, 50);
			errorDlg.DialogClosed += errorDlg_DialogClosed;					

			AddChild (errorDlg);
		}

		void errorDlg_DialogClosed (bool obj)
		{
			errorDlg = null;
		}
	}
}
