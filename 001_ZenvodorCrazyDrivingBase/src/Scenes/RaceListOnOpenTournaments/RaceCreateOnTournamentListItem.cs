/*
 * Builds one card of the open-tournament list as a Cocos2D node. The card holds a stretched dialog
 * background, an expiry line, the stage icon, the title, vehicle class and level labels, a buy
 * button showing the entry price, and a column of prize rows, one per winner. Every position and
 * size is a percentage of the width and height given to the constructor, so the card scales with
 * whatever cell hosts it. The tournament's price type decides whether gold or points images,
 * prices and prizes are shown. Tapping the buy button raises ItemTapped with the card's
 * tournament; the card does no checking of its own.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenTournaments
{
    public class RaceCreateOnTournamentListItem: CCNode
    {        
        public delegate void ItemTappedDelegate(OnlineTournament item);
        private ItemTappedDelegate itemTappedDelegate;
        /// <summary>
        /// The event is backed by the private delegate field so that btnBuy_OnButtonTap can invoke
        /// it directly; it is raised from nowhere else.
        /// </summary>
        public event ItemTappedDelegate ItemTapped
        {
            add { itemTappedDelegate += value; }
            remove { itemTappedDelegate -= value; }
        } 

        public OnlineTournament Tournament
        {
            get;
            set;
        }

        /// <summary>
        /// Tournament is assigned before CreateContents because every label, image and prize row
        /// reads from it during construction.
        /// </summary>
        public RaceCreateOnTournamentListItem(OnlineTournament tournament, float itemWidth, float itemHeight)
        {            
            Tournament = tournament;
            CreateContents(itemWidth, itemHeight);
        }

        private void btnBuy_OnButtonTap(object sender)
        {
            // With no subscriber, a tap does nothing.
            if (itemTappedDelegate != null)
            {
                itemTappedDelegate(Tournament);
            }
        }

        private void CreateContents(float itemWidth, float itemHeight)
        {
            ContentSize = new CCSize(itemWidth, itemHeight);
            // The node is anchored at its left-middle point, so the owner positions it by its left
            // edge and vertical centre.
            AnchorPoint = new CCPoint(0, 0.5f);

            
            CCSprite bg = new CCSprite("backgrounds/bg_dialog");
            bg.Position = new CCPoint(itemWidth / 2, itemHeight / 2);
            // The background is scaled separately on each axis so it fills the card exactly,
            // whatever the texture's aspect ratio.
            bg.ScaleX = itemWidth / bg.ContentSize.Width;
            bg.ScaleY = itemHeight / bg.ContentSize.Height;
            AddChild(bg);

 
            // This is a left margin of 7% of the card width. The image starts there, and the title
            // column is measured from it.
            float scissorLeft = (itemWidth / 100 * 7);

            // Expires
            float width = itemWidth;
            float height = itemHeight / 100 * 16;
            float x = itemWidth / 2;
            // With a top anchor at 102% of the height, the expiry label's top edge sits 2% above
            // the card. The label then extends 16% downward, overlapping the card's top strip.
            float y = itemHeight + (itemHeight / 100 * 2);

            CCLabelBMFontFit lblExpires = new CCLabelBMFontFit(Res.Strings.CDRes.tournament_expires + " " + Tournament.ExpireTime.ToShortDateString() + " " + Tournament.ExpireTime.ToShortTimeString(), "fonts/std-main-font-export.fnt", width, height);
            lblExpires.AnchorPoint = new CCPoint(0.5f, 1);
            lblExpires.Position = new CCPoint(x, y);
            AddChild(lblExpires);   
            
            // Image
            width = (itemWidth / 100 * 20);
            height = width;            
            
            x = scissorLeft;            
            // The image's top edge is 14% below the card top. The title reuses this y, so both
            // start on the same line.
            y = itemHeight - (itemHeight / 100 * 14);
            
            CCSprite image = new CCSprite(Tournament.Stage.IconImage);
            image.AnchorPoint = new CCPoint(0, 1);
            image.Position = new CCPoint(x, y);
            image.ScaleX = width / image.ContentSize.Width;
            image.ScaleY = height / image.ContentSize.Height;
            AddChild(image);

            // Title
            x = scissorLeft + width + (itemWidth / 100 * 3);
            width = (itemWidth / 100 * 40);
            height = (itemHeight / 100 * 18);

            CCLabelBMFontFit lblTitle = new CCLabelBMFontFit(GetTitle(), "fonts/std-main-font-export.fnt", width, height);
            lblTitle.AnchorPoint = new CCPoint(0, 1);
            lblTitle.Position = new CCPoint(x, y);
            lblTitle.Color = new CCColor3B(249, 241, 27);
            AddChild(lblTitle);

            // y steps down by each label's height so the rows stack without overlapping. The level
            // label reuses the 14% height set for the class label.
            y -= height;
            
            // VehicleClass
            height = (itemHeight / 100 * 14);
            
            CCLabelBMFontFit lblVehicleClass = new CCLabelBMFontFit( GetVehicleClass(), "fonts/std-main-font-export.fnt", width, height);
            lblVehicleClass.AnchorPoint = new CCPoint(0, 1);
            lblVehicleClass.Position = new CCPoint(x, y);
            AddChild(lblVehicleClass);

            y -= height;

            // Vehicle Level
            CCLabelBMFontFit lblVehicleLevel = new CCLabelBMFontFit( GetVehicleLevel(), "fonts/std-main-font-export.fnt", width, height);
            lblVehicleLevel.AnchorPoint = new CCPoint(0, 1);
            lblVehicleLevel.Position = new CCPoint(x, y);
            AddChild(lblVehicleLevel);
            y -= height;


            // Button
            width = itemWidth / 100 * 30;
            height = itemHeight / 100 * 28;

            // The button centre is placed half a button right of the title column and half a
            // button below the last label. Its top-left corner therefore meets the column's left
            // edge directly under the level label. For an 800-wide card the button is 240 wide,
            // centred at x = 360.
            CCControlButton btnBuy = UIHelper.CreateFixedSizeButton(UIHelper.CI(GetBuyButton()), width, height, x + width / 2, y - (height / 2), GetPrice());
            btnBuy.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnBuy.OnButtonTap += btnBuy_OnButtonTap;
            AddChild(btnBuy);


            
            // The prize panel starts 7% right of the button. For an 800-wide card: 240 + 240 + 56
            // = 536, with a panel 240 wide.
            x = x + width + (itemWidth / 100 * 7);
            y = itemHeight - (itemHeight / 100 * 14);
            
            float panelHeightPercent = (itemHeight / 100 * 72);
            float panelWidthPercent = (itemWidth / 100 * 30);

            float spaceW = panelWidthPercent / 100 * 3;
            float spacer = panelHeightPercent / 100 * 5;
            
            CCNode panel = new CCNode();
            panel.AnchorPoint = new CCPoint(0, 1);
            panel.ContentSize = new CCSize(panelWidthPercent, panelHeightPercent);
            panel.Position = new CCPoint(x, y);
            AddChild(panel);
            // The panel height is split into three rows separated by two spacers. For example, a
            // panel 300 high gives spacers of 15 and rows of 90.
            float itemHeightPercent = (panelHeightPercent - spacer*2) / 3;                        

            // y starts at the panel's top edge and drops by one row plus one spacer for each
            // winner.
            y = panelHeightPercent;

            for (int i = 0; i < Tournament.Winners.Count; i++)
            {
                x = 0;
                width = panelWidthPercent / 100 * 20;
                // The place image is chosen by 1-based place: the first winner gets
                // controls/prize1, the second controls/prize2, and so on.
                CCSprite prize = new CCSprite(UIHelper.CI("controls/prize" + (i + 1)));
                prize.AnchorPoint = new CCPoint(0, 1);
                prize.Position = new CCPoint(x, y);
                prize.ScaleX = width / prize.ContentSize.Width;
                prize.ScaleY = itemHeightPercent / prize.ContentSize.Height;
                panel.AddChild(prize);

                x = x + width + spaceW;

                width = panelWidthPercent / 100 * 20;
                CCSprite coin = new CCSprite(UIHelper.CI(GetPrizeIcon()));
                coin.AnchorPoint = new CCPoint(0, 0.5f);                
                // The coin is left-anchored and vertically centred on its row, while the place
                // image and the text hang from the row's top.
                coin.Position = new CCPoint(x, y - (itemHeightPercent / 2));
                coin.Scale = width / coin.ContentSize.Width;
                coin.ScaleY = width / coin.ContentSize.Height;
                panel.AddChild(coin);

                x = x + width + spaceW;

                width = panelWidthPercent / 100 * 50;
                // The prize text uses 80% of the row height and half the panel width, after two
                // 20% images and two 3% gaps.
                var labelHeight = itemHeightPercent * 0.8f;

                CCLabelBMFontFit prizeText = new CCLabelBMFontFit(GetPrize(i), "fonts/std-main-font-export.fnt", width, labelHeight);
                prizeText.AnchorPoint = new CCPoint(0, 1);
                prizeText.Position = new CCPoint(x, y);
                panel.AddChild(prizeText);

                y = y - itemHeightPercent - spacer;

            }
            
        }

        private string GetVehicleLevel()
        {
            // A level of 0 or below shows the "all" text instead of a number.
            return Res.Strings.CDRes.vehicle_level + ": " + (Tournament.AllowedVehicleLevel <= 0 ? Res.Strings.CDRes.vehicle_all : Tournament.AllowedVehicleLevel.ToString());
        }

        private string GetVehicleClass()
        {
            var txt = Res.Strings.CDRes.vehicle_class + ": ";
            // Only the five known class codes get their own text. Null, empty, "*" or any other
            // value falls back to the "all" text.
            if (!string.IsNullOrEmpty(Tournament.AllowedVehicleClass))
            {
                switch (Tournament.AllowedVehicleClass)
                {
                    case "city":
                        txt += Res.Strings.CDRes.vehicle_class_city;
                        break;
                    case "mini":
                        txt += Res.Strings.CDRes.vehicle_class_mini;
                        break;
                    case "jeep":
                        txt += Res.Strings.CDRes.vehicle_class_jeep;
                        break;
                    case "sport":
                        txt += Res.Strings.CDRes.vehicle_class_sport;
                        break;
                    case "truck":
                        txt += Res.Strings.CDRes.vehicle_class_truck;
                        break;
                    default:
                        txt += Res.Strings.CDRes.vehicle_all;
                        break;
                }
            }
            else
            {
                txt += Res.Strings.CDRes.vehicle_all;
            }
            return txt;
        }

        private string GetPrice()
        {
            var txt = "";
            // "g" selects the gold price; any other price type, including null, shows the points
            // price.
            if (Tournament.TournamentPriceType == "g")
            {
                txt = CDHelper.FormatValue(Tournament.GoldPrice);
            }
            else
            {
                txt = CDHelper.FormatValue(Tournament.PointsPrice);
            }

            // The check is made on the formatted text, so a price is shown as free only when
            // CDHelper.FormatValue renders it as exactly "0".
            if (txt == "0")
            {
                txt = Res.Strings.CDRes.std_price_free;
            }
            return txt;
        }


        private string GetPrize(int winnerIdx)
        {
            if (Tournament.TournamentPriceType == "g")
            {
                // Winner index i matches the place image prize(i+1) in CreateContents. The amount
                // is prefixed with "+" and uses the same currency as GetPrice.
                return  "+" + CDHelper.FormatValue(Tournament.Winners[winnerIdx].GoldWinner);
            }
            else
            {
                return "+" + CDHelper.FormatValue(Tournament.Winners[winnerIdx].PointsWinner);
            }
        }

        private string GetPrizeIcon()
        {
            if (Tournament.TournamentPriceType == "g")
            {
                return "controls/coin_icon";
            }
            else
            {
                return "controls/points_icon";
            }
        }

        private string GetTitle()
        {
            // "sp" gives the speed title; any other race type gets the acrobatic title.
            if (Tournament.RaceType == "sp")
            {
                return Res.Strings.CDRes.chall_type_speed_title;
            }
            else
            {
                return Res.Strings.CDRes.chall_type_acrobatic_title;
            }
        }

        private string GetBuyButton()
        {
            if (Tournament.TournamentPriceType == "g")
            {
                return "controls/btn_buy";
            }
            else
            {
                return "controls/btn_buy_points";
            }
        }

    }
}
