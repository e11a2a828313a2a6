/*
 * The lord skill trees: {"WEAPON": [SkillConfigInfo data, ...], "LEADERSHIP": [...], "PILOT":
 * [...], "resetSkillsPrices": [{price at lord level 1}, {level 2}, ...]}; lords above the list pay
 * the last price.
 */
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain
{
    /// <summary>
    /// Holds one skill tree per TreeSkillCategory value and the reset prices indexed by lord level.
    /// The constructor registers itself as the static Instance.
    /// </summary>
    public class SkillConfig : BaseDataConfigInfo
    {
        public static SkillConfig Instance { get; private set; }

        private readonly Dictionary<TreeSkillCategory, TypeSkillsConfigInfo> _trees = new Dictionary<TreeSkillCategory, TypeSkillsConfigInfo>();
        private readonly List<CommandData> _resetSkillsPrices;

        public SkillConfig(CommandData data) : base(data)
        {
            Instance = this;
            foreach (TreeSkillCategory category in Enum.GetValues(typeof(TreeSkillCategory)))
            {
                // Each tree is read from the key named like the enum value, such as "PILOT".
                _trees[category] = new TypeSkillsConfigInfo(category, ConfigDataReader.ReadObjects(data, category.ToString()));
            }
            _resetSkillsPrices = ConfigDataReader.ReadObjects(data, "resetSkillsPrices");
        }

        public TypeSkillsConfigInfo GetSkillsByCategory(TreeSkillCategory category)
        {
            return _trees[category];
        }

        public static EntityContainer GetResetSkillsPrice(int lordLevel)
        {
            // An empty price is returned when no config is loaded or the list is empty, which also
            // keeps the clamp below from getting an upper bound of -1.
            if (Instance == null || Instance._resetSkillsPrices.Count == 0)
            {
                return new EntityContainer(new Dictionary<EntityType, int>());
            }
            // With 3 prices, lord level 1 gives index 0, level 5 is clamped to index 2, and level
            // 0 or below is clamped to index 0.
            int index = Mathf.Clamp(lordLevel - 1, 0, Instance._resetSkillsPrices.Count - 1);
            // A new container is built from the stored data on every call.
            return new EntityContainer(Instance._resetSkillsPrices[index]);
        }
    }
}
