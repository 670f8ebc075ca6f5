/*
 * Draws one history-tournament row. It has a scaled dialog background and the tournament time
 * above the top edge. A left column holds the stage icon and lines for race type, vehicle class
 * and vehicle level. A right panel has one line per winner: a numbered prize sprite, a transparent
 * button with the player name and result, and the prize amount with a gold or points icon chosen
 * by price type. Tapping a winner's button raises ItemTapped with the tournament player id that
 * the button carries in UserData.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Online.Entity;

using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryTournaments
{
    public class RaceOnTournamentsHistoryListItem : CCNode {
		public delegate void ItemTappedDelegate(string tournamentPlayerId);
        /// <summary>
        /// Raised with the tapped winner's TournamentPlayerId. It is null when nothing is
        /// subscribed, which the tap handler checks.
        /// </summary>
        public event ItemTappedDelegate ItemTapped;
        
        public ListHistoryTournamentsSingleResult Tournament { get; set; }
        
        /// <summary>
        /// The tournament is stored before CreateContents because every label helper reads it.
        /// </summary>
        public RaceOnTournamentsHistoryListItem(ListHistoryTournamentsSingleResult tournament, float itemWidth, float itemHeight) {
            this.Tournament = tournament;
			this.CreateContents(itemWidth, itemHeight);
        }
	
		/// <summary>
		/// Reads the id back from the sender's UserData, which is set in CreateContents. Any
		/// exception here, such as UserData not being a string, is swallowed.
		/// </summary>
		private void btnPlayer_OnButtonTap(object sender) {
			try {
				if (this.ItemTapped != null) {
					string tournamentPlayerId = (string)((CCNode)sender).UserData;
					this.ItemTapped(tournamentPlayerId);
				}
				
			} catch {
			}
		}
	
		private void CreateContents(float itemWidth, float itemHeight) {
            // The anchor (0, 0.5) set here is replaced by the owning layer when it places the
            // item.
            this.ContentSize = new CCSize(itemWidth, itemHeight);
            this.AnchorPoint = new CCPoint(0, 0.5f);
            
			CCSprite panel = new CCSprite("backgrounds/bg_dialog");
			panel.Position = new CCPoint(itemWidth / 2, itemHeight / 2);
			// Scales each axis separately so the background fills the item exactly, whatever the
			// texture's proportions.
			panel.ScaleX = itemWidth / panel.ContentSize.Width;
			panel.ScaleY = itemHeight / panel.ContentSize.Height;
			this.AddChild(panel);
            
            // Left (challenge info)
			float leftPanelLeft = itemWidth / 100 * 7;
            
            // Tournament time
			float tournamentTimeLeft = itemWidth / 2;
			// The label's top edge sits 2% of the height above the item, so the time draws outside
			// the background. The text uses the current culture's short date and time formats.
			float tournamentTimeTop = itemHeight + itemHeight / 100 * 2;
            CCLabelBMFont lblTournamentTime = new CCLabelBMFontFit(this.Tournament.TournamentStatusTime.ToShortDateString() + " " + this.Tournament.TournamentStatusTime.ToShortTimeString(), "fonts/std-main-font-export.fnt", itemWidth, itemHeight / 100 * 15);
            lblTournamentTime.AnchorPoint = new CCPoint(0.5f, 1);
            lblTournamentTime.Position = new CCPoint(tournamentTimeLeft, tournamentTimeTop);
            this.AddChild(lblTournamentTime);
            
            // Tournament Left Panel
			float leftPanelWidth = itemWidth / 100 * 22;
			// The square icon is 35% of the item height and is centred in the left column, which
			// starts at 7% and is 22% of the width. For width 400 and height 200 the icon is 70
			// wide at x = 28 + (88 - 70) / 2 = 37, with its top at 200 - 28 = 172.
			float tournamentIconSide = itemHeight / 100 * 35;
			float tournamentIconLeft = leftPanelLeft + (leftPanelWidth - tournamentIconSide) / 2;
			float tournamentIconTop = itemHeight - (itemHeight / 100) * 14;
			CCSprite tournamentIcon = new CCSprite(this.Tournament.Stage.IconImage);
			tournamentIcon.AnchorPoint = new CCPoint(0, 1);
			tournamentIcon.Position = new CCPoint(tournamentIconLeft, tournamentIconTop);
			tournamentIcon.ScaleX = tournamentIconSide / tournamentIcon.ContentSize.Width;
			tournamentIcon.ScaleY = tournamentIconSide / tournamentIcon.ContentSize.Height;
			this.AddChild(tournamentIcon);
			
            // Left
			float vtIconTop = itemHeight - (itemHeight / 100) * 16 - tournamentIconSide;
			float vtConfigHeight = itemHeight / 100 * 13;

			CCLabelBMFontFit vehicleImgLbl = new CCLabelBMFontFit(this.GetTitle(), "fonts/std-main-font-export.fnt", leftPanelWidth, vtConfigHeight);
			vehicleImgLbl.AnchorPoint = new CCPoint(0, 1);
			vehicleImgLbl.Position = new CCPoint(leftPanelLeft, vtIconTop);
			this.AddChild(vehicleImgLbl);

			vtIconTop -= vtConfigHeight * 0.85f;
			CCLabelBMFontFit vehicleTypeLbl = new CCLabelBMFontFit(this.GetVehicleClass(), "fonts/std-main-font-export.fnt", leftPanelWidth, vtConfigHeight);
			vehicleTypeLbl.AnchorPoint = new CCPoint(0, 1);
			vehicleTypeLbl.Position = new CCPoint(leftPanelLeft, vtIconTop);
			this.AddChild(vehicleTypeLbl);

			vtIconTop -= vtConfigHeight * 0.85f;
			CCLabelBMFontFit vehicleLevelLbl = new CCLabelBMFontFit(this.GetVehicleLevel(), "fonts/std-main-font-export.fnt", leftPanelWidth, vtConfigHeight);
			vehicleLevelLbl.AnchorPoint = new CCPoint(0, 1);
			vehicleLevelLbl.Position = new CCPoint(leftPanelLeft, vtIconTop);
			this.AddChild(vehicleLevelLbl);
            
            // Moves x past the left column plus a 3% gap, to where the winners panel begins.
            leftPanelLeft += leftPanelWidth + itemWidth / 100 * 3;
            
            // Config Panel
			float mainConfigPanelTop = itemHeight - (itemHeight / 100) * 14;
			float mainConfigPanelWidth = itemWidth / 100 * 70;
			float mainConfigPanelHeight = itemHeight / 100 * 72;
			float innerPanelHorzPad = mainConfigPanelWidth / 100 * 2;
			float innerPanelVertPad = mainConfigPanelHeight / 100 * 5;
			CCNode mainConfigPanel = new CCNode();
			mainConfigPanel.AnchorPoint = new CCPoint(0, 1);
			mainConfigPanel.ContentSize = new CCSize(mainConfigPanelWidth, mainConfigPanelHeight);
			mainConfigPanel.Position = new CCPoint(leftPanelLeft, mainConfigPanelTop);
			this.AddChild(mainConfigPanel);

			float innerPanelHeight = (mainConfigPanelHeight - innerPanelVertPad * 2) / 3;
			
            // painterTop uses the panel's own coordinates. It starts at the panel's top edge and
            // moves down one row plus padding for each winner.
            float painterTop = mainConfigPanelHeight;
			for (int idxPrize = 0; idxPrize < this.Tournament.WinnersResults.Count; idxPrize++) {
                // x restarts at the panel's left edge for each winner row.
                leftPanelLeft = 0;
                
				float painterIconSize = mainConfigPanelWidth / 100 * 10;
                float painterItemWidth = mainConfigPanelWidth / 100 * 43;

				// The sprite name follows the winner's position, so winner 0 uses "prize1".
				CCSprite painterIcon = new CCSprite("prize" + (idxPrize + 1));
				painterIcon.AnchorPoint = new CCPoint(0, 1);
				painterIcon.Position = new CCPoint(leftPanelLeft, painterTop);
				// The uniform scale takes the smaller ratio, so the icon fits both a box 10% of
				// the panel wide and the row height.
				painterIcon.Scale = Math.Min(painterIconSize / painterIcon.ContentSize.Width, innerPanelHeight / painterIcon.ContentSize.Height);
				mainConfigPanel.AddChild(painterIcon);

				// Advances by the icon's width in pixels, which includes its scale.
				leftPanelLeft += painterIcon.ContentSizeInPixels.Width + innerPanelHorzPad;
                
                float playerPanelLeft = leftPanelLeft;
				float playerPanelWidth = painterItemWidth;
				float playerPanelHeight = innerPanelHeight;

                // The button uses an invisible skin, is 43% of the panel wide and one row high,
                // and is centred on the player area. The name and result labels are children of
                // the button, so they move with it.
                CDControlButton btnPlayer = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/value_slider_invisible"), playerPanelWidth, playerPanelHeight, playerPanelLeft + playerPanelWidth / 2, painterTop - playerPanelHeight / 2);
                // The tap handler reads this id back from UserData.
                btnPlayer.UserData = this.Tournament.WinnersResults[idxPrize].TournamentPlayerId;
                btnPlayer.OnButtonTap += btnPlayer_OnButtonTap;
                mainConfigPanel.AddChild(btnPlayer);
                
                // Labels are 70% of a row high. The name's top is at 1.2 rows relative to the
                // button, and the result's top is 0.75 label heights lower. A 43.2 row gives label
                // height 30.24, name top 51.84 and result top 29.16.
                float playerLblHeight = innerPanelHeight * 0.7f;
				float playerLblTop = innerPanelHeight * 1.2f;
				
				CCLabelBMFontFit playerNameLbl = new CCLabelBMFontFit(this.Tournament.WinnersResults[idxPrize].PlayerName, "fonts/std-main-font-export.fnt", 
					playerPanelWidth, playerLblHeight);
				playerNameLbl.AnchorPoint = new CCPoint(0, 1);
				playerNameLbl.Position = new CCPoint(0, playerLblTop);
				btnPlayer.AddChild(playerNameLbl);
				
				playerLblTop -= playerLblHeight * 0.75f;
				
				CCLabelBMFontFit scoreLbl = new CCLabelBMFontFit(this.FormatResult(this.Tournament.WinnersResults[idxPrize].Result),
					"fonts/std-main-font-export.fnt", playerPanelWidth, playerLblHeight);
				scoreLbl.AnchorPoint = new CCPoint(0, 1);
				scoreLbl.Position = new CCPoint(0, playerLblTop);
				btnPlayer.AddChild(scoreLbl);

				leftPanelLeft += playerPanelWidth + innerPanelHorzPad;

				// prize icon, prize value
				painterIconSize = mainConfigPanelWidth / 100 * 10;
				// The prize icon is vertically centred in the row and scaled to the same 10%-wide
				// box as the prize sprite.
				CCSprite prizeIconImg = new CCSprite(UIHelper.CI(this.GetPrizeIcon()));

				prizeIconImg.AnchorPoint = new CCPoint(0, 0.5f);
				prizeIconImg.Position = new CCPoint(leftPanelLeft, painterTop - innerPanelHeight / 2);
				prizeIconImg.Scale = Math.Min(painterIconSize / prizeIconImg.ContentSize.Width, innerPanelHeight / prizeIconImg.ContentSize.Height);
				mainConfigPanel.AddChild(prizeIconImg);

				// The prize text starts a third of the horizontal padding after the icon, in a box
				// 20% of the panel wide and 80% of the row high.
				leftPanelLeft += prizeIconImg.ContentSizeInPixels.Width + innerPanelHorzPad / 3;
				painterItemWidth = mainConfigPanelWidth / 100 * 20;
				CCLabelBMFontFit infoLbl = new CCLabelBMFontFit(this.GetPrize(idxPrize), "fonts/std-main-font-export.fnt", 
					painterItemWidth, innerPanelHeight * 0.8f);
				infoLbl.AnchorPoint = new CCPoint(0, 1);
				infoLbl.Position = new CCPoint(leftPanelLeft, painterTop);
				mainConfigPanel.AddChild(infoLbl);
				
				// Steps down one row plus the vertical padding for the next winner.
				painterTop -= innerPanelHeight + innerPanelVertPad;
			}
        }
        
		private string GetVehicleLevel() {
			// A level of zero or less shows the text for all levels instead of a number.
			return CDRes.vehicle_level + ": " + (this.Tournament.AllowedVehicleLevel <= 0 ? CDRes.vehicle_all : this.Tournament.AllowedVehicleLevel.ToString());
		}
		
		/// <summary>
		/// Maps the known class codes to localised names. A null, empty or unrecognised code shows
		/// the text for all classes.
		/// </summary>
		private string GetVehicleClass() {
			string vtString = CDRes.vehicle_class + ": ";
			if (!String.IsNullOrEmpty(this.Tournament.AllowedVehicleClass)) {
				switch (this.Tournament.AllowedVehicleClass) {
				case "city":
					vtString += CDRes.vehicle_class_city;
					break;
				case "mini":
					vtString += CDRes.vehicle_class_mini;
					break;
				case "jeep":
					vtString += CDRes.vehicle_class_jeep;
					break;
				case "sport":
					vtString += CDRes.vehicle_class_sport;
					break;
				case "truck":
					vtString += CDRes.vehicle_class_truck;
					break;
				default:
					vtString += CDRes.vehicle_all;
					break;
				}
			} else {
				vtString += CDRes.vehicle_all;
			}
			
			return vtString;
		}
		
		private string GetTournamentTypeIcon() {
			
			// "sp" selects the time icon; any other race type selects the score icon.
			if (this.Tournament.RaceType == "sp") {
				return "controls/online_challenge_type_time";
			} else {
				return "controls/online_challenge_type_score";
			}
		}
		
		/// <summary>
		/// Uses the gold price for type "g" and the points price otherwise. When the formatted
		/// value is "0", the free-price text is shown instead.
		/// </summary>
		private string GetPrice() {
			string priceString = "";
			if (this.Tournament.TournamentPriceType == "g") {
				priceString = this.Tournament.GoldPrice.FormatValue();
			} else {
				priceString = this.Tournament.PointsPrice.FormatValue();
			}
			if (priceString == "0") {
				priceString = CDRes.std_price_free;
			}
			
			return priceString;
		}
		
		/// <summary>
		/// Shows the winner's gold or points prize, chosen by the same "g" rule as the icon, with a
		/// leading plus sign. winnerIdx must be a valid index into WinnersResults.
		/// </summary>
		private string GetPrize(int winnerIdx) {
			if (this.Tournament.TournamentPriceType == "g") {
				return "+" + this.Tournament.WinnersResults[winnerIdx].GoldWinner.FormatValue();
			} else {
				return "+" + this.Tournament.WinnersResults[winnerIdx].PointsWinner.FormatValue();
			}
		}
		
		private string GetPrizeIcon() {
			if (this.Tournament.TournamentPriceType == "g") {
				return "controls/coin_icon";
			} else {
				return "controls/points_icon";
			}
		}
		
		private string GetTitle() {
			// "sp" races get the speed title; every other race type gets the acrobatic title.
			if (this.Tournament.RaceType == "sp") {
				return CDRes.chall_type_speed_title;
			} else {
				return CDRes.chall_type_acrobatic_title;
			}
		}

		/// <summary>
		/// For "sp" races the result is milliseconds and is shown as a time span formatted with
		/// argument 3, so 83250 becomes 1 minute 23.25 seconds. Other races show the result as a
		/// score after casting it to int.
		/// </summary>
		private string FormatResult(long result) {
			if (this.Tournament.RaceType == "sp") {
				TimeSpan timeResult = TimeSpan.FromMilliseconds(result);
				return timeResult.FormatTimespan(3);
			} else {
				return ((int)result).FormatValue();
			}
		}
    }
}
