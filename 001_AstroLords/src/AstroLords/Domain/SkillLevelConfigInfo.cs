/*
 * One level of a lord skill: {"skillPoints": n, "buffs": [buff data], "requirements": [{"category":
 * "<TreeSkillCategory>", "name", "level"}]}. A pilot skill's buffs may carry a SHIP_TYPE constant,
 * so that the default and the premium ship of the tier get different buffs.
 */
using System.Collections.Generic;
using System.Text;
using AstroLords.Buffs;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class SkillLevelConfigInfo
    {
        public readonly int Level;
        public readonly int skillPoints;
        public readonly List<SkillInfo> Requirements = new List<SkillInfo>();
        private readonly List<CommandData> _buffsData;

        public SkillLevelConfigInfo(int level, CommandData data)
        {
            Level = level;
            skillPoints = data.GetInt("skillPoints");
            _buffsData = ConfigDataReader.ReadObjects(data, "buffs");
            foreach (CommandData requirement in ConfigDataReader.ReadObjects(data, "requirements"))
            {
                Requirements.Add(new SkillInfo(
                    ConfigDataReader.ReadEnum(requirement, "category", TreeSkillCategory.LEADERSHIP),
                    requirement.GetString("name"),
                    requirement.GetInt("level")));
            }
        }

        public List<BuffInfo> buffs
        {
            get
            {
                var result = new List<BuffInfo>();
                foreach (CommandData buff in _buffsData)
                {
                    result.Add(new BuffInfo(buff));
                }
                return result;
            }
        }

        public List<BuffConfig> BuffsConfig
        {
            get
            {
                var result = new List<BuffConfig>();
                foreach (CommandData buff in _buffsData)
                {
                    result.Add(new BuffConfig(buff));
                }
                return result;
            }
        }

        /// <summary>
        /// The buffs that apply to the tier's premium or default ship: those without a SHIP_TYPE
        /// constant and those naming that ship.
        /// </summary>
        public List<BuffInfo> GetBuffsForShip(bool premiumShip, ShipsConfig.ShipConfig shipConfig)
        {
            var result = new List<BuffInfo>();
            foreach (CommandData buff in _buffsData)
            {
                long shipType = new BuffConfig(buff).GetConstantValue(BuffConfig.MacrosPredicate.SHIP_TYPE);
                if (shipConfig == null || shipType == -1
                    || shipType == (long)(premiumShip ? shipConfig.PremiumShipType : shipConfig.DefaultShipType))
                {
                    result.Add(new BuffInfo(buff));
                }
            }
            return result;
        }

        public string GetLocalizedBuffsForShip(bool premiumShip, ShipsConfig.ShipConfig shipConfig)
        {
            var text = new StringBuilder();
            foreach (BuffInfo buff in GetBuffsForShip(premiumShip, shipConfig))
            {
                text.Append(buff.GetLocalizedBuffView());
            }
            return text.ToString();
        }
    }
}
