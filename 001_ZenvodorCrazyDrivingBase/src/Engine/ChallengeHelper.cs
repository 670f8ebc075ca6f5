/*
 * Maps challenge and race type codes to UI choices: which icon to show, whether the elapsed timer
 * or target appears, and how to format the time left before a challenge expires.
 */
using System;

using Microsoft.Xna.Framework;
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Engine
{
	public class ChallengeHelper
	{
		public static string GetOnlineChallengeTypeIcon(string challengeType)
		{
			switch (challengeType)
			{
			case "sp":
				return "challenge_speed";
			case "ac":
				return "challenge_acrobatic";
			}

			// Any code other than "sp" or "ac", including null, gets no icon.
			return null;
		}

		/// <summary>
		/// Shows only the largest non-zero unit and the ones below it. For 1 day, 2 hours and 5
		/// minutes, the text is "1", the day suffix, " 2", the hour suffix, " 5" and the minute
		/// suffix. Less than a minute, or a negative span, gives an empty string.
		/// </summary>
		public static string FormatTimeToExpire(TimeSpan timeSpan)
		{
			string txt = "";

			if (timeSpan.Days > 0)
			{
				txt = timeSpan.Days + CDRes.std_time_day1 + " " + timeSpan.Hours + CDRes.std_time_hour1 + " " + timeSpan.Minutes + CDRes.std_time_min1;
			}
			else if (timeSpan.Hours > 0)
			{
				txt = timeSpan.Hours + CDRes.std_time_hour1 + " " + timeSpan.Minutes + CDRes.std_time_min1;
			}
			else if (timeSpan.Minutes > 0)
			{
				txt = timeSpan.Minutes + CDRes.std_time_min1;
			}

			return txt;
		}

		public static bool IsElapsedTimerShown(BaseChallenge challenge)
		{
			// Tuning tests show the timer regardless of race type.
			if (challenge.IsTuningTest)
			{
				return true;
			}

			switch (challenge.RaceType)
			{
			case "sp":
				return true;
			}

			return false;
		}

		public static bool IsTargetShown(BaseChallenge challenge)
		{
			switch (challenge.RaceType)
			{
			case "s-ac":
				return true;
			}

			return false;
		}
	}
}
