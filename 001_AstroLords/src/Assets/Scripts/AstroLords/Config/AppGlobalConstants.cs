/*
 * Holds client-wide settings in one static class: compile-time flags and limits, server error code
 * strings, team identifiers, colors, retry counts, timings and server host strings. Besides the
 * isUseDebugPanel property, the only logic is in ParseUserTeam and GetTeamColor. ParseUserTeam
 * turns a team name into a UserTeam, and GetTeamColor turns a UserTeam into a display color.
 * Everything else is a value that callers read directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AstroLords.Config
{
    public static class AppGlobalConstants
    {
        /// <summary>
        /// This is a property rather than a const, so it is read at run time. Its getter returns
        /// true unconditionally, so callers always get true.
        /// </summary>
        public static bool isUseDebugPanel
        {
            get {
                return true;
            }
        }
        /// <summary>
        /// These are static string fields, not consts, so they can't be used as case labels in a
        /// switch and must be compared with equality instead.
        /// </summary>
        public static class ErrorCodes
        {
            public static string None = string.Empty;
            public static string Unknown = "UNKNOWN_ERROR";
            public static string NoEmptyPlaceInTeam = "TEAM_SIZE_ERROR";
            public static string NotEnoughResources = "NOT_ENOUGH_RESOURCES"; 
            public static string NotEnoughMinibots = "NOT_ENOUGH_MINIBOTS";
            public static string NotEnoughMinibotsInShip = "NOT_ENOUGH_MINIBOTS_IN_SHIP";
            public static string BossIsInAFightWithAnotherPlayer = "BOSS_IS_BUSY";
            public static string BattleFail = "BATTLE_FAIL";
            public static string BattleCanNotJoin = "ALREADY_IN_BATTLE";  
            public static string BattleNotFound = "BATTLE_NOT_FOUND";
            public static string BattleErrorOnJoin = "ERROR_ON_JOIN_BATTLE";
            public static string GetBattleInfoError = "GET_BATTLE_INFO_ERROR";
            public static string NotEnoughCredits = "NOT_ENOUGH_CREDITS";
            public static string AleadyWasInBattle = "ALREADY_WAS_IN_BATTLE";
            /// <summary>
            /// BattleCanNotJoin and AleadyInBattle hold the same text, so an equality check against
            /// either one matches both.
            /// </summary>
            public static string AleadyInBattle = "ALREADY_IN_BATTLE"; 
            public static string FeatureInDevelopment = "FEATURE_IN_DEVELOPMENT";
            public static string LetterNotFound = "LETTER_NOT_FOUND";
            public static string NotEnoughDeuterium = "NOT_ENOUGH_DEUTERIUM";
            public static string NotEnoughTritium = "NOT_ENOUGH_TRITIUM";
            public static string NotEnoughSpies = "NOT_ENOUGH_SPIES"; 
            public static string NotEnoughMicrochips = "NOT_ENOUGH_MICROCHIPS";
            public static string InsufficientAccessLevel = "INSUFFICIENT_ACCESS_LEVEL";
            public static string NotEnoughPlace = "NOT_ENOUGH_PLACE";
            public static string NoBasesWithMarket = "NO_BASES_WITH_MARKET_FOUND";
            public static string UpgradeBuildingNeedToUpgradeScience = "UPGRADE_BUILDING_NEED_TO_UPGRADE_SCIENCE";
            public static string SubscriptionExpired = "EXPIRED_SUBSCRIPTION";
            public static string NotEnoughtResourcesForPayTax = "NOT_ENOUGHT_RESOURCES_FOR_PAY_TAX";
            public static string BattleFinished = "BATTLE_IS_ALREADY_FINISHED";
            public static string NotBattleMember = "NOT_BATTLE_MEMBER";
            public static string UnderDevelopment = "UNDER_DEVELOPMENT";
            public static string NoMasterConfigVersion = "NO_MASTER_CONFIG_VERSION";
        }
       
        /// <summary>
        /// The numeric values are explicit. Error is 0, so an unassigned UserTeam field or
        /// default(UserTeam) reads as Error, while NoTeam is -1.
        /// </summary>
        public enum UserTeam
        { 
            NoTeam = -1, 
            Alpha = 1,  
            Beta = 2, 
            Error = 0, 
        }
       
        public const int CrossDomainXMLWaitingTimeout = 100000;

        public const int MaxCaptainsCount = 6;
        public const int MaxAsteroidsCount = 6;

        /// <summary>
        /// These const flags are compiled into every place that reads them, so changing one means
        /// rebuilding. Code guarded by a false const is reported by the compiler as unreachable.
        /// </summary>
        public const bool SHOW_RECEIVED_MESSAGE_IN_OUTSOURCE_MODULE = false;
        public const bool SHOW_SENDING_MESSAGE_IN_OUTSOURCE_MODULE = false;
        public const bool SHOW_TRANSFER_CONFIG_DATA = false; //Whether the download progress data show
        public const bool SHOW_PARSING_CONFIG_DATA = false; //Whether the data parsing show
        public const bool SHOW_NETWORK_CONNECTION_DEBUG_DATA = false; //Whether the data sending and get error show
        
        public const bool IsUsingZipConfigs = false;

        public const bool SHOW_ADDED_LOCALIZATION_KEYS = false;
        public const bool SHOW_MISSING_LOCALIZATION_KEYS = false;
       
        public const long QUEST_VIEWED_BATCHING_DURATION = 1000;

        public const int MAX_SMALL_ASTEROID_SIZE = 12;
        public const int MAX_MEDIUM_ASTEROID_SIZE = 17;

        public const float BATTLE_TUTORIAL_DELAY = 5f;

        public const bool WITH_TESTING_BATTLE = true;

        public const string ALIEN_PLAYER_NAME = "Alien";
        public const string STARBASE_SHIP_NAME = "Starbase";
        public const string BOSS_PLAYER_NAME = "Boss";

        public const string NotLocalizedBuff = "none";

        public const int MAX_SPIES_PILOTS_COUNT_FOR_PREMIUM_SERVICE = 50;

        public const int MinDraggableRadarRadius = 4;

        public const bool FORCE_LOADING_SCENE = false;

        /// <summary>
        /// Unity Color channels are floats in the 0 to 1 range. These are static fields rather than
        /// consts because a struct such as Color can't be const.
        /// </summary>
        public static Color DeuteriumColor = new Color(1f, 0.08627451f, 1f);
        public static Color TritiumColor = new Color(0f,1f,0f);

        public static Color AdminColorInChat = Color.magenta;
        public static Color PlayerColorInChat = new Color(0.2f, 0.8784314f, 1f);

        public static Color WarningLabelRedColor = Color.red;
        public static Color NormalLabelWhiteColor = Color.white;

        public const int DLCChecksumesDownloadTryCount = 5;
        public const int BundleDownloadTryCount = 5;
        public const int MasterConfigDownloadTryCount = 5;

        public const string IpAddress = "devel.gameserver.example";
        /// <summary>
        /// ConfigServer, WebsiteAddress and MasterConfigURL are all built by concatenating onto
        /// IpAddress at compile time, so changing IpAddress changes all three.
        /// </summary>
        public const string ConfigServer = "cfg." + IpAddress;
        public const bool SSL_CONNECTION = true;

        public const string WebsiteAddress = "www."+IpAddress;
        public const int Port = 80;

        public const string MasterConfigURL = "http://" + WebsiteAddress + "/server/";

        public const int ShipSlotsCount = 12;

        /// <summary>
        /// Marked Obsolete, so any remaining use produces a compiler warning.
        /// </summary>
        [Obsolete]
        public const string ConfigServerLogin = "CONFIG_SERVER_LOGIN";
        [Obsolete]
        public const string ConfigServerPass = "CONFIG_SERVER_PASSWORD";

        public const float Version = 1.8f;
        public const int UniqueQuarter = 5;

        public const bool EnableHandleTime = true;

        public const float BattleShieldChangeTime = 1.3f;
        public const float BattleHealthChangeTime = 2.2f;

        public const float DelayBeforeBattleResultsPopUp = 1f;
        public const float DelayBeforeBattleOverPopUp = 6f;

        public const string ChatSystemName = "system";

        public const string NotInitedAutoload = "Add weapon in hangar before using autoload";

        public const float DelayForRefreshButton = 60f;

        public const int TimerFromRespawnBattle = 15;

        public static class Languages
        {
            public const string RU = "RU";
            public const string EN = "EN";
            public const string FR = "FR";
            public const string DE = "DE";
            public const string PL = "PL";
            public const string TR = "TR";
        }

        /// <summary>
        /// Matches the name case-insensitively by upper-casing it first. For example, "blue"
        /// becomes "BLUE" and maps to Alpha, and "Red" maps to Beta. Any other text is logged and
        /// returns Error. A null argument throws on the ToUpper call before any check is made.
        /// </summary>
        public static UserTeam ParseUserTeam(string teamString)
        {
            teamString = teamString.ToUpper();
            switch (teamString)
            {
                case "BLUE":
                    return AppGlobalConstants.UserTeam.Alpha;
                case "RED":
                    return AppGlobalConstants.UserTeam.Beta;
            }

            // The log shows the upper-cased text, because teamString was reassigned above.
            Debug.LogError("Cant parse team by name " + teamString);
            return AppGlobalConstants.UserTeam.Error;
        }
        
        private static Dictionary<string, int> ShipMaxSizeSlots;

        /// <summary>
        /// Only Alpha gets its own color. Beta shares the default branch, so NoTeam, Error and any
        /// undefined enum value are drawn in Beta's color.
        /// </summary>
        public static Color GetTeamColor(UserTeam team)
        {
            switch (team)
            {
                case AppGlobalConstants.UserTeam.Alpha:
                    return new Color(0f, 0.50980395f, 0.88235295f);
                case AppGlobalConstants.UserTeam.Beta:
                default:
                    return new Color(0.8627451f, 0.8627451f, 0.078431375f);
            }
        }
    } 
} 
