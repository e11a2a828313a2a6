/*
 * The skills of one skill tree, by name.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// Keyed by each skill's Name, so a later skill with the same name replaces the earlier one and
    /// the map holds at most one config per name.
    /// </summary>
    public class TypeSkillsConfigInfo
    {
        public readonly TreeSkillCategory Category;
        public readonly Dictionary<string, SkillConfigInfo> skillConfigs = new Dictionary<string, SkillConfigInfo>();

        /// <summary>
        /// Builds one SkillConfigInfo per command, and each one is tagged with this tree's
        /// category.
        /// </summary>
        public TypeSkillsConfigInfo(TreeSkillCategory category, IEnumerable<CommandData> skills)
        {
            Category = category;
            foreach (CommandData skill in skills)
            {
                var config = new SkillConfigInfo(category, skill);
                skillConfigs[config.Name] = config;
            }
        }

        public SkillConfigInfo GetConfig(string name)
        {
            SkillConfigInfo config;
            // A name that is not in this tree gives null rather than an exception.
            return skillConfigs.TryGetValue(name, out config) ? config : null;
        }

        /// <summary>
        /// The skill at the place in the tree, or null.
        /// </summary>
        public SkillConfigInfo GetSkill(int indInTree)
        {
            // Scans every skill in turn. If several share an index, which one is returned depends
            // on the dictionary's enumeration order.
            foreach (SkillConfigInfo config in skillConfigs.Values)
            {
                if (config.SkillIndInTree == indInTree)
                {
                    return config;
                }
            }
            return null;
        }
    }
}
