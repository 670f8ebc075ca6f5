/*
 * Lays out a button for each stage returned by LevelHelper.GetStages, with the first three in a
 * top row and the rest in a second row. Each button is labelled with its stage's formatted length.
 * A tap raises StageSelected with the tapped button's Stage. The whole grid is built once in the
 * constructor, and each button carries its Stage in UserData for the tap handler.
 */
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework.Input;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.Common.Cocos2d;
using Microsoft.Xna.Framework;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceCreateOnChallenge
{
    public class SelStagePanel : BaseSelectionPanel
    {
        public delegate void StageSelectedDelegate(Stage stage);

        public event StageSelectedDelegate StageSelected;

        public SelStagePanel(float width, float height, float x, float y)
            : base(width, height, x, y)
        {
            this.CreateContents();
        }

        private void CreateContents()
        {

            float pw = this.ContentSize.Width;
            float ph = this.ContentSize.Height;

            /*
              [obj] [obj] [obj] 
              [obj] [obj] [obj]
            */
            float margin = pw / 100f * 6f;
            float marginVertical = ph / 100f * 1f;
            int maxPerRow = 3;
            float marginPerRowElement = pw / 100f * 10f;
            // The item width leaves a 6% margin on each side and a 10% gap for each of the three
            // items; with pw=100 it is (100-12-30)/3≈19.3.
            float itemMinimumWidth = (pw - margin * 2f - marginPerRowElement * (float)maxPerRow) / (float)maxPerRow;
            // Two rows share the height, less a 1% margin at top and bottom. With ph=100 each item
            // is 49 tall, and rows are centred at y=74.5 and y=25.5.
            float itemMinimumHeight = (ph - marginVertical * 2f) / (float)2;
            float lastItemX = margin + itemMinimumWidth / 2f;
            float lastItemY = ph - marginVertical - itemMinimumHeight / 2f;
            List<Stage> stages = LevelHelper.GetStages();
            for (int i = 0; i < stages.Count; i++)
            {
                Stage stage = stages[i];
                CDControlButton itembutton = UIHelper.CreateFixedSizeButton(stage.IconImage,
                                   itemMinimumWidth, itemMinimumHeight, lastItemX, lastItemY, " ");
                itembutton.UserData = stage;
                itembutton.OnButtonTap += new CCButtonTapDelegate(btnItem_OnButtonTap);
                this.AddChild(itembutton);

                // The length label spans 70% of the item width and 30% of its height, and it is
                // centred at the bottom with a 5% gap.
                float lblLengthw = itemMinimumWidth * (70f / 100f);
                float lblLengthh = itemMinimumHeight * (30f / 100f);
                float distanceToBottom = itemMinimumHeight * (5f / 100f);
                CCLabelBMFontFit lblLen =
                    new CCLabelBMFontFit(CDHelper.FormatStageLength(stage.LengthMeters),
                       "fonts/std-main-font-export.fnt",
                       lblLengthw, lblLengthh);
                lblLen.AnchorPoint = new CCPoint(0.5f, 0f);
                lblLen.Position = new CCPoint(itemMinimumWidth/2f, distanceToBottom);
                itembutton.AddChild(lblLen);

                lastItemX += itemMinimumWidth + marginPerRowElement;


                // After the third stage, x resets for a second row shifted right by one gap; with
                // pw=100 that row starts at about 25.7 instead of 15.7. Only the third stage
                // triggers this wrap, so every later stage goes on the second row.
                if (i == 2)
                {
                    lastItemX = margin + itemMinimumWidth / 2f + marginPerRowElement;
                    lastItemY -= itemMinimumHeight;
                }
            }

        }

        private void btnItem_OnButtonTap(object sender)
        {
            if (this.StageSelected != null)
            {
                // UserData holds the Stage set when the button was made.
                this.StageSelected.Invoke((Stage)((CCNode)sender).UserData);
            }
        }



    }
}
