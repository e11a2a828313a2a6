/*
 * Represents one commander skill at a given level and answers questions about it from the skill
 * configuration. GetConfig looks the config up again on every call, by category and name. Its
 * Levels list is indexed so that Levels[Level] describes the next level to learn and Levels[Level
 * - 1] the current one. Learnability combines three checks (the skill is not maxed, the lord has
 * enough free skill points, and required skills are at their needed levels), and priority turns
 * the same checks into a sort key. The cost and requirement checks read the lord property, so it
 * must be set before they run; Clone carries it over.
 */
using System;
using AstroLords.Commands;
using Astrolords.Datatypes;
using System.Collections.Generic;
using AstroLords.Buffs;
using UnityEngine;

namespace AstroLords.Domain
{
    [Serializable]
    public sealed class SkillInfo : ICommandAdapter, IBuffContainer
    {
        public LordInfo _lord;
		/// <summary>
		/// Every constructor chains here, so a skill starts at level 0 unless a level is given or
		/// read from data.
		/// </summary>
		private SkillInfo() { Level = 0; }

        public SkillInfo(TreeSkillCategory category, string name, 
                               int level = 0) : this()
        {
            Name = name;
            Level = level;
            Category = category;
        }

        public SkillInfo(CommandData data) : this()
        {
            ApplyCommandData(data);
        }

        public SkillConfigInfo GetConfig()
        {
            return AppFacade.ConfigController.getConfig<SkillConfig>().GetSkillsByCategory(Category).GetConfig(Name);
        }

        public TreeSkillCategory Category { get; private set; }
        public string Name { get; private set; }
        public int Level { get; private set; }
		public LordInfo lord
		{
			set
			{
				if ( value==null)
				{
					Debug.Log("111111111111111  "+value);
				}
				this._lord = value;
			}
			get
			{
				return _lord;
			}
		}
        public List<BuffInfo> Buffs
        {
            get
            {
                // The current level's buffs, read through currLevelConfig, which clamps levels
                // beyond the config; Level 0 has no buffs.
                SkillLevelConfigInfo levelConfig = currLevelConfig;
                return levelConfig != null ? levelConfig.buffs : new List<BuffInfo>();
            }
        }
        
        public List<BuffConfig> BuffsConfig
        {
            get
            {
                if (currLevelConfig != null)
                {
                    return currLevelConfig.BuffsConfig;
                }
                return null;
            }
        }

        public List<BuffConfig> NextLevelBuffsConfig
        {
            get
            {
                if (currLevelConfig != null && nextLevelConfig != null)
                {
                    return nextLevelConfig.BuffsConfig;
                }
                return null;
            }
        }

        #region ICommandAdapter implementation
        public void ApplyCommandData(CommandData data)
        {
            Name = data.GetString("name");
            Level = data.GetInt("level");
            // Category is parsed from the "type" string with Enum.Parse, which throws when the
            // text matches no TreeSkillCategory name.
            Category = (TreeSkillCategory)Enum.Parse(typeof(TreeSkillCategory), data.GetString("type"));
        }
        #endregion

        /// <summary>
        /// The checks run from most to least blocking, and their order matters. A maxed skill also
        /// counts as expensive, because skillPoints is then int.MaxValue, so isClosed must be
        /// tested first to yield 5 rather than 4. A skill that passes every check gets 0.
        /// </summary>
        public int priority
        {
            get
            {
                if (isClosed) 
                {
                    return 5;
                }
                if (isExpensive) 
                { 
                    return 4;
                }
                if (!AllRequiredSkillsForNextLevelLearned)
                {
                    return 3;
                }
                return 0;
            }
        }

        public SkillInfo Clone()
        {
            return new SkillInfo(Category, Name, Level) { lord = lord };
        }

        public List<BuffInfo> getBuffs
        {
            get
            {
                if (currLevelConfig != null)
                {
                    return this.currLevelConfig.buffs;
                }
                return null;
            }
        }

