/*
 * Builds one row of the challenge history list: up to two player panels side by side, a VS image
 * between them, and a date header across the top. Each panel is a button that carries its player
 * id in UserData, and a tap raises ItemTapped with that id. IsWinner decides per panel whether to
 * use the winning background, a trophy and a prize label with an icon. Results are shown as a time
 * for race type "sp" and as a plain number otherwise.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryChallenges
{
    public class RaceOnChallengesHistoryListItem : CCNode
    {
        public delegate void ItemTappedDelegate(string challengePlayerId);
        public event ItemTappedDelegate ItemTapped;

        /// <summary>
        /// CreateContents computes these before it calls CreateSingleItem, which reads them for
        /// every panel.
        /// </summary>
        private float singleItemWidth;
        private float singleItemHeight;

        /// <summary>
        /// Must be set before CreateContents runs, because the layout reads players, the date and
        /// prize data from it.
        /// </summary>
        public ListHistoryChallengesSingleResult Challenge { get; set; }

        public RaceOnChallengesHistoryListItem(ListHistoryChallengesSingleResult challenge, float itemWidth, float itemHeight)
        {
            this.Challenge = challenge;
            CreateContents(itemWidth, itemHeight);          
        }

        private void CreateContents(float itemWidth, float itemHeight)
        {
            ContentSize = new CCSize(itemWidth, itemHeight);

            // Worked example for a 656x122.88 row: xMargin is 52.48 and upperMargin is 24.576.
            // Each panel is (656 - 52.48) / 2 = 301.76 wide and 122.88 - 22.1184 = 100.7616 high,
            // because 90% of the upper margin is reserved for the header.
            float xMargin = itemWidth / 100f * 8f;
            float upperMargin = itemHeight / 100f * 20f;

            singleItemWidth = (itemWidth - xMargin) / 2f;
            singleItemHeight = itemHeight - (upperMargin / 100f) * 90f; // L'upper margine raggruppa margine superiore + result Header

            // With those numbers, the first panel's x is 150.88 and y is 50.3808. The second
            // panel's x is 150.88 + 301.76 + 52.48 = 505.12.
            float xItem = singleItemWidth / 2f;
            float yItem = (itemHeight - (upperMargin / 100f * 90f)) / 2f; // L'upper margine raggruppa margine superiore + result Header

            // Only the first two player results are drawn. With no results, only the VS image and
            // the date appear.
            if (Challenge.PlayersResults.Count > 0)
            {
                CreateSingleItem(Challenge.PlayersResults[0], xItem, yItem);
                xItem += singleItemWidth + xMargin;
            }
            if (Challenge.PlayersResults.Count > 1)
            {
                CreateSingleItem(Challenge.PlayersResults[1], xItem, yItem);
            }
            
            // VS - en al centro
            float btnWidth = xMargin + (xMargin / 100f * 40f);
            CCSprite vsBtn = new CCSprite( UIHelper.CI("controls/vs_text") );
            vsBtn.Scale = btnWidth / vsBtn.ContentSize.Width;
            vsBtn.AnchorPoint = new CCPoint(0.5f, 0.5f);
            vsBtn.Position = new CCPoint(itemWidth / 2f, itemHeight / 2f);
            AddChild(vsBtn);

            //gestione dello header
            CCLabelBMFontFit lblDate = new CCLabelBMFontFit(Challenge.ChallengeStatusTime.ToShortDateString() +
                                                                 " " + Challenge.ChallengeStatusTime.ToShortTimeString(),
                                                                 "fonts/std-text-font-export.fnt",
                                                                 itemWidth, upperMargin);
            lblDate.AnchorPoint = new CCPoint(0.5f, 1f);
            lblDate.Position = new CCPoint(itemWidth / 2f, itemHeight);
            AddChild(lblDate);
        }


        void CreateSingleItem(ListHistoryChallengesPlayerResult playerRes, float xItem, float yItem)
        {
            // Storing the player id on the button lets one tap handler serve both panels.
            CCControlButton itemPanel = UIHelper.CreateFixedSizeButton("backgrounds/bg-empty", singleItemWidth, singleItemHeight, xItem, yItem);
            itemPanel.UserData = playerRes.ChallengePlayerId;
            itemPanel.OnButtonTap += new CCButtonTapDelegate(itemPanel_OnButtonTap);

            bool isWin = IsWinner(playerRes);
            // Winning panels use the list_item_bg02 background and the others use list_item_bg01,
            // stretched to the panel size.
            CCSprite item = new CCSprite(UIHelper.CI("controls/" + (isWin ? "list_item_bg02" : "list_item_bg01")));
            item.Position = new CCPoint(singleItemWidth / 2f, singleItemHeight / 2f);
            item.ScaleX = singleItemWidth / item.ContentSize.Width;
            item.ScaleY = singleItemHeight / item.ContentSize.Height;
            itemPanel.AddChild(item);
            AddChild(itemPanel);

            // Trofeo
            if (isWin)
            {
                // The trophy is sized to 80% of the panel height and right-anchored 5% in from the
                // panel's right edge.
                float trofeoHW = (singleItemHeight / 100f) * 80f;
                CCSprite trofeoSprite = new CCSprite(UIHelper.CI("controls/icon_win"));
                trofeoSprite.Scale = trofeoHW / trofeoSprite.ContentSize.Height;
                trofeoSprite.Position = new CCPoint(singleItemWidth - (singleItemWidth / 100f * 5f), singleItemHeight / 2f);
                trofeoSprite.AnchorPoint = new CCPoint(1, 0.5f);
                itemPanel.AddChild(trofeoSprite);
            }
           
            // l'item è diviso in 2, la porzione di sinistra mostra username e risultato
            // la porzione di destra mostra l'immaggine del trofeo (se il player è vincente)
            // e l'eventuale premio vinto
            float xIndent = singleItemWidth / 100f * 7f;
            float yIndent = (singleItemHeight / 100f) * 10f;
            float xMargin = (singleItemWidth / 100f) * 2f;
            float yMargin = -(singleItemHeight / 100f) * 1f;

            float maxWidth = ((singleItemWidth - xIndent * 2f - xMargin) / 100f) * 70f;
            float maxHeight = ((singleItemHeight - yIndent * 2f) / 100f) * 40f;
            float xTxt = xIndent;
            float yTxt = singleItemHeight - yIndent;

            // Player Name
            CCLabelBMFontFit lblName = new CCLabelBMFontFit(playerRes.PlayerName, "fonts/std-main-font-export.fnt", maxWidth, maxHeight);
            lblName.Position = new CCPoint(xTxt, yTxt);
            lblName.AnchorPoint = new CCPoint(0, 1f);
            itemPanel.AddChild(lblName);

            // Risultato
            maxWidth = ((singleItemWidth - xIndent * 2f) / 100f) * 55f;
            maxHeight = ((singleItemHeight - yIndent * 2f) / 100f) * 50f;
            // The result's top sits 40% of the inner height below the name's top. Subtracting the
            // negative yMargin raises it by 1% of the panel height: 90.68 - 32.24 + 1.01 ≈ 59.45.
            yTxt = yTxt - ((singleItemHeight - yIndent * 2f) / 100f) * 40f - yMargin;
            xTxt = xIndent;
            CCLabelBMFontFit lblResult = new CCLabelBMFontFit(FormatResult(playerRes.Result), "fonts/std-main-font-export.fnt", maxWidth, maxHeight);
            lblResult.Position = new CCPoint(xTxt, yTxt);
            lblResult.AnchorPoint = new CCPoint(0, 1f);
            itemPanel.AddChild(lblResult);

            // Porzione di destra
            // Eventuale premio vinto dal vincente
            if (isWin)
            {
                // The prize appears only on a winning panel, and only when some gold or points
                // were assigned.
                if (Challenge.WinnerAssignedGold != 0 || Challenge.WinnerAssignedPoints != 0)
                {
                    maxWidth = ((singleItemWidth - xIndent * 2f) / 100f) * 40f;
                    // The icon size derives from the result box height, so 40.30 * 0.75 ≈ 30.23 in
                    // the example.
                    float imgWidth = (maxHeight / 100f) * 75f;
                    float imgWdithMargin = (maxWidth / 100f) * 2f;
                    float txtWidth = maxWidth - imgWidth - imgWdithMargin;
                    float txtHeight = maxHeight;
                    xTxt = singleItemWidth - xIndent;
                    // Shifting by half the result box height vertically centres the prize on the
                    // result label's box.
                    yTxt = yTxt - maxHeight / 2f; // spostamento dello 0/Y sullallinea del risultato offsettando della metà dell'altessa il componebnte precedente


                    CCLabelBMFontFit lblPrize = new CCLabelBMFontFit(FormatPrize(), "fonts/std-main-font-export.fnt", txtWidth, txtHeight);
                    lblPrize.Position = new CCPoint(xTxt, yTxt);
                    lblPrize.AnchorPoint = new CCPoint(1f, 0.5f);
                    itemPanel.AddChild(lblPrize);
                    // The icon goes immediately left of the prize label by stepping back the
                    // label's width, and both are right-anchored.
                    xTxt = xTxt - lblPrize.ContentSizeInPixels.Width;

                    CCSprite prizeSprt = new CCSprite(UIHelper.CI(GetPrizeIcon()));
                    prizeSprt.Scale = imgWidth / prizeSprt.ContentSize.Height;
                    prizeSprt.Position = new CCPoint(xTxt, yTxt);
                    prizeSprt.AnchorPoint = new CCPoint(1f, 0.5f);
                    itemPanel.AddChild(prizeSprt);
                }
            }

        }

        /// <summary>
        /// Taps are ignored when nobody subscribes or when the button's UserData is not a non-empty
        /// string.
        /// </summary>
        void itemPanel_OnButtonTap(object sender)
        {
            if (ItemTapped != null)
            {
                string challengePlayerId = ((CCNode)sender).UserData as string;
                if (!string.IsNullOrEmpty(challengePlayerId))
                {
                    ItemTapped(challengePlayerId);
                }
            }
        }

        /// <summary>
        /// Gold wins if it is positive; otherwise points are shown. For example, gold 0 and points
        /// 50 shows "+" followed by the formatted 50.
        /// </summary>
        private string FormatPrize()
        {
            return "+" + CDHelper.FormatValue((Challenge.WinnerAssignedGold > 0 ? Challenge.WinnerAssignedGold : Challenge.WinnerAssignedPoints));
        }

        /// <summary>
        /// For "sp" the value is read as milliseconds and formatted as a time span. Any other race
        /// type formats it as an int.
        /// </summary>
        private string FormatResult(long result)
        {
            // console sendo che il risultato è in millisecondi per le challenge di tipo single player
            // si visualizza il risultato in termini di tempo
            if (this.Challenge.RaceType == "sp")
            {
                TimeSpan resultInMilliseconds = TimeSpan.FromMilliseconds(result);                
                return CDHelper.FormatTimespan(resultInMilliseconds, 3);
            }
            else
            {
                return CDHelper.FormatValue((int)result);
            }

        }

        /// <summary>
        /// When there is a draw or no winner id, every panel counts as a winner if any gold or
        /// points were assigned, and none does otherwise. For example, an "sp" challenge with an
        /// empty winner id and 100 gold marks both players as winners. Otherwise only the player
        /// whose id matches the winner id wins.
        /// </summary>
        private bool IsWinner(ListHistoryChallengesPlayerResult playerRes)
        {
            // radice di no vincetori in casi di pareggi e se il premio e di 0 gold/points (caso sp)
            if (this.Challenge.IsDrawResult || String.IsNullOrEmpty(this.Challenge.WinnerChallengePlayerId))
            {
                // caso particolare nelle challenge di tipo sp dove vi sono più players,
                // il winnerChallengePlayerId è empty semper in quanto tutti vincono qualcosa
                if (this.Challenge.WinnerAssignedGold != 0 || this.Challenge.WinnerAssignedPoints != 0)
                {
                    return true;
                }
                // è effettivamente un pareggio, non c'è il trofeo e il premio
                return false;
            }
            else
            {
                return (this.Challenge.WinnerChallengePlayerId == playerRes.ChallengePlayerId);
            }
        }

        /// <summary>
        /// The icon follows the price type: "g" gives the coin icon and any other value gives the
        /// points icon. This is independent of which amount FormatPrize displays.
        /// </summary>
        private string GetPrizeIcon()
        {
            if (this.Challenge.ChallengePriceType == "g")
                return "controls/coin_icon";
            else
                return "controls/points_icon";
        }
    }
}
