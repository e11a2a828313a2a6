/*
 * One level of a science: the research points it takes, the deuterium that activates it, the
 * buffs it grants and the localization key of its description.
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
        public readonly List<BuffConfig> buffs = new List<BuffConfig>();
        private readonly string _descriptionKey;

        public ScienceLevelConfigInfo(int level, CommandData data)
        {
            this.level = level;
            skillPoints = data.GetInt("skillPoints");
            deuterium = data.ContainsKey("deuterium") ? data.GetInt("deuterium") : 0;
            foreach (CommandData buff in ConfigDataReader.ReadObjects(data, "buffs"))
            {
                buffs.Add(new BuffConfig(buff));
            }
            _descriptionKey = data.ContainsKey("levelDescription") ? data.GetString("levelDescription") : string.Empty;
        }

        public string levelDescription
        {
            get { return AstroLordsLocalization.getValue(_descriptionKey); }
        }
    }
}
