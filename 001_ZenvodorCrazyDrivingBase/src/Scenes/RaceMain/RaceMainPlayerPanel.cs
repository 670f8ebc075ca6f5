using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Online;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceMain
{
	/// <summary>
	/// The online player box of the race menu. Its upper part shows one of three states: loading,
	/// the player (name with rename, open challenge and open tournament with their play buttons)
	/// or an error with a retry. The server message stays at the bottom in every state. The
	/// buttons call the owner's public methods.
	/// </summary>
	public class RaceMainPlayerPanel : CCNode
	{
		private RaceMainLayer owner;
		private ServerLoadingPanel loadingPanel;
		private CCNode playerNode;
		private CCNode errorNode;
		private CCNode messageNode;

		public RaceMainPlayerPanel(RaceMainLayer owner, float width, float height)
		{
			this.owner = owner;
			ContentSize = new CCSize(width, height);
			CreateContents();
		}

		private void CreateContents()
		{
			float w = ContentSize.Width;
			float h = ContentSize.Height;

			CCSprite bg = new CCSprite("backgrounds/bg_dialog");
			bg.Position = new CCPoint(w / 2, h / 2);
			bg.ScaleX = w / bg.ContentSize.Width;
			bg.ScaleY = h / bg.ContentSize.Height;
			AddChild(bg);

			// The state area is the upper 70%, the server message the lower 30%.
			loadingPanel = new ServerLoadingPanel(w, h / 100 * 60, null);
			loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
			loadingPanel.Position = new CCPoint(w / 2, h / 100 * 62);
			loadingPanel.Visible = false;
			AddChild(loadingPanel);

			playerNode = new CCNode();
			AddChild(playerNode);

			errorNode = new CCNode();
			AddChild(errorNode);

			messageNode = new CCNode();
			AddChild(messageNode);
		}

		public void ShowLoading()
		{
			playerNode.Visible = false;
			errorNode.Visible = false;
			loadingPanel.Visible = true;
			loadingPanel.StartLoading();
		}

		/// <summary>
		/// Rebuilt on every call, so name, open challenge, open tournament and their times to
		/// expire are those of MPContext now.
		/// </summary>
		public void ShowPlayer()
		{
			HideLoading();
			errorNode.Visible = false;
			playerNode.RemoveAllChildrenWithCleanup(true);
			playerNode.Visible = true;

			float w = ContentSize.Width;
			float h = ContentSize.Height;
			float pad = w / 100 * 4;
			float y = h - pad;

			// Player name with the rename button on its right
			float rowH = h / 100 * 14;
			var lblName = new CCLabelBMFontFit(MPContext.PlayerName, "fonts/std-main-font-export.fnt", w - pad * 3 - rowH, rowH);
			lblName.AnchorPoint = new CCPoint(0, 1);
			lblName.Position = new CCPoint(pad, y);
			lblName.Color = new CCColor3B(249, 241, 27);
			playerNode.AddChild(lblName);

			CDControlButton btnRename = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_player"), rowH, w - pad - rowH / 2, y - rowH / 2);
			btnRename.OnButtonTap += btnRename_OnButtonTap;
			playerNode.AddChild(btnRename);

			y -= rowH + h / 100 * 4;

			OnlineChallenge challenge = MPContext.OpenChallenge;
			if (challenge != null) {
				challenge.UpdateTimeToExpire();
				CreateOpenItem(ref y, challenge.RaceType, CDRes.race_openchallenge,
				               CDRes.race_openchallenge_expire + " " + ChallengeHelper.FormatTimeToExpire(challenge.TimeToExpire),
				               btnPlayChallenge_OnButtonTap);
			}

			OnlineTournament tournament = MPContext.OpenTournament;
			if (tournament != null) {
				CreateOpenItem(ref y, tournament.RaceType, CDRes.race_opentournament,
				               CDRes.race_opentournament_expire + " " + ChallengeHelper.FormatTimeToExpire(tournament.ExpireTime - DateTime.Now),
				               btnPlayTournament_OnButtonTap);
			}
		}

		/// <summary>
		/// One open race: type icon, title and time to expire on the left, play on the right. y is
		/// the top of the row and moves below it.
		/// </summary>
		private void CreateOpenItem(ref float y, string raceType, string title, string expire, CCButtonTapDelegate onPlay)
		{
			float w = ContentSize.Width;
			float h = ContentSize.Height;
			float pad = w / 100 * 4;
			float rowH = h / 100 * 20;
			float x = pad;

			string icon = ChallengeHelper.GetOnlineChallengeTypeIcon(raceType);
			if (icon != null) {
				var sprite = new CCSprite(UIHelper.CI("controls/" + icon));
				sprite.AnchorPoint = new CCPoint(0, 0.5f);
				sprite.Position = new CCPoint(x, y - rowH / 2);
				sprite.Scale = rowH / 100 * 70 / sprite.ContentSize.Height;
				playerNode.AddChild(sprite);
			}
			x += rowH / 100 * 70 + pad / 2;

			float btnW = w / 100 * 25;
			float textW = w - x - btnW - pad * 2;

			var lblTitle = new CCLabelBMFontFit(title, "fonts/std-main-font-export.fnt", textW, rowH / 2);
			lblTitle.AnchorPoint = new CCPoint(0, 1);
			lblTitle.Position = new CCPoint(x, y);
			playerNode.AddChild(lblTitle);

			var lblExpire = new CCLabelBMFontFit(expire, "fonts/std-text-font-export.fnt", textW, rowH / 100 * 40);
			lblExpire.AnchorPoint = new CCPoint(0, 1);
			lblExpire.Position = new CCPoint(x, y - rowH / 2);
			playerNode.AddChild(lblExpire);

			CDControlButton btnPlay = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/std_button_green"), btnW, rowH / 100 * 70, w - pad - btnW / 2, y - rowH / 2, CDRes.std_play);
			btnPlay.OnButtonTap += onPlay;
			playerNode.AddChild(btnPlay);

			y -= rowH + h / 100 * 3;
		}

		/// <summary>
		/// Shows the message, with the server code after it unless the code is "0" (a local
		/// error), and a retry button that logs in again.
		/// </summary>
		public void ShowError(string code, string message)
		{
			HideLoading();
			playerNode.Visible = false;
			errorNode.RemoveAllChildrenWithCleanup(true);
			errorNode.Visible = true;

			float w = ContentSize.Width;
			float h = ContentSize.Height;
			float btnSize = h / 100 * 20;

			if (!String.IsNullOrEmpty(code) && code != "0") {
				message += " (" + code + ")";
			}

			CCLabelBMFont lblError = CreateWrappedLabel(message, "fonts/std-main-font-export.fnt", w / 100 * 90, 30);
			lblError.AnchorPoint = new CCPoint(0.5f, 1);
			lblError.Position = new CCPoint(w / 2, h - w / 100 * 4);
			errorNode.AddChild(lblError);

			CDControlButton btnRetry = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_retry"), btnSize, w / 2, h / 100 * 30 + btnSize / 2);
			btnRetry.OnButtonTap += btnRetry_OnButtonTap;
			errorNode.AddChild(btnRetry);
		}

		public void SetServerMessage(string message)
		{
			messageNode.RemoveAllChildrenWithCleanup(true);

			float w = ContentSize.Width;
			CCLabelBMFont lblMessage = CreateWrappedLabel(CDHelper.FormatForPanel(message), "fonts/std-text-font-export.fnt", w / 100 * 92, 45);
			lblMessage.AnchorPoint = new CCPoint(0, 1);
			lblMessage.Position = new CCPoint(w / 100 * 4, ContentSize.Height / 100 * 28);
			messageNode.AddChild(lblMessage);
		}

		/// <summary>
		/// A label scaled so that a line of charsPerLine letters spans boxWidth, wrapped at that
		/// width.
		/// </summary>
		private CCLabelBMFont CreateWrappedLabel(string text, string font, float boxWidth, int charsPerLine)
		{
			var probe = new CCLabelBMFont(new string('a', charsPerLine), font);
			float scale = boxWidth / probe.ContentSize.Width;

			var label = new CCLabelBMFont(text, font, boxWidth / scale);
			label.Scale = scale;
			return label;
		}

		private void HideLoading()
		{
			loadingPanel.StopLoading();
			loadingPanel.Visible = false;
		}

		private void btnRename_OnButtonTap(object sender)
		{
			owner.ChangePlayerName();
		}

		private void btnPlayChallenge_OnButtonTap(object sender)
		{
			owner.PlayOpenChallenge();
		}

		private void btnPlayTournament_OnButtonTap(object sender)
		{
			owner.PlayOpenTournament();
		}

		private void btnRetry_OnButtonTap(object sender)
		{
			owner.Login();
		}
	}
}
