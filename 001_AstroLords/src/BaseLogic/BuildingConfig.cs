/*
 * One building type from ConfigBuildings.json (see BasesConfig):
 * {"type": "<entity name>", "branchRoot": "<entity name>" (the type itself when absent),
 *  "switchable": bool, "salvagePossible": bool, "atlasName", "spriteName",
 *  "sprites": {"<BaseType>" or "DEFAULT": ["<sprite of level 1>", ...]},
 *  "modelUpgradeLevels": [<level from which each further 3D model is used>, ...],
 *  "levels": [BuildingLevelConfig of level 1, level 2, ...]}.
 * The file also holds "instantCompletionPricePerMinute": the deuterium per started minute left
 * that finishing a process at once costs.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Datatypes;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;
using UnityEngine;

namespace BaseLogic
{
    public class BuildingConfig
    {
        public class BuildingUIModels
        {
            public const string DefaultKey = "DEFAULT";

            private readonly Dictionary<string, List<string>> _sprites = new Dictionary<string, List<string>>();

            public BuildingUIModels(CommandData data)
            {
                foreach (string key in data.GetKeys())
                {
                    _sprites[key.ToUpperInvariant()] = ConfigDataReader.ReadList<string>(data, key);
                }
            }

            /// <summary>
            /// The sprite of the level for the base type, or the default sprite; levels beyond the
            /// list keep the last sprite.
            /// </summary>
            public string GetSpriteNameForLevelAndBaseType(int level, BasesConfig.BaseType baseType)
            {
                List<string> sprites;
                if (!_sprites.TryGetValue(baseType.ToString(), out sprites) && !_sprites.TryGetValue(DefaultKey, out sprites))
                {
                    return string.Empty;
                }
                if (sprites.Count == 0)
                {
                    return string.Empty;
                }
                return sprites[Mathf.Clamp(level - 1, 0, sprites.Count - 1)];
            }
        }

        private static int _instantCompletionPricePerMinute;

        public readonly EntityType BuildingType;
        public readonly EntityType BranchRoot;
        public readonly bool IsSwitchableBuilding;
        public readonly bool SalvagePossible;
        public readonly string AtlasName;
        public readonly string SpriteName;
        public readonly BuildingUIModels DefaultBuildingUIModels;
        private readonly List<int> _modelUpgradeLevels;
        private readonly List<BuildingLevelConfig> _levels = new List<BuildingLevelConfig>();

        public BuildingConfig(CommandData data)
        {
            BuildingType = Entity.NameToEntityType(data.GetString("type"));
            BranchRoot = data.ContainsKey("branchRoot") ? Entity.NameToEntityType(data.GetString("branchRoot")) : BuildingType;
            IsSwitchableBuilding = data.ContainsKey("switchable") && data.GetBool("switchable");
            SalvagePossible = data.ContainsKey("salvagePossible") && data.GetBool("salvagePossible");
            AtlasName = data.ContainsKey("atlasName") ? data.GetString("atlasName") : string.Empty;
            SpriteName = data.ContainsKey("spriteName") ? data.GetString("spriteName") : string.Empty;
            DefaultBuildingUIModels = new BuildingUIModels(data.ContainsKey("sprites") ? data.GetCommandData("sprites") : new CommandData());
            _modelUpgradeLevels = ConfigDataReader.ReadList<int>(data, "modelUpgradeLevels");
            int level = 1;
            foreach (CommandData levelData in ConfigDataReader.ReadObjects(data, "levels"))
            {
                _levels.Add(new BuildingLevelConfig(level++, levelData));
            }
        }

        public static void ReadGlobalSettings(CommandData data)
        {
            _instantCompletionPricePerMinute = data.ContainsKey("instantCompletionPricePerMinute")
                ? data.GetInt("instantCompletionPricePerMinute")
                : 0;
        }

        public int MaxLevel
        {
            get { return _levels.Count; }
        }

        /// <summary>
        /// The config of the level, from 1 to MaxLevel; levels outside give the nearest one.
        /// </summary>
        public BuildingLevelConfig GetLevelConfig(int level)
        {
            if (_levels.Count == 0)
            {
                return null;
            }
            return _levels[Mathf.Clamp(level - 1, 0, _levels.Count - 1)];
        }

        #region Static lookups

        public static BuildingConfig GetBuildingConfig(EntityType buildingType)
        {
            return BasesConfig.Instance.GetBuildingConfig(buildingType);
        }

        public static EntityType GetBranchRoot(EntityType buildingType)
        {
            BuildingConfig config = GetBuildingConfig(buildingType);
            return config != null ? config.BranchRoot : buildingType;
        }

        /// <summary>
        /// The other building types of the same branch family, as a new list.
        /// </summary>
        public static List<EntityType> GetBranches(EntityType buildingType)
        {
            EntityType root = GetBranchRoot(buildingType);
            var branches = new List<EntityType>();
            foreach (BuildingConfig config in BasesConfig.Instance.BuildingConfigs)
            {
                if (config.BranchRoot == root && config.BuildingType != buildingType)
                {
                    branches.Add(config.BuildingType);
                }
            }
            return branches;
        }

        /// <summary>
        /// What the process costs for a building of the type at the level: construction and
        /// upgrade lead to the next level of the type, a branch change to the next level of the
        /// branch, a salvage takes the current level apart.
        /// </summary>
        public static ProductConfig GetBuildingModificationProductConfig(EntityType buildingType, int level, ProcessType process, EntityType branch)
        {
            switch (process)
            {
                case ProcessType.CHANGE_BRANCH:
                    return UpgradeTo(branch, level + 1);
                case ProcessType.SALVAGE:
                    BuildingConfig config = GetBuildingConfig(buildingType);
                    BuildingLevelConfig levelConfig = config != null ? config.GetLevelConfig(level) : null;
                    return levelConfig != null ? levelConfig.Salvage : null;
                default:
                    return UpgradeTo(buildingType, level + 1);
            }
        }

        public static ProductConfig GetBuildingModificationProductConfig(EntityType buildingType, int level, ProcessType process)
        {
            return GetBuildingModificationProductConfig(buildingType, level, process, buildingType);
        }

        private static ProductConfig UpgradeTo(EntityType buildingType, int level)
        {
            BuildingConfig config = GetBuildingConfig(buildingType);
            if (config == null || level > config.MaxLevel)
            {
                return null;
            }
            return config.GetLevelConfig(level).Upgrade;
        }

        public static bool GetSalvagePossible(EntityType buildingType, int level)
        {
            BuildingConfig config = GetBuildingConfig(buildingType);
            return config != null && config.SalvagePossible && level > 0 && config.GetLevelConfig(level).Salvage != null;
        }

        /// <summary>
        /// What salvaging the building at the level returns, as a new container.
        /// </summary>
        public static EntityContainer GetSalvagePayback(int level, EntityType buildingType, long buildingId, long baseId, long playerId)
        {
            BuildingConfig config = GetBuildingConfig(buildingType);
            if (config == null || level <= 0)
            {
                return new EntityContainer(new Dictionary<EntityType, int>());
            }
            return config.GetLevelConfig(level).SalvagePayback.Clone();
        }

        public static int GetInstantCompletionPrice(long remainingTime)
        {
            if (remainingTime <= 0)
            {
                return 0;
            }
            return (int)Math.Ceiling(remainingTime / 60000.0) * _instantCompletionPricePerMinute;
        }

        /// <summary>
        /// Which 3D model shows the building at the level: the count of model upgrade levels
        /// reached.
        /// </summary>
        public static int GetUpgradeInd(EntityType buildingType, int level, BasesConfig.BaseType baseType)
        {
            BuildingConfig config = GetBuildingConfig(buildingType);
            if (config == null)
            {
                return 0;
            }
            int index = 0;
            foreach (int upgradeLevel in config._modelUpgradeLevels)
            {
                if (level >= upgradeLevel)
                {
                    index++;
                }
            }
            return index;
        }

        public static BuffableInt GetEnergyConsumptionWhenNotPausedBuffable(long playerId, long baseId, long buildingId, EntityType buildingType, int level)
        {
            BuildingConfig config = GetBuildingConfig(buildingType);
            int consumption = config != null && level > 0 ? config.GetLevelConfig(level).EnergyConsumption : 0;
            return new BuffableInt(consumption, "BUILDING/ENERGY_CONSUMPTION", playerId, new PredicatesCollection().AddBaseId((int)baseId));
        }

        public static BuffableInt GetWorkersConsumptionWhenNotPausedBuffable(long playerId, long baseId, long buildingId, EntityType buildingType, int level)
        {
            BuildingConfig config = GetBuildingConfig(buildingType);
            int consumption = config != null && level > 0 ? config.GetLevelConfig(level).WorkersConsumption : 0;
            return new BuffableInt(consumption, "BUILDING/WORKERS_CONSUMPTION", playerId, new PredicatesCollection().AddBaseId((int)baseId));
        }

        #endregion
    }
}
