/*
 * The science tree: {"maxCountQueue": n, "sciences": {"<name>": {"category": "<TreeScienceType>",
 * "levels": [ScienceLevelConfigInfo, ...]}}}; level 1 is the first item.
 */
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// Builds two lookups keyed by science name, one for the category and one for the ordered level
    /// configs, from the "sciences" object. Instance gives static access to the most recently built
    /// config.
    /// </summary>
    public class ScienceConfig : BaseDataConfigInfo
    {
        public static ScienceConfig Instance { get; private set; }

        public readonly int maxCountQueue;
        /// <summary>
        /// Both maps receive the same keys, one per science, so ScienceNames also lists every
        /// science that has levels.
        /// </summary>
        private readonly Dictionary<string, TreeScienceType> _categories = new Dictionary<string, TreeScienceType>();
        private readonly Dictionary<string, List<ScienceLevelConfigInfo>> _levels = new Dictionary<string, List<ScienceLevelConfigInfo>>();

        public ScienceConfig(CommandData data) : base(data)
        {
            Instance = this;
            maxCountQueue = data.GetInt("maxCountQueue");
            CommandData sciences = data.GetCommandData("sciences");
            foreach (string name in sciences.GetKeys())
            {
                CommandData science = sciences.GetCommandData(name);
                // The category text is parsed ignoring case, and a name that matches no enum
                // member makes Enum.Parse throw.
                _categories[name] = (TreeScienceType)Enum.Parse(typeof(TreeScienceType), science.GetString("category"), true);
                var levels = new List<ScienceLevelConfigInfo>();
                // Levels are numbered by position starting at 1, so the third item in "levels"
                // becomes level 3.
                int level = 1;
                foreach (CommandData levelData in ConfigDataReader.ReadObjects(science, "levels"))
                {
                    levels.Add(new ScienceLevelConfigInfo(level++, levelData));
                }
                _levels[name] = levels;
            }
        }

        public IEnumerable<string> ScienceNames
        {
            get { return _categories.Keys; }
        }

        public TreeScienceType GetScienceCategory(string scienceName)
        {
            // The indexer throws KeyNotFoundException for an unknown science, unlike
            // GetLevelConfigs.
            return _categories[scienceName];
        }

        public List<ScienceLevelConfigInfo> GetLevelConfigs(string scienceName)
        {
            List<ScienceLevelConfigInfo> levels;
            // An unknown science gives a new empty list, so callers can count or loop over it
            // without a null check.
            return _levels.TryGetValue(scienceName, out levels) ? levels : new List<ScienceLevelConfigInfo>();
        }

        /// <summary>
        /// The config of the level (from 1), or null beyond the last one.
        /// </summary>
        public ScienceLevelConfigInfo GetLevelConfig(string scienceName, int level)
        {
            List<ScienceLevelConfigInfo> levels = GetLevelConfigs(scienceName);
            // Level n sits at index n-1. Zero, negatives or a level past the end give null; with 3
            // levels, level 4 gives null.
            return level >= 1 && level <= levels.Count ? levels[level - 1] : null;
        }
    }
}
