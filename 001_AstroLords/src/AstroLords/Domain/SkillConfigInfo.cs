/*
 * One lord skill: {"name", "indInTree": n, "lordTypes": [lord entity type name, ...] (all when absent),
 * "ship": "<ShipType>" (pilot skills: the default ship of the tier), "levels":
 * [SkillLevelConfigInfo of level 1, ...]}. Texts come from the localization under
 * "skills_<name>_..." keys.
 */
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// Parsed once from the skills config. Lord access, levels and the pilot ship tier are fixed at
    /// construction, while texts are looked up in the localization each time they are asked for.
    /// </summary>
    public class SkillConfigInfo
    {
        public readonly string Name;
        public readonly TreeSkillCategory Category;
        public readonly int SkillIndInTree;
        public readonly List<EntityType> AccessibleLordTypes = new List<EntityType>();
        public readonly List<SkillLevelConfigInfo> Levels = new List<SkillLevelConfigInfo>();
        /// <summary>
        /// Stays null when the entry has no "ship", which makes ShipConfig return null.
        /// </summary>
        private readonly ShipType? _shipType;

        public SkillConfigInfo(TreeSkillCategory category, CommandData data)
        {
            Category = category;
            Name = data.GetString("name");
            // A missing "indInTree" reads as 0.
            SkillIndInTree = data.ContainsKey("indInTree") ? data.GetInt("indInTree") : 0;
            // When "lordTypes" is absent, the loop runs over an empty list. When it is present,
            // each name is converted, so an empty list there leaves no lord type allowed.
            foreach (string lordType in data.ContainsKey("lordTypes") ? ConfigDataReader.ReadList<string>(data, "lordTypes") : new List<string>())
            {
                AccessibleLordTypes.Add(Entity.NameToEntityType(lordType));
            }
            // Only an absent key, not an empty list, opens the skill to all seven lord types.
            if (!data.ContainsKey("lordTypes"))
            {
                AccessibleLordTypes.AddRange(new[] { EntityType.Warrior, EntityType.Spier, EntityType.Operative, EntityType.Cyborg,
                    EntityType.Navigator, EntityType.Defender, EntityType.Scientist });
            }
            if (data.ContainsKey("ship"))
            {
                _shipType = ConfigDataReader.ReadEnum(data, "ship", default(ShipType));
            }
            // Levels are numbered from 1 in file order, so Levels[i] holds level i + 1.
            int level = 1;
            foreach (CommandData levelData in ConfigDataReader.ReadObjects(data, "levels"))
            {
                Levels.Add(new SkillLevelConfigInfo(level++, levelData));
            }
        }

        /// <summary>
        /// The ship tier of a pilot skill, null for other skills.
        /// </summary>
        public ShipsConfig.ShipConfig ShipConfig
        {
            get
            {
                ShipsConfig.ShipConfig ship;
                // Returns null for a non-pilot skill, before ShipsConfig is loaded, or when the
                // named type is not the default type of any configured ship, because Ships is
                // keyed by DefaultShipType.
                if (_shipType == null || ShipsConfig.Instance == null || !ShipsConfig.Instance.Ships.TryGetValue(_shipType.Value, out ship))
                {
                    return null;
                }
                return ship;
            }
        }

        public string GetLocalizedTitle()
        {
            // Keys are built from the skill name, for example "skills_{0}_title" with Name filled
            // in.
            return AstroLordsLocalization.getFormat("skills_{0}_title", Name);
        }

        public string GetLocalizedPicName(bool premiumShip)
        {
            return premiumShip
                ? AstroLordsLocalization.getImageFormat("skills_{0}_premium_picture", Name)
                : AstroLordsLocalization.getImageFormat("skills_{0}_picture", Name);
        }

        public string GetDescription
        {
            get { return AstroLordsLocalization.getFormat("skills_{0}_description", Name); }
        }

        public string GetLevelLocalizedDescription(int level)
        {
            return AstroLordsLocalization.getFormat("skills_{0}_description_level_{1}", Name, level);
        }

        public string GetZeroLevelLocalizedDescription()
        {
            // Level 0 uses the same per-level key with 0 filled in.
            return GetLevelLocalizedDescription(0);
        }

        public string GetFullyUpgradedLocalizedDescription()
        {
            return AstroLordsLocalization.getFormat("skills_{0}_description_full", Name);
        }

        /// <summary>
        /// The skill points spent on levels 1 to level.
        /// </summary>
        public int GetTotalSkillPointsToReachLevel(int level)
        {
            // With skillPoints [1, 2, 3], level 2 gives 1 + 2 = 3. A level above the count sums
            // every level, and a level of 0 or less gives 0.
            int total = 0;
            for (int i = 0; i < level && i < Levels.Count; i++)
            {
                total += Levels[i].skillPoints;
            }
            return total;
        }
    }
}
