/*
 * One level of a science: the research points it takes, the deuterium that activates it, the
 * buffs it grants, the sciences it requires ({"name", "level"}) and the localization key of its
 * description.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class ScienceLevelConfigInfo
    {
        public readonly int level;
        public readonly int skillPoints;
        public readonly int deuterium;
        public readonly List<BuffInfo> buffs = new List<BuffInfo>();
        public readonly List<BuffConfig> BuffsConfig = new List<BuffConfig>();
        public readonly List<ScienceInfo> requirements = new List<ScienceInfo>();
        private readonly string _descriptionKey;

        public ScienceLevelConfigInfo(int level, CommandData data)
        {
            this.level = level;
            skillPoints = data.GetInt("skillPoints");
            deuterium = data.ContainsKey("deuterium") ? data.GetInt("deuterium") : 0;
            foreach (CommandData buff in ConfigDataReader.ReadObjects(data, "buffs"))
            {
                buffs.Add(new BuffInfo(buff));
                BuffsConfig.Add(new BuffConfig(buff));
            }
            foreach (CommandData requirement in ConfigDataReader.ReadObjects(data, "requirements"))
            {
                requirements.Add(new ScienceInfo(requirement));
            }
            _descriptionKey = data.ContainsKey("levelDescription") ? data.GetString("levelDescription") : string.Empty;
        }

        public string levelDescription
        {
            get { return AstroLordsLocalization.getValue(_descriptionKey); }
        }
    }
}
