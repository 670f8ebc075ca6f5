/*
 * Shows the end-of-race result dialog. It is built as four stacked panels (score, loading, error,
 * confirm) inside the base dialog's panel, and the Show methods keep exactly one of them visible.
 * CreateContent builds everything and opens on the score panel; for single-player races it
 * animates an icon and two prize boxes before the buttons appear. Confirming an online or
 * tournament race submits the result through MPClient, and its completion events switch to the
 * confirm panel, the error panel or back to the score panel. isLoading blocks CancelDialog while a
 * request is pending, and isConfirmed stops a second submission once the server has answered.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Scenes.Game.Items
{
	public class GameResultDialog : BaseDialog
	{
		
		#region Private Fields
		
		/// <summary>
		/// Created in both branches of the button code in CreateScorePanel, so it is never null
		/// once CreateContent has run; ShowCoinsComplete relies on that.
		/// </summary>
		private CDControlButton btnConfirm;
		/// <summary>
		/// Only created when the race failed and is neither online nor tournament; null otherwise,
		/// hence the null checks wherever it is used.
		/// </summary>
		private CDControlButton btnRetry;
		private CDControlButton btnConfirmClose;
		private CDControlButton btnCancelSubmit;
		private CDControlButton btnRetrySubmit;
		private CCLabelBMFont lblError;
		private CCLabelBMFont lblConfirm;
		/// <summary>
		/// One client per dialog; its two completion events are wired once in InitOnline, so every
		/// retry of SubmitResult reuses the same handlers.
		/// </summary>
		private MPClient mp;
		
		#endregion
		
		#region Private Fields
		
		private CCNode scorePanel;
		private ServerLoadingPanel loadingPanel;
		private CCNode errorPanel;
		private CCNode confirmPanel;
		/// <summary>
		/// Mirrors the loading panel's visibility; CancelDialog ignores calls while it is true, so
		/// a second submit cannot start mid-request.
		/// </summary>
		private bool isLoading;
		/// <summary>
		/// True only while the confirm panel is shown, i.e. after the server accepted or rejected
		/// the result; CancelDialog then closes instead of submitting again.
		/// </summary>
		private bool isConfirmed;
		
		#endregion
		
		#region Constructors
		
		public GameResultDialog() : base()
		{
			InitOnline();
		}
		
		#endregion
		
		#region Private Methods
		
		private void InitOnline()
		{
			mp = new MPClient();
			mp.SubmitChallengeResultCompleted += new MPClient.SubmitChallengeResultCompletedDelegate(mp_SubmitChallengeResultCompleted);
			mp.SubmitTournamentResultCompleted += new MPClient.SubmitTournamentResultCompletedDelegate(mp_SubmitTournamentResultCompleted);
		}
		
		/// <summary>
		/// Counts a touch as inside only when it hits one of the created buttons; the nested ifs
		/// skip null buttons and fall through to the last button's test, so a touch elsewhere on
		/// the dialog yields false.
		/// </summary>
		protected override bool IsTouchInsideDialog(CCTouch touch)
		{
			if (btnConfirm == null || !btnConfirm.IsTouchInside(touch))
				if (btnRetry == null || !btnRetry.IsTouchInside(touch))
					if (btnConfirmClose == null || !btnConfirmClose.IsTouchInside(touch))
						if (btnCancelSubmit == null || !btnCancelSubmit.IsTouchInside(touch))
							return btnRetrySubmit != null && btnRetrySubmit.IsTouchInside(touch);
			
			return true;
		}
		
		/// <summary>
		/// Also starts or stops the loading panel's animation, so the flag, visibility and
		/// animation change together.
		/// </summary>
		private void EnableLoadingPanel(bool visible)
		{
			isLoading = visible;
			loadingPanel.Visible = visible;
			if (visible)
				loadingPanel.StartLoading();
			else
				loadingPanel.StopLoading();
		}
		
		/// <summary>
		/// Button enablement follows the panel's visibility, so buttons on a hidden panel are
		/// disabled too.
		/// </summary>
		private void EnableScorePanel(bool visible)
		{
			scorePanel.Visible = visible;
			
			if (btnConfirm != null)
				btnConfirm.Enabled = scorePanel.Visible;
			
			if (btnRetry != null)
				btnRetry.Enabled = scorePanel.Visible;
		}
		
		private void EnableErrorsPanel(bool visible)
		{
			errorPanel.Visible = visible;
			
			if (btnCancelSubmit != null)
				btnCancelSubmit.Enabled = errorPanel.Visible;
			
			if (btnRetrySubmit != null)
				btnRetrySubmit.Enabled = errorPanel.Visible;
		}
		
		private void EnableConfirmPanel(bool visible)
		{
			isConfirmed = visible;
			confirmPanel.Visible = visible;
			
			if (btnConfirmClose != null)
				btnConfirmClose.Enabled = confirmPanel.Visible;
		}
		
		/// <summary>
		/// Each Show method sets all four panels, which keeps exactly one visible whatever state
		/// the dialog was in before.
		/// </summary>
		private void ShowLoading()
		{
			EnableLoadingPanel(true);
			EnableScorePanel(false);
			EnableErrorsPanel(false);
			EnableConfirmPanel(false);
		}
		
		private void ShowErrors(string errorMessage)
		{			
			// The text is passed through FormatForPanel before being set. The same is done with
			// the confirm message below.
			lblError.SetString(CDHelper.FormatForPanel(errorMessage), true);
			
			EnableLoadingPanel(false);
			EnableScorePanel(false);
			EnableErrorsPanel(true);
			EnableConfirmPanel(false);
		}
		
		private void ShowScore()
		{			
			EnableLoadingPanel(false);
			EnableScorePanel(true);
			EnableErrorsPanel(false);
			EnableConfirmPanel(false);
		}
		
		private void ShowConfirm(string message)
		{			
			lblConfirm.SetString(CDHelper.FormatForPanel(message), true);
			
			EnableLoadingPanel(false);
			EnableScorePanel(false);
			EnableErrorsPanel(false);
			EnableConfirmPanel(true);
		}
		
		/// <summary>
		/// Panels are added in the order confirm, score, loading, error; loading and error start
		/// hidden, and ShowScore below hides the confirm panel.
		/// </summary>
		protected override void CreateContent()
		{
			confirmPanel = new CCNode();
			confirmPanel.ContentSize = DialogRect.Size;
			DialogPanel.AddChild(confirmPanel);
			
			scorePanel = new CCNode();
			scorePanel.ContentSize = DialogRect.Size;
			DialogPanel.AddChild(scorePanel);
			
			loadingPanel = new ServerLoadingPanel(DialogRect.Size.Width, DialogRect.Size.Height, CDRes.gameres_submitting);
			loadingPanel.Visible = false;
			DialogPanel.AddChild(loadingPanel);
			
			errorPanel = new CCNode();
			errorPanel.ContentSize = DialogRect.Size;
			errorPanel.Visible = false;
			DialogPanel.AddChild(errorPanel);
			
			// The panel nodes must exist before these calls, since each Create method adds
			// children to its panel.
			CreateScorePanel();
			CreateErrorsPanel();
			CreateConfirmPanel();
			CreateLodingPanel();
			
			ShowScore();
			
			// Runs after ShowScore, which enabled the buttons, and overrides it: in a
			// single-player race that did not time out, the buttons stay hidden until
			// ShowCoinsComplete ends the prize animation.
			if (CDGameContext.CurrentChallenge.IsSinglePlayer && !CDGameContext.Score.IsTimeExpired)
			{
				if (btnConfirm != null)
					btnConfirm.Visible = btnConfirm.Enabled = false;
			
				if (btnRetry != null)
					btnRetry.Visible = btnRetry.Enabled = false;
			}
		}
		
		/// <summary>
		/// Layout is in percent of the dialog size. With a 500x400 dialog the label is 400 wide at
		/// (50, 320); buttons are 132 (33% of the height) at y 40, with x values 179 and 321, half
		/// a button plus a 5-unit gap either side of the middle.
		/// </summary>
		private void CreateErrorsPanel()
		{
			float dw = DialogRect.Size.Width;
			float dh = DialogRect.Size.Height;
			
			float w = dw / 100 * 80;
			float h = dh / 100 * 20;
			
			float x = dw / 100 * 10;
			float y = dh - dh / 100 * 20;
			
			// The 25-character sample only measures the font, giving the scale at which that many
			// characters span w; the real label gets a 30-character placeholder and wrap width w,
			// and ShowErrors replaces its text.
			CCLabelBMFont subFont = new CCLabelBMFont("".PadLeft(25, 'A'), "fonts/std-main-font-export.fnt");
			float subScale = w / subFont.ContentSize.Width;
			lblError = new CCLabelBMFont("".PadLeft(30, 'A'), "fonts/std-main-font-export.fnt", w);
			lblError.Scale = subScale;
			lblError.AnchorPoint = new CCPoint(0, 1f);
			
			lblError.Position = new CCPoint(x, y);
			errorPanel.AddChild(lblError);
			
			// Button size is taken from the dialog height, not the width, so buttons keep the same
			// size as the dialog gets wider.
			w = dh / 100 * 33;
			y = dh / 100 * 10;
			
			float sep = dw / 100 * 1;
			x = dw / 2 - w / 2 - sep;
			btnCancelSubmit = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), w, x, y);
			btnCancelSubmit.OnButtonTap += new CCButtonTapDelegate(btnCancelSubmit_OnButtonTap);
			errorPanel.AddChild(btnCancelSubmit);
			
			x = dw / 2 + w / 2 + sep;
			btnRetrySubmit = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_retry"), w, x, y);
			btnRetrySubmit.OnButtonTap += new CCButtonTapDelegate(btnRetrySubmit_OnButtonTap);
			errorPanel.AddChild(btnRetrySubmit);
		}
		
		/// <summary>
		/// Uses the same label layout as the error panel, but with a single close button at the
		/// horizontal middle.
		/// </summary>
		private void CreateConfirmPanel()
		{
			float dw = DialogRect.Size.Width;
			float dh = DialogRect.Size.Height;
			
			float w = dw / 100 * 80;
			float h = dh / 100 * 20;
			
			float x = dw / 100 * 10;
			float y = dh - dh / 100 * 20;
			
			CCLabelBMFont subFont = new CCLabelBMFont("".PadLeft(25, 'A'), "fonts/std-main-font-export.fnt");
			float subScale = w / subFont.ContentSize.Width;
			lblConfirm = new CCLabelBMFont("".PadLeft(30, 'A'), "fonts/std-main-font-export.fnt", w);
			lblConfirm.Scale = subScale;
			lblConfirm.AnchorPoint = new CCPoint(0, 1f);
			
			lblConfirm.Position = new CCPoint(x, y);
			confirmPanel.AddChild(lblConfirm);
			
			w = dh / 100 * 33;
			y = dh / 100 * 10;
			x = dw / 2;
			btnConfirmClose = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), w, x, y);
			btnConfirmClose.OnButtonTap += new CCButtonTapDelegate(btnConfirmClose_OnButtonTap);
			confirmPanel.AddChild(btnConfirmClose);
		}
		
		private void CreateLodingPanel()
		{
			
		}
		
		/// <summary>
		/// The title sits at the top, 5% below the edge. If time ran out, only a centred
		/// time-expired message is added; otherwise score, bonus and final lines follow, with the
		/// prize graphics for single-player races.
		/// </summary>
		protected void CreateScorePanel()
		{
			float dw = DialogRect.Size.Width;
			float dh = DialogRect.Size.Height;
			
			float w = dw / 100 * 80;
			float h = dh / 100 * 18;
			float x = dw / 2;
			float y = dh - dh / 100 * 5;
			
			CCLabelBMFontFit rwTitle = new CCLabelBMFontFit(CDRes.gameres_title, "fonts/std-main-font-export.fnt", w, h);
			rwTitle.AnchorPoint = new CCPoint(0.5f, 1f);
			rwTitle.Position = new CCPoint(x, y);
			scorePanel.AddChild(rwTitle);
			
			CCLabelBMFontFit scorePrizePanelScore;
			CCPoint anchor;
			float spacer;
			if (CDGameContext.Score.IsTimeExpired)
			{
				w = dw / 100 * 60;
				h = dh / 100 * 25;
				y = dh / 2;
				x = dw / 2;
				
				scorePrizePanelScore = new CCLabelBMFontFit(CDRes.gameres_time_expired, "fonts/std-main-font-export.fnt", w, h);
				scorePrizePanelScore.AnchorPoint = new CCPoint(0.5f, 0.5f);
				scorePrizePanelScore.Position = new CCPoint(x, y);
				scorePanel.AddChild(scorePrizePanelScore);
			}
			else
			{
				// Offline races left-align a narrower column starting at 8% of the width.
				anchor = new CCPoint(0, 1f);
				x = dw / 100 * 8;
				w = dw / 100 * 45;
				h = dh / 100 * 12;
				spacer = dh / 100 * 2;
				
				// Online and tournament races centre the lines in a wider column instead.
				if (CDGameContext.CurrentChallenge.IsOnline || CDGameContext.CurrentChallenge.IsTournament)
				{
					anchor = new CCPoint(0.5f, 1f);
					x = dw / 2;
					w = dw / 100 * 70;
				}
				
				// With dh 400 and h 48, the score line tops out at y 304, the bonus one row lower
				// at 256, and the final line at 400-96-96-8 = 200.
				y = dh - dh / 100 * 24 - h;
				scorePrizePanelScore = new CCLabelBMFontFit(GetBonusString(), "fonts/std-main-font-export.fnt", w, h);
				scorePrizePanelScore.AnchorPoint = anchor;
				scorePrizePanelScore.Position = new CCPoint(x, y);
				scorePanel.AddChild(scorePrizePanelScore);
				
				y = dh - dh / 100 * 24;
				CCLabelBMFont lblScore = new CCLabelBMFont(GetScoreString(), "fonts/std-main-font-export.fnt");
				// The score label copies the bonus label's fitted scale, so both lines use the
				// same text size.
				lblScore.Scale = scorePrizePanelScore.Scale;
				lblScore.AnchorPoint = anchor;
				lblScore.Position = new CCPoint(x, y);
				scorePanel.AddChild(lblScore);
				
				y = dh - dh / 100 * 24 - h * 2 - spacer;
				// The final line gets a box 10% wider and 20% taller than the other lines and is
				// drawn in yellow.
				w += w / 100 * 10;
				h += h / 100 * 20;
				CCLabelBMFontFit lblFinalScore = new CCLabelBMFontFit(GetFinalScoreString(), "fonts/std-main-font-export.fnt", w, h);
				lblFinalScore.Color = CCColor3B.Yellow;
				lblFinalScore.AnchorPoint = anchor;
				lblFinalScore.Position = new CCPoint(x, y);
				scorePanel.AddChild(lblFinalScore);
				
				if (CDGameContext.CurrentChallenge.IsSinglePlayer)
				{
					w = dw / 100 * 50;
					h = dh / 100 * 50;
					// The icon file depends on success and is fitted into half the dialog's width
					// and height, then placed against the top-right corner.
					CCSpriteFit crown = new CCSpriteFit(UIHelper.CI("controls/" + (CDGameContext.Score.IsSuccess ? "icon_ok" : "icon_fail")), w, h);
					y = dh - crown.ContentSizeInPixels.Height / 2;
					x = dw - crown.ContentSizeInPixels.Width / 2 - dw / 100 * 2;
					crown.AnchorPoint = new CCPoint(0.5f, 0.5f);
					crown.Position = new CCPoint(x, y);
					scorePanel.AddChild(crown);
					
					w = dw / 100 * 28;
					h = dh / 100 * 25;
					x = dw - w / 2 - dw / 100 * 5;
					// The points box is stacked right under the icon, and the coin box right under
					// the points box. Each box's amount is right-aligned at 90% of the box width.
					y -= crown.ContentSizeInPixels.Height / 2;
					CCSpriteFit box = new CCSpriteFit(UIHelper.CI("controls/points_box"), w, h);
					y -= box.ContentSizeInPixels.Height / 2;
					box.Position = new CCPoint(x, y);
					scorePanel.AddChild(box);
					
					x = box.ContentSize.Width / 100 * 90;
					y = box.ContentSize.Height / 100 * 42;
					h = box.ContentSize.Height / 100 * 73;
					w = box.ContentSize.Width / 100 * 62;
					CCLabelBMFontFit prizePoints = new CCLabelBMFontFit(GetPrizePoints(), "fonts/std-main-font-export.fnt", w, h);
					prizePoints.AnchorPoint = new CCPoint(1f, 0.4f);
					prizePoints.Position = new CCPoint(x, y);
					box.AddChild(prizePoints);
					
					w = box.ContentSizeInPixels.Width;
					h = box.ContentSizeInPixels.Height;
					x = box.Position.X;
					y = box.Position.Y - box.ContentSizeInPixels.Height / 2;
					CCSpriteFit box2 = new CCSpriteFit(UIHelper.CI("controls/coin_box_nobuy"), w, h);
					y -= box2.ContentSizeInPixels.Height / 2;
					box2.Position = new CCPoint(x, y);
					scorePanel.AddChild(box2);
					
					x = box2.ContentSize.Width / 100 * 90;
					y = box2.ContentSize.Height / 100 * 42;
					h = box2.ContentSize.Height / 100 * 73;
					w = box2.ContentSize.Width / 100 * 62;
					CCLabelBMFontFit prizeCoins = new CCLabelBMFontFit(GetPrizeCoins(), "fonts/std-main-font-export.fnt", w, h);
					prizeCoins.AnchorPoint = new CCPoint(1f, 0.4f);
					prizeCoins.Position = new CCPoint(x, y);
					box2.AddChild(prizeCoins);
					
					// All three start hidden. They appear at 1 s, 1.5 s and 1.8 s, each jumping to
					// 2.5 times its scale and shrinking back over 0.4 s. Only the last sequence
					// calls ShowCoinsComplete, about 2.2 s in.
					crown.Visible = false;
					box.Visible = false;
					box2.Visible = false;
					
					CCFiniteTimeAction waitCrown = new CCDelayTime(1f);
					CCFiniteTimeAction showCrown = new CCShow();
					CCFiniteTimeAction scaleCrown1 = new CCScaleTo(0, crown.Scale * 2.5f);
					CCFiniteTimeAction scaleCrown2 = new CCScaleTo(0.4f, crown.Scale);
					CCAction seqCrown = new CCSequence(new CCFiniteTimeAction[] { waitCrown, showCrown, scaleCrown1, scaleCrown2 });
					crown.RunAction(seqCrown);
					
					CCFiniteTimeAction waitBox = new CCDelayTime(1.5f);
					CCFiniteTimeAction showBox = new CCShow();
					CCFiniteTimeAction scaleBox1 = new CCScaleTo(0, box.Scale * 2.5f);
					CCFiniteTimeAction scaleBox2 = new CCScaleTo(0.4f, box.Scale);
					CCAction seqBox = new CCSequence(new CCFiniteTimeAction[] { waitBox, showBox, scaleBox1, scaleBox2 });
					box.RunAction(seqBox);
					
					CCFiniteTimeAction waitBox2 = new CCDelayTime(1.8f);
					CCFiniteTimeAction showBox2 = new CCShow();
					CCFiniteTimeAction scaleBox21 = new CCScaleTo(0, box2.Scale * 2.5f);
					CCFiniteTimeAction scaleBox22 = new CCScaleTo(0.4f, box2.Scale);
					CCCallFunc cmpBox = new CCCallFunc(ShowCoinsComplete);
					CCAction seqBox2 = new CCSequence(new CCFiniteTimeAction[] { waitBox2, showBox2, scaleBox21, scaleBox22, cmpBox });
					box2.RunAction(seqBox2);
				}
			}
			
			w = dh / 100 * 33;
			y = dh / 100 * 10;
			
			// Success, online or tournament shows only a centred confirm button. A failed offline
			// race shows retry on the left and confirm on the right.
			if (CDGameContext.Score.IsSuccess || CDGameContext.CurrentChallenge.IsOnline || CDGameContext.CurrentChallenge.IsTournament)
			{
				x = dw / 2;
				btnConfirm = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), w, x, y);
				btnConfirm.OnButtonTap += new CCButtonTapDelegate(btnConfirm_OnButtonTap);
				scorePanel.AddChild(btnConfirm);
			}
			else
			{
				float sep = dw / 100 * 1;
				x = dw / 2 - w / 2 - sep;
				btnRetry = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_retry"), w, x, y);
				btnRetry.OnButtonTap += new CCButtonTapDelegate(btnRetry_OnButtonTap);
				scorePanel.AddChild(btnRetry);
				
				x = dw / 2 + w / 2 + sep;
				btnConfirm = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), w, x, y);
				btnConfirm.OnButtonTap += new CCButtonTapDelegate(btnConfirm_OnButtonTap);
				scorePanel.AddChild(btnConfirm);
			}
		}
		
		private string GetScoreString()
		{
			// Race types "s-sp" and "sp" are shown as times, with FormatTimespan given 1; every
			// other type is shown as a score.
			if (CDGameContext.CurrentChallenge.RaceType == "s-sp" || CDGameContext.CurrentChallenge.RaceType == "sp")
				return CDRes.std_time + ": " + CDHelper.FormatTimespan(CDGameContext.Score.TimeElapsed, 1);
			else
				return CDRes.std_score + ": " + CDHelper.FormatValue(CDGameContext.Score.CurrentScore);
		}
		
		private string GetBonusString()
		{
			// For time races the bonus is printed with a minus sign, as it reduces the time;
			// scores get a plus sign.
			if (CDGameContext.CurrentChallenge.RaceType == "s-sp" || CDGameContext.CurrentChallenge.RaceType == "sp")
				return CDRes.std_time_bonus + ": -" + CDHelper.FormatTimespan(CDGameContext.Score.BonusTime, 1);
			else
				return CDRes.std_score_bonus + ": +" + CDHelper.FormatValue(CDGameContext.Score.BonusScore);
		}
		
		private string GetFinalScoreString()
		{
			if (CDGameContext.CurrentChallenge.RaceType == "s-sp" || CDGameContext.CurrentChallenge.RaceType == "sp")
				return CDRes.std_time_final + ": " + CDHelper.FormatTimespan(CDGameContext.Score.FinalTime, 1);
			else
				return CDRes.std_score_final + ": " + CDHelper.FormatValue(CDGameContext.Score.FinalScore);
		}
		
		private string GetPrizeCoins()
		{
			// "#,##0" adds group separators, so 1500 becomes "+1,500" (separator depends on
			// culture); a failed race shows "0".
			if (CDGameContext.Score.IsSuccess)
				return "+" + CDGameContext.CurrentChallenge.GoldWinner.ToString("#,##0");
			else
				return "0";
		}
		
		private string GetPrizePoints()
		{
			if (CDGameContext.Score.IsSuccess)
				return "+" + CDGameContext.CurrentChallenge.PointsWinner.ToString("#,##0");
			else
				return "0";
		}
		
		/// <summary>
		/// Runs at the end of the coin box animation and reveals the buttons hidden by
		/// CreateContent.
		/// </summary>
		private void ShowCoinsComplete()
		{
			btnConfirm.Visible = btnConfirm.Enabled = true;
			if (btnRetry != null)
				btnRetry.Visible = btnRetry.Enabled = true;
		}
		
		private void btnRetry_OnButtonTap(object sender)
		{
			// Retry is the only path that passes true to Close; the other close paths here pass
			// false.
			Close(true);
		}
		
		private void btnConfirm_OnButtonTap(object sender)
		{
			CancelDialog();
		}
		
		private void btnConfirmClose_OnButtonTap(object sender)
		{
			Close(false);
		}
		
		private void btnRetrySubmit_OnButtonTap(object sender)
		{
			SubmitResult();
		}
		
		private void btnCancelSubmit_OnButtonTap(object sender)
		{
			Close(false);
		}
		
		/// <summary>
		/// Public entry used by the confirm button; it does nothing while a request is pending. A
		/// timed-out race closes at once. An unconfirmed online or tournament race submits.
		/// Anything else, including a race already answered by the server, closes.
		/// </summary>
		public void CancelDialog()
		{
			if (isLoading)
				return;
			
			if (CDGameContext.Score.IsTimeExpired)
				Close(false);
			else if ((CDGameContext.CurrentChallenge.IsOnline || CDGameContext.CurrentChallenge.IsTournament) && !isConfirmed)
				SubmitResult();
			else
				Close(false);
		}
		
		/// <summary>
		/// The loading panel is shown first, so isLoading is already true while the request runs;
		/// the result arrives later through the mp completion events. Reached from CancelDialog
		/// only for online or tournament races, and from the retry button on the error panel.
		/// </summary>
		private void SubmitResult()
		{
			try
			{
				ShowLoading();
				
				if (CDGameContext.CurrentChallenge.IsTournament)
				{
					// The cast relies on the current challenge being an OnlineTournament whenever
					// IsTournament is true, and an OnlineChallenge otherwise.
					OnlineTournament onlineChallenge = (OnlineTournament)CDGameContext.CurrentChallenge;
					SubmitTournamentResultParams submitResultParams = new SubmitTournamentResultParams(onlineChallenge);
					
					// Only race type "sp" sends FinalTime, in whole milliseconds cut down by the
					// long cast (65.4321 s gives 65432); every other type sends FinalScore.
					if (onlineChallenge.RaceType == "sp")
						submitResultParams.ResultValue = (long)CDGameContext.Score.FinalTime.TotalMilliseconds;
					else
						submitResultParams.ResultValue = CDGameContext.Score.FinalScore;
					
					submitResultParams.VehicleCode = CDGameContext.Vehicle.Code;
					submitResultParams.VehicleConfigData = MPHelper.GetVehicleConfigData(CDGameContext.Vehicle);
					// A null config string is replaced with an empty one before sending; the same
					// is done for the tuning data and in the challenge branch.
					if (submitResultParams.VehicleConfigData == null)
						submitResultParams.VehicleConfigData = "";
					submitResultParams.TuningConfigName = CDGameContext.TuningConfig.Name;
					submitResultParams.TuningConfigData = MPHelper.GetTuningConfigData(CDGameContext.TuningConfig);
					if (submitResultParams.TuningConfigData == null)
						submitResultParams.TuningConfigData = "";
					
					// Set before each submission, in both branches.
					MPContext.IsLoginRequested = true;
					mp.SubmitTournamentResult(submitResultParams);
				}
				else
				{
					OnlineChallenge onlineChallenge = (OnlineChallenge)CDGameContext.CurrentChallenge;
					SubmitChallengeResultParams submitResultParams = new SubmitChallengeResultParams(onlineChallenge);
					
					if (onlineChallenge.RaceType == "sp")
						submitResultParams.ResultValue = (long)CDGameContext.Score.FinalTime.TotalMilliseconds;
					else
						submitResultParams.ResultValue = CDGameContext.Score.FinalScore;
					
					submitResultParams.VehicleCode = CDGameContext.Vehicle.Code;
					submitResultParams.VehicleConfigData = MPHelper.GetVehicleConfigData(CDGameContext.Vehicle);
					if (submitResultParams.VehicleConfigData == null)
						submitResultParams.VehicleConfigData = "";
					submitResultParams.TuningConfigName = CDGameContext.TuningConfig.Name;
					submitResultParams.TuningConfigData = MPHelper.GetTuningConfigData(CDGameContext.TuningConfig);
					if (submitResultParams.TuningConfigData == null)
						submitResultParams.TuningConfigData = "";
					
					MPContext.IsLoginRequested = true;
					mp.SubmitChallengeResult(submitResultParams);
				}
			}
			catch (Exception e)
			{
				// A failure while building or sending the request shows the error panel, which
				// also hides the loading panel, so the user can retry or cancel.
				CDHelper.HandleCommonError(e, this, false);
				ShowErrors(CDRes.std_err_generic_retry);
			}
		}
		
		/// <summary>
		/// A cancelled request returns to the score panel with isConfirmed still false, so
		/// confirming submits again. A server error shows its message with retry and cancel
		/// buttons. Any success or expiry message goes to the confirm panel, after which
		/// CancelDialog only closes.
		/// </summary>
		private void mp_SubmitChallengeResultCompleted(SubmitChallengeResultResult result)
		{
			try
			{
				if (!result.IsCancelled)
				{
					if (!result.HasError)
					{
						if (!result.IsExpired)
						{
							// A closed challenge and a plain accepted submission only differ in
							// the message shown.
							if (result.IsChallengeClosed)
								ShowConfirm(CDRes.gameres_result_completed);
							else
								ShowConfirm(CDRes.gameres_result_submitted);
						}
						else
						{
							ShowConfirm(CDRes.gameres_result_expired);
						}
					}
					else
					{
						ShowErrors(result.ErrorMessage);
					}
				}
				else
				{
					ShowScore();
				}
			}
			catch (Exception e)
			{
				// An exception while handling the result is reported the same way as a send
				// failure.
				CDHelper.HandleCommonError(e, this, false);
				ShowErrors(CDRes.std_err_generic_retry);
			}
		}
		
		/// <summary>
		/// Same flow as the challenge handler, but a successful tournament submit tells apart a
		/// result worse than the one already recorded.
		/// </summary>
		private void mp_SubmitTournamentResultCompleted(SubmitTournamentResultResult result)
		{
			try
			{
				if (!result.IsCancelled)
				{
					if (!result.HasError)
					{
						if (!result.IsExpired)
						{
							if (!result.IsResultWorse)
								ShowConfirm(CDRes.gameres_result_submitted_tour);
							else
								ShowConfirm(CDRes.gameres_result_worse);
						}
						else
						{
							ShowConfirm(CDRes.gameres_result_expired);
						}
					}
					else
					{
						ShowErrors(result.ErrorMessage);
					}
				}
				else
				{
					ShowScore();
				}
			}
			catch (Exception e)
			{
				CDHelper.HandleCommonError(e, this, false);
				ShowErrors(CDRes.std_err_generic_retry);
			}
		}
		
		#endregion
	}
}
