/*
 * Paint shop screen that lets the player recolour the vehicle's body, glass or rims.
 * isShowingButtons tracks two modes. While the part buttons are shown, tapping one loads that
 * part's colour into a colour picker and slides the colour panel in. While editing, picker changes
 * recolour the vehicle live. Confirm passes the vehicle's part colours to CDContext.ApplyColors;
 * cancel, by button or back key, only returns to the buttons. Both paths go through ShowButtons,
 * which slides the panel out.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Scenes.PaintShop
{
	public class PaintShopLayer : BaseShowVehicleLayer
    {
        /// <summary>
        /// OnButtonTap compares these with the tapped part button's Tag and stores the match in
        /// currentEditIdx.
        /// </summary>
        const int IDX_BODY = 0;
        const int IDX_GLASS = 1;
        const int IDX_RIMS = 2;

        CCNode colorPanel;
        /// <summary>
        /// Both animations are built once in CreatePaintPanel and rerun on every open and close of
        /// the panel.
        /// </summary>
        CCActionInterval colorPanelAnimIn;
        CCActionInterval colorPanelAnimOut;
        CCControlColourPicker colorPicker;

        /// <summary>
        /// True while the part buttons are shown and false while the colour panel is open; every
        /// handler checks it.
        /// </summary>
        bool isShowingButtons;
        int currentEditIdx;

		public PaintShopLayer()
		{
            CreateBackgroundStd(false);
            CreateStdTitleBar(CDRes.paintshop_title);
            CreateContents();
            ScheduleUpdate();
		}

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
                base.OnBackButtonTap(sender);
        }

        /// <summary>
        /// Consumes the back key only while editing, by cancelling the edit. With the buttons shown
        /// it returns false, so the base back handler runs.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (!isShowingButtons) {
                CancelColor();
                return true;
            }
            return false;
        }

        #region Create UI
        void CreateContents()
        {
            // Starts in button mode; the colour panel is created off-screen.
            this.isShowingButtons = true;
            CreateVehicle();
            CreateMenuButtons(19f, CDRes.paintshop_body, CDRes.paintshop_glass, CDRes.paintshop_rims);
            CreatePaintPanel();
        }

        void CreatePaintPanel()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;
            // With 720 high and 1280 wide: the top margin is 115.2 and the bottom margin 122.4.
            // The panel is cpw = 384 wide and cph = 482.4 tall, its top is at cpy = 604.8, and its
            // resting x is offx = 1280 - 384 - 38.4 = 857.6, leaving a 3% right margin.
            float hoz_padding = wsize.Height / 100.0f * 16.0f;
            float vert_padding = wsize.Height / 100f * 17f;

            float cpw = wsize.Width / 100f * 30f;
            float cph = wsize.Height - vert_padding - hoz_padding;
            float cpy = wsize.Height - hoz_padding;
            float offx = wsize.Width - cpw - wsize.Width/100f * 3f;

            colorPanel = new CCNode();
            colorPanel.AnchorPoint = new CCPoint(0f, 1f);
            colorPanel.ContentSize = new CCSize(cpw, cph);

            // The picker is scaled to 70% of the panel height and centred near the top. With cph =
            // 482.4, ccw = 337.68 and ccy = 313.56 before the shift below.
            float ccw = cph / 100f * 70f;
            float ccy = cph - ccw / 2f;
            float ccx = cpw / 2f;

            this.colorPicker = new CCControlColourPicker();
            colorPicker.Scale = ccw / colorPicker.ContentSize.Height;
            // Both offsets are the difference between the picker's pixel height and point height.
            // The picker centre moves by half of it in x and in y.
            float addButtonWidth = colorPicker.ContentSizeInPixels.Height - colorPicker.ContentSize.Height;
            float addButtonHeight = colorPicker.ContentSizeInPixels.Height - colorPicker.ContentSize.Height;
            ccx += addButtonWidth / 2f;
            ccy += addButtonHeight / 2f;
            colorPicker.AnchorPoint = new CCPoint(0.5f, 0.5f);
            colorPicker.Position = new CCPoint(ccx, ccy);

            colorPicker.AddTargetWithActionForControlEvents(this, ColorPickerValueChanged, CCControlEvent.ValueChanged);
            colorPanel.AddChild(colorPicker);

            // by is both the button size and the height of the bottom strip, so the buttons are
            // centred at by / 2. Their centres sit bs / 2 + by / 2 either side of the middle,
            // leaving a gap of bs between square buttons. With cpw = 384 and by = 144.72, that
            // gives x = 85.08 and 298.92.
            float bs = cpw / 100f * 18f;
            float by = cph / 100f * 30f;

            ccy = by / 2f;

            ccx = cpw / 2f - bs / 2f - by / 2f;
            CDControlButton btnCancel = CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), by, ccx, ccy);
            btnCancel.OnButtonTap += btnCancel_OnButtonTap;
            colorPanel.AddChild(btnCancel);
            ccx = cpw / 2f + bs / 2f + by / 2f;
            CDControlButton btnConfirm = CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), by, ccx, ccy);
            btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
            colorPanel.AddChild(btnConfirm);

            // The panel starts one window width right of its resting x. The in animation waits 0.3
            // s and then moves in over 0.6 s with an elastic ease; the out animation moves back
            // off-screen over 0.3 s.
            colorPanel.Position = new CCPoint(offx + wsize.Width, cpy);
            CCDelayTime delay = new CCDelayTime(0.3f);
            CCMoveTo mvt = new CCMoveTo(0.6f, new CCPoint(offx, cpy));
            CCEaseElasticOut easeIn = new CCEaseElasticOut(mvt);
            colorPanelAnimIn = new CCSequence(delay, easeIn);
            colorPanelAnimOut = new CCEaseBackIn(new CCMoveTo(0.3f, new CCPoint(offx + wsize.Width, cpy)));
            this.AddChild(colorPanel);
        }
        #endregion

        #region Event Handlers
        private void btnCancel_OnButtonTap (object sender)
        {
            CancelColor();
        }

        private void btnConfirm_OnButtonTap(object sender)
        {
            try {
                if (this.isShowingButtons == false) {
                    // ApplyColors is called before ShowButtons, so it receives the previewed
                    // colours before vehicle.UpdateColors runs.
                    CDContext.ApplyColors(vehicle.GetPartsColors());
                    ShowButtons();
                }
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        private void ShowButtons()
        {
            isShowingButtons = true;
            // Runs on both confirm and cancel, before the panel slides out and the part buttons
            // animate back in.
            vehicle.UpdateColors();
            colorPanel.RunAction(colorPanelAnimOut);
            StartAnimationsIn(false);
        }

        /// <summary>
        /// Recolours only while editing, and currentEditIdx selects which part changes.
        /// </summary>
        public void ColorPickerValueChanged (object sender, CCControlEvent controlEvent)
        {
            try {
                if (!isShowingButtons) {
                    CCColor3B color = colorPicker.Color;
                    if (currentEditIdx == IDX_BODY) {
                        vehicle.SetColorBody(color);
                    } else if (currentEditIdx == IDX_GLASS) {
                        vehicle.SetColorGlass(color);
                    } else if (currentEditIdx == IDX_RIMS) {
                        vehicle.SetColorRims(color);
                    } 
                }
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        /// <summary>
        /// Ignored while editing. The picker is preset with the part's current colour, or black for
        /// an unknown tag, before the panel slides in. The flag flips last, so if SetColor raises
        /// ValueChanged, ColorPickerValueChanged still sees button mode and leaves the vehicle
        /// untouched.
        /// </summary>
        override protected void OnButtonTap(object sender)
        {
            try {
                if (this.isShowingButtons) {
                    this.currentEditIdx = ((CCControlButton)sender).Tag;
                    CCColor3B col = CCColor3B.Black;
                    if (currentEditIdx == IDX_BODY) {
                        col = vehicle.GetColorBody();
                    } else if (currentEditIdx == IDX_GLASS) {
                        col = vehicle.GetColorGlass();
                    } else if (currentEditIdx == IDX_RIMS) {
                        col = vehicle.GetColorRims();
                    }
                    colorPicker.SetColor(col);
                    StartAnimationsOut(false);
                    colorPanel.RunAction(colorPanelAnimIn);
                    isShowingButtons = false;
                }
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        /// <summary>
        /// Does nothing unless editing, so a cancel in button mode is ignored.
        /// </summary>
        private void CancelColor()
        {
            try {
                if (!isShowingButtons) {
                    ShowButtons();
                }
            } catch (Exception e) {
                CDHelper.HandleCommonError(e, this);
            }
        }

        #endregion
    }
}
