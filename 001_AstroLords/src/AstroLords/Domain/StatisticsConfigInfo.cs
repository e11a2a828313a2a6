/*
 * The statistics categories that group buffs in the UI: {"categories": [{"name", "icon",
 * "picture", "predicates": ["<buff name>", ...]}]}. A buff belongs to the first category listing
 * its name.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class StatisticsConfigInfo
    {
        public static readonly Dictionary<string, StatisticsConfigInfo> BuffTypeNameToType = new Dictionary<string, StatisticsConfigInfo>();

        public readonly string name;
        public readonly string icon;
        public readonly string picture;
        public readonly List<string> predicates;

        public StatisticsConfigInfo(CommandData data)
        {
            name = data.GetString("name");
            icon = data.ContainsKey("icon") ? data.GetString("icon") : string.Empty;
            picture = data.ContainsKey("picture") ? data.GetString("picture") : string.Empty;
            predicates = ConfigDataReader.ReadList<string>(data, "predicates");
        }

        public string LocalizedName
        {
            get { return AstroLordsLocalization.getFormat("statistics_{0}_title", name); }
        }

        /// <summary>
        /// Replaces the categories with those of the statistics config.
        /// </summary>
        public static void Init(CommandData data)
        {
            BuffTypeNameToType.Clear();
            foreach (CommandData category in ConfigDataReader.ReadObjects(data, "categories"))
            {
                var info = new StatisticsConfigInfo(category);
                BuffTypeNameToType[info.name] = info;
            }
        }

        /// <summary>
        /// The category of the buff name, or null when no category lists it.
        /// </summary>
        public static StatisticsConfigInfo statisticsCategoryByBuffName(string buffName)
        {
            foreach (StatisticsConfigInfo info in BuffTypeNameToType.Values)
            {
                if (info.predicates.Contains(buffName))
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// The categories of the buffs, each once, in the order the buffs first reach them.
        /// </summary>
        public static List<StatisticsConfigInfo> generateStatConfigsByBuffs(List<BuffConfig> buffs)
        {
            var result = new List<StatisticsConfigInfo>();
            foreach (BuffConfig buff in buffs)
            {
                StatisticsConfigInfo info = buff.statisticsCategory;
                if (info != null && !result.Contains(info))
                {
                    result.Add(info);
                }
            }
            return result;
        }
    }
}
