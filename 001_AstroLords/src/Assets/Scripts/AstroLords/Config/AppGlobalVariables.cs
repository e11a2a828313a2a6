/*
 * Holds process-wide static settings and state for the client: distribution and debug flags, login
 * and connection data, config server addresses and the active UI strategy. Its main job is the
 * server clock. A sync call stores the difference between the local real-time millisecond counter
 * and a server timestamp, and ServerTick subtracts that difference from the current counter. A
 * replay in progress overrides both ticks and the time scale. A second, smoothed difference is
 * moved toward the first once per frame, and an optional log of battle-time samples yields a
 * median difference. Timestamp helpers turn millisecond values into DateTime, optionally adding
 * the configured display shift.
 */
using AstroLords;
using AstroLords.Battle;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.UI;

namespace Assets.Scripts.AstroLords.Config
{
    public static class AppGlobalVariables
    {
        /// <summary>
        /// When the delta log holds more than BigNumber samples, ServerDeltaMedian drops
        /// SmallNumber samples from each end before picking the middle one.
        /// </summary>
        private const int BigNumber = 200;
        private const int SmallNumber = 10;
        private const float accelerationRatio = 3f;
        public const float MaxSpeedForShips = 300f;
        public const float MaxSpeedForBullets = 3000f;

        public static string ClientLanguage = "RU";
        public static bool ForEvvitra;
        public static bool ForNorviVel;
        public static bool ForZenteNex;
        public static bool ForVKweb;
        public static bool ForOKweb;
        public static bool ForSteam;
        public static bool ForBisbog;
        public static bool ForGameXP;
        public static bool ForPlayVision;

        public static bool UnitTestsEnabled;
        public static bool TutorialEnabled;

        public static bool UseDLC = false;
        public static bool UseExternalDLC = false;

        public static int DLCVersion = 1;
        public static string VersionNumber;

        /// <summary>
        /// True when the shorter screen side is at most 768 pixels: 1024x768 counts as a smartphone
        /// and 2048x1536 as a tablet. It is always the opposite of ForTablets.
        /// </summary>
        public static bool ForSmartphones
        {
            get
            {
                return (!ScreenSizeIsBiggerThanPhones());
            }
        }

        private static bool ScreenSizeIsBiggerThanPhones()
        {
            return Mathf.Min(Screen.width, Screen.height) > 768;
        }

        public static bool ForTablets
        {
            get
            {
                return ScreenSizeIsBiggerThanPhones();
            }
        }

        public static bool _loggingNetworkEnabled = false;
        /// <summary>
        /// The setter does nothing and logs nothing when the value is unchanged, so a message
        /// appears only on a real switch.
        /// </summary>
        public static bool LoggingNetworkEnabled
        {
            get { return _loggingNetworkEnabled; }
            set
            {
                if (_loggingNetworkEnabled == value)
                {
                    return;
                }

                _loggingNetworkEnabled = value;
                if (_loggingNetworkEnabled)
                {
                    Debug.Log("NETWORK LOGS ENABLED");
                }
                else
                {
                    Debug.Log("NETWORK LOGS DISABLED");
                }
            }
        }

        public static bool DoNotResendCommands = false;

        public static EntityType ResourceToLog = EntityType.NotAssigned;

        public static int OverridenQualityLevel = -1;

        public static bool IgnoreQueue = true;

        public static bool LogTutorial = false;

        public static bool MobileUI = true;

        public static string AuthTokenEvvitra;

        public static string AuthTokenSteam;

        public static string AuthTokenBisbog;

        public static ClientRoleType ClientRole;

        public static string CurrentUserEmail;

        public static string ClientId;

        /// <summary>
        /// Not stored here: each read goes to the BasesService instance, so it reflects that
        /// service's current list.
        /// </summary>
        public static List<BaseInfo> AllUserBases
        {
            get
            {
                return BaseService<BasesService>.instance.AllUserBases;
            }
        }

        public static bool ShowTrajectories = false;
        public static bool EmulateSmartphones = false;
        public static bool EmulateTablets = false;
        public static string CurrentLogin;
        public static string name = string.Empty;
        public static string pass = string.Empty;

        public static bool DebugDrawGeometryInBattle = false;

