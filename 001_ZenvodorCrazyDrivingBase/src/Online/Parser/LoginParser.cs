/*
 * Reads the server's reply to a login and fills a LoginResult. ParseResult lets CommonParser vet
 * the HTTP outcome and the generic codes, rejects three single-value replies with localized
 * messages, then splits the body on "|". The first record always carries the player's own data,
 * and each later record is routed by its prefix tag to a helper that splits it on "#" and writes
 * into the shared result. A helper that sets HasError stops the loop before the next record.
 */
using System;
using System.Net;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Engine;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Online.Parser
{
	public class LoginParser
	{
		public static LoginResult ParseResult(DownloadStringCompletedEventArgs e)
		{
			var result = new LoginResult ();
			var content = CommonParser.ParseHttpResult (e, result, MPConsts.MAX_RESPONSE_SIZE_LEV1);
			//no error
			if (!result.IsCancelled && !result.HasError) {
				CommonParser.ParseResult (content, result);
				//no error
				if (!result.HasError) {
					//in maintenance
					if (content == "7") {
						result.HasError = true;
						result.ErrorMessage = CDRes.on_login_err_maintenance;
					} else if (content == "8") {
						result.HasError = true;
						result.ErrorMessage = CDRes.on_login_err_version_old;
					} else if (content == "6") {
						result.HasError = true;
						result.ErrorMessage = CDRes.online_err_server_error + Environment.NewLine +
							CDRes.online_err_tryagain;
					} else {
						//parse next params
						var allEnum = content.Split (new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
						// Because of RemoveEmptyEntries, an empty body or one made only of "|"
						// yields no records and is reported as unexpected data.
						if (allEnum.Length > 0) {
							//parse result content
							for (int i = 0; i < allEnum.Length; i++) {
								if (result.HasError) {
									break;
								}
								//login info
								if (i == 0) {
									// Position alone decides this: record 0 is parsed as login
									// info whatever it starts with, and it is the only place where
									// IsOk is set.
									ParseLoginInfo (allEnum[i], result);
								} else if (allEnum[i].StartsWith("OCH")) {
									ParseOpenChallenges (allEnum[i], result);
								} else if (allEnum[i].StartsWith("OTM")) {
									ParseOpenTournaments (allEnum[i], result);
								} else if (allEnum[i].StartsWith("CAM")) {
									ParseChangeAmounts (allEnum[i], result);
								} else if (allEnum[i].StartsWith("CHT")) {
									ParseChallengeTypes (allEnum[i], result);
								} else if (allEnum[i].StartsWith("IMSG")) {
									ParseInfoMessage(allEnum[i], result);
								} else if (allEnum[i].StartsWith("DTT")) {
									// Records whose prefix matches none of these tags are skipped
									// silently.
									ParseDataTransfer(allEnum[i], result);
								}
							}
						} else {
							result.HasError = true;
							result.ErrorMessage = CDRes.online_err_unexpected_data + Environment.NewLine +
								CDRes.online_err_tryagain;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Field 0 is the "CHT" tag, and the rest are read in triples of price type, price and
		/// winner amount. For example, "CHT#g#10#18#p#5#9" has seven fields, so i takes 1 and 4 and
		/// yields two types. A trailing incomplete triple is ignored because i must stay below
		/// Length - 2.
		/// </summary>
		private static void ParseChallengeTypes(string content, LoginResult result)
		{
			var attributes = content.Split (new string[] { "#" }, StringSplitOptions.None);
			if (attributes.Length >= 4) {
				for (int i = 1; i < attributes.Length - 2; i += 3) {
					var cType = new OnlineChallenge ();
					cType.ChallengePriceType = attributes [i];
					//gold
					if (cType.ChallengePriceType == "g") {
						cType.GoldPrice = MPHelper.ConvertServerToInt (attributes [i + 1]);
						cType.GoldWinner = MPHelper.ConvertServerToInt (attributes [i + 2]);
					} else { //points
						cType.PointsPrice = MPHelper.ConvertServerToInt (attributes [i + 1]);
						cType.PointsWinner = MPHelper.ConvertServerToInt (attributes [i + 2]);
					}
					result.ChallengeTypes.Add (cType);
				}
			}
		}

		/// <summary>
		/// Field 0 is the "CAM" tag, so six fields are needed for the five required values, and a
		/// seventh holds the player message. Each record adds an entry, so several CAM records
		/// accumulate.
		/// </summary>
		private static void ParseChangeAmounts(string content, LoginResult result)
		{
			var attributes = content.Split (new string[] { "#" }, StringSplitOptions.None);
			if (attributes.Length >= 6) 
			{
				int c = 1;
				var changeAmount = new OnlineChangeAmount ();
				changeAmount.ReasonCode = attributes [c++];
				changeAmount.RefEntityCode = attributes [c++];
				changeAmount.ChangeGoldAmount = MPHelper.ConvertServerToInt(attributes[c++]);
				changeAmount.ChangePointsAmount = MPHelper.ConvertServerToInt(attributes[c++]);
				changeAmount.IsFromRestore = MPHelper.ConvertServerToBool(attributes[c++]);
				//player message (optional)
				if (attributes.Length >= 7) {
					changeAmount.PlayerMessage = attributes [c++];
				}
				result.ChangeAmounts.Add (changeAmount);
			}
		}

		/// <summary>
		/// Field 0 is the "OCH" tag and eleven values follow, hence at least twelve fields; shorter
		/// records are dropped. Only one open challenge is kept, so a later OCH record replaces an
		/// earlier one.
		/// </summary>
		private static void ParseOpenChallenges(string content, LoginResult result)
		{
			var attributes = content.Split (new string[] { "#" }, StringSplitOptions.None);
			if (attributes.Length >= 12) {
				//parse attributes
				int c = 1;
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
				challenge.LimitTimeElapsed = new TimeSpan(0, 0, limitTimeInt);
				challenge.MyChallengePlayerId = attributes[c++];
				//expire time
				var expireTimeInt = MPHelper.ConvertServerToInt(attributes[c++]);
				challenge.TimeToExpire = new TimeSpan(0, 0, expireTimeInt);
				result.OpenChallenge = challenge;
			}
		}

		/// <summary>
		/// Field 0 is the "OTM" tag followed by thirteen values. As with challenges, a later record
		/// overwrites OpenTournament.
		/// </summary>
		private static void ParseOpenTournaments(string content, LoginResult result)
		{
			var attributes = content.Split (new string[] { "#" }, StringSplitOptions.None);
			if (attributes.Length >= 14) {
				//parse attributes
				int c = 1;
				var tour = new OnlineTournament ();
				tour.TournamentId = attributes [c++];
				tour.RaceType = attributes [c++];
				tour.Stage = LevelHelper.GetStageByCode (attributes [c++]);
				tour.AllowedVehicleClass = attributes [c++];
				tour.AllowedVehicleLevel = MPHelper.ConvertServerToInt (attributes [c++]);
				tour.TournamentPriceType = attributes [c++];
				tour.GoldPrice = MPHelper.ConvertServerToInt(attributes[c++]);
				tour.PointsPrice = MPHelper.ConvertServerToInt(attributes[c++]);
				var limitTimeInt = MPHelper.ConvertServerToInt(attributes[c++]);
				tour.LimitTimeElapsed = new TimeSpan(0, 0, limitTimeInt);
				tour.ExpireTime = MPHelper.ConvertServerToLocalDate(attributes [c++]);
				tour.MyTournamentPlayerId = attributes[c++];
				tour.HasResult = MPHelper.ConvertServerToBool (attributes [c++]);
				tour.Result = MPHelper.ConvertServerToLong (attributes [c++]);
				result.OpenTournament = tour;
			}
		}

		/// <summary>
		/// Unlike the tagged records, login info starts at index 0. Player id, pass code and name
		/// are required, and the fourth and fifth fields are optional flags. Fewer than three
		/// fields sets HasError, which ends the loop in ParseResult.
		/// </summary>
		private static void ParseLoginInfo(string content, LoginResult result)
		{
			var attributes = content.Split(new string[] { "#" }, StringSplitOptions.None);
			if (attributes.Length >= 3)
			{
				//parse attributes
				result.PlayerId = attributes[0];
				result.PassCode = attributes[1];
				result.PlayerName = attributes[2];
				result.IsOk = true;
				//is resend requested
				if (attributes.Length >= 4) {
					result.IsResendRequested = MPHelper.ConvertServerToBool (attributes [3]);
				}
				//is free app
				if (attributes.Length >= 5) {
					result.IsFreeApp = MPHelper.ConvertServerToBool (attributes [4]);
				}
			}
			else 
			{
				result.HasError = true;
				result.ErrorMessage = CDRes.online_err_unexpected_data + Environment.NewLine +
					CDRes.online_err_tryagain;
			}
		}

		/// <summary>
		/// Field 0 is the "IMSG" tag, followed by the message number and its text. Only the last
		/// such record is kept.
		/// </summary>
		private static void ParseInfoMessage(string content, LoginResult result)
		{
			var attributes = content.Split (new string[] { "#" }, StringSplitOptions.None);
			if (attributes.Length >= 3) {
				var msg = new InfoMessage ();
				msg.MessageNum = MPHelper.ConvertServerToInt (attributes [1]);
				msg.MessageText = attributes [2];
				result.InfoMessage = msg;
			}
		}

		/// <summary>
		/// Field 1 sets exactly one of the three flags for "1", "2" or "3", and any other value
		/// leaves all three false. The optional field 2 blocks login only when it is exactly "B".
		/// </summary>
		private static void ParseDataTransfer(string content, LoginResult result)
		{
			var attributes = content.Split (new string[] { "#" }, StringSplitOptions.None);
			if (attributes.Length >= 2) {
				var dt = new LoginResultDataTransfer();
				dt.IsBoth = attributes [1] == "3";
				dt.IsLocal = attributes [1] == "1";
				dt.IsRemote = attributes [1] == "2";
				//optional parameter
				if (attributes.Length >= 3) {
					dt.IsBlockLogin = attributes [2] == "B";
				}
				result.DataTransfer = dt;
			}
		}
	}
}
