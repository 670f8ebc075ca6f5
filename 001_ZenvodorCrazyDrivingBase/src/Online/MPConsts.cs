/*
 * Holds the strings and numbers the online client shares with the game server: relative page
 * names, single-letter request parameter keys, reply codes, row tags, separators and reply size
 * limits. The parsers in this namespace compare whole replies or row prefixes against these values
 * and split replies on the two separators, so any change here must match the server exactly. Codes
 * are plain strings compared by value, and the same digit means different things on different
 * pages, so a code only has meaning together with the page that returned it.
 */
namespace Zenvodor.CrazyDrivingBase.Online
{
    public class MPConsts
    {           
        public const string SERVER_ADDRESS = "http://game-server.example/";
        
        /// <summary>
        /// Relative page names, one per server action; SERVER_ADDRESS ends with "/" and these names
        /// start without one, so joining the two by plain concatenation gives a well-formed path.
        /// </summary>
        public const string PAGE_LOGIN = "player_login.php";
        public const string PAGE_CREATE_PLAYER = "player_create.php";
        public const string PAGE_UPDATE_PLAYER = "player_update.php";
        public const string PAGE_INFO_MESSAGES = "infomessages.php";
        
        public const string PAGE_CREATE_CHALLENGE = "challenges_create.php";
        public const string PAGE_JOIN_CHALLENGE = "challenges_join.php";
        public const string PAGE_SUBMIT_CHALLENGE_RESULT = "challenges_submit_result.php";
        public const string PAGE_OPEN_CHALLENGES_LIST = "challenges_list_open.php";

        public const string PAGE_STORE_AMOUNTS = "player_store_amounts.php";

        public const string PAGE_HISTORY_CHALLENGES_LIST = "challenges_list_history.php";
        public const string PAGE_HISTORY_CHALLENGES_DTL = "challenges_dtl_history.php";

        public const string PAGE_LADDER_PLAYERS = "ladder_list_players.php";
        public const string PAGE_PLAYER_DETAILS = "player_details.php";
        public const string PAGE_IAP_SUBMIT = "iap_submit_receipt.php";

        public const string PAGE_JOIN_TOURNAMENT = "tournaments_join.php";
        public const string PAGE_SUBMIT_TOURNAMENT_RESULT = "tournaments_submit_result.php";
        public const string PAGE_OPEN_TOURNAMENTS_LIST = "tournaments_list_open.php";
        public const string PAGE_HISTORY_TOURNAMENTS_LIST = "tournaments_list_history.php";
        public const string PAGE_HISTORY_TOURNAMENTS_DTL = "tournaments_dtl_history.php";

        public const string PAGE_STORE_DATA_TRANSFER = "player_store_data_transfer.php";

        /// <summary>
        /// Exact layout ConvertServerToLocalDate expects, read with the invariant culture and taken
        /// as UTC; a date in any other layout, such as one with a "T" between date and time, yields
        /// DateTime.MinValue.
        /// </summary>
        public const string DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Largest reply length, in characters, that CommonParser.ParseHttpResult accepts; a longer
        /// reply is flagged as a server error and is not parsed. The shown parsers use STD for
        /// short single-line replies (create, join, IAP) and LEV2 for lists and details, so a
        /// 600-character list reply passes under LEV2 but would fail under STD.
        /// </summary>
        public const int MAX_RESPONSE_SIZE_STD = 500;
        public const int MAX_RESPONSE_SIZE_LEV1 = 4000;
        public const int MAX_RESPONSE_SIZE_LEV2 = 1000000;

        public const int CHALLENGE_STATUS_OPEN = 0;
        public const int CHALLENGE_STATUS_CLOSED = 50;