        public static EntityContainer PriceForStartSecondConveyour;

        public static bool isUseModuleSystem = false;

        /// <summary>
        /// Only set through SetIPLoader.
        /// </summary>
        public static RandomIpFromURLLoader RandomIpLoader { get; private set; }

        public static System.Net.IPAddress ResolvedIp;

        public static void SetIPLoader(RandomIpFromURLLoader randomIpLoader)
        {
            RandomIpLoader = randomIpLoader;
        }

        public static int Port;

        /// <summary>
        /// ServerTick converted from Unix milliseconds with no display shift, unlike ShownTime.
        /// </summary>
        public static DateTime ServerTime
        {
            get
            {
                return GetDateFromTicks(ServerTick);
            }
        }

        /// <summary>
        /// The DateTimeKind is Unspecified, so every result built from it is Unspecified too.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

        public static DateTime GetDateFromTicks(long time)
        {
            return UnixEpoch + TimeSpan.FromMilliseconds(time);
        }

        public static DateTime ShownTime
        {
            get
            {
                return LocalDateByTimestamp(ServerTick);
            }
        }

        /// <summary>
        /// Same conversion as LocalDateByTimestamp, but without the long.MaxValue check.
        /// </summary>
        public static DateTime DateByTimestamp(long timestamp)
        {
            return UnixEpoch + TimeSpan.FromMilliseconds(timestamp + ConfigGeneralVisualization.Instance.TimeShiftInMilliseconds);
        }

        public static DateTime DateByTimestampWihtoutZoneOffset(long timestamp)
        {
            return UnixEpoch + TimeSpan.FromMilliseconds(timestamp);
        }

        /// <summary>
        /// Returns DateTime ticks (100 ns units since year 1), not milliseconds, and the display
        /// shift is included.
        /// </summary>
        public static long TicksByTimestamp(long timestamp)
        {
            return DateByTimestamp(timestamp).Ticks;
        }

        public static long LocalTicksByTimestamp(long timestamp)
        {
            return LocalDateByTimestamp(timestamp).Ticks;
        }

        public static DateTime LocalDateByTimestamp(long timestamp)
        {
            // long.MaxValue is treated as a marker and yields the default DateTime (year 1)
            // instead of being converted.
            if (timestamp == long.MaxValue)
            {
                return new DateTime();
            }

            return UnixEpoch + TimeSpan.FromMilliseconds(timestamp + ConfigGeneralVisualization.Instance.TimeShiftInMilliseconds);
        }

        #region Time scale

        /// <summary>
        /// Returns 1 outside replays; during a replay the replay controller's scale is used.
        /// </summary>
        public static float TimeScale
        {
            get
            {
                if (Battle.BattleRepeatController.ReplayIsPlaying)
                {
                    return Battle.BattleRepeatController.Instance.TimeScale;
                }
                else
                {
                    return 1f;
                }
            }
        }

        #endregion

        #region Sync time

        private static long _serverDeltaTime;
        public static long _prevServerTick;
        /// <summary>
        /// Live server time in milliseconds. For example, syncing with server tick 1,000,000 when
        /// ClientTick is 5,000 stores a delta of -995,000, so when ClientTick reaches 6,000 this
        /// returns 1,001,000. During a replay the replay's battle time is returned instead.
        /// </summary>
        public static long ServerTick
        {
            get
            {
                if (Battle.BattleRepeatController.ReplayIsPlaying)
                {
                    return Battle.BattleRepeatController.Instance.ServerBattleTime;
                }
                return ClientTick - _serverDeltaTime;
            }
        }

        /// <summary>
        /// Server milliseconds elapsed between the two most recent Update calls. The first call
        /// reports the whole ServerTick, because _prevServerTick starts at 0.
        /// </summary>
        public static long ServerTickDelta
        {
            get;
            private set;
        }

        private static void UpdateServerTickDelta()
        {
            ServerTickDelta = ServerTick - _prevServerTick;
            _prevServerTick = ServerTick;
        }

        public static long ClientTick
        {
            get
            {
                // Unscaled real time since startup, so pausing or changing Time.timeScale does not
                // move this clock.
                return (long)(Time.realtimeSinceStartup * 1000f);
            }
        }

