/*
 * The clan skills: one ClanSkillConfig per top-level key, the key being the skill name.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Clans
{
    public class ClanSkillsConfig : BaseDataConfigInfo
    {
        public static ClanSkillsConfig Instance { get; private set; }

        private readonly Dictionary<string, ClanSkillConfig> _skills = new Dictionary<string, ClanSkillConfig>();

        public ClanSkillsConfig(CommandData data) : base(data)
        {
            Instance = this;
            foreach (string name in data.GetKeys())
            {
                _skills[name] = new ClanSkillConfig(name, data.GetCommandData(name));
            }
        }

        public ClanSkillConfig GetSkillConfig(string skillName)
        {
            return _skills[skillName];
        }

        /// <summary>
        /// The alert shown when the skill has no higher level to buy.
        /// </summary>
        public static string GetLocalizedMaxLevelAlert(string skillName)
        {
            return string.Format(AstroLordsLocalization.getValue("CLAN_SKILL_MAX_LEVEL"),
                AstroLordsLocalization.getFormat("clanSkills_{0}_title", skillName));
        }
    }
}
