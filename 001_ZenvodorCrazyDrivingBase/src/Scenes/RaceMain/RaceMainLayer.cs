/*
 * Runs the race hub screen, with menus for single races, challenges, tournaments and ladders, and
 * a player panel that reflects the online login state. Construction builds the UI with online
 * buttons disabled, then OnEnter starts an asynchronous MPClient login whose completion handler
 * writes player data into MPContext, applies server-side gold and points changes, and re-enables
 * the online buttons. A data-transfer step in the login result can block further login actions and
 * set MPContext.IsLoginBlocked, which later OnEnter calls honour. Each MPClient completion event
 * is handled by one mp_ method, and the dialog fields are reset to null on close so the back
 * button can tell whether a dialog is open.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework.GamerServices;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.LadderPlayers;
using Zenvodor.CrazyDrivingBase.Scenes.RaceCreateOnChallenge;
using Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryChallenges;
using Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryTournaments;
using Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenChallenges;
using Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenTournaments;
using Zenvodor.CrazyDrivingBase.Scenes.RaceSingle;
using Zenvodor.CrazyDrivingBase.Scenes.VehicleSelection;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Services.Logging;
using Zenvodor.CrazyDrivingBase.Domain;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceMain
{
	public class RaceMainLayer : BaseRightMenuLayer
	{
		/// <summary>
		/// Only one of these two flags is set at a time; together they decide how OnButtonTap reads
		/// a tag and which sub-buttons EnableOnline touches.
		/// </summary>
		private bool isShowingSubmenuChallenges = false;
		private bool isShowingSubmenuTournaments = false;
		/// <summary>
		/// Number of the newest stored info message, or 0 when none is stored; it is sent with
		/// every Login.
		/// </summary>
		private int lastInfoMessageNum = 0;
		private bool hasInfoMessageStored = false; 
		private RaceMainPlayerPanel playerPanel;
		/// <summary>
		/// Each dialog field is non-null only while its dialog is open, which BackButtonPressed
		/// relies on.
		/// </summary>
		private ConfirmTextDialog errorDlg = null, confirmDlg = null, updateDlg = null;
		private MPClient mp = null;

		/// <summary>
		/// Main-menu positions; they follow the order of the strings given to CreateMenuButtons and
		/// are matched against the tapped node's Tag.
		/// </summary>
		private const int IDX_SINGLE = 0;
		private const int IDX_CHALLENGES = 1;
		private const int IDX_TOURNAMENTS = 2;
		private const int IDX_LADDERS = 3;

		/// <summary>
		/// Challenge submenu positions, matched after OnButtonTap removes the IDX_SUBMENU_BUTTONS
		/// offset from the tag.
		/// </summary>
		private const int IDX_ON_CHALLENGES_OPEN = 0;
		private const int IDX_ON_CHALLENGES_NEW = 1;
		private const int IDX_ON_CHALLENGES_HISTORY = 2;

        private const int IDX_ON_TOURNAMENTS_OPEN = 0;
        private const int IDX_ON_TOURNAMENTS_HISTORY = 1;

		public RaceMainLayer ()
		{
			// CreateContents must run before EnableOnline and LoadInfoMessages, because both use
			// the buttons and the player panel it creates.
			CreateBackgroundStd(false);
			CreateContents();
			
			EnableOnline(false);
			
			IAPHelper.CheckForPendingProducts();

			// The client and its handlers are set up here, before OnEnter can call Login.
			InitOnline();

			LoadInfoMessages();

			ScheduleUpdate();
		}
		
		public override void OnEnter()
		{
			base.OnEnter ();
			// Login every time in MP mode, if not blocked
			try {
				if(!MPContext.IsLoginBlocked) {
					// Login runs asynchronously, so the request flag is cleared as soon as the
					// request starts; Login catches its own errors, so the flag is cleared even
					// when starting the request fails.
					if(MPContext.IsExpired || MPContext.IsLoginRequested) {
						Login();
						MPContext.IsLoginRequested = false;
					}
					else {	// Login already done -> only re-enable the panel
						playerPanel.ShowPlayer();
						EnableOnline(true);
					}
				}
				else {
					EnableOnline(false);
				}
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
		}

		public override void OnExit ()
		{
			base.OnExit ();

			// Cancel any outstanding MP requests
			try {
				if(mp != null) {
					// Cancelling on exit means no completion handler tries to update this layer
					// after it has left the screen.
					mp.CancelAll();
				}
			}
			catch {			// Ignore any errors
			}
		}

		private void InitOnline()
		{
			mp = new MPClient();
			mp.LoginCompleted += new MPClient.LoginCompletedDelegate(mp_LoginCompleted);
			mp.UpdatePlayerCompleted += new MPClient.UpdatePlayerCompletedDelegate(mp_UpdatePlayerCompleted);

			mp.StoreAmountsCompleted += new MPClient.StoreAmountsCompletedDelegate(mp_StoreAmountsCompleted);
			mp.StoreDataTransferCompleted += new MPClient.StoreDataTransferCompletedDelegate(mp_StoreDataTransferCompleted);
		}

		private void CreateContents()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			CreateMenuButtons(15f, true, new String[] {	CDRes.race_mnu_single, CDRes.race_mnu_challenges,
														CDRes.race_mnu_tournaments, CDRes.race_mnu_ladders });

			CreatePlayerContents();
			CreateStdTitleBar(CDRes.race_title);
		}	

		private void LoadInfoMessages()
		{
			// Both values are reset first, so a storage error leaves the layer in the "no stored
			// message" state.
			lastInfoMessageNum = 0;
			hasInfoMessageStored = false;
			
			// Load the last info message title if stored
			try {
				InfoMessage lastMessage = InfoMessagesStorage.GetLastMessage();
				// A message numbered 0 or below is not treated as stored, so lastInfoMessageNum
				// stays 0.
				if(lastMessage != null && lastMessage.MessageNum > 0) {
					LoadInfoMessage(lastMessage.MessageText, true);
					lastInfoMessageNum = lastMessage.MessageNum;
					hasInfoMessageStored = true;
				}				
			}
			catch {				// Ignore any errors here
			}
		}

		public void Login()
		{
			try {
				// The online buttons stay disabled until mp_LoginCompleted succeeds. On a server
				// error, a cancel or a blocked data transfer they remain disabled.
				EnableOnline(false);
				playerPanel.ShowLoading();

				mp.Login(lastInfoMessageNum); 
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
		}

		private void mp_LoginCompleted(LoginResult result)
		{
			try {
				// A cancelled result is ignored completely, so the panel keeps its loading state.
				if(!result.IsCancelled) {				
					if(!result.HasError) {						
						MPContext.PlayerId = result.PlayerId;
						MPContext.PassCode = result.PassCode;
						MPContext.PlayerName = result.PlayerName;

						CheckPlayerFreeApp(result);
						
						// When this returns false, the rest of the login work is skipped and the
						// panel is left showing whatever CheckDataTransfer put there.
						if(CheckDataTransfer(result))			// If not blocked login actions 
						{
							// Info update
							MPContext.ChallengeTypes = result.ChallengeTypes;
							MPContext.SetOpenChallenge(result.OpenChallenge);
							MPContext.SetOpenTournament(result.OpenTournament);
							
							if(result.InfoMessage != null) {	// If there is a new info message -> store it
								InfoMessagesStorage.StoreMessage(result.InfoMessage);
								// Keeping the new number means the next Login reports this message
								// as the latest one stored.
								lastInfoMessageNum = result.InfoMessage.MessageNum;
								LoadInfoMessage(result.InfoMessage.MessageText, true); 
							}
							
							CheckOnlineChangeAmounts(result);
							
							// Send missing amount records to server if needed
							StoreAmountsOnServer(result);
							
							playerPanel.ShowPlayer();
							EnableOnline(true);						
						}
					}
					else {
						playerPanel.ShowError(result.ErrorCode, result.ErrorMessage);
					}
				}
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
				playerPanel.ShowError("0", CDRes.std_err_generic_retry);
			}
		}

		/// <summary>
		/// Only switches from paid to free, never back. The change is saved to settings and also
		/// applied to the in-memory flag.
		/// </summary>
		private void CheckPlayerFreeApp(LoginResult result)		// Change from paid to free app version if needed
		{
			if(result.IsFreeApp && CDContext.IsPaidAppVersion) {
				CDContext.Settings.IsPaidApp = false;
				CDContext.Settings.Save();
				CDContext.IsPaidAppVersion = false;
			}
		}
		
		/// <summary>
		/// Returns false only when the server asks to block login. Cases: a local save that
		/// succeeds gives the update dialog and a block; a local save that fails gives no block,
		/// because the error is already shown; a remote store sets the block now and leaves the
		/// dialog or unblock to mp_StoreDataTransferCompleted.
		/// </summary>
		private bool CheckDataTransfer(LoginResult result)
		{
			if(result.DataTransfer != null) {
				
				bool saveLocalFailed = false, saveRemote = false;
				if(result.DataTransfer.IsLocal || result.DataTransfer.IsBoth) {		// Save data locally if needed
					saveLocalFailed = !StoreDataTransferLocal(result.DataTransfer.IsBlockLogin);
				}
				if(result.DataTransfer.IsRemote || result.DataTransfer.IsBoth) {	// Store remote data if needed
					saveRemote = true;
					StoreDataTransferRemote(result.DataTransfer.IsBlockLogin);	// Data is stored async
				}
				
				if(result.DataTransfer.IsBlockLogin) {
					// If blocked execute actions
					if(!saveRemote && !saveLocalFailed) {							// User is desktop user waiting for update
						ShowUpdateConfirmDialog();
						playerPanel.ShowError("0", CDRes.race_update_app);
					}
					
					// The block is set even while a remote store is still pending;
					// mp_StoreDataTransferCompleted clears it if that store fails.
					if(!saveLocalFailed) {		// Save succeeded -> the game will be updated -> do NOT allow play !!!
						MPContext.IsLoginBlocked = true;
					}
					
					return false;	// Block further login actions						
				}
			}
			return true;
		}
		
		/// <summary>
		/// Only starts the upload; the outcome arrives in mp_StoreDataTransferCompleted. Errors in
		/// building or sending the data are logged, and are shown only when the login is blocked.
		/// </summary>
		private void StoreDataTransferRemote(bool showMessage)
		{					
			try {
				String data = DataTransferEngine.GetDataToTransfer();
				mp.StoreDataTransfer(data);
			}
			catch(Exception ex) {
				if(showMessage) {
					ShowErrorMessage(CDRes.race_err_store_data);
					playerPanel.ShowError("0", CDRes.race_err_store_data);
				}
				
				LogHelper.LogException(ex);
			}
		}

		private void mp_StoreDataTransferCompleted(StoreDataTransferResult result)
		{
			// Read before the try, because the failure branch clears the flag while the error
			// message below still depends on its earlier value.
			bool wasBlocked = MPContext.IsLoginBlocked;
			
			try {
				if(result.IsOk) {
					if(wasBlocked) {
						ShowUpdateConfirmDialog();
						playerPanel.ShowError("0", CDRes.race_update_app);
					}				
					// On success, a blocked login stays blocked and the update prompt is shown.
					return;	// Data successfully transferred -> do nothing else
				}
				else {
					MPContext.IsLoginBlocked = false;	// Un-block games
				}
			}
			catch(Exception ex) {
				LogHelper.LogException(ex);
			}
			
			// If we are here -> failed to store data !!!
			if(wasBlocked) {
				ShowErrorMessage(CDRes.race_err_store_data);
				playerPanel.ShowError("0", CDRes.race_err_store_data);
			}
		}

		private void ShowUpdateConfirmDialog()
		{
			updateDlg = new ConfirmTextDialog(CDRes.race_update_app, false);
			updateDlg.InitDialog(60, 50);
			updateDlg.DialogClosed += new Action<bool>(updateDlg_DialogClosed);
			AddChild(updateDlg);
		}
		
		/// <summary>
		/// Only an accepted dialog opens the marketplace. The field is cleared in finally, so the
		/// back button no longer sees the dialog even if opening fails.
		/// </summary>
		private void updateDlg_DialogClosed(bool result)
		{
			try {
				if(result) {
					PhoneHelper.OpenMarketplace("00000000-0000-0000-0000-000000000000"); // Paid version		
				}
			}
			catch {}
			finally {
				updateDlg = null;
			}		
		}

		/// <summary>
		/// Returns true only if the stored data can be read back and its gold amount and vehicle
		/// count match the live stats; any mismatch, a null part or an exception counts as a
		/// failure.
		/// </summary>
		private bool StoreDataTransferLocal(bool showMessage)
		{
			// Save locally and test
			try {
				bool saved = DataTransferEngine.StoreDataToTransfer();
				if(saved) {
					DataTransferItem dti = DataTransferEngine.LoadDataToTransfer();
					if(dti != null && dti.UserStats != null 
						&& dti.UserStats.CurrentGold == CDContext.UserStats.CurrentGold
						&& dti.GameStats != null
						&& dti.GameStats.AvailableVehicles.Count == CDContext.GameStats.AvailableVehicles.Count)
					{
						return true;
					}
				}
			}
			catch(Exception ex) {
				LogHelper.LogException(ex);
			}
			
			// If we are here -> failed to store data !!!
			if(showMessage) {
				ShowErrorMessage(CDRes.race_err_store_data);
				playerPanel.ShowError("0", CDRes.race_err_store_data);
			}
			
			return false;
		}
		
		/// <summary>
		/// Applies each server change to the local stats and sums the totals, then saves once and
		/// shows a single toast. For example, records of +50 gold/+10 points and -20 gold give
		/// changedGold 30 and changedPoints 10.
		/// </summary>
		private void CheckOnlineChangeAmounts(LoginResult result)
		{
			if(result.ChangeAmounts != null && result.ChangeAmounts.Count > 0) {
				
				int changedGold = 0, changedPoints = 0;
				bool hasRestoreChanges = false;
				String playerMessage = null;
				
				for(int i = 0; i<result.ChangeAmounts.Count; i++) {
					OnlineChangeAmount oca = result.ChangeAmounts[i];
					if(oca.ChangeGoldAmount != 0) {
						CDContext.UserStats.ChangeGoldAmount(oca.ReasonCode, oca.RefEntityCode, oca.ChangeGoldAmount, true);
						changedGold += oca.ChangeGoldAmount;
					}
					if(oca.ChangePointsAmount != 0) {
						CDContext.UserStats.ChangePointsAmount(oca.ReasonCode, oca.RefEntityCode, oca.ChangePointsAmount, true);
						changedPoints += oca.ChangePointsAmount;
					}
					if(oca.ChangeGoldAmount != 0 || oca.ChangePointsAmount != 0) {
						// A record counts toward the restore message only if it actually changed
						// gold or points.
						if(oca.IsFromRestore) {
							hasRestoreChanges = true;
						}
					}
					if(!String.IsNullOrWhiteSpace(oca.PlayerMessage)) {		// Player message
						// When several records carry a message, the last one wins.
						playerMessage = oca.PlayerMessage;
					}
				}
				
				CDContext.UserStats.Save();	// Save once at the end
				
				UpdateTitlebarValues();
				
				// Toast priority: the restore summary, then the last player message, then the
				// generic summary.
				if(hasRestoreChanges) {
					String message = CDHelper.FormatString(CDRes.race_change_amounts_restore, changedGold, changedPoints);
					ShowToastMessage(message);
				}
				else if(String.IsNullOrWhiteSpace(playerMessage)) {
					String message = CDHelper.FormatString(CDRes.race_change_amounts, changedGold, changedPoints);
					ShowToastMessage(message);
				}
				else {
					ShowToastMessage(playerMessage);
				}
			}
		}

		private void LoadInfoMessage(String message, bool appendTitle) 
		{
			if(appendTitle) {
				message = CDRes.race_server_message + '\n' + message;
			}						
			
			playerPanel.SetServerMessage(message);
		}
		
		/// <summary>
		/// The sub-button counts match the submenus: three buttons for challenges and two for
		/// tournaments. The single-race button is never disabled here.
		/// </summary>
		private void EnableOnline(bool enabled)
		{
			buttons[IDX_CHALLENGES].Enabled = enabled;
			buttons[IDX_TOURNAMENTS].Enabled = enabled;
			buttons[IDX_LADDERS].Enabled = enabled;
			
			if(subButtons != null && isShowingSubmenuChallenges) 
			{
				subButtons[0].Enabled = enabled;
				subButtons[1].Enabled = enabled;
				subButtons[2].Enabled = enabled;
			}
			else if(subButtons != null && isShowingSubmenuTournaments) 
			{
				subButtons[0].Enabled = enabled;
				subButtons[1].Enabled = enabled;
			}
		}
		
		private void CreatePlayerContents()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;
			
			// On an 800x480 screen the panel is 480x312 and positioned at (16, 393.6). The (0,1)
			// anchor places its top-left corner there, so its top edge sits 18% below the screen
			// top.
			float playerPanelWidth = winSize.Width / 100 * 60;	// 60%
			float playerPanelHeight = winSize.Height / 100 * 65;	// 65%
			
			float playerPanelXPos = winSize.Width / 100 * 2;	// 2%
			float playerPanelYPos = winSize.Height - winSize.Height / 100 * 18; // 18% Top
			
			playerPanel = new RaceMainPlayerPanel(this, playerPanelWidth, playerPanelHeight);
			playerPanel.AnchorPoint = new CCPoint(0, 1);
			playerPanel.Position = new CCPoint(playerPanelXPos, playerPanelYPos);
			AddChild(playerPanel);
		}

		public override void OnBackButtonTap(object sender)
		{
			if(!BackButtonPressed()) {
				base.OnBackButtonTap(sender);
			}
		}

		/// <summary>
		/// Handles one step per press, in priority order: error dialog, confirm dialog, update
		/// dialog, then submenu. Returns false only when none applies, so the base class handles
		/// the press.
		/// </summary>
		public bool BackButtonPressed()
		{
			if(errorDlg != null) {
				errorDlg.Close(false);				
				return true;
			}
			if(confirmDlg != null) {
				confirmDlg.Close(false);
				return true;
			}
			if(updateDlg != null) {
				// Unlike the other two dialogs, the update dialog is closed with true.
				updateDlg.Close(true);
				return true;
			}
			if(isShowingSubmenuChallenges || isShowingSubmenuTournaments) {
				isShowingSubmenuChallenges = false;
				isShowingSubmenuTournaments = false;
				
				HideSubmenu();
				return true;
			}
			return false;				
		}	

		protected override void OnButtonTap(object sender)
		{
			try {
				// Taps are ignored during a scene transition, so a double tap cannot start two
				// navigations.
				if(!IsInTransition)
				{
					int index = ((CCNode)sender).Tag;
					CCScene newScene = null;

					// The same tag is read differently by mode; in submenu mode, main-menu indexes
					// do not apply.
					if(!isShowingSubmenuChallenges && !isShowingSubmenuTournaments) 
					{
						if(index == IDX_SINGLE) {
							newScene = new RaceSingleScene();
						}
						else if(index == IDX_CHALLENGES) {
							ShowChallengesSubmenu();
						}
                        else if(index == IDX_TOURNAMENTS) {
                            ShowTournamentsSubmenu();
                        }
						else if(index == IDX_LADDERS) {
							newScene = new LadderPlayersScene();
						}
					}
					else if(isShowingSubmenuChallenges) 
					{
						index -= IDX_SUBMENU_BUTTONS;
						
						if(index == IDX_ON_CHALLENGES_OPEN) {
							if(CheckNoOpenChallenges()) {
								newScene = new RaceListOnOpenChallengesScene();
							}
						}
						else if(index == IDX_ON_CHALLENGES_NEW) {
							// The && short-circuits, so at most one error dialog appears per tap.
							if(CheckNoOpenChallenges() && CheckChallengeTypesLoaded()) {
								newScene = new RaceCreateOnChallengeScene();
							}
						}
						else if(index == IDX_ON_CHALLENGES_HISTORY) {
							newScene = new RaceListOnHistoryChallengesScene();
						}
					}
                    else if(isShowingSubmenuTournaments) 
                    {
                        index -= IDX_SUBMENU_BUTTONS;
                        
                        if(index == IDX_ON_TOURNAMENTS_OPEN) {
                            if(CheckNoOpenTournaments()) {
                                newScene = new RaceListOnOpenTournamentsScene();
                            }
                        }
                        else if(index == IDX_ON_TOURNAMENTS_HISTORY) {
							newScene = new RaceListOnHistoryTournamentsScene();
						}
                    }
					
					if(newScene != null) {
						NavigateTo(newScene, true);
					}
				}
			}	
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
		}
		
		private void ShowChallengesSubmenu()
		{
			try {
				CreateSubMenuButtons(19f, true, new String[] {	CDRes.race_mnu_openchall, CDRes.race_mnu_newchall, CDRes.race_mnu_history });
				
				// Animates the main buttons out and the new sub-buttons in; HideSubmenu runs the
				// reverse.
				StartAnimationsOut(false);
				StartAnimationsIn(true);
				
				// The flag is set only after the buttons exist, so an exception leaves the
				// main-menu mode in place.
				isShowingSubmenuChallenges = true;
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
		}
        
        private void ShowTournamentsSubmenu()
        {
            try {
                CreateSubMenuButtons(19f, true, new String[] { CDRes.race_mnu_open_tours, CDRes.race_mnu_closed_tours });
                
                StartAnimationsOut(false);
                StartAnimationsIn(true);
                
                isShowingSubmenuTournaments = true;
            }
            catch(Exception ex) {
                CDHelper.HandleCommonError(ex, this);
            }
        }
		
		private void HideSubmenu() 
		{
			try {
				StartAnimationsOut(true);
				StartAnimationsIn(false);
				
				isShowingSubmenuChallenges = false;
				isShowingSubmenuTournaments = false;
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
		}

		public void ChangePlayerName()
		{
			try {
				// Music is paused for the keyboard and resumed in ChangePlayerNameInputComplete's
				// finally block.
				MusicPause();
				
				Guide.BeginShowKeyboardInput(Microsoft.Xna.Framework.PlayerIndex.One,
		                                     CDRes.race_change_player_name,
		                                     "",
		                                     MPContext.PlayerName,
		                                     new AsyncCallback(ChangePlayerNameInputComplete), null);
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
		}
		
		protected void ChangePlayerNameInputComplete(IAsyncResult r)
		{
			try {										
				String newName = Guide.EndShowKeyboardInput(r);
				// A cancelled or blank input sends nothing and leaves the panel as it was.
				if(!String.IsNullOrWhiteSpace(newName)) {
					newName = MPHelper.GetSafeValue(newName);
					// Truncation runs after GetSafeValue, so the limit applies to the value
					// actually sent; for example, a 25-character result keeps its first 20
					// characters.
					if(newName.Length > 20) {
						newName = newName.Substring(0, 20);
					}
					
					// Update the player name
					playerPanel.ShowLoading();
					mp.UpdatePlayer(newName);
				}
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
			finally {
				MusicResume();
			}
		}

		private void mp_UpdatePlayerCompleted (UpdatePlayerResult result)
		{
			try {
				// The finally block returns the panel from its loading state even on cancel or
				// error. The name in MPContext changes only on success.
				if(!result.IsCancelled) {
					if (!result.HasError) {
						MPContext.PlayerName = result.PlayerName;
					}
					else {
						ShowErrorMessage(result.ErrorMessage);
					}
				}
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
			finally {
				playerPanel.ShowPlayer();
			}
		}
		
		private void ShowErrorMessage(String errorMessage)
		{
			errorDlg = new ConfirmTextDialog(errorMessage, true);
			errorDlg.InitDialog(70, 50);
			errorDlg.DialogClosed += new Action<bool>(errorDlg_DialogClosed);
			AddChild(errorDlg);
		}

		private void errorDlg_DialogClosed(bool obj)
		{
			errorDlg = null;	
		}
		
		/// <summary>
		/// Both Play methods pass their entry to SetCurrentChallenge and go straight to vehicle
		/// selection. They are guarded against transitions like OnButtonTap.
		/// </summary>
		public void PlayOpenChallenge()
		{
			try {
				if(!IsInTransition) {
					// Set the challenge
					CDGameContext.SetCurrentChallenge(MPContext.OpenChallenge);
					
					// Continue to Vehicle selection third phase (the 1st phase is specific race setup)
					var newScene = new VehicleSelectionScene();
					
					NavigateTo(newScene, true);					
				}
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
		}
		
		public void PlayOpenTournament()
		{
			try {
				if(!IsInTransition) {
					// Set the tournament
					CDGameContext.SetCurrentChallenge(MPContext.OpenTournament);
					
					// Continue to Vehicle selection third phase (the 1st phase is specific race setup)
					var newScene = new VehicleSelectionScene();
					
					NavigateTo(newScene, true);					
				}
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this);
			}
		}
		
		/// <summary>
		/// Each Check method shows its own error dialog and returns false when its condition fails,
		/// so callers only need to test the result.
		/// </summary>
		private bool CheckChallengeTypesLoaded()
		{
			if(MPContext.ChallengeTypes == null || MPContext.ChallengeTypes.Count == 0) {
				errorDlg = new ConfirmTextDialog(CDRes.race_challenge_types_not_loaded, true);
				errorDlg.InitDialog(80, 60);
				errorDlg.DialogClosed += new Action<bool>(errorDlg_DialogClosed);
				AddChild(errorDlg);
				return false;
			}
			return true;
		}

		private bool CheckNoOpenChallenges()
		{
			if(MPContext.OpenChallenge != null) {
				errorDlg = new ConfirmTextDialog(CDRes.race_challenge_already_open, true);
				errorDlg.InitDialog(80, 60);
				errorDlg.DialogClosed += new Action<bool>(errorDlg_DialogClosed);
				AddChild(errorDlg);
				return false;
			}
			return true;
		}
		
		private bool CheckNoOpenTournaments()
		{
            if(MPContext.OpenTournament != null) {
                errorDlg = new ConfirmTextDialog(CDRes.race_tournament_already_joined, true);
                errorDlg.InitDialog(80, 60);
                errorDlg.DialogClosed += new Action<bool>(errorDlg_DialogClosed);
                AddChild(errorDlg);
                return false;
            }
            return true;
		}
		
		/// <summary>
		/// Sends every recorded change when the server asks for a resend, otherwise only the unsent
		/// ones. For example, 3 gold changes with one unsent send 1, or 3 on resend. No request is
		/// made when both lists are empty.
		/// </summary>
		private void StoreAmountsOnServer(LoginResult result)
		{
			try {
				List<UserStatsChange> goldChanges = new List<UserStatsChange>();				
				foreach(var gainLoss in CDContext.UserStats.GoldChanges) {
					if(result.IsResendRequested || !gainLoss.IsSentToServer) {
						goldChanges.Add(gainLoss);
					}
				}

				List<UserStatsChange> pointsChanges = new List<UserStatsChange>();				
				foreach(var pointsLoss in CDContext.UserStats.PointsChanges) {
					if(result.IsResendRequested || !pointsLoss.IsSentToServer) {
						pointsChanges.Add(pointsLoss);
					}
				}

				if(goldChanges.Count > 0 || pointsChanges.Count > 0) {
					// Update the gold and player points per channel and leaderboard
					mp.StoreAmounts(new StoreAmountsParams(goldChanges, pointsChanges));
				}
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this, false);
			}
		}
		
		private void mp_StoreAmountsCompleted(StoreAmountsResult result)
		{
			try {
				// All three conditions must hold. On success every gold and points change in the
				// lists is marked as sent and saved once, so the next login sends none of them
				// unless the server asks for a resend.
				if(!result.IsCancelled && !result.HasError && result.IsOk) {
					// Data posted sucefully on the server -> mark as sent 
					foreach(var gainLoss in CDContext.UserStats.GoldChanges) {
						gainLoss.IsSentToServer = true;
					}
					foreach(var pointsLoss in CDContext.UserStats.PointsChanges) {
						pointsLoss.IsSentToServer = true;
					}

					// Save
					CDContext.UserStats.Save();
				}
			}
			catch(Exception ex) {
				CDHelper.HandleCommonError(ex, this, false);
			}
		}	
	}
}
