using System;
using System.Collections.Generic;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Online.Entity;

namespace Zenvodor.CrazyDrivingBase.Online
{
    /// <summary>
    /// Online session state. The player's id, pass code and name are kept in an encrypted file, as UserStats is; the
    /// rest lasts for the run.
    /// </summary>
    public static class MPContext
    {
        #region Constants and Fields

        private const string PREF_FOLDER = "settings";

        private const string PREF_NAME = "cdmppl";

        /// <summary>
        /// A login older than this is done again when the online menu is entered.
        /// </summary>
        private static readonly TimeSpan LOGIN_VALIDITY = TimeSpan.FromMinutes(30);

        private static MPPlayer player;

        #endregion

        #region Properties

        public static string PlayerId
        {
            get { return Player.PlayerId; }
            set { if (Player.PlayerId != value) { Player.PlayerId = value; SavePlayer(); } }
        }

        public static string PassCode
        {
            get { return Player.PassCode; }
            set { if (Player.PassCode != value) { Player.PassCode = value; SavePlayer(); } }
        }

        public static string PlayerName
        {
            get { return Player.PlayerName; }
            set { if (Player.PlayerName != value) { Player.PlayerName = value; SavePlayer(); } }
        }

        public static List<OnlineChallenge> ChallengeTypes { get; set; }

        public static OnlineChallenge OpenChallenge { get; private set; }

        public static OnlineTournament OpenTournament { get; private set; }

        public static bool IsLoginRequested { get; set; }

        public static bool IsLoginBlocked { get; set; }

        /// <summary>
        /// True with no player yet, or when the last successful login is older than LOGIN_VALIDITY (or was never done
        /// in this run).
        /// </summary>
        public static bool IsExpired
        {
            get { return string.IsNullOrEmpty(PlayerId) || DateTime.Now - LastLoginTime > LOGIN_VALIDITY; }
        }

        public static string NotificationChannelUri { get; set; }

        /// <summary>
        /// Set by MPClient on each successful login.
        /// </summary>
        internal static DateTime LastLoginTime { get; set; }

        private static MPPlayer Player
        {
            get
            {
                if (player == null)
                {
                    player = LoadPlayer();
                }
                return player;
            }
        }

        #endregion

        #region Open challenge and tournament

        /// <summary>
        /// The login gives the time left on the challenge; it is fixed here as a local expiry time.
        /// </summary>
        public static void SetOpenChallenge(OnlineChallenge challenge)
        {
            if (challenge != null)
            {
                challenge.UpdateExpireTime();
            }
            OpenChallenge = challenge;
        }

        public static void SetOpenTournament(OnlineTournament tournament)
        {
            OpenTournament = tournament;
        }

        #endregion

        #region Load/Save

        private static MPPlayer LoadPlayer()
        {
            return CDStorage.Load<MPPlayer>(PREF_FOLDER, PREF_NAME);
        }

        private static void SavePlayer()
        {
            CDStorage.Save(PREF_FOLDER, PREF_NAME, player);
        }

        #endregion
    }

    /// <summary>
    /// The online player's identity as saved on the device.
    /// </summary>
    public class MPPlayer
    {
        public string PlayerId { get; set; }

        public string PassCode { get; set; }

        public string PlayerName { get; set; }
    }
}
