/*
 * Turns the server's reply to an open-challenges request into a ListOpenChallengesResult.
 * ParseResult first lets CommonParser check the HTTP outcome and the generic reply codes. It then
 * splits the body into "|"-separated records and hands each one to ParseOpenChallenge, which
 * appends one OnlineChallenge per well-formed record to result.Challenges.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Engine;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
	public class ListOpenChallengesParser
	{
		public static ListOpenChallengesResult ParseResult(DownloadStringCompletedEventArgs e)
		{
			var result = new ListOpenChallengesResult();
			var content = CommonParser.ParseHttpResult(e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);
			//no error
			if (!result.IsCancelled && !result.HasError)
			{
				CommonParser.ParseResult(content, result);
				//no error
				if (!result.HasError) 
				{
					// IsOk is set before any record is read, so a reply whose records are all
					// malformed still counts as success with an empty list.
					result.IsOk = true;
					//no open challenge
					if (content != "5") {
						// RemoveEmptyEntries drops blanks left by doubled or trailing separators,
						// e.g. "a||b|" gives two records.
						var challengesEnum = content.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
						for (int i = 0; i < challengesEnum.Length; i++) {
							if (result.HasError) break;
							ParseOpenChallenge (challengesEnum [i], result);
						}
					}
				}
			}
			return result;
		}

		private static void ParseOpenChallenge(string content, ListOpenChallengesResult result)
		{
			var attributes = content.Split(new string[] { "#" }, StringSplitOptions.None);
			// A record with fewer than nine "#" fields is skipped without raising an error, and
			// fields past the ninth are ignored.
			if (attributes.Length >= 9) {
				//parse attributes
				int c = 0;
				var challenge = new OnlineChallenge ();
				challenge.ChallengeId = attributes [c++];
				challenge.RaceType = attributes [c++];
				challenge.Stage = LevelHelper.GetStageByCode (attributes [c++]);
				challenge.ChallengePriceType = attributes [c++];
				challenge.GoldPrice = MPHelper.ConvertServerToInt(attributes[c++]);
				challenge.GoldWinner = MPHelper.ConvertServerToInt(attributes[c++]);
				challenge.PointsPrice = MPHelper.ConvertServerToInt(attributes[c++]);
				challenge.PointsWinner = MPHelper.ConvertServerToInt(attributes[c++]);
				var limitTimeInt = MPHelper.ConvertServerToInt(attributes[c++]);
				// The limit arrives as whole seconds, e.g. 90 becomes 1 minute 30 seconds.
				challenge.LimitTimeElapsed = new TimeSpan(0, 0, limitTimeInt);
				result.Challenges.Add (challenge);
			}
		}
	}
}
