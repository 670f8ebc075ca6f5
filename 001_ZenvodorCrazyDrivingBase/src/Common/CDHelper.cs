using System;
using Cocos2D;
using Zenvodor.Common.Services.Logging;
using Zenvodor.CrazyDrivingBase.Res.Strings;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Common
{
	/// <summary>
	/// Error handling and the formats of numbers, prices and times shown on screen.
	/// </summary>
	public static class CDHelper
	{
		#region Errors

		/// <summary>
		/// Logs the error and, when asked, tells the player on the screen that holds the node.
		/// </summary>
		public static void HandleCommonError(this Exception ex, CCNode source, bool showMessage = true)
		{
			LogHelper.LogException(ex);

			if (showMessage)
			{
				var node = source;
				while (node != null && !(node is BaseSceneLayer))
				{
					node = node.Parent;
				}

				if (node != null)
				{
					((BaseSceneLayer)node).ShowToastMessage(CDRes.std_error_message);
				}
			}
		}

		#endregion

		#region Formats

		/// <summary>
		///   whole number with thousands separators, e.g. 12,500; zero gives "0"
		/// </summary>
		public static string FormatValue(this int value)
		{
			return value.ToString("#,##0");
		}

		/// <summary>
		///   a gold price, with the "$" sign unless it goes beside a coin picture
		/// </summary>
		public static string FormatCost(int gold, bool withPrefix = true)
		{
			return (withPrefix ? "$" : "") + FormatValue(gold);
		}

		/// <summary>
		///   minutes and seconds, e.g. 1:05, with fractionDigits digits of the seconds cut (not
		///   rounded), e.g. 1:05.4 for one digit
		/// </summary>
		public static string FormatTimespan(this TimeSpan time, int fractionDigits)
		{
			var text = (int)time.TotalMinutes + ":" + time.Seconds.ToString("00");
			if (fractionDigits > 0)
			{
				text += "." + time.Milliseconds.ToString("000").Substring(0, Math.Min(fractionDigits, 3));
			}

			return text;
		}

		public static string FormatString(string format, params object[] args)
		{
			return string.Format(format, args);
		}

		/// <summary>
		///   text for a multi-line label: "\n" typed in a resource becomes a line break
		/// </summary>
		public static string FormatForPanel(string text)
		{
			return text == null ? null : text.Replace("\\n", "\n").Replace("\r\n", "\n");
		}

		public static string FormatStageLength(int meters)
		{
			return FormatValue(meters) + " m";
		}

		#endregion

		#region Rounding

		/// <summary>
		///   rounds up to a multiple of step, e.g. 104 to 105 for step 5
		/// </summary>
		public static int RoundValueUp(int value, int step)
		{
			return (int)Math.Ceiling((double)value / step) * step;
		}

		/// <summary>
		///   rounds up to a multiple of step, e.g. 267.5 to 275 for step 25
		/// </summary>
		public static float RoundValueUp(float value, float step)
		{
			return (float)Math.Ceiling(value / step) * step;
		}

		#endregion
	}
}
