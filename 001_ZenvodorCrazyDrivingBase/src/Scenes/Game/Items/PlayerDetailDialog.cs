/*
 * Fetches one player's details from the online service and shows them in a modal dialog. The
 * dialog uses three overlapping panels: loading, error, and player details. The caller sets one
 * identifier before content is created. CreateContent then builds the panels, switches to loading
 * and sends one request, checking the player name first, then the challenge player id, then the
 * tournament player id. All three MPClient completion events pass their result to HandleResult as
 * a PlayerDetailsResult, and HandleResult decides which panel becomes visible. Closing the dialog
 * cancels any request still pending on the same MPClient.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Scenes.Vehicles;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game.Items
{
	public class PlayerDetailDialog:BaseDialog
	{
		#region Private properties

		/// <summary>
		/// Read only by CreateContent, so these identifiers take effect only if set before the
		/// dialog content is created.
		/// </summary>
		public string ChallengePlayerId;
		public string TournamentPlayerId;

		public string PlayerName;

		CDControlButton btnConfirm;
		CDControlButton btnPicture;

		CDControlButton btnErrorClose;
		CCLabelBMFont lblError;

		MPClient mp;
		CCNode playerPanel;
		ServerLoadingPanel loadingPanel;
		CCNode errorPanel;

		bool isLoading=false;
		/// <summary>
		/// Stops a second tap on the error close button from closing the dialog twice.
		/// </summary>
		bool isClosed=false;

		/// <summary>
		/// Kept from the last displayed result so the picture button can pass them to the
		/// screenshot helper.
		/// </summary>
		string playerName;
		Vehicle vehicle;


		#endregion
		#region Public properties

		#endregion
		#region Constructors

		public PlayerDetailDialog():base()
		{
			// Handlers are subscribed here, before CreateContent can send any request, so no
			// completion event is missed.
			InitOnline ();
		}

		#endregion
		#region Public methods

		/// <summary>
		/// If more than one identifier is set, CreateContent uses the player name and ignores the
		/// ids.
		/// </summary>
		public void InitWithPlayerName(string playerName)
		{
			this.PlayerName = playerName;
		}

		public void InitWithChallengePlayerId(string challengePlayerId)
		{
			this.ChallengePlayerId = challengePlayerId;
		}

		public void InitWithTournamentPlayerId(string tournamentPlayerId)
		{
			this.TournamentPlayerId = tournamentPlayerId;
		}


		#endregion
		#region Events
		#endregion
		#region Private Methods

		void InitOnline()
		{
			mp = new MPClient ();

			mp.DetailHistoryChallengesCompleted += mp_DetailHistoryChallengesCompleted;
			mp.PlayerDetailsCompleted += mp_PlayerDetailsCompleted;
			mp.DetailHistoryTournamentsCompleted += mp_DetailHistoryTournamentsCompleted;
		}


		protected override bool IsTouchInsideDialog(CCTouch touch)
		{
			// A touch counts as inside the dialog only when it hits one of the buttons that has
			// been built; btnConfirm and btnPicture stay null until a player panel is created.
			return (btnConfirm != null && btnConfirm.IsTouchInside (touch))
				|| (btnPicture != null && btnPicture.IsTouchInside (touch))
				|| (btnErrorClose != null && btnErrorClose.IsTouchInside (touch));
		}

		private void EnableLoadingPanel(bool visible)
		{
			isLoading = visible;
			loadingPanel.Visible = visible;

			if (visible) 
			{
				loadingPanel.StartLoading ();
			} 
			else 
			{
				loadingPanel.StopLoading ();
			}
		}

		/// <summary>
		/// Buttons follow panel visibility so that hidden buttons ignore taps; the null checks
		/// cover the time before CreatePlayerPanel has run.
		/// </summary>
		private void EnablePlayerPanel(bool visible)
		{
			playerPanel.Visible = visible;

			if (btnConfirm != null) {
				btnConfirm.Enabled = playerPanel.Visible;
			}
			if (btnPicture != null) {
				btnPicture.Enabled = playerPanel.Visible;
			}
		}

		private void EnableErrorsPanel(bool visible)
		{
			errorPanel.Visible = visible;

			if (btnErrorClose != null) {
				btnErrorClose.Enabled = errorPanel.Visible;
			}
		}

		/// <summary>
		/// Each of the three Show methods leaves exactly one panel visible.
		/// </summary>
		private void ShowLoading()
		{
			EnableLoadingPanel (true);
			EnablePlayerPanel (false);
			EnableErrorsPanel (false);
		}

		private void ShowErrors(string errorMessage)
		{
			// The label text is set before the error panel is made visible, so the panel never
			// shows the 'A' placeholder text.
			lblError.SetString (CDHelper.FormatForPanel (errorMessage), true);

			EnableLoadingPanel (false);
			EnablePlayerPanel (false);
			EnableErrorsPanel (true);
		}

		private void ShowPlayer(PlayerDetailsResult result)
		{
			CreatePlayerPanel (result);

			EnableLoadingPanel (false);
			EnablePlayerPanel (true);
			EnableErrorsPanel (false);
		}

		#endregion
		#region Overriden methods

		protected override void CreateContent ()
		{
			playerPanel = new CCNode ();
			playerPanel.ContentSize = DialogRect.Size;
			DialogPanel.AddChild (playerPanel);

			loadingPanel = new ServerLoadingPanel (DialogRect.Size.Width, DialogRect.Size.Height, null);
			loadingPanel.Visible = false;
			DialogPanel.AddChild (loadingPanel);

			errorPanel = new CCNode ();
			errorPanel.ContentSize = DialogRect.Size;
			errorPanel.Visible = false;
			DialogPanel.AddChild (errorPanel);

			CreateErrorsPanel ();
			CreateLodingPanel ();

			ShowLoading ();

			// If none of the three identifiers is set, no request is sent and the dialog stays on
			// the loading panel.
			if (!string.IsNullOrEmpty (this.PlayerName)) {
				mp.PlayerDetails (this.PlayerName);
			} else if (!string.IsNullOrEmpty (this.ChallengePlayerId)) {
				mp.DetailHistoryChallenges (this.ChallengePlayerId);
			} else if (!string.IsNullOrEmpty (this.TournamentPlayerId)) {
				mp.DetailHistoryTournaments (this.TournamentPlayerId);
			}
		}

		private void CreateErrorsPanel()
		{
			var width = DialogRect.Size.Width;
			var height = DialogRect.Size.Height;

			// With a width of 500, the label may span 400, starts at x 50, and its top sits at 80%
			// of the height.
			var lblErrorsMaxWidth = width / 100 * 80;

			var lblErrorsX = width / 100 * 10;
			var lblErrorsY = height - height / 100 * 20;

			// The scale is chosen so that 25 glyphs of this font fill the maximum width; for
			// example, 800 wide text and a 400 limit give a scale of 0.5.
			var lblTestFont = new CCLabelBMFont (new string ('A', 25), "fonts/std-main-font-export.fnt");
			var lblErrorsScale = lblErrorsMaxWidth / lblTestFont.ContentSize.Width;

			lblError = new CCLabelBMFont (new string ('A', 30), "fonts/std-main-font-export.fnt", lblErrorsMaxWidth);
			lblError.Scale = lblErrorsScale;

			lblError.AnchorPoint = ccp (0, 1);
			lblError.Position = ccp (lblErrorsX, lblErrorsY);

			errorPanel.AddChild (lblError);

			// The close button is 30% of the height and centred at 10% of the height, the same
			// spot that btnConfirm uses on the player panel.
			var btnSize = height / 100 * 30;
			var btnX = width / 2;
			var btnY = height / 100 * 10;

			btnErrorClose = UIHelper.CreateSquareSizeButton (UIHelper.CI ("controls/btn_cancel"), btnSize, btnX, btnY);
			btnErrorClose.OnButtonTap += btnErrorClose_OnButtonTap;

			errorPanel.AddChild (btnErrorClose);
		}

		void btnErrorClose_OnButtonTap (object sender)
		{
			if (!this.isClosed) {
				this.isClosed = true;
				this.Close (false);
			}
		}

		private void CreateLodingPanel()
		{
		}

		protected void CreatePlayerPanel (PlayerDetailsResult result)
		{
			var width = DialogRect.Size.Width;
			var height = DialogRect.Size.Height;

			// Rebuilds the panel from scratch, so a repeated result replaces the earlier content
			// instead of stacking on it.
			playerPanel.RemoveAllChildrenWithCleanup (true);

			// The top row is laid out left to right as icon, name, points icon and points value,
			// with profileX moving past each element. For width 1000 and height 600, icon side 78
			// and margin 15: the name starts at 193, the points icon at 708 and the points value
			// at 786.
			var statusIconX = width / 100 * 10;
			var statusIconMaxHeight = height / 100 * 9;

			var profileIconDmargin = width / 100 * 1.5f;

			var profileIconMaxHeight=height/100*13;


			var iconSideSize = profileIconMaxHeight;
			var profileX=statusIconX;
			var profileY = height - statusIconMaxHeight;
			// Icons are anchored at their top edge at profileY, while labels are anchored at their
			// vertical middle at profileIconY, so the whole row lines up on one centre line.
			var profileIconY=profileY-iconSideSize/2;


			CCSprite profileIcon = new CCSprite (UIHelper.CI(MPHelper.GetDeviceTypeIcon(result.PlayerDeviceType)));
			// Scales the icon so its width equals the row height, whatever the size of the source
			// image.
			profileIcon.Scale = iconSideSize / profileIcon.ContentSize.Width;

			profileIcon.AnchorPoint = ccp (0, 1);
			profileIcon.Position = ccp (profileX, profileY);

			playerPanel.AddChild (profileIcon);

			profileX += iconSideSize + profileIconDmargin;

			var lblPlayerNameMaxWidth = width / 100 * 50;
			var lblPlayerNameMaxHeight = profileIconMaxHeight * 1.2f;

			var lblPlayerName = new CCLabelBMFontFit (result.PlayerName, "fonts/std-main-font-export.fnt", lblPlayerNameMaxWidth, lblPlayerNameMaxHeight);
			lblPlayerName.AnchorPoint = ccp (0, 0.5f);
			lblPlayerName.Position = ccp (profileX, profileIconY);

			playerPanel.AddChild (lblPlayerName);

			profileX += lblPlayerNameMaxWidth + profileIconDmargin;

			var starsIconX = profileX;
			var statusIconY = profileY;
			var starsIconSize = profileIconMaxHeight;
			var starsIconY = profileIconY;

			CCSprite starsIcon = new CCSprite (UIHelper.CI ("controls/points_icon"));
			starsIcon.Scale = starsIconSize / starsIcon.ContentSize.Width;

			starsIcon.AnchorPoint = ccp (0, 1);
			starsIcon.Position = ccp (starsIconX, statusIconY);

			playerPanel.AddChild (starsIcon);

			starsIconX += starsIconSize;

			var lblStatsMaxWidth = width / 100 * 15;
			var lblStatsMaxHeight = profileIconMaxHeight * 1.1f;

			var lblStars = new CCLabelBMFontFit (CDHelper.FormatValue(result.PlayerPointsAmount), "fonts/std-main-font-export.fnt", lblStatsMaxWidth, lblStatsMaxHeight);
			lblStars.AnchorPoint = ccp (0, 0.5f);
			lblStars.Position = ccp (starsIconX, starsIconY);

			playerPanel.AddChild (lblStars);

			playerName = result.PlayerName;

			vehicle = CreateVehicle (result);

			// The vehicle view appears only if CreateVehicle returned a vehicle. The 'player
			// vehicle' caption is added only when the dialog was opened by player name.
			if (vehicle != null) {
				var vehicleShowPanelX = width / 2;
				var vehicleShowPanelY = height / 100 * 50;

				var vehicleShowPanelSize = width / 100 * 53;

				VehicleShowPanel vehicleShowPanel = new VehicleShowPanel (vehicle,ccp(vehicleShowPanelX,vehicleShowPanelY),
																			vehicleShowPanelSize,
																			false,true,false,false,false);

				playerPanel.AddChild (vehicleShowPanel);

				if (!string.IsNullOrEmpty (this.PlayerName)) {
					var lblPlayerVehicleMaxWidth = width / 100 * 80;
					var lblPlayerVehicleMaxHeight = profileIconMaxHeight * 0.6f;

					var lblPlayerVehicleX = width / 2;
					// The caption sits 45% of the icon height below the row centre line.
					var lblPlayerVehicleY = profileIconY - profileIconMaxHeight / 100 * 45;

					var lblPlayerVehicle = new CCLabelBMFontFit (CDRes.player_vehicle, "fonts/std-main-font-export.fnt", lblPlayerVehicleMaxWidth, lblPlayerVehicleMaxHeight);
					lblPlayerVehicle.AnchorPoint = ccp (0.5f, 1);
					lblPlayerVehicle.Position = ccp (lblPlayerVehicleX, lblPlayerVehicleY);

					playerPanel.AddChild (lblPlayerVehicle);
				}
			}

			var btnSize = height / 100 * 30;
			var btnX = width / 2;
			var btnY = height / 100 * 10;

			btnConfirm = UIHelper.CreateSquareSizeButton (UIHelper.CI ("controls/btn_confirm"), btnSize, btnX, btnY);
			btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;

			playerPanel.AddChild (btnConfirm);

			// The picture button is 20% of the height and is placed one button size in from the
			// right edge.
			btnSize = height / 100 * 20;
			btnX = width - btnSize;
			btnY = height / 100 * 18;

			btnPicture = UIHelper.CreateSquareSizeButton (UIHelper.CI ("controls/btn_picture"), btnSize, btnX, btnY);
			btnPicture.OnButtonTap += btnPicture_OnButtonTap;

			playerPanel.AddChild (btnPicture);
		}

		void btnPicture_OnButtonTap (object sender)
		{
			// A screenshot is taken only when a vehicle exists and the parent is a BaseSceneLayer.
			// Any failure is swallowed, so the dialog stays usable.
			try 
			{
				if (vehicle != null) {
					var baseSceneLayer = this.Parent as BaseSceneLayer;

					if (baseSceneLayer != null) {
						UIHelper.TakeScreenshot (baseSceneLayer, vehicle,playerName);
					}
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Starts from the catalogue vehicle named by ResultVehicleCode. If config JSON is present,
		/// it is deserialized; its Code is used for the lookup when the first lookup found nothing,
		/// and its decals, upgrades and colours are copied onto the vehicle. The inner catch keeps
		/// the plain catalogue vehicle when the JSON is malformed. The outer catch returns null, in
		/// which case no vehicle view is shown.
		/// </summary>
		private Vehicle CreateVehicle(PlayerDetailsResult result)
		{
			try 
			{
				Vehicle vehicle = null;

				if (!string.IsNullOrEmpty (result.ResultVehicleCode)) {
					vehicle = VehicleHelper.GetVehicleByCode (result.ResultVehicleCode);
				}

				try {
					if (!string.IsNullOrWhiteSpace(result.ResultVehicleConfigData)) {
						var webVehicle=ObjectHelper<Vehicle>.JSonDeserializeFromString(result.ResultVehicleConfigData);

						if (webVehicle != null && webVehicle.Code != null) {
							if (vehicle == null)
								vehicle=VehicleHelper.GetVehicleByCode(webVehicle.Code);

							if (vehicle != null) {
								vehicle.AppliedDecals = webVehicle.AppliedDecals;
								vehicle.AppliedUpgrades = webVehicle.AppliedUpgrades;
								vehicle.PartsColors = webVehicle.PartsColors;
							}
						}
					}
				} catch {
				}

				if (vehicle != null) {
					vehicle.InitStats ();
				}

				return vehicle;
			}
			catch
			{
			}
			return null;
		}

		void btnConfirm_OnButtonTap (object sender)
		{
			Close (false);
		}

		public override void Close (bool dialogResult)
		{
			// The base close runs first; a failure while cancelling pending requests is ignored so
			// that closing still completes.
			base.Close (dialogResult);

			try {
				mp.CancelAll();
			} catch {
			}
		}

		void mp_PlayerDetailsCompleted (PlayerDetailsResult result)
		{
			HandleResult (result);			
		}

		void mp_DetailHistoryChallengesCompleted(DetailHistoryChallengesResult result)
		{
			HandleResult (result);			
		}

		void mp_DetailHistoryTournamentsCompleted(DetailHistoryTournamentsResult result)
		{
			HandleResult (result);			
		}

		void HandleResult(PlayerDetailsResult result)
		{
			try {
				// A cancelled request shows the error panel with a blank message. An exception
				// while building the player panel shows the generic retry text instead.
				if (!result.IsCancelled ) {
					if (!result.HasError) {
						ShowPlayer (result);

					} else {
						ShowErrors (result.ErrorMessage);
					}
				} else {
					ShowErrors (" ");
				}
			} catch (Exception exc) {
				CDHelper.HandleCommonError (exc, this, false);

				ShowErrors (CDRes.std_err_generic_retry);
			}
		}

		#endregion
	}
}