        //STANDARD PARAMETERS
        public const string STD_PARAM_DEVICEID = "z";
        /// <summary>
        /// Parameter keys are single letters. The standard keys use letters from q to z and
        /// per-request keys start at a, so both sets can go in one request without clashing.
        /// Per-request letters are reused across pages ("a" is the challenge id on join but the
        /// race type on create), so a key only means something together with its page.
        /// </summary>
        public const string STD_PARAM_DEVICE_TYPE = "x";
        public const string STD_PARAM_PAIDAPP = "y";
        public const string STD_PARAM_APPVERSION = "w";
        public const string STD_PARAM_PLAYERID = "u";
        public const string STD_PARAM_LANGUAGE = "t";
        public const string STD_PARAM_USER_STATS_ID = "s";
        public const string STD_PARAM_GOLD_EDITION = "r";
        public const string STD_PARAM_DEMOAPP = "q";

        //GAME LOGIN
        public const string GAME_LOGIN_PARAM_IS_NOTIFIED = "a";
        public const string GAME_LOGIN_PARAM_NOTIFICATION_CHANNEL = "b";
        public const string GAME_LOGIN_PARAM_LAST_MESSAGE_NUM = "c";

        /// <summary>
        /// Reply codes are whole-reply strings, and the same digit differs by page: "8" here marks
        /// an old app version, but a duplicate name on create player, a closed challenge on join
        /// and an expired challenge on submit.
        /// </summary>
        public const string GAME_LOGIN_RESULT_GENERIC_ERROR = "6";
        public const string GAME_LOGIN_RESULT_MAINTENANCE = "7";
        public const string GAME_LOGIN_RESULT_APP_VERSION_OLD = "8";

        /// <summary>
        /// Upper-case tags, distinct from the lowercase "och" tag of the history list, because
        /// StartsWith comparisons are case-sensitive.
        /// </summary>
        public const string GAME_LOGIN_RESULT_OPEN_CHALLENGES = "OCH";
        public const string GAME_LOGIN_RESULT_CHANGE_AMOUNTS = "CAM";
        public const string GAME_LOGIN_RESULT_CHALLAENGE_TYPES = "CHT";
        public const string GAME_LOGIN_RESULT_INFO_MESSAGE = "IMSG";
        public const string GAME_LOGIN_RESULT_OPEN_TOURNAMENTS = "OTM";

        public const string GAME_LOGIN_RESULT_DATA_TRANSFER = "DTT";
        public const string GAME_LOGIN_RESULT_DATA_TRANSFER_NONE = "0";
        public const string GAME_LOGIN_RESULT_DATA_TRANSFER_LOCAL = "1";
        public const string GAME_LOGIN_RESULT_DATA_TRANSFER_REMOTE = "2";
        public const string GAME_LOGIN_RESULT_DATA_TRANSFER_BOTH = "3";
        public const string GAME_LOGIN_RESULT_DATA_TRANSFER_BLOCK_LOGIN = "B";

        //INFO MESSAGES
        public const string INFO_MESSAGES_PARAM_LAST_MESSAGE_NUM = "m";

        /// <summary>
        /// "5" is the no-data reply on many list and detail pages, but the parsers treat it
        /// differently: the history list turns it into an empty successful result, while the
        /// history detail and ladder parsers report it as not found.
        /// </summary>
        public const string INFO_MESSAGES_RESULT_NO_DATA = "5";

        //CREATE PLAYER
        public const string CREATE_PLAYER_PARAM_PLAYER_NAME = "n";

        /// <summary>
        /// Create and update player share "9" and "8", so only the page tells not-inserted apart
        /// from not-found.
        /// </summary>
        public const string CREATE_PLAYER_RESULT_NOT_INSERTED = "9";
        public const string CREATE_PLAYER_RESULT_DUPLICATE = "8";

        //UPDATE PLAYER
        public const string UPDATE_PLAYER_PARAM_PLAYER_NAME = "n";

        public const string UPDATE_PLAYER_RESULT_NOT_FOUND = "9";
        public const string UPDATE_PLAYER_RESULT_DUPLICATE = "8";