        /// <summary>
        /// Hard sync: the smoothed delta is snapped as well, so SmoothServerTick jumps at once
        /// instead of drifting.
        /// </summary>
        public static void SyncWithServerTime(long tick)
        {
            UpdateServerDeltaTime(tick);
            _smoothServerDeltaTime = _serverDeltaTime;
        }

        private static void UpdateServerDeltaTime(long tick)
        {
            // Positive when the client counter is ahead of the server clock; ServerTick subtracts
            // this value.
            _serverDeltaTime = ClientTick - tick;
        }

        private static long _firstDelta;
        private static List<long> _serverDeltas;

        /// <summary>
        /// Must be called before OnServerBattleTimeReceived records anything; until then, and after
        /// OutputServerDeltaLog, samples are ignored.
        /// </summary>
        public static void InitServerDeltaLog()
        {
            _serverDeltas = new List<long>();
        }

        public static void OnServerBattleTimeReceived(long serverBattleTime)
        {
            if (_serverDeltas == null)
            {
                return;
            }

            // Each sample is stored relative to the first one, so the list holds small offsets;
            // ServerDeltaMedian adds _firstDelta back.
            var currentDelta = ClientTick - serverBattleTime;
            if (_serverDeltas.Count == 0)
            {
                _firstDelta = currentDelta;
            }

            _serverDeltas.Add(currentDelta - _firstDelta);
        }

        /// <summary>
        /// Reading this sorts the log in place and, above 200 samples, removes the 10 lowest and 10
        /// highest, so every read can shrink it further. With 250 samples it keeps 230 and returns
        /// the one at index 115 plus _firstDelta. It returns 0 when the log is absent or empty.
        /// </summary>
        private static long ServerDeltaMedian
        {
            get
            {
                if (_serverDeltas == null || _serverDeltas.Count == 0)
                {
                    return 0;
                }

                _serverDeltas.Sort();
                if (_serverDeltas.Count > BigNumber)
                {
                    _serverDeltas.RemoveRange(0, SmallNumber);
                    _serverDeltas.RemoveRange(_serverDeltas.Count - SmallNumber, SmallNumber);
                }

                return _serverDeltas[_serverDeltas.Count / 2] + _firstDelta;
            }
        }

        public static void AppendServerDeltaLog(string str)
        {
        }

        public static void OutputServerDeltaLog()
        {
            // Drops the log entirely; collection stops until InitServerDeltaLog is called again.
            _serverDeltas = null;
        }

        public static void SyncWithServerTimeMedianSmooth()
        {
            // Replaces only the hard delta; the smoothed delta catches up through
            // UpdateSmoothServerTime.
            _serverDeltaTime = ServerDeltaMedian;
        }

        #region Smooth sync
        private static long _smoothServerDeltaTime;

        /// <summary>
        /// Same as ServerTick but based on the smoothed delta, so it moves without sudden jumps
        /// after a soft sync.
        /// </summary>
        public static long SmoothServerTick
        {
            get
            {
                if (Battle.BattleRepeatController.ReplayIsPlaying)
                {
                    return Battle.BattleRepeatController.Instance.ServerBattleTime;
                }
                return ClientTick - _smoothServerDeltaTime;
            }
        }

        /// <summary>
        /// Soft sync: only the hard delta changes, and the smoothed one converges over later
        /// frames.
        /// </summary>
        public static void SyncWithServerTimeSmooth(long serverTick)
        {
            UpdateServerDeltaTime(serverTick);
        }

        public static void DebugAddSecondToServerTime()
        {
            // Moving server time forward by one second lowers the delta by 1000.
            UpdateServerDeltaTime(ServerTick + 1000);
        }

        /// <summary>
        /// Must be called every frame for the smoothed delta to follow the hard one. The step is
        /// twice the frame time in milliseconds, rounded up. At a 16 ms frame it is about 32 ms, so
        /// a 100 ms gap closes in four frames, and the last step snaps exactly onto the target.
        /// </summary>
        public static void UpdateSmoothServerTime()
        {
            long smoothdelta = (long)Mathf.CeilToInt(2f * Time.deltaTime * 1000f);
            if (Mathf.Abs(_serverDeltaTime - _smoothServerDeltaTime) <= smoothdelta)
            {
                _smoothServerDeltaTime = _serverDeltaTime;
            }
            else
            {
                _smoothServerDeltaTime += (_serverDeltaTime - _smoothServerDeltaTime > 0 ? 1 : -1) * smoothdelta;
            }
        }
        #endregion

