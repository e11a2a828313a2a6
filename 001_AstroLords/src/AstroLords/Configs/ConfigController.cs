/*
 * Downloads the config files from the config server named in the master config
 * (AppGlobalVariables.ConfigServer) and parses each into its config class. A file's address is
 * "<ConfigServer>/<ConfigAssetType name>.json", followed by "?v=<config version>" when the version
 * config names one. StartActualizeConfigVersion fetches the version config first; DownloadConfigs
 * then fetches the localization tables, the common configs and BasesConfig's files, and once all
 * have arrived parses them in ConfigAssetType order and raises OnDownloadConfigCompleteEvent.
 * Files are JSON objects read through CommandData; the officer, improve and artefact files hold
 * their cards in an "items" array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.ConfigRefactor;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Utilities;
using AstroLords.Clans;
using AstroLords.Domain;
using AstroLords.Domain.Config;
using AstroLords.Fractions;
using AstroLords.InternalMail;
using AstroLords.Premium;
using AstroLords.Quests;
using AstroLords.Shop;
using AstroLords.Tutorial;
using AstroLords.UI.DailyPrize;
using AstroLords.UI.Rating;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Configs
{
    public class ConfigController
    {
        /// <summary>
        /// A config's file name is its ConfigAssetType name plus this extension, and TypeByStruct
        /// strips it again to recover the type.
        /// </summary>
        public const string ConfigFileExtension = ".json";
        public const string ListItemsKey = "items";
        private const string EmbeddedConfigsPath = "Configs/";
        private const string ConfigVersionKey = "configVersion";

        /// <summary>
        /// Maps each config that is created generically from its data to its class. A type that is
        /// neither in this map nor handled by a special branch in SetConfigStructs is never
        /// downloaded.
        /// </summary>
        private static readonly Dictionary<ConfigAssetType, Type> ConfigTypes = new Dictionary<ConfigAssetType, Type>
        {
            { ConfigAssetType.ConfigShip, typeof(ShipsConfig) },
            { ConfigAssetType.ConfigWeapon, typeof(WeaponConfig) },
            { ConfigAssetType.ConfigSkills, typeof(SkillConfig) },
            { ConfigAssetType.ConfigRating, typeof(RatingConfig) },
            { ConfigAssetType.ConfigDailyRewards, typeof(DailyRewardConfig) },
            { ConfigAssetType.ConfigQuests, typeof(QuestsConfig) },
            { ConfigAssetType.ConfigScience, typeof(ScienceConfig) },
            { ConfigAssetType.ConfigAuction, typeof(AuctionConfigInfo) },
            { ConfigAssetType.ConfigDiplomacy, typeof(DiplomacyConfig) },
            { ConfigAssetType.ConfigMissons, typeof(MissionConfig) },
            { ConfigAssetType.ConfigProfile, typeof(ProfileConfig) },
            { ConfigAssetType.ConfigInternalMail, typeof(InternalMailConfig) },
            { ConfigAssetType.ConfigShop, typeof(ShopConfig) },
            { ConfigAssetType.ConfigShopPrices, typeof(ShopPricesConfig) },
            { ConfigAssetType.ConfigMarket, typeof(MarketConfig) },
            { ConfigAssetType.ConfigEvents, typeof(EventsConfig) },
            { ConfigAssetType.ConfigOortCloud, typeof(OortCloudConfig) },
            { ConfigAssetType.ConfigStarbase, typeof(StarbaseConfig) },
            { ConfigAssetType.ConfigUser, typeof(UserConfig) },
            { ConfigAssetType.ConfigContracts, typeof(ConfigContracts) },
            { ConfigAssetType.ConfigBoss, typeof(ConfigBoss) },
            { ConfigAssetType.ConfigLord, typeof(ConfigLord) },
            { ConfigAssetType.ConfigAutoJoinBattles, typeof(ConfigAutoJoinBattle) },
            { ConfigAssetType.ConfigPremiumServices, typeof(PremiumServicesConfig) },
            { ConfigAssetType.ConfigLordExperience, typeof(ConfigLordExperience) },
            { ConfigAssetType.ConfigChat, typeof(ConfigChat) },
            { ConfigAssetType.ConfigMobileInApp, typeof(ConfigMobileInApp) },
            { ConfigAssetType.ConfigGeneralPresets, typeof(ConfigGeneralPresets) },
            { ConfigAssetType.ConfigUserName, typeof(ConfigUserName) },
            { ConfigAssetType.ConfigQuestsVisualization, typeof(QuestsVisualizationConfig) },
            { ConfigAssetType.ConfigTutorial, typeof(TutorialConfig) },
            { ConfigAssetType.ConfigCurrencyExchange, typeof(ConfigCurrencyExchange) },
            { ConfigAssetType.ConfigBattleRepeat, typeof(ConfigBattleRepeat) },
            { ConfigAssetType.GeneralVisualization, typeof(ConfigGeneralVisualization) },
            { ConfigAssetType.ConfigWeaponVisualization, typeof(WeaponVisualizationConfig) },
            { ConfigAssetType.ConfigBattleRetreat, typeof(ConfigBattleRetreat) },
            { ConfigAssetType.ConfigBattlePresets, typeof(BattlePresetsConfig) },
            { ConfigAssetType.ConfigQuestBattleVisualization, typeof(BattleVisualizationConfig) },
            { ConfigAssetType.ConfigTimedBuffs, typeof(ConfigTimedBuffs) },
            { ConfigAssetType.ConfigClans, typeof(ClanConfig) },
            { ConfigAssetType.ConfigClanSkills, typeof(ClanSkillsConfig) },
            { ConfigAssetType.ConfigFractions, typeof(FractionsConfig) },
            { ConfigAssetType.ConfigScienceVisualization, typeof(SciencesVisualizationConfig) },
        };

        /// <summary>
        /// Created lazily on first access to Instance.
        /// </summary>
        private static ConfigController _instance;

        public static ConfigController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigController();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Shared static download lists, filled by SetConfigStructs and emptied by ClearConfigs;
        /// DownloadConfigs refills them when the localization list is empty.
        /// </summary>
        public static readonly List<ConfigAssetStruct> LocalizationConfigAssetsToDownload = new List<ConfigAssetStruct>();
        public static readonly List<ConfigAssetStruct> CommonConfigAssetsToDownload = new List<ConfigAssetStruct>();

        /// <summary>
        /// Null until the version config has been read; empty when it names no config version.
        /// </summary>
        private static string _actualConfigVersion;

        /// <summary>
        /// Becomes true again after ClearConfigs, until the version config has been read once more.
        /// </summary>
        public static bool ActualConfigVersionUnknown
        {
            get { return _actualConfigVersion == null; }
        }

        /// <summary>
        /// Raised after a full download and parse, and again on every later DownloadConfigs call
        /// once everything is loaded.
        /// </summary>
        public event Action OnDownloadConfigCompleteEvent;

        /// <summary>
        /// Each config is stored twice, by its concrete class and by its key, so either lookup
        /// finds it.
        /// </summary>
        private readonly Dictionary<Type, BaseConfigInfo> _configsByType = new Dictionary<Type, BaseConfigInfo>();
        private readonly Dictionary<object, BaseConfigInfo> _configsByKey = new Dictionary<object, BaseConfigInfo>();
        /// <summary>
        /// Card configs from the officers, improves and artefacts files, keyed by card name.
        /// </summary>
        private readonly Dictionary<string, EnhancementConfigInfo> _enhancements = new Dictionary<string, EnhancementConfigInfo>();
        private readonly List<LocalizationConfig> _localizations = new List<LocalizationConfig>();
        /// <summary>
        /// Raw text of each downloaded config, held only until ParseDownloadedConfigs runs.
        /// </summary>
        private readonly Dictionary<ConfigAssetType, string> _downloadedTexts = new Dictionary<ConfigAssetType, string>();
        private bool _downloading;
        private bool _basesConfigDownloaded;
        /// <summary>
        /// Counts the common and localization downloads still outstanding; BasesConfig's download
        /// is tracked by _basesConfigDownloaded instead.
        /// </summary>
        private int _pendingDownloads;

        public bool IsDownloadedAllConfigs { get; private set; }

        public IList<LocalizationConfig> LocalizationConfigs
        {
            get { return _localizations.AsReadOnly(); }
        }

        private static bool IsLocalization(ConfigAssetType type)
        {
            // Classified by the enum name's "Localization" prefix, plus ErrorCodeLocalization,
            // which lacks that prefix.
            return type.ToString().StartsWith("Localization") || type == ConfigAssetType.ErrorCodeLocalization;
        }

        private static ConfigAssetStruct CreateStruct(ConfigAssetType type, Type assetType)
        {
            // For example, ConfigShip becomes the file name "ConfigShip.json".
            return new ConfigAssetStruct(type + ConfigFileExtension, assetType);
        }

        private static ConfigAssetType TypeByStruct(ConfigAssetStruct asset)
        {
            // The reverse of CreateStruct: "ConfigShip.json" loses its five-character extension
            // and is parsed back to ConfigShip, so the name must match an enum value exactly.
            string name = asset.ConfigName.Substring(0, asset.ConfigName.Length - ConfigFileExtension.Length);
            return (ConfigAssetType)Enum.Parse(typeof(ConfigAssetType), name);
        }

        private static string VersionQuery
        {
            // Null both before the version is known and when it is empty, so no query is added; a
            // version "a b" gives "v=a%20b".
            get { return string.IsNullOrEmpty(_actualConfigVersion) ? null : "v=" + Uri.EscapeDataString(_actualConfigVersion); }
        }

        /// <summary>
        /// Downloads the version config, hands it to VersionConfig (which tells VersionController
        /// the required client version) and remembers the config version it names.
        /// </summary>
        public static void StartActualizeConfigVersion(Action<bool, string> onFinished)
        {
            ConfigAssetStruct asset = CreateStruct(ConfigAssetType.ConfigVersion, typeof(VersionConfig));
            // The tick-based query differs on each call, so no two version requests ask for the
            // same address.
            ConfigZipLoader.Load(asset, "t=" + DateTime.UtcNow.Ticks, (text, error) =>
            {
                if (error != null)
                {
                    Debug.LogError("Version config downloading failed: " + error);
                    onFinished(false, error);
                    return;
                }

                // Text that yields no CommandData is reported as a parsing error, and no version
                // is remembered.
                CommandData data = CommandDataConverter.FromJsonStringToCommandData(text, "parsing config " + ConfigAssetType.ConfigVersion);
                if (data == null)
                {
                    onFinished(false, "CONFIG_PARSING_ERROR");
                    return;
                }
                // The VersionConfig is registered before the version is stored, so it is in place
                // by the time onFinished reports success.
                Instance.AddConfig(new VersionConfig(data));
                // A missing key gives an empty string rather than null, which marks the version as
                // known but unnamed; VersionQuery then adds no query.
                _actualConfigVersion = data.ContainsKey(ConfigVersionKey) ? data.GetString(ConfigVersionKey) : string.Empty;
                Debug.Log("Actual config version: '" + _actualConfigVersion + "'");
                onFinished(true, string.Empty);
            });
        }

        /// <summary>
        /// Reads the configs shipped with the client (Resources/Configs/&lt;class name&gt;), which are
        /// needed before the download: the loading hints.
        /// </summary>
        public void InitEmbeddedConfigs()
        {
            // Looks up the asset "Configs/ConfigLoadingHints" among the client's resources.
            var hints = Resources.Load(EmbeddedConfigsPath + typeof(ConfigLoadingHints).Name, typeof(TextAsset)) as TextAsset;
            // A missing or empty asset simply leaves the loading hints unset.
            if (hints == null || string.IsNullOrEmpty(hints.text))
            {
                Debug.Log("No embedded loading hints");
                return;
            }
            CommandData data = CommandDataConverter.FromJsonStringToCommandData(hints.text, "parsing embedded loading hints");
            if (data != null)
            {
                AddConfig(new ConfigLoadingHints(data));
            }
        }

        /// <summary>
        /// Fills the download lists; the config server must be known, so this runs after the
        /// master config has been read.
        /// </summary>
        public void SetConfigStructs()
        {
            LocalizationConfigAssetsToDownload.Clear();
            CommonConfigAssetsToDownload.Clear();
            // Each enum value goes to the first branch that matches it. ConfigVersion matches none
            // and is fetched separately by StartActualizeConfigVersion.
            foreach (ConfigAssetType type in Enum.GetValues(typeof(ConfigAssetType)))
            {
                if (IsLocalization(type))
                {
                    LocalizationConfigAssetsToDownload.Add(CreateStruct(type, typeof(LocalizationConfig)));
                }
                else if (type == ConfigAssetType.ConfigSound || type == ConfigAssetType.ConfigStatistics)
                {
                    // Sound and statistics are kept as raw CommandData and handed to their own
                    // handlers in ParseConfig.
                    CommonConfigAssetsToDownload.Add(CreateStruct(type, typeof(CommandData)));
                }
                else if (type == ConfigAssetType.ConfigOfficers || type == ConfigAssetType.ConfigImproves)
                {
                    // Officers and improves share one card config class; their files are read as
                    // "items" lists.
                    CommonConfigAssetsToDownload.Add(CreateStruct(type, typeof(TimeEnhancementConfigInfo)));
                }
                else if (type == ConfigAssetType.ConfigArtefacts)
                {
                    CommonConfigAssetsToDownload.Add(CreateStruct(type, typeof(ArtifactConfigInfo)));
                }
                else if (ConfigTypes.ContainsKey(type))
                {
                    CommonConfigAssetsToDownload.Add(CreateStruct(type, ConfigTypes[type]));
                }
            }
            // BasesConfig fills its own file list, which DownloadConfigs downloads separately.
            BasesConfig.SetConfigStructs();
        }

        public void DownloadConfigs()
        {
            // Once everything has loaded, a repeat call only raises the completion event again.
            if (IsDownloadedAllConfigs)
            {
                RaiseDownloadComplete();
                return;
            }
            // A call during a running download does nothing more; its caller learns of completion
            // through the same event.
            if (_downloading)
            {
                return;
            }
            // Refills the lists when they are empty, for example after ClearConfigs.
            if (LocalizationConfigAssetsToDownload.Count == 0)
            {
                SetConfigStructs();
            }

            // Resets the per-run state, so texts or flags from an earlier run cannot count toward
            // this one.
            _downloading = true;
            _basesConfigDownloaded = false;
            _downloadedTexts.Clear();
            ConfigZipLoader.Reset();

            var assets = new List<ConfigAssetStruct>(LocalizationConfigAssetsToDownload);
            assets.AddRange(CommonConfigAssetsToDownload);
            // Set to the full count before the first Load. Completion also needs the bases flag,
            // which is still false here, so even a load that answers at once cannot end the run
            // early.
            _pendingDownloads = assets.Count;
            foreach (ConfigAssetStruct asset in assets)
            {
                // The type is a fresh local on each iteration, so each callback records the type
                // of its own file.
                ConfigAssetType type = TypeByStruct(asset);
                ConfigZipLoader.Load(asset, VersionQuery, (text, error) => OnConfigDownloaded(type, text, error));
            }
            BasesConfig.Instance.DownloadConfigs(VersionQuery, OnBasesConfigDownloaded);
        }

        private void OnConfigDownloaded(ConfigAssetType type, string text, string error)
        {
            // A callback that arrives after the run has ended or been cleared is ignored.
            if (!_downloading)
            {
                return;
            }
            // A failed download still counts down, so one failure cannot block completion; only
            // its text is missing.
            _pendingDownloads--;
            if (error != null)
            {
                Debug.LogError("Config " + type + " downloading failed: " + error);
            }
            else
            {
                _downloadedTexts[type] = text;
            }
            TryFinishDownloading();
        }

        private void OnBasesConfigDownloaded()
        {
            if (!_downloading)
            {
                return;
            }
            _basesConfigDownloaded = true;
            TryFinishDownloading();
        }

        private void TryFinishDownloading()
        {
            // Finishes only when every file has answered and BasesConfig has reported back, in
            // whichever order those arrive.
            if (_pendingDownloads > 0 || !_basesConfigDownloaded)
            {
                return;
            }
            // Cleared first, so any callback that comes later is ignored.
            _downloading = false;

            // A config that could not be downloaded stays missing; the rest are still parsed, so
            // the game goes on and only the parts needing the missing config fail.
            int expected = LocalizationConfigAssetsToDownload.Count + CommonConfigAssetsToDownload.Count;
            // For example, with 40 expected files of which 38 arrived, this logs "38 of 40" and
            // parsing still goes ahead.
            if (_downloadedTexts.Count < expected || !BasesConfig.Instance.AllConfigsDownloaded)
            {
                Debug.LogError(string.Format("Configs downloading incomplete: {0} of {1} downloaded", _downloadedTexts.Count, expected));
            }

            // Parsing runs first, then localization and the bases configs are set up. Only after
            // that are the flag set and the event raised, so handlers see the finished state.
            ParseDownloadedConfigs();
            Localization.InitLocalizationInstance();
            BasesConfig.Instance.ParseConfigs();
            // Set even when some files are missing, so a later DownloadConfigs will not retry
            // them.
            IsDownloadedAllConfigs = true;
            Debug.Log("All configs downloaded and parsed");
            RaiseDownloadComplete();
        }

        private void RaiseDownloadComplete()
        {
            // Skipped when nobody has subscribed.
            if (OnDownloadConfigCompleteEvent != null)
            {
                OnDownloadConfigCompleteEvent();
            }
        }

        private void ParseDownloadedConfigs()
        {
            // Clears earlier results first, so a repeated parse does not mix old and new
            // localizations or cards.
            _localizations.Clear();
            _enhancements.Clear();
            ArtifactConfigInfo.Init();

            // Parses in enum order and skips each type whose text never arrived.
            foreach (ConfigAssetType type in Enum.GetValues(typeof(ConfigAssetType)))
            {
                string text;
                if (!_downloadedTexts.TryGetValue(type, out text))
                {
                    continue;
                }

                CommandData data = CommandDataConverter.FromJsonStringToCommandData(text, "parsing config " + type);
                // Text that yields no CommandData is skipped without a further log here.
                if (data == null)
                {
                    continue;
                }
                // An exception in one config is logged, and the remaining configs are still
                // parsed.
                try
                {
                    ParseConfig(type, data);
                }
                catch (Exception e)
                {
                    Debug.LogError("Config " + type + " parsing failed: " + e);
                }
            }
            // Once the texts are dropped, DownloadedConfigsCount relies on IsDownloadedAllConfigs.
            _downloadedTexts.Clear();
        }

        private void ParseConfig(ConfigAssetType type, CommandData data)
        {
            // Checked before the switch, so every localization file becomes a LocalizationConfig.
            if (IsLocalization(type))
            {
                _localizations.Add(new LocalizationConfig(data));
                return;
            }

            switch (type)
            {
                case ConfigAssetType.ConfigSound:
                    // Sound settings are dropped when no SoundController exists.
                    if (SoundController.Instance != null)
                    {
                        SoundController.Instance.ParseSoundConfig(data);
                    }
                    return;
                case ConfigAssetType.ConfigStatistics:
                    StatisticsConfigInfo.Init(data);
                    return;
                case ConfigAssetType.ConfigOfficers:
                case ConfigAssetType.ConfigImproves:
                    // Each element of "items" is cast to CommandData. A missing "items" array or a
                    // bad element throws, and the catch in ParseDownloadedConfigs logs it.
                    foreach (CommandData item in data.GetArray(ListItemsKey))
                    {
                        // Officers and improves share the same card map, so a card name repeated
                        // later in enum order replaces the earlier entry.
                        AddEnhancement(new TimeEnhancementConfigInfo(item));
                    }
                    return;
                case ConfigAssetType.ConfigArtefacts:
                    foreach (CommandData item in data.GetArray(ListItemsKey))
                    {
                        AddEnhancement(new ArtifactConfigInfo(item));
                    }
                    return;
            }

            Type configType;
            if (ConfigTypes.TryGetValue(type, out configType))
            {
                // The mapped class is created from the data and cast to BaseConfigInfo; a type
                // without a mapping is ignored.
                AddConfig((BaseConfigInfo)ClassUtils.createInstance(configType, data));
            }
        }

        private void AddEnhancement(EnhancementConfigInfo config)
        {
            // A card with an already known name replaces the earlier one.
            _enhancements[config.name] = config;
        }

        private void AddConfig(BaseConfigInfo config)
        {
            // Re-adding a config of the same class or key replaces the earlier one in that map.
            _configsByType[config.GetType()] = config;
            _configsByKey[config.key] = config;
        }

        public int DownloadedConfigsCount()
        {
            if (IsDownloadedAllConfigs)
            {
                // After a finished run the texts are gone, so the planned file count is reported,
                // even if some downloads failed.
                return LocalizationConfigAssetsToDownload.Count + CommonConfigAssetsToDownload.Count;
            }
            return _downloadedTexts.Count;
        }

        public bool ConfigExists<T>() where T : class
        {
            // Matches the exact stored class only; asking for a base class returns false.
            return _configsByType.ContainsKey(typeof(T));
        }

        public T getConfig<T>() where T : class
        {
            BaseConfigInfo config;
            if (!_configsByType.TryGetValue(typeof(T), out config))
            {
                // A missing config is logged and gives null, so callers must handle null.
                Debug.LogError("Config " + typeof(T).Name + " is not loaded");
                return null;
            }
            return config as T;
        }

        public AuctionConfigInfo auctionConfigByKey(string key)
        {
            BaseConfigInfo config;
            // A missing key or a config that is not an AuctionConfigInfo gives null without a log.
            _configsByKey.TryGetValue(key, out config);
            return config as AuctionConfigInfo;
        }

        public EnhancementConfigInfo enhancementConfigByKey(string key)
        {
            EnhancementConfigInfo config;
            // An unknown card name is logged and gives null.
            if (!_enhancements.TryGetValue(key, out config))
            {
                Debug.LogError("No card config " + key);
            }
            return config;
        }

        public TimeEnhancementConfigInfo timeEnhancementConfigByKey(string key)
        {
            // Null both for unknown names and for card configs of another class, such as
            // artefacts.
            return enhancementConfigByKey(key) as TimeEnhancementConfigInfo;
        }

        /// <summary>
        /// All localization texts of the language, with English texts for keys the language lacks.
        /// </summary>
        public Dictionary<string, string> GetLocalizationTexts(string language)
        {
            var texts = new Dictionary<string, string>();
            foreach (LocalizationConfig localization in _localizations)
            {
                // The English pass runs first so that the second pass can replace those texts. If
                // English has A and B and the language has only A, the result holds the language's
                // A and the English B.
                localization.CopyTexts(AppGlobalConstants.Languages.EN, texts);
            }
            foreach (LocalizationConfig localization in _localizations)
            {
                localization.CopyTexts(language, texts);
            }
            return texts;
        }

        /// <summary>
        /// Forgets every downloaded config and the config version, so that the next login
        /// downloads them again.
        /// </summary>
        public static void ClearConfigs()
        {
            // Back to null, so ActualConfigVersionUnknown is true until the version config is read
            // again.
            _actualConfigVersion = null;
            LocalizationConfigAssetsToDownload.Clear();
            CommonConfigAssetsToDownload.Clear();
            ConfigZipLoader.Reset();
            // BasesConfig is cleared as well, since DownloadConfigs downloads and parses its files
            // in the same run.
            BasesConfig.Instance.Clear();

            ConfigController instance = Instance;
            instance._configsByType.Clear();
            instance._configsByKey.Clear();
            instance._enhancements.Clear();
            instance._localizations.Clear();
            instance._downloadedTexts.Clear();
            instance._downloading = false;
            instance._pendingDownloads = 0;
            // With the flag off and the lists empty, the next DownloadConfigs rebuilds the lists
            // and downloads everything again.
            instance.IsDownloadedAllConfigs = false;
        }
    }
}
