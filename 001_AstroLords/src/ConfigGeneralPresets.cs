/*
 * Reads commander presets from the required "lordPresets" section into Presets, keyed by the
 * entity type parsed from each name. Each GeneralPresetConfig groups its learned skill levels by
 * tree category and may list premium ship types. Both the outer class and the nested class publish
 * a static Instance. The nested one ends up as the preset parsed last.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using static AstroLords.Domain.ShipsConfig;

public class ConfigGeneralPresets : BaseDataConfigInfo
{
    public static ConfigGeneralPresets Instance;

    public readonly Dictionary<EntityType, GeneralPresetConfig> Presets;

    public ConfigGeneralPresets(CommandData data)
        : base(data)
    {
        Instance = this;
        Presets = new Dictionary<EntityType, GeneralPresetConfig>();

        var lordPresets = data.GetCommandData("lordPresets");
        foreach (var generalName in lordPresets.GetKeys())
        {
            var generalData = lordPresets.GetCommandData(generalName);
            var generalType = Entity.NameToEntityType(generalName);
            var presetConfig = new GeneralPresetConfig(generalType, generalData);

            // Two names that resolve to the same entity type make Add throw ArgumentException.
            Presets.Add(generalType, presetConfig);
        }
    }

    public class GeneralPresetConfig
    {
        public static GeneralPresetConfig Instance { get; private set; }

        public readonly EntityType GeneralType;
        public readonly Dictionary<TreeSkillCategory, List<SkillInfo>> LearnedSkillsByType;
        public readonly List<ShipType> PremiumShips;

        public GeneralPresetConfig(EntityType generalType, CommandData data)
        {
            Instance = this;
            GeneralType = generalType;
            LearnedSkillsByType = new Dictionary<TreeSkillCategory, List<SkillInfo>>();

            var skills = data.GetCommandData("skills");
            // Every category gets an entry, empty when the data lacks it, so a lookup by any
            // category never misses.
            foreach (TreeSkillCategory treeCategory in Enum.GetValues(typeof(TreeSkillCategory)))
            {
                var learnedSkillsInCategory = new List<SkillInfo>();

                if (skills.ContainsKey(treeCategory.ToString()))
                {
                    var skillsInTree = skills.GetCommandData(treeCategory.ToString());
                    foreach (var skillName in skillsInTree.GetKeys())
                    {
                        var skillInfo = new SkillInfo(treeCategory, skillName, skillsInTree.GetInt(skillName));
                        learnedSkillsInCategory.Add(skillInfo);
                    }
                }

                LearnedSkillsByType.Add(treeCategory, learnedSkillsInCategory);
            }

            // When "boughtShipTypes" is absent, PremiumShips stays null. Enum.Parse throws on any
            // ship name that is not a ShipType member.
            if (data.ContainsKey("boughtShipTypes"))
            {
                var boughtShipTypes = data.GetArray("boughtShipTypes");
                PremiumShips = new List<ShipType>();
                foreach (string shipType in boughtShipTypes)
                {
                    var type = (ShipType) Enum.Parse(typeof (ShipType), shipType);
                    PremiumShips.Add(type);
                }
            }
        }

        /// <summary>
        /// Needs PremiumShips to be non-null and non-empty. Otherwise reading it throws
        /// NullReferenceException or ArgumentOutOfRangeException.
        /// </summary>
        public int FirstPremiumShipInd
        {
            get { return ShipConfig.PremiumShipInd(PremiumShips[0]); }
        }
    }
}
