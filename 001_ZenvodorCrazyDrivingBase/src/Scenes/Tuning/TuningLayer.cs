/*
 * Runs a three-step vehicle tuning screen: pick or create a tuning configuration, pick one of its
 * categories, then edit that category's values with sliders. Each step has its own panels, built
 * once and moved on and off screen by prebuilt slide actions, while the `step` field decides which
 * taps and back presses act. The layer is the data source and delegate for both table views and
 * tells them apart by reference. A chosen or new config is applied to the vehicle preview straight
 * away, slider edits are pushed to the vehicle one value at a time, and only confirming the values
 * panel writes and saves them through TuningHelper. Deleting goes through a confirm dialog, and
 * the back button unwinds the steps before leaving the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Scenes.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Controls;
using Zenvodor.CrazyDrivingBase.Scenes.Game;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Online;
using Microsoft.Xna.Framework.GamerServices;

namespace Zenvodor.CrazyDrivingBase.Scenes.Tuning
{
    /// <summary>
    /// Physics vehicle layer that also supplies rows for, and receives touches from, the config and
    /// category table views.
    /// </summary>
    public class TuningLayer: BasePhysicsVehicleLayer, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
    {
        /// <summary>
        /// Screen steps in forward order; the user moves Configs → Categories → Values and back.
        /// </summary>
        enum TuningSteps
        {
            Configs = 0,
            Categories = 1,
            Values = 2
        }

        /// <summary>
        /// Current step; most handlers return early unless it matches the step they belong to, so
        /// taps on panels that are sliding away do nothing.
        /// </summary>
        TuningSteps step = TuningSteps.Configs;
        /// <summary>
        /// True while selectedConfig came from keyboard input and has not been saved yet; it hides
        /// the delete button and makes confirm reload the config list.
        /// </summary>
        bool isCreateConfigMode = false;

        TuningConfiguration selectedConfig;
        ItemCategory selectedCategory;

        /// <summary>
        /// Set while the keyboard input box is open so a second tap on the new-config button can't
        /// open another; cleared in the input callback's finally block.
        /// </summary>
        bool isShwoingInputBox = false;
        /// <summary>
        /// Non-null only while the delete confirm dialog is open; the back button closes it first,
        /// and its close handler sets it back to null.
        /// </summary>
        ConfirmDialog dlgDeleteConfirm = null;

        CDControlButton btnNewConfig;
        CDControlButton btnTestConfig;
        CDControlButton btnDeleteConfig;

        /// <summary>
        /// Button panels; each one covers the whole window and is slid fully off to the left when
        /// hidden.
        /// </summary>
        CCNode confPanel;
        CCNode catPanel;
        CCNode valuesPanel;

        /// <summary>
        /// Both tables send their callbacks to this layer, which compares the table reference
        /// against these fields to pick the data list.
        /// </summary>
        CCTableView catListPanel;
        CCTableView confListPanel;

        /// <summary>
        /// configs and categories come from the selected vehicle; currentValues holds the values of
        /// the category being edited and is indexed by the slider tags.
        /// </summary>
        List<TuningConfiguration> configs;
        List<ItemCategory> categories;
        List<TuningValue> currentValues;

        /// <summary>
        /// Cached label sizes used to scale cell text; a zero width means not measured yet, and
        /// they are filled the first time a cell of that table is built.
        /// </summary>
        CCSize categoryTextSize;
        CCSize configTextSize;

        #region animation action containers
        /// <summary>
        /// Each in action waits 0.3 s then moves with an elastic ease to the on-screen spot; each
        /// out action waits 0.1 s then moves with a back-in ease one window width off screen.
        /// </summary>
        CCActionInterval confPanelAnimIn;
        CCActionInterval confPanelAnimOut;
        CCActionInterval catPanelAnimIn;
        CCActionInterval catPanelAnimOut;

        CCActionInterval confListPanelAnimIn;
        CCActionInterval confListPanelAnimOut;
        CCActionInterval catListPanelAnimIn;
        CCActionInterval catListPanelAnimOut;

        CCActionInterval valuesPanelAnimIn;
        CCActionInterval valuesPanelAnimOut;
        #endregion

        /// <summary>
        /// Cell size of each table, measured from the list item background sprite when the tables
        /// are built.
        /// </summary>
        float confItemWidth;
        float confItemHeight;
        float catItemWidth;
        float catItemHeight;

        /// <summary>
        /// The data must be loaded before CreateContents, because building each table calls
        /// ReloadData, which asks NumberOfCellsInTableView for configs.Count and categories.Count.
        /// </summary>
        public TuningLayer()
        {
            CreateBackgroundStd(false);
            CreateStdTitleBar(CDRes.tuning_title);
            LoadConfigs();
            LoadCategories();
            CreateContents();

            // Only the config panels start on screen; the category and values panels are placed
            // off screen when built, so this call just sets the step.
            ShowStep(TuningSteps.Configs);

            base.ScheduleUpdate();
        }

        /// <summary>
        /// The base back handling, which leaves the screen, only runs when no dialog or inner step
        /// took the press.
        /// </summary>
        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// This method is called when the user pressed the back button.
        /// This method returns true if the event was handled, and further processing should stop.
        /// </summary>
        public bool BackButtonPressed()
        {
            // An open delete dialog takes priority: it is closed with a false result, so nothing
            // is deleted.
            if (dlgDeleteConfirm != null)
            {
                dlgDeleteConfirm.Close(false);
                return true;
            }

            // From the categories step, back returns to the config list.
            if (step == TuningSteps.Categories)
            {
                CancelCategories();
                return true;
            }

            // From the values step, back discards the edit and returns to the categories.
            if (step == TuningSteps.Values)
            {
                CancelValues();
                return true;
            }

            // In the configs step nothing is handled here, so the caller goes on with the normal
            // back navigation.
            return false;
        }

        /// <summary>
        /// Reads the selected vehicle's config list; it is called again after a save or delete so
        /// the table sees the changed list.
        /// </summary>
        void LoadConfigs()
        {
            configs = CDContext.SelectedVehicle.TuningConfigs;
        }

        void LoadCategories()
        {
            categories = TuningHelper.GetCategories(CDContext.SelectedVehicle);
        }

        /// <summary>
        /// The parameter shadows the field, so the field is written through `this`.
        /// </summary>
        void ShowStep(TuningSteps step)
        {
            this.step = step;

            if (step == TuningSteps.Categories)
            {
                // A config that was never saved has nothing to delete, so the delete button is
                // hidden and disabled while creating one.
                btnDeleteConfig.Visible = btnDeleteConfig.Enabled = !isCreateConfigMode;
            }
        }

        /// <summary>
        /// Builds every panel once; later steps only move them and, for values, rebuild the values
        /// panel's children.
        /// </summary>
        void CreateContents()
        {
            CreatePhysicsVehiclePanel(53, null, false);
            CreateConfigsListPanel();
            CreateCategoriesListPanel();
            CreateValuesPanel();
        }

        void CreateConfigsListPanel()
        {
            var viewSize = CCDirector.SharedDirector.WinSize;
            // Sizes are percentages of the window; on 800×480 the list is 288×307.2, placed at x =
            // 800 − 288 − 24 = 488, y = 86.4.
            float panelWidth = viewSize.Width / 100 * 36;
            float panelHeight = viewSize.Height / 100 * 64;
            float panelY = viewSize.Height / 100 * 18;
            float panelX = viewSize.Width - panelWidth - viewSize.Width / 100 * 3;

            var buttonWidth = viewSize.Width / 100 * 40;
            var buttonHeight = viewSize.Height / 100 * 16;

            // The button is centred on 30 % of the window height; with 480 px, buttonHeight is
            // 76.8, so y = 144 − 38.4 = 105.6.
            var y = viewSize.Height / 100 * 30 - buttonHeight / 2;
            var x = viewSize.Width / 100 * 30;

            // This panel starts at (0, 0), on screen, because the configs step is shown first.
            CCNode pnl = new CCNode();
            pnl.ContentSize = viewSize;
            pnl.Position = new CCPoint(0, 0);

            btnNewConfig = CreateFixedSizeButton(UIHelper.CI("controls/std_button_green"), buttonWidth, buttonHeight, x, y, CDRes.tuning_newconfig);
            btnNewConfig.OnButtonTap += new CCButtonTapDelegate(btnNewConfig_OnButtonTap);
            pnl.AddChild(btnNewConfig);

            AddChild(pnl);
            confPanel = pnl;

            // The in move returns the panel to (0, 0); the out move below shifts it one window
            // width to the left.
            var d = new CCDelayTime(0.3f);
            var ma = new CCMoveTo(0.5f, new CCPoint(0, 0));
            var mae = new CCEaseElasticOut(ma);
            confPanelAnimIn = new CCSequence(d, mae);

            var da = new CCDelayTime(0.1f);
            var mo = new CCMoveTo(0.3f, new CCPoint(-viewSize.Width, 0));
            var moe = new CCEaseBackIn(mo);
            confPanelAnimOut = new CCSequence(da, moe);

            ////( panel )////////////////////////////////////////////////////////////////
            float btnWidth = panelWidth;
            float btnHeight = panelHeight;

            // The sprite is never added to the scene; it only serves as a measure for the cell
            // size of this table.
            CCSprite defTex = new CCSprite(UIHelper.CI("controls/list_item_bg01"));
            defTex.Scale = btnWidth / defTex.ContentSize.Width;
            confItemWidth = defTex.ContentSizeInPixels.Width;
            confItemHeight = defTex.ContentSizeInPixels.Height;

            //create list panel.
            confListPanel = new CCTableView(this, new CCSize(btnWidth, btnHeight));
            // Vertical scrolling with top-down fill, so the first config is shown at the top.
            confListPanel.Direction = CCScrollViewDirection.Vertical;
            confListPanel.Delegate = this;
            confListPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
            confListPanel.Position = new CCPoint(panelX, panelY);
            AddChild(confListPanel, -1);

            // Builds the visible cells now, which needs configs loaded.
            confListPanel.ReloadData();

            /////////////////////////////////////////////////////////////////////////////////
            d = new CCDelayTime(0.3f);
            // The list slides in to its on-screen spot and out one window width to the right, the
            // opposite side from the button panel.
            ma = new CCMoveTo(0.5f, new CCPoint(panelX, panelY));
            mae = new CCEaseElasticOut(ma);
            confListPanelAnimIn = new CCSequence(d, mae);

            da = new CCDelayTime(0.1f);
            mo = new CCMoveTo(0.3f, new CCPoint(panelX + viewSize.Width, panelY));
            moe = new CCEaseBackIn(mo);
            confListPanelAnimOut = new CCSequence(da, moe);
        }

        /// <summary>
        /// Same geometry as the config panels, but built off screen because the categories step is
        /// not shown first.
        /// </summary>
        void CreateCategoriesListPanel()
        {
            var viewSize = CCDirector.SharedDirector.WinSize;
            float panelWidth = viewSize.Width / 100 * 36;
            float panelHeight = viewSize.Height / 100 * 64;
            float panelY = viewSize.Height / 100 * 18;
            float panelX = viewSize.Width - panelWidth - viewSize.Width / 100 * 3;

            var buttonWidth = viewSize.Width / 100 * 40;
            var buttonHeight = viewSize.Height / 100 * 16;

            var y = viewSize.Height / 100 * 30 - buttonHeight / 2;
            var x = viewSize.Width / 100 * 35;

            CCNode pnl = new CCNode();
            pnl.ContentSize = viewSize;
            // Starts one window width to the left, where catPanelAnimIn moves it in from.
            pnl.Position = new CCPoint(-viewSize.Width, 0);

            btnTestConfig = CreateFixedSizeButton(UIHelper.CI("controls/std_button_green"), buttonWidth, buttonHeight, x, y, CDRes.tuning_testrun);
            btnTestConfig.OnButtonTap += new CCButtonTapDelegate(btnTestConfig_OnButtonTap);
            pnl.AddChild(btnTestConfig);

            // The delete button sits near the left edge, in the same row as the test button.
            x = viewSize.Width / 100 * 7;
            // Square button whose side equals the button row height.
            btnDeleteConfig = CreateSquareSizeButton(UIHelper.CI("controls/btn_delete"), buttonHeight, x, y);
            btnDeleteConfig.OnButtonTap += new CCButtonTapDelegate(btnDeleteConfig_OnButtonTap);
            pnl.AddChild(btnDeleteConfig);

            AddChild(pnl);
            catPanel = pnl;

            var d = new CCDelayTime(0.3f);
            var ma = new CCMoveTo(0.5f, new CCPoint(0, 0));
            var mae = new CCEaseElasticOut(ma);
            catPanelAnimIn = new CCSequence(d, mae);

            var da = new CCDelayTime(0.1f);
            var mo = new CCMoveTo(0.3f, new CCPoint(-viewSize.Width, 0));
            var moe = new CCEaseBackIn(mo);
            catPanelAnimOut = new CCSequence(da, moe);

            ////( panel )////////////////////////////////////////////////////////////////
            float btnWidth = panelWidth;
            float btnHeight = panelHeight;

            CCSprite defTex = new CCSprite(UIHelper.CI("controls/list_item_bg01"));
            defTex.Scale = btnWidth / defTex.ContentSize.Width;
            catItemWidth = defTex.ContentSizeInPixels.Width;
            catItemHeight = defTex.ContentSizeInPixels.Height;

            //create list panel.
            catListPanel = new CCTableView(this, new CCSize(btnWidth, btnHeight));
            catListPanel.Direction = CCScrollViewDirection.Vertical;
            catListPanel.Delegate = this;
            catListPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
            // Starts one window width to the right, where catListPanelAnimIn moves it in from.
            catListPanel.Position = new CCPoint(panelX + viewSize.Width, panelY);
            AddChild(catListPanel, -1);

            catListPanel.ReloadData();

            /////////////////////////////////////////////////////////////////////////////////
            d = new CCDelayTime(0.3f);
            ma = new CCMoveTo(0.5f, new CCPoint(panelX, panelY));
            mae = new CCEaseElasticOut(ma);
            catListPanelAnimIn = new CCSequence(d, mae);

            da = new CCDelayTime(0.1f);
            mo = new CCMoveTo(0.3f, new CCPoint(panelX + viewSize.Width, panelY));
            moe = new CCEaseBackIn(mo);
            catListPanelAnimOut = new CCSequence(da, moe);
        }

        /// <summary>
        /// Only the empty container is made here; its contents depend on the chosen category and
        /// are built by LoadCurrentValuesPanel.
        /// </summary>
        void CreateValuesPanel()
        {
            var viewSize = CCDirector.SharedDirector.WinSize;
            float panelWidth = viewSize.Width / 100 * 42;
            float panelHeight = viewSize.Height / 100 * 68;
            float panelY = viewSize.Height / 100 * 18;
            // The panel is anchored at its top-left, so its y is the top edge: 82 % of the window
            // height, leaving 18 % free at the top.
            float panelYrev = viewSize.Height - panelY;
            float panelX = viewSize.Width - panelWidth - viewSize.Width / 100 * 3;

            CCNode pnl = new CCNode();
            pnl.ContentSize = new CCSize(panelWidth, panelHeight);
            // Starts one window width to the right, off screen, until a category is chosen.
            pnl.Position = new CCPoint(panelX + viewSize.Width, panelYrev);
            pnl.AnchorPoint = new CCPoint(0, 1);
            AddChild(pnl);
            valuesPanel = pnl;

            var d = new CCDelayTime(0.3f);
            var ma = new CCMoveTo(0.5f, new CCPoint(panelX, panelYrev));
            var mae = new CCEaseElasticOut(ma);
            valuesPanelAnimIn = new CCSequence(d, mae);

            var da = new CCDelayTime(0.1f);
            var mo = new CCMoveTo(0.3f, new CCPoint(panelX + viewSize.Width, panelYrev));
            var moe = new CCEaseBackIn(mo);
            valuesPanelAnimOut = new CCSequence(da, moe);
        }

        /// <summary>
        /// Rebuilds all children of the values panel for selectedCategory; it runs on every
        /// category touch before the panel slides in.
        /// </summary>
        void LoadCurrentValuesPanel()
        {
            float w = valuesPanel.ContentSize.Width;
            float h = valuesPanel.ContentSize.Height;
            // Drops the controls of the previously edited category, so their tags can be reused by
            // the new rows.
            valuesPanel.RemoveAllChildrenWithCleanup(true);

            // Bottom row holds square cancel and confirm buttons of side btnHeight (25 % of the
            // panel height), centred at btnHeight / 2.
            float btnWidth = w / 100 * 18;
            float btnHeight = h / 100 * 25;
            float bty = btnHeight / 2;

            // The two buttons sit left and right of the centre, a gap of btnWidth (18 % of the
            // width) apart.
            float btx = w / 2 - btnWidth / 2 - btnHeight / 2;
            var btnCancel = CreateSquareSizeButton(UIHelper.CI("controls/btn_cancel"), btnHeight, btx, bty);
            btnCancel.OnButtonTap += new CCButtonTapDelegate(btnCancelValues_OnButtonTap);
            valuesPanel.AddChild(btnCancel);

            btx = w / 2 + btnWidth / 2 + btnHeight / 2;
            var btnConfirm = CreateSquareSizeButton(UIHelper.CI("controls/btn_confirm"), btnHeight, btx, bty);
            btnConfirm.OnButtonTap += new CCButtonTapDelegate(btnConfirmValues_OnButtonTap);
            valuesPanel.AddChild(btnConfirm);

            // These are the values the sliders edit; each row index equals the value's index in
            // this list.
            currentValues = TuningHelper.GetTuningValuesByCategory(selectedConfig, selectedCategory.Code);

            // Space above the button row holds eight rows with seven 1 % gaps and a 5 % spare
            // margin; each value takes two rows, label then slider.
            float remainingHeith = h - btnHeight;
            float itmMarginY = remainingHeith / 100 * 1;
            float heigthMargin = remainingHeith / 100 * 5;
            // Example with a 326.4 px panel: remaining 244.8, gap 2.448, spare 12.24, so each row
            // is (244.8 − 17.136 − 12.24) / 8 = 26.928 px.
            float itmHeight = (remainingHeith - itmMarginY * 7 - heigthMargin) / 8;

            // Rows are laid out downward from the top edge, each centred on y.
            float y = h - itmHeight / 2;

            // CreateLabelAndSlider moves y down two rows plus two gaps for every value.
            for (int i = 0; i <= currentValues.Count - 1; i++)
            {
                var v = currentValues[i];
                CreateLabelAndSlider(ref y, itmHeight, itmMarginY, w, i, v.Name, v.Value, v.MinValue, v.MaxValue);
            }
        }

        /// <summary>
        /// Adds one value's controls: a name label and a value label on one row, then minus button,
        /// slider and plus button on the next; y is moved past both rows.
        /// </summary>
        void CreateLabelAndSlider(ref float y, float itmHeight, float marginY, float width, int idx, string labelText, float value, float minValue, float maxValue)
        {
            // Text may be 1.2 times the row height; the scale below takes the smaller of the width
            // and height fit.
            float textHeight = itmHeight * 1.2f;

            // Six extra characters are measured with the name so the value label still fits on the
            // same row at the same scale.
            CCLabelBMFont sampleLbl = new CCLabelBMFont(labelText + "AAAAAA", "fonts/std-main-font-export.fnt");
            float scaleX = width / sampleLbl.ContentSize.Width;
            float scaleY = textHeight / sampleLbl.ContentSize.Height;

            CCLabelBMFont lbl = new CCLabelBMFont(labelText, "fonts/std-main-font-export.fnt");
            // The name is left-aligned at x = 0 and the value right-aligned at the panel width.
            lbl.Scale = Math.Min(scaleX, scaleY);
            lbl.AnchorPoint = new CCPoint(0, 0.5f);
            lbl.Position = new CCPoint(0, y);
            valuesPanel.AddChild(lbl);

            // The value label shares the name's scale so both read at one size.
            CCLabelBMFont ival = new CCLabelBMFont(GetFormattedValue((decimal)value), "fonts/std-main-font-export.fnt");
            ival.Scale = lbl.Scale;           
            ival.AnchorPoint = new CCPoint(1, 0.5f);
            ival.Position = new CCPoint(width, y);
            // Tags tie one row's controls together: slider 100 + idx, value label 200 + idx, minus
            // 300 + idx, plus 400 + idx.
            ival.Tag = 200 + idx;
            valuesPanel.AddChild(ival);

            // Moves down to the slider row.
            y -= itmHeight + marginY;

            // Buttons are square, no taller than a row and no wider than 14 % of the panel.
            float btnWidth = Math.Min(itmHeight, width / 100 * 14);
            float rulerMargin = width / 100 * 7;

            var btnM = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_zoom_out"), btnWidth, btnWidth / 2, y);
            btnM.OnButtonTap += new CCButtonTapDelegate(btnPlusMinus_OnButtonTap);
            btnM.Tag = 300 + idx;
            valuesPanel.AddChild(btnM);

            var btnP = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/btn_zoom_in"), btnWidth, width - btnWidth / 2, y);
            btnP.OnButtonTap += new CCButtonTapDelegate(btnPlusMinus_OnButtonTap);
            btnP.Tag = 400 + idx;
            valuesPanel.AddChild(btnP);

            // The slider gets what is left after both buttons and a 7 % margin on each side.
            float sliderWidth = width - btnWidth * 2 - rulerMargin * 2;
            CCControlSlider slider = new CCControlSlider(
                UIHelper.CI("controls/value_slider_track"),
                UIHelper.CI("controls/value_slider_prg"),
                UIHelper.CI("controls/value_slider_thumb"));
            slider.AnchorPoint = new CCPoint(0.5f, 0.5f);
            slider.Position = new CCPoint(width / 2, y);
            slider.ScaleY = itmHeight / slider.ContentSize.Height;
            slider.ScaleX = sliderWidth / slider.ContentSize.Width;

            // Limits come from the tuning value; the slider keeps its value within them.
            slider.MinimumValue = minValue;
            slider.MaximumValue = maxValue;
            slider.Value = value;

            // The handler is attached after the initial value is set, so setting up the row
            // reports no change.
            slider.AddTargetWithActionForControlEvents(this, this.ValueSliderValueChanged, CCControlEvent.ValueChanged);
            // ValueSliderValueChanged derives both the value index and the label tag from this
            // tag.
            slider.Tag = 100 + idx;
            valuesPanel.AddChild(slider);

            // Moves past the slider row so the next value starts below it.
            y -= itmHeight + marginY;
        }

        /// <summary>
        /// Handles both plus and minus buttons; the tag says which one and which row.
        /// </summary>
        void btnPlusMinus_OnButtonTap(object sender)
        {
            try
            {
                int idx = 0;
                bool plus = false;
                CCNode btn = (CCNode)sender;

                // Plus tags start at 400 and minus at 300, so a tag of 400 or more is a plus
                // button.
                if (btn.Tag >= 400)
                {
                    idx = btn.Tag - 400;
                    plus = true;
                }
                else
                {
                    idx = btn.Tag - 300;
                    plus = false;
                }

                if (idx >= 0)
                {
                    // Turns the row index into the slider tag, 100 + idx.
                    idx += 100; //sloder index.

                    var slider = valuesPanel.GetChildByTag(idx);
                    if (slider != null)
                    {
                        CCControlSlider slid = (CCControlSlider)slider;
                        // Only the slider's value changes here; the label and the tuning value are
                        // updated by the value-changed handling.
                        slid.Value = slid.Value + (plus ? 1 : -1) * 0.21f;
                    }
                }                
            }
            catch { }
        }

        /// <summary>
        /// Snaps the slider value, stores it in currentValues and pushes it to the vehicle preview;
        /// nothing is saved until confirm.
        /// </summary>
        public void ValueSliderValueChanged(object sender, CCControlEvent controlEvent)
        {
            try
            {
                // Ignores changes outside the values step, such as while the panel is sliding out.
                if (step != TuningSteps.Values)
                    return;

                CCControlSlider slider = (CCControlSlider)sender;

                // Slider tag 100 + idx maps to label tag 200 + idx and to index idx of
                // currentValues.
                int labelTag = slider.Tag + 100;
                int idx = slider.Tag - 100;
                decimal val = (decimal)slider.Value;
                // Decimal rounding to one place uses banker's rounding, so 3.45 becomes 3.4 and
                // 3.55 becomes 3.6.
                val = Math.Round(val,1);
                // Drops the remainder so the value becomes a multiple of 0.2 toward zero: 3.5 %
                // 0.2 = 0.1 gives 3.4, and −1.3 % 0.2 = −0.1 gives −1.2.
                if (val % 0.2M != 0){ val -= val % 0.2M; }

                // The list entry itself is changed, which is what confirm later writes into the
                // config.
                TuningValue tuningValue = currentValues[idx];
                tuningValue.Value = (float)val;
                vehicle.UpdateTuningValue(tuningValue);

                CCLabelBMFont vlabel = (CCLabelBMFont)valuesPanel.GetChildByTag(labelTag);
                if (vlabel != null)
                {
                    vlabel.Text = GetFormattedValue(val);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Formats a value as a signed percentage with at most one decimal.
        /// </summary>
        string GetFormattedValue(decimal value)
        {
            // Only positive values get a "+", negatives keep their own "−": 3.4 gives "+3.4%", 2.0
            // gives "+2%", 0 gives "0%".
            return (value > 0 ? "+" : "") + value.ToString("0.#") + "%";
        }

        /// <summary>
        /// Highlight, recycle, scroll and zoom callbacks are needed by the delegate interfaces and
        /// do nothing here.
        /// </summary>
        public void TableCellHighlight(CCTableView table, CCTableViewCell cell)
        {
        }

        public void TableCellUnhighlight(CCTableView table, CCTableViewCell cell)
        {
        }

        public void TableCellWillRecycle(CCTableView table, CCTableViewCell cell)
        {
        }

        /** @brief The view is scrolled.
          @param view A scrollview object that is scrolled.
          */
        public void ScrollViewDidScroll(CCScrollView view)
        {

        }
        /** @brief The view is zoomed.
        @param view A scrollview object that is zoomed.
        */
        public void ScrollViewDidZoom(CCScrollView view)
        {

        }

        /** 
        cell size for a given index
        @param idx the index of a cell to get a size
        @return size of a cell at given index
        */
        public CCSize TableCellSizeForIndex(CCTableView table, int idx)
        {
            // All cells of a table share one size; both pairs come from the same sprite at the
            // same panel width, so they hold the same values.
            if (table == confListPanel)
            {
                return new CCSize(confItemWidth, confItemHeight);
            }
            else if (table == catListPanel)
            {
                return new CCSize(catItemWidth, catItemHeight);
            }
            else
            {
                return CCSize.Zero;
            }
        }

        /// <summary>
        /// Builds or reuses a cell for row idx of either table; other tables get whatever
        /// DequeueCell returned.
        /// </summary>
        public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
        {
            // A recycled cell already holds the background and a label tagged 200, so only its tag
            // and text need changing.
            CCTableViewCell cell = table.DequeueCell();

            if (table == confListPanel)
            {
                TuningConfiguration itm = configs[idx];

                if (cell == null)
                {
                    cell = new CCTableViewCell();

                    // The cell tag stores the row index, which TableCellTouched reads to find the
                    // chosen item.
                    cell.Tag = idx;

                    CCNode itemContent = new CCNode();
                    itemContent.Position = new CCPoint(confItemWidth / 2, confItemHeight / 2);

                    CCSprite defTex = new CCSprite(UIHelper.CI("controls/list_item_bg01"));
                    defTex.Scale = confItemWidth / defTex.ContentSize.Width;
                    itemContent.AddChild(defTex);

                    // Measured once with a fixed sample, so all config labels share one scale.
                    if (configTextSize.Width == 0)
                    {
                        configTextSize = GetConfigTextSize();
                    }

                    CCLabelBMFont lbl = new CCLabelBMFont(itm.Name, "fonts/std-main-font-export.fnt");

                    // Config text fits 90 % of the width and 85 % of the height of a 15-character
                    // sample, the same length that new names are cut to.
                    float yh = confItemHeight / 100 * 85;
                    float xw = confItemWidth / 100 * 90;
                    float xScale = xw / configTextSize.Width;
                    float yScale = yh / configTextSize.Height;


                    lbl.Scale = Math.Min(xScale, yScale);
                    lbl.Tag = 200;
                    itemContent.AddChild(lbl);

                    cell.AddChild(itemContent);
                }
                else
                {
                    // Reused cells keep the label scale from when they were built; only the index
                    // and text change.
                    cell.Tag = idx;

                    // The content node is the cell's only child, so index 0 is always it.
                    CCNode itemContent = cell.Children[0];
                    CCLabelBMFont lbl = (CCLabelBMFont)itemContent.GetChildByTag(200);
                    lbl.Text = itm.Name;
                }
            }
            else if (table == catListPanel)
            {
                ItemCategory itm = categories[idx];

                if (cell == null)
                {
                    cell = new CCTableViewCell();

                    cell.Tag = idx;

                    CCNode itemContent = new CCNode();
                    // Category cells use the config item size, which equals the category item
                    // size.
                    itemContent.Position = new CCPoint(confItemWidth / 2, confItemHeight / 2);

                    CCSprite defTex = new CCSprite(UIHelper.CI("controls/list_item_bg01"));
                    defTex.Scale = confItemWidth / defTex.ContentSize.Width;
                    itemContent.AddChild(defTex);

                    // Measured once, from the longest category name.
                    if (categoryTextSize.Width == 0)
                    {
                        categoryTextSize = GetCategoryTextSize();
                    }

                    CCLabelBMFont lbl = new CCLabelBMFont(itm.Name, "fonts/std-main-font-export.fnt");

                    // Category text fits within 70 % of the cell width and height.
                    float yh = confItemHeight / 100 * 70;
                    float xw = confItemWidth / 100 * 70;
                    float xScale = xw / categoryTextSize.Width;
                    float yScale = yh / categoryTextSize.Height;


                    lbl.Scale = Math.Min(xScale, yScale);
                    lbl.Tag = 200;
                    itemContent.AddChild(lbl);

                    cell.AddChild(itemContent);
                }
                else
                {
                    cell.Tag = idx;

                    CCNode itemContent = cell.Children[0];
                    CCLabelBMFont lbl = (CCLabelBMFont)itemContent.GetChildByTag(200);
                    lbl.Text = itm.Name;
                }
            }

            // The table adds and positions the cell, so the same instance may come back later
            // through DequeueCell.
            return cell;
        }

        /// <summary>
        /// Moves forward one step from a touched row: a config row opens its categories, a category
        /// row opens its values.
        /// </summary>
        public void TableCellTouched(CCTableView table, CCTableViewCell cell)
        {
            try
            {
                // Touches while the layer is in transition are ignored.
                if (IsInTransition)
                    return;

                if (table == confListPanel)
                {
                    // Step checks make touches on a list that is sliding away do nothing.
                    if (step == TuningSteps.Configs)
                    {
                        int idx = cell.Tag;

                        // The chosen config is fetched through TuningHelper and applied to the
                        // vehicle preview right away.
                        selectedConfig = TuningHelper.GetTuningConfig(configs[idx]);
                        isCreateConfigMode = false;

                        vehicle.SetTuningConfig(selectedConfig);
                        // Category cells are refreshed before the category list slides in.
                        catListPanel.ReloadData();

                        confListPanel.RunAction(confListPanelAnimOut);                       
                        confPanel.RunAction(confPanelAnimOut);
                        catListPanel.RunAction(catListPanelAnimIn);
                        catPanel.RunAction(catPanelAnimIn);
                        ShowStep(TuningSteps.Categories);
                    }
                }
                else if (table == catListPanel)
                {
                    // The values panel is rebuilt for this category before it slides in.
                    if (step == TuningSteps.Categories)
                    {
                        int idx = cell.Tag;

                        selectedCategory = categories[idx];

                        LoadCurrentValuesPanel();

                        catListPanel.RunAction(catListPanelAnimOut);
                        catPanel.RunAction(catPanelAnimOut);
                        valuesPanel.RunAction(valuesPanelAnimIn);
                        ShowStep(TuningSteps.Values);
                    }
                }               
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Measures a 15-character sample, matching the limit applied to new config names.
        /// </summary>
        CCSize GetConfigTextSize()
        {
            string lstr = "AAAAAAAAAAAAAAA";
            CCLabelBMFont lbl = new CCLabelBMFont(lstr, "fonts/std-main-font-export.fnt");
            return lbl.ContentSize;
        }

        /// <summary>
        /// Measures the longest category name by character count; null names are skipped, and an
        /// empty list measures an empty label.
        /// </summary>
        CCSize GetCategoryTextSize()
        {
            string lstr = "";
            foreach (var itm in categories)
            {
                if (itm.Name != null && itm.Name.Length > lstr.Length)
                {
                    lstr = itm.Name;
                }
            }
            CCLabelBMFont lbl = new CCLabelBMFont(lstr, "fonts/std-main-font-export.fnt");
            return lbl.ContentSize;
        }

        /// <summary>
        /// Row count follows the list of the asking table; any other table gets zero rows.
        /// </summary>
        public int NumberOfCellsInTableView(CCTableView table)
        {
            if (table == confListPanel)
            {
                return configs.Count;
            }
            else if (table == catListPanel)
            {
                return categories.Count;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Opens the system keyboard to name a new config; the rest happens in
        /// ConfigNameInputComplete.
        /// </summary>
        void btnNewConfig_OnButtonTap(object sender)
        {
            try
            {
                // Only the configs step may start this, and only when no input box is already
                // open.
                if (step != TuningSteps.Configs || isShwoingInputBox)
                    return;
                        
                // Music is paused while the keyboard is up; ConfigNameInputComplete resumes it in
                // its finally block.
                MusicPause();
                string defConfigName = TuningHelper.GetTuningDefaultName();
                // The helper's default name fills the box; the call returns at once and the
                // callback runs when the box closes.
                Guide.BeginShowKeyboardInput(Microsoft.Xna.Framework.PlayerIndex.One, CDRes.tuning_newconfig_input, "", defConfigName, ConfigNameInputComplete, null);
                isShwoingInputBox = true;
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Keyboard callback: a non-blank name creates an unsaved config and moves on to its
        /// categories; blank or cancelled input leaves the screen unchanged.
        /// </summary>
        protected void ConfigNameInputComplete(IAsyncResult r)
        {
            try
            {
                // The result may be null when the input is cancelled, which the blank check below
                // covers.
                string configName = Guide.EndShowKeyboardInput(r);
                if (!string.IsNullOrWhiteSpace(configName))
                {
                    // The name is passed through MPHelper and then cut to 15 characters, the width
                    // config cells are sized for.
                    configName = MPHelper.GetSafeValue(configName);
                    if (configName.Length > 15)
                    {
                        configName = configName.Substring(0, 15);
                    }

                    // A null argument gives a new config, which is applied to the vehicle but not
                    // saved until values are confirmed.
                    selectedConfig = TuningHelper.GetTuningConfig(null);
                    selectedConfig.Name = configName;
                    // Set before ShowStep so the delete button is hidden for this unsaved config.
                    isCreateConfigMode = true;

                    vehicle.SetTuningConfig(selectedConfig);

                    confListPanel.RunAction(confListPanelAnimOut);
                    confPanel.RunAction(confPanelAnimOut);
                    catListPanel.RunAction(catListPanelAnimIn);
                    catPanel.RunAction(catPanelAnimIn);
                    ShowStep(TuningSteps.Categories);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
            finally
            {
                // Runs after both success and error, so the new-config button works again and the
                // music paired with MusicPause resumes.
                isShwoingInputBox = false;
                MusicResume();
            }
        }

        /// <summary>
        /// Starts a test drive with the selected config on the selected vehicle, only from the
        /// categories step.
        /// </summary>
        void btnTestConfig_OnButtonTap(object sender)
        {
            try
            {
                if (step != TuningSteps.Categories)
                    return;

                // The test challenge must be set before PrepareNewGame, which then receives the
                // vehicle and config.
                CDGameContext.SetCurrentChallenge(SinglePlayerHelper.GetTuningTestChallenge());
                CDGameContext.PrepareNewGame(CDContext.SelectedVehicle, selectedConfig);

                GameScene scene = new GameScene();
                NavigateTo(scene, true);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Opens a confirm dialog; deletion happens only in its close handler when the result is
        /// true.
        /// </summary>
        void btnDeleteConfig_OnButtonTap(object sender)
        {
            try
            {
                // Storing the dialog lets the back button close it.
                dlgDeleteConfirm = new ConfirmDialog(CDRes.tuning_confirm_delete);
                dlgDeleteConfirm.InitDialog(60, 50);
                // Subscribed before the dialog is added, so a close always reaches the handler.
                dlgDeleteConfirm.DialogClosed += new Action<bool>(dlgDeleteConfirm_DialogClosed);
                AddChild(dlgDeleteConfirm);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// On a true result, deletes the selected config and returns to the config list; a false
        /// result stays in the categories step.
        /// </summary>
        void dlgDeleteConfirm_DialogClosed(bool result)
        {
            try
            {
                // After deleting, the list is reloaded and refreshed and the preview drops the
                // config, so no deleted data stays on screen.
                if (result)
                {
                    TuningHelper.DeleteConfig(selectedConfig);
                    LoadConfigs();
                    confListPanel.ReloadData();

                    vehicle.SetTuningConfig(null);

                    confListPanel.RunAction(confListPanelAnimIn);
                    confPanel.RunAction(confPanelAnimIn);
                    catListPanel.RunAction(catListPanelAnimOut);
                    catPanel.RunAction(catPanelAnimOut);
                    ShowStep(TuningSteps.Configs);
                }
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
            finally
            {
                // Cleared in every case so the back button no longer routes to a closed dialog.
                dlgDeleteConfirm = null;
            }
        }

        /// <summary>
        /// Writes the slider values into selectedConfig, saves it, reapplies it to the vehicle and
        /// returns to the categories.
        /// </summary>
        void btnConfirmValues_OnButtonTap(object sender)
        {
            try
            {
                if (step != TuningSteps.Values)
                    return;

                // Values are written before saving so the save includes this category's edits.
                TuningHelper.SetTuningValues(selectedConfig, currentValues);
                TuningHelper.SaveConfig(selectedConfig);
                vehicle.SetTuningConfig(selectedConfig);

                // A new config is in the stored list only after its first save, so the table is
                // reloaded then.
                if (isCreateConfigMode)
                {
                    // Saved now, so it can be deleted and is no longer new.
                    isCreateConfigMode = false;
                    LoadConfigs();
                    confListPanel.ReloadData();
                }

                // ShowStep below now sees isCreateConfigMode false and shows the delete button.
                catListPanel.RunAction(catListPanelAnimIn);
                catPanel.RunAction(catPanelAnimIn);
                valuesPanel.RunAction(valuesPanelAnimOut);
                ShowStep(TuningSteps.Categories);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// The cancel button and the back button share the same cancel path.
        /// </summary>
        void btnCancelValues_OnButtonTap(object sender)
        {
            CancelValues();
        }

        /// <summary>
        /// Leaves the values step without writing or saving anything; the vehicle just gets
        /// selectedConfig again in place of the slider edits.
        /// </summary>
        void CancelValues()
        {
            try
            {
                if (step != TuningSteps.Values)
                    return;

                // Slider changes were pushed to the vehicle one value at a time, so the whole
                // config is applied again here.
                vehicle.SetTuningConfig(selectedConfig);

                catListPanel.RunAction(catListPanelAnimIn);
                catPanel.RunAction(catPanelAnimIn);
                valuesPanel.RunAction(valuesPanelAnimOut);
                ShowStep(TuningSteps.Categories);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Returns to the config list and clears the preview config; nothing is saved on this path.
        /// </summary>
        void CancelCategories()
        {
            try
            {
                if (step != TuningSteps.Categories)
                    return;

                // The preview drops the config so the vehicle shows no tuning while configs are
                // listed.
                vehicle.SetTuningConfig(null);

                catListPanel.RunAction(catListPanelAnimOut);
                catPanel.RunAction(catPanelAnimOut);
                confListPanel.RunAction(confListPanelAnimIn);
                confPanel.RunAction(confPanelAnimIn);
                ShowStep(TuningSteps.Configs);
            }
            catch (Exception ex)
            {
                CDHelper.HandleCommonError(ex, this);
            }
        }
    }
}
