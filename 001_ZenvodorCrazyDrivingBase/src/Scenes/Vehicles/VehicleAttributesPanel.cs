/*
 * Builds a display-only panel of five labelled sliders that place one vehicle's upgraded stats
 * within the range covered by every vehicle at its best upgrades. CreateContents runs in the
 * constructor and again from SetVehicle. For each attribute index, GetAttribute scans all
 * best-upgraded vehicles for the lowest base value and the highest upgraded value. GetValueByIdx
 * maps the index to a stat, and CreateLabelAndSlider stacks a label row and a slider row downward,
 * moving a shared y position passed by reference.
 */
using System;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Domain;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Cocos2d;

namespace Zenvodor.CrazyDrivingBase.Scenes.Vehicles
{
	public class VehicleAttributesPanel : CCNode
	{
		/// <summary>
		/// Marks MinValue and MaxValue as not yet set in GetAttribute, so the first vehicle scanned
		/// always sets both bounds.
		/// </summary>
		private const float MIN_VALUE = -999f;

		class Attribute
		{
			public string Name;
			public float Value;
			public float MinValue;
			public float MaxValue;

			public Attribute ()
			{
				Name = "";
				Value = 0;
				MinValue = MIN_VALUE;
				MaxValue = MIN_VALUE;
			}

		}

		private Vehicle vehicle;

		public VehicleAttributesPanel (Vehicle vehicle, float width, float height)
		{
			this.vehicle = vehicle;
			ContentSize = new CCSize(width, height);
			CreateContents ();
		}

		public void SetVehicle (Vehicle vehicle)
		{
			this.vehicle = vehicle;
			// Removes the previous vehicle's labels and sliders so they do not stay under the new
			// ones.
			RemoveAllChildrenWithCleanup (true);
			CreateContents ();
		}

		private void CreateContents ()
		{
			// With no vehicle the panel is left empty.
			if (vehicle != null) {
				var attributeNames = new string[] { 
					CDRes.upgrades_bonus_max_speed, 
					CDRes.upgrades_bonus_acceleration, 
					CDRes.upgrades_bonus_air_torque, 
					CDRes.upgrades_bonus_nos, 
					CDRes.upgrades_bonus_wheel_friction
				};

				var allStats = new List<GameVehicleStats>();
				var vehiclesWithBestUpgrades = VehicleHelper.GetAllVehiclesWithBestUpgrades ();
				foreach (var vwu in vehiclesWithBestUpgrades) {
					allStats.Add (VehicleHelper.GetUpgradedVehicleStats (vwu));
				}

				var stats = VehicleHelper.GetUpgradedVehicleStats (vehicle);

				float width = ContentSize.Width;
				// The margin is 1% of the height. Each attribute takes two rows (label and
				// slider), so five attributes give 10 rows and 9 margins. For a height of 200 the
				// margin is 2, a row is (200 - 18) / 10 = 18.2 high, and the first row is centred
				// at 190.9.
				float marginY =  ContentSize.Height / 100 * 1;
				float itmHeight = (ContentSize.Height - marginY * (attributeNames.Length*2 -1)) / (attributeNames.Length*2);
				float posY = ContentSize.Height - (itmHeight / 2);

				// The order of attributeNames must match the cases 0–4 in GetValueByIdx, or labels
				// and values will not line up.
				for (int i = 0; i < attributeNames.Length; i++) {
					var attr = GetAttribute (allStats, i);
					attr.Value = GetValueByIdx (stats, i, false);
					attr.Name = attributeNames [i];
					CreateLabelAndSlider (ref posY, itmHeight, marginY, width, i, attr);
				}
			}
		}

		private void CreateLabelAndSlider (ref float y, float itmHeight, float marginY, float width, int idx, Attribute attribute)
		{
			float labelHeight = itmHeight * 1.2f;
			// The scale comes from a fixed sample string, not from the label text, so every label
			// gets the same scale whatever its length. The label box is 1.2 times the row height.
			var sampleLabel = new CCLabelBMFont ("AAAAAAaaaaaAAAAA", "fonts/std-main-font-export.fnt");
			float sWidth = width / sampleLabel.ContentSize.Width;
			float sHeight = labelHeight / sampleLabel.ContentSize.Height;

			var label = new CCLabelBMFont (attribute.Name, "fonts/std-main-font-export.fnt");
			label.Scale = Math.Min (sWidth, sHeight);
			label.AnchorPoint = new CCPoint (0, 0.5f);
			label.Position = new CCPoint (0, y);
			AddChild (label);

			// Steps down one row so the slider sits under its label; the step at the end moves on
			// to the next attribute's label row.
			y -= (itmHeight + marginY);

			// slider
			var s = new CCControlSlider (
				        UIHelper.CI ("controls/value_slider_track"),
				        UIHelper.CI ("controls/value_slider_prg"),
				        UIHelper.CI ("controls/value_slider_invisible")
			        );
			s.AnchorPoint = new CCPoint (0.5f, 0.5f);
			s.Position = new CCPoint (width / 2, y);
			s.ScaleY = itmHeight / s.ContentSize.Height;
			s.ScaleX = width / s.ContentSize.Width;
			s.MinimumValue = attribute.MinValue;
			s.MaximumValue = attribute.MaxValue;
			s.Value = attribute.Value;
			// Disabled, so the slider only shows the value and cannot be dragged.
			s.Enabled = false;
			AddChild (s);

			y -= (itmHeight + marginY);
		}

		private Attribute GetAttribute (List<GameVehicleStats> allStats, int attrIdx)
		{
			var attr = new Attribute ();
			foreach (var stat in allStats) {
				var upgradedValue = GetValueByIdx (stat, attrIdx, false);
				var baseValue = GetValueByIdx (stat, attrIdx, true);
				// Each bound uses a different stat: the minimum uses base values and the maximum
				// uses upgraded values.
				if (attr.MinValue == MIN_VALUE || baseValue < attr.MinValue) {
					attr.MinValue = baseValue;
				}
				if (attr.MaxValue == MIN_VALUE || upgradedValue > attr.MaxValue) {
					attr.MaxValue = upgradedValue;
				}
			}
			// Lowers the minimum by 10% of the range. With min 100 and max 200 it becomes 90, so a
			// value at the lowest base fills about 9% of the bar instead of none. If allStats is
			// empty, both bounds stay at MIN_VALUE.
			attr.MinValue -= ((attr.MaxValue - attr.MinValue) / 100) * 10;

			return attr;
		}

		private float GetValueByIdx (GameVehicleStats stats, int attrIdx, bool isBaseValue)
		{
			switch (attrIdx) {
			case 0:
				return isBaseValue ? stats.BaseMaxSpeed : stats.CurrentMaxSpeed;
			case 1:
				return isBaseValue ? stats.BaseFrontTorque : stats.CurrentFrontTorque;
			case 2:
				return isBaseValue ? stats.BaseAirTorque : stats.CurrentAirTorque;
			case 3:
				return isBaseValue ? stats.BaseMaxNos : stats.CurrentMaxNos;
			case 4:
				return isBaseValue ? stats.BaseWheelFriction : stats.CurrentWheelFriction;
			}
			// Any index outside 0–4 yields 0.
			return 0;
		}
	}
}
