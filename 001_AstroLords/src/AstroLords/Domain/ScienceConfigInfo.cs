/*
 * One science of the science config: its tree and its levels (level 1 is the first item).
 */
using System.Collections.Generic;

namespace AstroLords.Domain
{
    public class ScienceConfigInfo
    {
        public readonly string name;
        public readonly TreeScienceType type;
        public readonly List<ScienceLevelConfigInfo> levels;

        public ScienceConfigInfo(string name, TreeScienceType type, List<ScienceLevelConfigInfo> levels)
        {
            this.name = name;
            this.type = type;
            this.levels = levels;
        }

        /// <summary>
        /// The science of that name in the loaded science config; no levels when it has none.
        /// </summary>
        public static ScienceConfigInfo GetConfig(string scienceName, TreeScienceType defaultType)
        {
            ScienceConfig config = ScienceConfig.Instance;
            if (config == null || scienceName == null)
            {
                return new ScienceConfigInfo(scienceName, defaultType, new List<ScienceLevelConfigInfo>());
            }
            TreeScienceType type = defaultType;
            foreach (string name in config.ScienceNames)
            {
                if (name == scienceName)
                {
                    type = config.GetScienceCategory(name);
                }
            }
            return new ScienceConfigInfo(scienceName, type, config.GetLevelConfigs(scienceName));
        }
    }
}