        //CREATE CHALLENGE
        public const string CREATE_CHALLENGE_PARAM_RACE_TYPE = "a";
        public const string CREATE_CHALLENGE_PARAM_STAGE_CODE = "b";
        public const string CREATE_CHALLENGE_PARAM_PRICE_TYPE = "c";
        public const string CREATE_CHALLENGE_PARAM_GOLD_PRICE = "d";
        public const string CREATE_CHALLENGE_PARAM_GOLD_WINNER = "e";
        public const string CREATE_CHALLENGE_PARAM_POINTS_PRICE = "f";
        public const string CREATE_CHALLENGE_PARAM_POINTS_WINNER = "g";
        public const string CREATE_CHALLENGE_PARAM_LIMIT_TIME = "h";

        //JOIN CHALLENGE
        public const string JOIN_CHALLENGE_PARAM_CHALLENGE_ID = "a";

        /// <summary>
        /// JoinChallengeParser compares the whole reply to this and sets IsClosed rather than
        /// HasError.
        /// </summary>
        public const string JOIN_CHALLENGE_RESULT_CLOSED = "8";

        //SUBMIT RESULT
        public const string SUBMIT_RESULT_PARAM_CHALLENGE_ID = "a";
        /// <summary>
        /// Keys a to g line up letter for letter with the tournament submit keys, in the same field
        /// order.
        /// </summary>
        public const string SUBMIT_RESULT_PARAM_CHAL_PL_ID = "b";
        public const string SUBMIT_RESULT_PARAM_RESULT = "c";
        public const string SUBMIT_RESULT_PARAM_VEHICLE_CODE = "d";
        public const string SUBMIT_RESULT_PARAM_VEHICLE_CONFIG_DATA = "e";
        public const string SUBMIT_RESULT_PARAM_TUNING_CONFIG_NAME = "f";
        public const string SUBMIT_RESULT_PARAM_TUNING_CONFIG_DATA = "g";

        public const string SUBMIT_RESULT_RESULT_EXPIRED = "8";
        public const string SUBMIT_RESULT_RESULT_OK_OPEN = "7";
        public const string SUBMIT_RESULT_RESULT_OK_CLOSED = "6";

        //OPEN CHALLENGES LIST
        public const string OPEN_CHALLENGES_LIST_RESULT_NO_DATA = "5";

        //PLAYER DETAILS
        public const string PLAYER_DETAILS_PARAM_PLAYER_NAME = "a";

        public const string PLAYER_DETAILS_RESULT_NOT_FOUND = "5";

        //STORE AMOUNTS
        public const string STORE_AMOUNTS_PARAM_GOLD = "a";
        public const string STORE_AMOUNTS_PARAM_POINTS = "b";
        public const string STORE_AMOUNTS_PARAM_CURR_GOLD = "c";
        public const string STORE_AMOUNTS_PARAM_CURR_POINTS = "d";

        //HISTORY LIST
        public const string HISTORY_LIST_RESULT_NO_DATA = "5";

        /// <summary>
        /// Row tags of the history list, matched with StartsWith; they differ at the third letter,
        /// so an "ocpl" row never passes the "och" test.
        /// </summary>
        public const string HISTORY_LIST_RESULT_CH = "och";
        public const string HISTORY_LIST_RESULT_CH_PLAYERS = "ocpl";

        //HISTORY DETAIL
        public const string HISTORY_DTL_PARAM_CH_PLAYER = "a";

        public const string HISTORY_DTL_RESULT_NO_DATA = "5";

        //LADDER PLAYER RESULTS
        public const string LADDER_PLAYERS_RESULT_NOT_FOUND = "5";

        //IAP SUBMIT
        public const string IAP_SUBMIT_PARAM_PRODUCT_ID = "a";
        public const string IAP_SUBMIT_PARAM_PRODUCT_NAME = "b";
        public const string IAP_SUBMIT_PARAM_PRICE = "c";
        public const string IAP_SUBMIT_PARAM_RECEIPT = "d";