        /// <summary>
        /// Seconds between the current hard delta and the median of the log; 0.001 converts
        /// milliseconds to seconds.
        /// </summary>
        public static float GetSyncDelta(long serverTick)
        {
            return (_serverDeltaTime - ServerDeltaMedian)*0.001f;
        }
        #endregion

        #region UIStrategy

        private static BaseUIStrategy _uiStrategy = new BaseUIStrategy();

        public static BaseUIStrategy getUIStrategy
        {
            get
            {
                return _uiStrategy;
            }
        }

        /// <summary>
        /// Returns null when the current strategy is not a T.
        /// </summary>
        public static T getTypizedUIStrategy<T>() where T : BaseUIStrategy
        {
            return _uiStrategy as T;
        }

        /// <summary>
        /// Write-only. The incoming strategy first receives the current one through
        /// ApplyAnotherStrategy, then replaces it. A null value throws before anything changes.
        /// </summary>
        public static BaseUIStrategy setUIStrategy
        {
            set
            {
                value.ApplyAnotherStrategy(_uiStrategy);
                _uiStrategy = value;
            }
        }

        #endregion

        public static readonly Dictionary<string, string> ErrorCodesLocalization = new Dictionary<string, string>();

        public static long startNotificationBarTime = 0L;

        /// <summary>
        /// Expected once per frame; it drives ServerTickDelta.
        /// </summary>
        public static void Update()
        {
            UpdateServerTickDelta();
        }

        public static bool IsMobile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Editor platforms are reported as the matching desktop player, so platform checks behave
        /// as they would in a build.
        /// </summary>
        public static RuntimePlatform PlatformWithoutEditor
        {
            get
            {
                if (Application.platform == RuntimePlatform.OSXEditor)
                {
                    return RuntimePlatform.OSXPlayer;
                }
                else if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                else
                {
                    return Application.platform;
                }
            }
        }

        #region Configs variables

        public static string NoWebsite = "no website";
        /// <summary>
        /// Empty means there is no config server, and ConfigAssetStruct then leaves its uri null.
        /// </summary>
        public static string GameServerDomainName = string.Empty;
        public static string ConfigServer = string.Empty;

        public static bool SSL_CONNECTION = false;
        public static bool ZIP_TRAFFIC = false;
        public static List<string> MasterConfigAdresses;
        public static string MasterConfigId = string.Empty;
        public static int PolicyServerPort = 80;

        public static string MATAdvertiserId = "YOUR_MAT_ADVERTISER_ID";
        public static string MATConversionKey = "YOUR_MAT_CONVERSION_KEY";
        public static bool MATDebug = true;

        public static string KontagentApiKey = "YOUR_KONTAGENT_API_KEY";

        public static bool IAPDebug = true;

        public static string TapJoyAppId = string.Empty;
        public static string TapJoyAppSecretKey = string.Empty;

        public static string UrbanAirshipAppKey = string.Empty;
        public static string UrbanAirshipAppSecret = string.Empty;

        public static string AratogGoogleAnalyticsId = "YOUR_GOOGLE_ANALYTICS_ID";
        public static string AratogGoogleAnalyticsAppName = "Astro Lords";
        public static string EvvitraGoogleAnalyticsId = "YOUR_GOOGLE_ANALYTICS_ID";
        public static string EvvitraGoogleAnalyticsAppName = "Analytics EVVITRA";

        public static bool NETWORK_DELAY_EMULATION_ENABLED = false;
        public static float NETWORK_DELAY_EMULATION_MIN = 1.5f;
        public static float NETWORK_DELAY_EMULATION_MAX = 1.5f;

        #endregion

        public static AuthType authType = AuthType.UNKNOWN;

        public static long LastDestinationBaseInTransportationPopup;
        public static long LastSourceBaseInTransportationPopup;
    }
}
