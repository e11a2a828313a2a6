/*
 * The asteroid (base) and building configs, downloaded with the other configs from two files:
 * "ConfigBases.json" holds the global asteroid settings, the spoiling order and one entry per base
 * type; "ConfigBuildings.json" holds {"buildings": [BuildingConfig, ...]}. Times are milliseconds.
 *
 * ConfigBases.json:
 * {"MaxNameLength": n, "ExtendedLifeTime": ms, "ExtendedLifeTimePrice": {price},
 *  "RejectedAsteroidLifeTime": ms, "RejectAsteroidPrice": {price},
 *  "LifetimeExpireUINotificationInterval": ms, "LifetimeExpireUINotificationInAdvanceInterval": ms,
 *  "spoilOrder": {"<category name>": ["<entity name>", ...]},
 *  "bases": {"<BaseType>": {"mapMaxLines": n, "ResearchPointsGeneration": x,
 *            "resourcePositions": [{"radius", "shiftOnRadius", "openingLevel"}], "buffs": [...]}}}
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Clean.ConfigRefactor;
using Assets.Scripts.Utilities;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;
using BaseLogic;
using UnityEngine;

namespace Assets.Scripts.Clean.Configuration
{
    /// <summary>
    /// Holds the parsed configs in one shared instance, filled in order: DownloadConfigs (which
    /// fills the static file list through SetConfigStructs when it is empty), then its callback,
    /// then ParseConfigs, then the getters. The downloaded texts wait in a dictionary keyed by file
    /// name until ParseConfigs reads, parses and drops them. A file whose download failed has no
    /// text, so ParseConfigs skips it and the earlier parsed data of that file stays. Clear empties
    /// everything, the static file list included, so the next download starts from SetConfigStructs
    /// again.
    /// </summary>
    public class BasesConfig
    {
        public const string BasesFileName = "ConfigBases" + ConfigController.ConfigFileExtension;
        public const string BuildingsFileName = "ConfigBuildings" + ConfigController.ConfigFileExtension;

        /// <summary>
        /// The server sends the number of the type.
        /// </summary>
        public enum BaseType
        {
            /// <summary>
            /// NONE stands for no shown base and is never a key of the parsed bases.
            /// </summary>
            NONE = -1,
            MAIN_DEFAULT = 0,
            MAIN_PREMIUM_1 = 1,
            MAIN_PREMIUM_2 = 2,
            MAIN_PREMIUM_3 = 3,
            SECONDARY_1 = 4,
            SECONDARY_2 = 5,
            SECONDARY_3 = 6,
            SECONDARY_PREMIUM_1 = 7,
            SECONDARY_PREMIUM_2 = 8,
            SECONDARY_PREMIUM_3 = 9,
            ALIEN = 10,
            EMPTY = 11
        }

        public class BaseConfig
        {
            public class HexPosition
            {
                public readonly int radius;
                public readonly int shiftOnRadius;
                public readonly int openingLevel;

                public HexPosition(CommandData data)
                {
                    radius = data.GetInt("radius");
                    shiftOnRadius = data.GetInt("shiftOnRadius");
                    // The opening level is optional and defaults to 0, the same value
                    // GetResourceOpeningLevel gives a hex that is no resource position.
                    openingLevel = data.ContainsKey("openingLevel") ? data.GetInt("openingLevel") : 0;
                }
            }

            public readonly int mapMaxLines;
            public readonly float ResearchPointsGeneration;
#pragma warning disable 612, 618
            /// <summary>
            /// Warnings 612 and 618 are the obsolete-member warnings, silenced around the use of
            /// BuffsContainer.
            /// </summary>
            public readonly List<BuffsContainer> Buffs = new List<BuffsContainer>();
#pragma warning restore 612, 618
            private readonly List<HexPosition> _resourcePositions = new List<HexPosition>();

            public BaseConfig(CommandData data)
            {
                mapMaxLines = data.GetInt("mapMaxLines");
                // Optional; a base type without it generates 0.
                ResearchPointsGeneration = data.ContainsKey("ResearchPointsGeneration") ? data.GetFloat("ResearchPointsGeneration") : 0f;
                foreach (CommandData position in ConfigDataReader.ReadObjects(data, "resourcePositions"))
                {
                    _resourcePositions.Add(new HexPosition(position));
                }
#pragma warning disable 612, 618
                foreach (CommandData buff in ConfigDataReader.ReadObjects(data, "buffs"))
                {
                    Buffs.Add(new BuffsContainer(buff, true));
                }
#pragma warning restore 612, 618
            }

            public List<HexPosition> GetResourcePositions()
            {
                // The list itself is returned, so a caller that changes it changes the config.
                return _resourcePositions;
            }

            /// <summary>
            /// The main building level that opens the resource hex; 0 for a hex that is no
            /// resource position.
            /// </summary>
            public int GetResourceOpeningLevel(Hexagon hex)
            {
                foreach (HexPosition position in _resourcePositions)
                {
                    // Radius is compared with the hex line and shiftOnRadius with its place in the
                    // line; with duplicate positions the first in config order wins.
                    if (position.radius == hex.line && position.shiftOnRadius == hex.linePosition)
                    {
                        return position.openingLevel;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Static, so every instance shares it; SetConfigStructs refills it and Clear empties it.
        /// </summary>
        public static readonly List<ConfigAssetStruct> ConfigAssetsToDownload = new List<ConfigAssetStruct>();

        private static BasesConfig _instance;

        public static BasesConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BasesConfig();
                }
                return _instance;
            }
        }

        public int MaxNameLength { get; private set; }
        public long ExtendedLifeTime { get; private set; }
        public EntityContainer ExtendedLifeTimePrice { get; private set; }
        public long RejectedAsteroidLifeTime { get; private set; }
        public EntityContainer RejectAsteroidPrice { get; private set; }
        public long LifetimeExpireUINotificationInterval { get; private set; }
        public long LifetimeExpireUINotificationInAdvanceInterval { get; private set; }

        /// <summary>
        /// ParseConfigs sets it even when a file failed; only Clear resets it.
        /// </summary>
        public bool IsDownloadedAllConfigs { get; private set; }

        private readonly Dictionary<string, string> _downloadedTexts = new Dictionary<string, string>();
        private readonly Dictionary<BaseType, BaseConfig> _bases = new Dictionary<BaseType, BaseConfig>();
        private readonly Dictionary<EntityType, BuildingConfig> _buildings = new Dictionary<EntityType, BuildingConfig>();
        private readonly Dictionary<EntityCategory, List<EntityType>> _spoilOrder = new Dictionary<EntityCategory, List<EntityType>>();
        private int _pendingDownloads;
        private Action _onDownloaded;

        public static void SetConfigStructs()
        {
            ConfigAssetsToDownload.Clear();
            ConfigAssetsToDownload.Add(new ConfigAssetStruct(BasesFileName, typeof(BasesConfig)));
            ConfigAssetsToDownload.Add(new ConfigAssetStruct(BuildingsFileName, typeof(BuildingConfig)));
        }

        public static bool IsMainOrSecondary(BaseType type)
        {
            return type != BaseType.NONE && type != BaseType.ALIEN && type != BaseType.EMPTY;
        }

        public bool AllConfigsDownloaded
        {
            // ParseConfigs empties the texts, so afterwards this is false; DownloadedConfigsCount
            // covers that case through IsDownloadedAllConfigs. With two files and one failed
            // download it compares 1 with 2.
            get { return _downloadedTexts.Count == ConfigAssetsToDownload.Count; }
        }

        public int DownloadedConfigsCount()
        {
            return IsDownloadedAllConfigs ? ConfigAssetsToDownload.Count : _downloadedTexts.Count;
        }

        /// <summary>
        /// Downloads the files and calls onDownloaded once every download has ended, successfully
        /// or not; ConfigController then parses them through ParseConfigs.
        /// </summary>
        public void DownloadConfigs(string query, Action onDownloaded)
        {
            if (ConfigAssetsToDownload.Count == 0)
            {
                SetConfigStructs();
            }
            _downloadedTexts.Clear();
            _onDownloaded = onDownloaded;
            // The counter is set before any load starts because ConfigZipLoader.Load calls back at
            // once when a file has no server address; set later, that early callback could bring
            // it to zero too soon.
            _pendingDownloads = ConfigAssetsToDownload.Count;
            // A copy is walked, so callbacks fired during the loop cannot break the enumeration by
            // changing the static list.
            foreach (ConfigAssetStruct asset in new List<ConfigAssetStruct>(ConfigAssetsToDownload))
            {
                string name = asset.ConfigName;
                ConfigZipLoader.Load(asset, query, (text, error) =>
                {
                    if (error != null)
                    {
                        Debug.LogError("Config " + name + " downloading failed: " + error);
                    }
                    else
                    {
                        _downloadedTexts[name] = text;
                    }
                    // Failures count down too, so the callback runs once all downloads have ended,
                    // even if some failed.
                    _pendingDownloads--;
                    if (_pendingDownloads == 0 && _onDownloaded != null)
                    {
                        Action callback = _onDownloaded;
                        // The field is cleared before the call, so the callback runs once and a
                        // new DownloadConfigs started inside it keeps its own callback.
                        _onDownloaded = null;
                        callback();
                    }
                });
            }
        }

        public void ParseConfigs()
        {
            // A file with no downloaded text gives null and is skipped.
            CommandData data = ReadDownloaded(BasesFileName);
            if (data != null)
            {
                ParseBases(data);
            }
            data = ReadDownloaded(BuildingsFileName);
            if (data != null)
            {
                ParseBuildings(data);
            }
            _downloadedTexts.Clear();
            IsDownloadedAllConfigs = true;
        }

        private CommandData ReadDownloaded(string fileName)
        {
            string text;
            if (!_downloadedTexts.TryGetValue(fileName, out text))
            {
                return null;
            }
            return CommandDataConverter.FromJsonStringToCommandData(text, "parsing config " + fileName);
        }

        public void Clear()
        {
            _downloadedTexts.Clear();
            _bases.Clear();
            _buildings.Clear();
            _spoilOrder.Clear();
            _onDownloaded = null;
            _pendingDownloads = 0;
            IsDownloadedAllConfigs = false;
            ConfigAssetsToDownload.Clear();
        }

        private void ParseBases(CommandData data)
        {
            MaxNameLength = data.GetInt("MaxNameLength");
            ExtendedLifeTime = data.GetLong("ExtendedLifeTime");
            ExtendedLifeTimePrice = new EntityContainer(data.GetCommandData("ExtendedLifeTimePrice"));
            RejectedAsteroidLifeTime = data.GetLong("RejectedAsteroidLifeTime");
            RejectAsteroidPrice = new EntityContainer(data.GetCommandData("RejectAsteroidPrice"));
            LifetimeExpireUINotificationInterval = data.GetLong("LifetimeExpireUINotificationInterval");
            LifetimeExpireUINotificationInAdvanceInterval = data.GetLong("LifetimeExpireUINotificationInAdvanceInterval");

            // The spoil order is optional; without it no category is listed and CanBeSpoiled is
            // false for every type.
            _spoilOrder.Clear();
            if (data.ContainsKey("spoilOrder"))
            {
                CommandData spoilOrder = data.GetCommandData("spoilOrder");
                foreach (string categoryName in spoilOrder.GetKeys())
                {
                    var types = new List<EntityType>();
                    foreach (string typeName in ConfigDataReader.ReadList<string>(spoilOrder, categoryName))
                    {
                        types.Add(Entity.NameToEntityType(typeName));
                    }
                    // Two names that map to the same category leave the later list.
                    _spoilOrder[Entity.NameToEntityCategory(categoryName)] = types;
                }
            }

            _bases.Clear();
            CommandData bases = data.GetCommandData("bases");
            foreach (string typeName in bases.GetKeys())
            {
                // Enum.Parse ignores case and also takes numbers, so "main_default" and "0" both
                // give MAIN_DEFAULT; a name that is no BaseType throws.
                _bases[(BaseType)Enum.Parse(typeof(BaseType), typeName, true)] = new BaseConfig(bases.GetCommandData(typeName));
            }
        }

        private void ParseBuildings(CommandData data)
        {
            _buildings.Clear();
            // The global building settings are read before any entry is built.
            BuildingConfig.ReadGlobalSettings(data);
            foreach (CommandData building in ConfigDataReader.ReadObjects(data, "buildings"))
            {
                var config = new BuildingConfig(building);
                // Two entries of the same type leave the later one.
                _buildings[config.BuildingType] = config;
            }
        }

        public BaseConfig GetBaseConfig(BaseType type)
        {
            // Unlike GetBuildingConfig, an unconfigured type throws here instead of giving null.
            return _bases[type];
        }

        /// <summary>
        /// The config of the building type, or null when none is configured.
        /// </summary>
        public BuildingConfig GetBuildingConfig(EntityType buildingType)
        {
            BuildingConfig config;
            if (!_buildings.TryGetValue(buildingType, out config))
            {
                Debug.LogError("No building config for " + buildingType);
            }
            return config;
        }

        public IEnumerable<BuildingConfig> BuildingConfigs
        {
            get { return _buildings.Values; }
        }

        public IEnumerable<EntityCategory> GetSpoiledCategories()
        {
            return _spoilOrder.Keys;
        }

        public IEnumerable<EntityType> GetSpoilOrder(EntityCategory category)
        {
            List<EntityType> order;
            // An unknown category gives a new empty list, never null.
            return _spoilOrder.TryGetValue(category, out order) ? order : new List<EntityType>();
        }

        public bool CanBeSpoiled(EntityType type)
        {
            // Every category is searched, so a type listed in any category can be spoiled.
            foreach (List<EntityType> order in _spoilOrder.Values)
            {
                if (order.Contains(type))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