        //TOURNAMENT SUBMIT
        public const string TMT_SUBMIT_RESULT_PARAM_TOURNAMENT_ID = "a";
        public const string TMT_SUBMIT_RESULT_PARAM_TOURNAMENT_PL_ID = "b";
        public const string TMT_SUBMIT_RESULT_PARAM_RESULT = "c";
        public const string TMT_SUBMIT_RESULT_PARAM_VEHICLE_CODE = "d";
        public const string TMT_SUBMIT_RESULT_PARAM_VEHICLE_CONFIG_DATA = "e";
        public const string TMT_SUBMIT_RESULT_PARAM_TUNING_CONFIG_NAME = "f";
        public const string TMT_SUBMIT_RESULT_PARAM_TUNING_CONFIG_DATA = "g";

        /// <summary>
        /// Tournament submit reuses "6" and "7" with other meanings than challenge submit: here "7"
        /// is OK and "6" a worse result, while for challenges "7" is OK-open and "6" OK-closed.
        /// </summary>
        public const string TMT_SUBMIT_RESULT_RESULT_EXPIRED = "8";
        public const string TMT_SUBMIT_RESULT_RESULT_WORSE = "6";
        public const string TMT_SUBMIT_RESULT_RESULT_OK = "7";

        //TOURNAMENT JOIN
        public const string JOIN_TOURNAMENT_PARAM_TOURNAMENT_ID = "a";

        public const string JOIN_TOURNAMENT_RESULT_EXPIRED = "8";
        public const string JOIN_TOURNAMENT_RESULT_OTHER_TOURNAMENT = "7";

        //TOURNAMENT HISTORY LIST
        public const string TMT_HISTORY_LIST_RESULT_NO_DATA = "5";

        /// <summary>
        /// "TMT" and "TWIN" are shared by the tournament history list and the open tournaments
        /// list.
        /// </summary>
        public const string TMT_HISTORY_LIST_RESULT_TMT = "TMT";
        public const string TMT_HISTORY_LIST_RESULT_TMT_WINNERS = "TWIN";

        //TOURNAMENT HISTORY DETAIL
        public const string TMT_HISTORY_DTL_PARAM_TMT_PLAYER = "a";

        public const string TMT_HISTORY_DTL_RESULT_NO_DATA = "5";

        //OPEN TOURNAMENTS LIST
        public const string OPEN_TOURNAMENTS_LIST_RESULT_TOURNAMENT = "TMT";
        public const string OPEN_TOURNAMENTS_LIST_RESULT_TOURNAMENT_WINS = "TWIN";
        public const string OPEN_TOURNAMENTS_LIST_RESULT_NO_DATA = "5";

        //DATA TRANSFER
        public const string STORE_DATA_PARAM_CONTENTS = "a";

        //OTHERS
        public const string SAFE_CHARACTER = "*";
        /// <summary>
        /// Field and row separators: a reply like "12#34#60" is split on "#" into fields, and list
        /// replies are first split on "|" into rows. MPHelper.GetSafeValue replaces both with
        /// SAFE_CHARACTER, so values it cleans can't break this framing.
        /// </summary>
        public const string STD_SEPARATOR = "#";
        public const string LINE_SEPARATOR = "|";

        /// <summary>
        /// IAPSubmitParser needs the whole reply to equal "1". A reply starting with "XXX" carries
        /// its own message after the first "#", which CommonParser.ParseResult shows as it is.
        /// </summary>
        public const string STD_RESULT_OK = "1";
        public const string STD_RESULT_KO = "0";
        public const string STD_RESULT_CUSTOM_MESSAGE = "XXX";

        /// <summary>
        /// Checked by CommonParser.ParseResult before any page-specific parsing, so these values
        /// take precedence over any page code with the same text.
        /// </summary>
        public const string ERROR_PARAMS_INCORRECT = "999";
        public const string ERROR_DB_CONNECTION = "998";
        public const string ERROR_DB_QUERY = "997";
        public const string ERROR_GENERIC = "996";

        public const string MYSQL_ERR_DUPLICATE = "1062";

        //DEVICE
        public const string WP_DEVICE_PREFIX = "WP";
        public const string ANDROID_DEVICE_PREFIX = "AND.";
    }
}
