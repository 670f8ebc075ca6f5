/*
 * Builds request addresses and bodies for the game server pages, sends them asynchronously and
 * turns each reply into a typed result through the matching parser before raising the matching
 * Completed event. Every request goes through Get or Post, which take a WebClient from
 * CreateClient and track it in pendingClients until its completion handler runs, so CancelAll can
 * reach every request still in flight. GetPageAddress adds the standard parameters for device, app
 * and player to every address, and GetParam encodes each name and value pair. Login depends on
 * MPContext.PlayerId: when no id is stored it registers a player first and then calls itself
 * again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Online.Entity;
using Zenvodor.CrazyDrivingBase.Online.Parser;

namespace Zenvodor.CrazyDrivingBase.Online
{
    /// <summary>
    /// Client of the game server pages, one instance per screen. Each request runs on its own WebClient and ends by
    /// raising its Completed event with the parser's result, on the thread (synchronization context) that sent it.
    /// Replies read as text are fetched with GET, the others are posted.
    /// </summary>
    public class MPClient
    {
        #region Delegates and Events

        /// <summary>
        /// One delegate type per request, each receiving that request's parsed result type.
        /// </summary>
        public delegate void LoginCompletedDelegate(LoginResult result);
        public delegate void UpdatePlayerCompletedDelegate(UpdatePlayerResult result);
        public delegate void StoreAmountsCompletedDelegate(StoreAmountsResult result);
        public delegate void StoreDataTransferCompletedDelegate(StoreDataTransferResult result);
        public delegate void CreateChallengeCompletedDelegate(CreateChallengeResult result);
        public delegate void JoinChallengeCompletedDelegate(JoinChallengeResult result);
        public delegate void ListOpenChallengesCompletedDelegate(ListOpenChallengesResult result);
        public delegate void SubmitChallengeResultCompletedDelegate(SubmitChallengeResultResult result);
        public delegate void ListHistoryChallengesCompletedDelegate(ListHistoryChallengesResult result);
        public delegate void DetailHistoryChallengesCompletedDelegate(DetailHistoryChallengesResult result);
        public delegate void JoinTournamentCompletedDelegate(JoinTournamentResult result);
        public delegate void SubmitTournamentResultCompletedDelegate(SubmitTournamentResultResult result);
        public delegate void ListOpenTournamentsCompletedDelegate(ListOpenTournamentsResult result);
        public delegate void ListHistoryTournamentsCompletedDelegate(ListHistoryTournamentsResult result);
        public delegate void DetailHistoryTournamentsCompletedDelegate(DetailHistoryTournamentsResult result);
        public delegate void LadderPlayersCompletedDelegate(LadderPlayersResult result);
        public delegate void PlayerDetailsCompletedDelegate(PlayerDetailsResult result);
        public delegate void IAPSubmitCompletedDelegate(IAPSubmitResult result);

        /// <summary>
        /// Raised once per request after its reply, error or cancellation has been parsed; each
        /// raise checks for null first, so a request with no subscriber still completes without
        /// effect.
        /// </summary>
        public event LoginCompletedDelegate LoginCompleted;
        public event UpdatePlayerCompletedDelegate UpdatePlayerCompleted;
        public event StoreAmountsCompletedDelegate StoreAmountsCompleted;
        public event StoreDataTransferCompletedDelegate StoreDataTransferCompleted;
        public event CreateChallengeCompletedDelegate CreateChallengeCompleted;
        public event JoinChallengeCompletedDelegate JoinChallengeCompleted;
        public event ListOpenChallengesCompletedDelegate ListOpenChallengesCompleted;
        public event SubmitChallengeResultCompletedDelegate SubmitChallengeResultCompleted;
        public event ListHistoryChallengesCompletedDelegate ListHistoryChallengesCompleted;
        public event DetailHistoryChallengesCompletedDelegate DetailHistoryChallengesCompleted;
        public event JoinTournamentCompletedDelegate JoinTournamentCompleted;
        public event SubmitTournamentResultCompletedDelegate SubmitTournamentResultCompleted;
        public event ListOpenTournamentsCompletedDelegate ListOpenTournamentsCompleted;
        public event ListHistoryTournamentsCompletedDelegate ListHistoryTournamentsCompleted;
        public event DetailHistoryTournamentsCompletedDelegate DetailHistoryTournamentsCompleted;
        public event LadderPlayersCompletedDelegate LadderPlayersCompleted;
        public event PlayerDetailsCompletedDelegate PlayerDetailsCompleted;
        public event IAPSubmitCompletedDelegate IAPSubmitCompleted;

        #endregion

        /// <summary>
        /// Holds only requests in flight: CreateClient adds each client, and its completion handler
        /// removes it before the result is parsed.
        /// </summary>
        private readonly List<WebClient> pendingClients = new List<WebClient>();

        #region Player

        /// <summary>
        /// With no player stored yet on this device, a player is first registered under a generated name; a failed
        /// registration is reported through LoginCompleted.
        /// </summary>
        public void Login(int lastInfoMessageNum)
        {
            // An empty stored id means no player exists on this device yet, so registration has to
            // come before any login.
            if (string.IsNullOrEmpty(MPContext.PlayerId))
            {
                // Random.Next excludes its upper bound, so the generated name is "Player" followed
                // by a five-digit number from 10000 to 99999, e.g. "Player48213".
                Register("Player" + new Random().Next(10000, 100000), reg => {
                    if (reg.IsOk) {
                        // Setting the id saves it through MPContext, so the recursive Login call
                        // below sees it and sends the login request instead of registering again.
                        MPContext.PlayerId = reg.PlayerId;
                        Login(lastInfoMessageNum);
                    }
                    else if (LoginCompleted != null) {
                        // The registration failure is copied field by field into a LoginResult, so
                        // subscribers handle both cases through LoginCompleted.
                        LoginCompleted(new LoginResult { IsCancelled = reg.IsCancelled, HasError = reg.HasError, ErrorCode = reg.ErrorCode, ErrorMessage = reg.ErrorMessage });
                    }
                });
                // The login proper runs from the registration callback, so nothing more happens in
                // this call.
                return;
            }

            // The notified flag is "1" only when a notification channel URI is set; with none, the
            // channel parameter is still sent, with an empty value, because GetParam turns null
            // into an empty string.
            string pageParams = GetParam(MPConsts.GAME_LOGIN_PARAM_IS_NOTIFIED, MPContext.NotificationChannelUri != null ? "1" : "0")
                + GetParam(MPConsts.GAME_LOGIN_PARAM_NOTIFICATION_CHANNEL, MPContext.NotificationChannelUri)
                + GetParam(MPConsts.GAME_LOGIN_PARAM_LAST_MESSAGE_NUM, lastInfoMessageNum.ToString());
            // These parameters are appended straight after the standard ones in the address; each
            // starts with "&", which joins it to the query built by GetPageAddress.
            Get(MPConsts.PAGE_LOGIN, pageParams, e => {
                LoginResult result = LoginParser.ParseResult(e);
                // Only a successful login stamps LastLoginTime, which MPContext.IsExpired compares
                // against its validity window.
                if (result.IsOk)
                    MPContext.LastLoginTime = DateTime.Now;
                if (LoginCompleted != null) LoginCompleted(result);
            });
        }

        private void Register(string playerName, Action<RegisterResult> completed)
        {
            // The player name goes through MPHelper.GetSafeValue before GetParam escapes it; the
            // parsed result goes to the caller's callback, not to an event.
            Get(MPConsts.PAGE_CREATE_PLAYER, GetParam(MPConsts.CREATE_PLAYER_PARAM_PLAYER_NAME, MPHelper.GetSafeValue(playerName)),
                e => completed(RegisterParser.ParseResult(e)));
        }

        public void UpdatePlayer(string playerName)
        {
            // The name reaches the address URI-escaped by GetParam.
            Get(MPConsts.PAGE_UPDATE_PLAYER, GetParam(MPConsts.UPDATE_PLAYER_PARAM_PLAYER_NAME, playerName), e => {
                UpdatePlayerResult result = UpdatePlayerParser.ParseResult(e);
                if (UpdatePlayerCompleted != null) UpdatePlayerCompleted(result);
            });
        }

        /// <summary>
        /// The change records follow the current balances, which is why the encoded records start with "&amp;".
        /// </summary>
        public void StoreAmounts(StoreAmountsParams amountsParams)
        {
            // Substring(1) drops the leading "&" of the first pair, because a form body starts
            // directly with a name; e.g. with 120 gold and 3500 points the body is the gold name,
            // "=120", "&", the points name, "=3500", then the encoded change records.
            string body = GetParam(MPConsts.STORE_AMOUNTS_PARAM_CURR_GOLD, CDContext.UserStats.CurrentGold.ToString()).Substring(1)
                + GetParam(MPConsts.STORE_AMOUNTS_PARAM_CURR_POINTS, CDContext.UserStats.CurrentPoints.ToString())
                + amountsParams.GetEncodedParams();
            Post(MPConsts.PAGE_STORE_AMOUNTS, body, e => {
                StoreAmountsResult result = StoreAmountsParser.ParseResult(e);
                if (StoreAmountsCompleted != null) StoreAmountsCompleted(result);
            });
        }

        public void StoreDataTransfer(string data)
        {
            // The data is URI-escaped into a single form pair, with the leading "&" removed so the
            // body starts at the name.
            Post(MPConsts.PAGE_STORE_DATA_TRANSFER, GetParam(MPConsts.STORE_DATA_PARAM_CONTENTS, data).Substring(1), e => {
                StoreDataTransferResult result = StoreDataTransferParser.ParseResult(e);
                if (StoreDataTransferCompleted != null) StoreDataTransferCompleted(result);
            });
        }

        public void PlayerDetails(string playerName)
        {
            Get(MPConsts.PAGE_PLAYER_DETAILS, GetParam(MPConsts.PLAYER_DETAILS_PARAM_PLAYER_NAME, playerName), e => {
                PlayerDetailsResult result = PlayerDetailsParser.ParseResult(e);
                if (PlayerDetailsCompleted != null) PlayerDetailsCompleted(result);
            });
        }

        public void LadderPlayers()
        {
            // An empty parameter string leaves only the standard parameters on the address.
            Get(MPConsts.PAGE_LADDER_PLAYERS, "", e => {
                LadderPlayersResult result = LadderPlayersParser.ParseResult(e);
                if (LadderPlayersCompleted != null) LadderPlayersCompleted(result);
            });
        }

        public void IAPSubmit(IAPSubmitParams submitParams)
        {
            // The body is exactly what GetEncodedParams returns, with nothing added here.
            Post(MPConsts.PAGE_IAP_SUBMIT, submitParams.GetEncodedParams(), e => {
                IAPSubmitResult result = IAPSubmitParser.ParseResult(e);
                if (IAPSubmitCompleted != null) IAPSubmitCompleted(result);
            });
        }

        #endregion

        #region Challenges

        public void CreateChallenge(OnlineChallenge challenge)
        {
            // Every price and winner field is sent whatever the price type is; the time limit goes
            // as whole seconds with the fraction cut off, e.g. a limit of 90.7 s is sent as "90".
            string pageParams = GetParam(MPConsts.CREATE_CHALLENGE_PARAM_RACE_TYPE, challenge.RaceType)
                + GetParam(MPConsts.CREATE_CHALLENGE_PARAM_STAGE_CODE, challenge.Stage.Code)
                + GetParam(MPConsts.CREATE_CHALLENGE_PARAM_PRICE_TYPE, challenge.ChallengePriceType)
                + GetParam(MPConsts.CREATE_CHALLENGE_PARAM_GOLD_PRICE, challenge.GoldPrice.ToString())
                + GetParam(MPConsts.CREATE_CHALLENGE_PARAM_GOLD_WINNER, challenge.GoldWinner.ToString())
                + GetParam(MPConsts.CREATE_CHALLENGE_PARAM_POINTS_PRICE, challenge.PointsPrice.ToString())
                + GetParam(MPConsts.CREATE_CHALLENGE_PARAM_POINTS_WINNER, challenge.PointsWinner.ToString())
                + GetParam(MPConsts.CREATE_CHALLENGE_PARAM_LIMIT_TIME, ((int)challenge.LimitTimeElapsed.TotalSeconds).ToString());
            // Sent as a GET, with all the challenge settings in the address.
            Get(MPConsts.PAGE_CREATE_CHALLENGE, pageParams, e => {
                CreateChallengeResult result = CreateChallengeParser.ParseResult(e);
                if (CreateChallengeCompleted != null) CreateChallengeCompleted(result);
            });
        }

        public void ListOpenChallenges()
        {
            Get(MPConsts.PAGE_OPEN_CHALLENGES_LIST, "", e => {
                ListOpenChallengesResult result = ListOpenChallengesParser.ParseResult(e);
                if (ListOpenChallengesCompleted != null) ListOpenChallengesCompleted(result);
            });
        }

        public void JoinChallenge(OnlineChallenge challenge)
        {
            // Only the challenge id identifies the challenge to join.
            Get(MPConsts.PAGE_JOIN_CHALLENGE, GetParam(MPConsts.JOIN_CHALLENGE_PARAM_CHALLENGE_ID, challenge.ChallengeId), e => {
                JoinChallengeResult result = JoinChallengeParser.ParseResult(e);
                if (JoinChallengeCompleted != null) JoinChallengeCompleted(result);
            });
        }

        public void SubmitChallengeResult(SubmitChallengeResultParams resultParams)
        {
            // The result data goes in a POST body; the standard parameters still travel in the
            // address.
            Post(MPConsts.PAGE_SUBMIT_CHALLENGE_RESULT, resultParams.GetEncodedParams(), e => {
                SubmitChallengeResultResult result = SubmitChallengeResultParser.ParseResult(e);
                if (SubmitChallengeResultCompleted != null) SubmitChallengeResultCompleted(result);
            });
        }

        public void ListHistoryChallenges()
        {
            Get(MPConsts.PAGE_HISTORY_CHALLENGES_LIST, "", e => {
                ListHistoryChallengesResult result = ListHistoryChallengesParser.ParseResult(e);
                if (ListHistoryChallengesCompleted != null) ListHistoryChallengesCompleted(result);
            });
        }

        public void DetailHistoryChallenges(string challengePlayerId)
        {
            // Details are looked up by the challenge-player id, not by the challenge id.
            Get(MPConsts.PAGE_HISTORY_CHALLENGES_DTL, GetParam(MPConsts.HISTORY_DTL_PARAM_CH_PLAYER, challengePlayerId), e => {
                DetailHistoryChallengesResult result = DetailHistoryChallengesParser.ParseResult(e);
                if (DetailHistoryChallengesCompleted != null) DetailHistoryChallengesCompleted(result);
            });
        }

        #endregion

        #region Tournaments

        public void ListOpenTournaments()
        {
            Get(MPConsts.PAGE_OPEN_TOURNAMENTS_LIST, "", e => {
                ListOpenTournamentsResult result = ListOpenTournamentsParser.ParseResult(e);
                if (ListOpenTournamentsCompleted != null) ListOpenTournamentsCompleted(result);
            });
        }

        public void JoinTournament(OnlineTournament tournament)
        {
            // Only the tournament id identifies the tournament to join.
            Get(MPConsts.PAGE_JOIN_TOURNAMENT, GetParam(MPConsts.JOIN_TOURNAMENT_PARAM_TOURNAMENT_ID, tournament.TournamentId), e => {
                JoinTournamentResult result = JoinTournamentParser.ParseResult(e);
                if (JoinTournamentCompleted != null) JoinTournamentCompleted(result);
            });
        }

        public void SubmitTournamentResult(SubmitTournamentResultParams resultParams)
        {
            // Same POST path as SubmitChallengeResult, with the body taken from the params object.
            Post(MPConsts.PAGE_SUBMIT_TOURNAMENT_RESULT, resultParams.GetEncodedParams(), e => {
                SubmitTournamentResultResult result = SubmitTournamentResultParser.ParseResult(e);
                if (SubmitTournamentResultCompleted != null) SubmitTournamentResultCompleted(result);
            });
        }

        public void ListHistoryTournaments()
        {
            Get(MPConsts.PAGE_HISTORY_TOURNAMENTS_LIST, "", e => {
                ListHistoryTournamentsResult result = ListHistoryTournamentsParser.ParseResult(e);
                if (ListHistoryTournamentsCompleted != null) ListHistoryTournamentsCompleted(result);
            });
        }

        public void DetailHistoryTournaments(string tournamentPlayerId)
        {
            // Details are looked up by the tournament-player id.
            Get(MPConsts.PAGE_HISTORY_TOURNAMENTS_DTL, GetParam(MPConsts.TMT_HISTORY_DTL_PARAM_TMT_PLAYER, tournamentPlayerId), e => {
                DetailHistoryTournamentsResult result = DetailHistoryTournamentsParser.ParseResult(e);
                if (DetailHistoryTournamentsCompleted != null) DetailHistoryTournamentsCompleted(result);
            });
        }

        #endregion

        #region Requests

        /// <summary>
        /// Cancelled requests still complete, with a result marked IsCancelled.
        /// </summary>
        public void CancelAll()
        {
            // Iterates a copy because each completion handler removes its client from
            // pendingClients, which would break enumeration of the live list if a handler ran
            // during the loop.
            foreach (WebClient client in pendingClients.ToArray())
            {
                // Removal from pendingClients happens in the completion handler, not here.
                client.CancelAsync();
            }
        }

        private void Get(string page, string pageParams, Action<DownloadStringCompletedEventArgs> completed)
        {
            WebClient client = CreateClient();
            // The client is removed before the callback runs, so an exception thrown by a parser
            // or subscriber cannot leave it in pendingClients.
            client.DownloadStringCompleted += (sender, e) => { pendingClients.Remove(client); completed(e); };
            // The full address is the server, the page, "?", the standard parameters and then
            // pageParams, each pair already escaped by GetParam.
            client.DownloadStringAsync(new Uri(GetPageAddress(page) + pageParams));
        }

        /// <summary>
        /// The body is sent as the page parameters built it; the standard parameters go in the address.
        /// </summary>
        private void Post(string page, string body, Action<UploadStringCompletedEventArgs> completed)
        {
            WebClient client = CreateClient();
            // Form encoding matches the name=value&name=value bodies that GetParam pieces produce.
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            client.UploadStringCompleted += (sender, e) => { pendingClients.Remove(client); completed(e); };
            // The address carries only the standard parameters; everything specific to the request
            // is in the body.
            client.UploadStringAsync(new Uri(GetPageAddress(page)), "POST", body);
        }

        private WebClient CreateClient()
        {
            WebClient client = new WebClient();
            // UTF-8 is used both to encode posted bodies and to decode replies.
            client.Encoding = Encoding.UTF8;
            // The client is registered before its request starts, so CancelAll can reach it as
            // soon as it is sent.
            pendingClients.Add(client);
            return client;
        }

        /// <summary>
        /// Server address (CD_SERVER_ADDRESS when set, else MPConsts.SERVER_ADDRESS), page and the standard parameters.
        /// </summary>
        private static string GetPageAddress(string page)
        {
            // The environment variable overrides the built-in address only when it is present and
            // non-empty.
            string serverAddress = Environment.GetEnvironmentVariable("CD_SERVER_ADDRESS");
            if (string.IsNullOrEmpty(serverAddress))
                serverAddress = MPConsts.SERVER_ADDRESS;

            // The Android secure id read here identifies the device on every request.
            string deviceId = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            // Each pair starts with "&"; the gold-edition flag is always "0", and the device type
            // joins the Android prefix constant with the OS version.
            string stdParams = GetParam(MPConsts.STD_PARAM_DEVICEID, deviceId)
                + GetParam(MPConsts.STD_PARAM_DEVICE_TYPE, MPConsts.ANDROID_DEVICE_PREFIX + Environment.OSVersion.Version)
                + GetParam(MPConsts.STD_PARAM_PAIDAPP, CDContext.IsPaidAppVersion ? "1" : "0")
                + GetParam(MPConsts.STD_PARAM_APPVERSION, typeof(MPClient).Assembly.GetName().Version.ToString())
                + GetParam(MPConsts.STD_PARAM_PLAYERID, MPContext.PlayerId)
                + GetParam(MPConsts.STD_PARAM_LANGUAGE, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                + GetParam(MPConsts.STD_PARAM_USER_STATS_ID, CDContext.UserStats.UserStatsId)
                + GetParam(MPConsts.STD_PARAM_GOLD_EDITION, "0")
                + GetParam(MPConsts.STD_PARAM_DEMOAPP, CDContext.IsDemoVersion ? "1" : "0");

            // Substring(1) drops the first "&" so the query starts right after "?"; the page name
            // is appended to the server address with no separator added between them.
            return serverAddress + page + "?" + stdParams.Substring(1);
        }

        private static string GetParam(string name, string value)
        {
            // Names are not escaped, only values, e.g. a value of "a b&c" under name n gives
            // "&n=a%20b%26c".
            return "&" + name + "=" + Uri.EscapeDataString(value ?? "");
        }

        #endregion
    }
}