        public string getName
        {
            get
            {
                return Name;
            }
            
        }

        public int skillPoints
        {
            get
            {
                if( nextLevelConfig != null)
                {
                    return nextLevelConfig.skillPoints;
                }
                // With no next level, the cost is int.MaxValue, which no count of free points can
                // reach, so isExpensive is then always true.
                return int.MaxValue;
            }
        }
        public bool isClosed { get { return Level >= GetConfig().Levels.Count; } }
        public bool isExpensive { get { return this.skillPoints > this.lord.freeSkillPoints; } }
        public bool AllRequiredSkillsForNextLevelLearned 
        {
            get { return NotLearnedRequiredSkillForNextLevel == null; }
        }
        public SkillInfo NotLearnedRequiredSkillForNextLevel
        {
            get
            {
                SkillConfigInfo config = GetConfig();
                if (Level >= config.Levels.Count) 
                {
                    return null;
                }
                // The requirements for the next level are stored on Levels[Level]. Each one is
                // compared with the lord's own copy of that skill, and the first one found below
                // its required level is returned.
                List<SkillInfo> requirements = config.Levels[Level].Requirements;
                foreach (SkillInfo requirement in requirements)
                {
                    SkillInfo learnedSkill = this.lord.GetSkill(requirement.Category, requirement.Name);
                    if ((learnedSkill != null) && (learnedSkill.Level < requirement.Level))
                    {
                        return requirement;
                    }
                }
                return null;
            }
        }
        public SkillInfo RequiredSkillForNextLevel
        {
            get
            {
                SkillConfigInfo config = GetConfig();
                if (Level >= config.Levels.Count)
                {
                    return null;
                }
                if (config.Levels[Level].Requirements.Count > 0)
                {
                    // Only the first requirement is returned, whether or not it is already met.
                    return config.Levels[Level].Requirements[0];
                }
                return null;
            }
        }
        public SkillLevelConfigInfo nextLevelConfig
        {
            get
            {
                SkillConfigInfo config = GetConfig();
                if (Level < config.Levels.Count)
                {
                    return config.Levels[Level];
                }
                return null;
            }
        }
        public SkillLevelConfigInfo currLevelConfig
        {
            get
            {
                if (Level == 0)
                {
                    return null;
                }
                SkillConfigInfo config = GetConfig();
                // Levels beyond the config are clamped: with 10 levels, Level 12 reads Levels[9],
                // while Level 3 reads Levels[2].
                return config.Levels[Math.Min(config.Levels.Count - 1, Level - 1)];
            }
        }

        /// <summary>
        /// True exactly when priority would return 0.
        /// </summary>
        public bool IsLearnable { get { return !isClosed && !isExpensive && AllRequiredSkillsForNextLevelLearned; } }
        public string GetLocalizedTitle()
        {
            return GetConfig().GetLocalizedTitle();
        }

        public string GetLocalizedPicName(bool isPremium)
        {
            return GetConfig().GetLocalizedPicName(isPremium);
        }

        public string GetDescription
        { get { return GetConfig().GetDescription; } }

        public string GetDescriptionShort
        { 
            get 
            {
                return AstroLordsLocalization.getFormat("skills_{0}_description_short", Name);
            } 
        }

        public List<BuffInfo> GetBuffs(bool forPremiumShip)
        {
            if (Level == 0)
            {
                return null;
            }

            var config = GetConfig();
            if (Category == TreeSkillCategory.PILOT)
            {
                // Pilot skills pick their buffs by ship type: for example, Level 2 reads Levels[1]
                // and asks it for the premium or regular ship's set, using the skill's ShipConfig.
                // Unlike currLevelConfig, this index is not clamped.
                return config.Levels[Level - 1].GetBuffsForShip(forPremiumShip, config.ShipConfig);
            }

            return config.Levels[Level - 1].buffs;
        }
    }
}
