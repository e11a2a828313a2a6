/*
 * One of a lord's three skill trees (weapon, leadership, piloting): the skills learned in it. The
 * lord's skill data holds each tree's skills under the tree's name: {"WEAPON": [{"name", "level"},
 * ...], "LEADERSHIP": [...], "PILOT": [...]}.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    [Serializable]
    public class TreeSkillInfo
    {
        public readonly TreeSkillCategory category;
        private readonly List<SkillInfo> _skills = new List<SkillInfo>();
        private readonly LordInfo _lord;

        public TreeSkillInfo(TreeSkillCategory category)
            : this(null, category, null)
        {
        }

        public TreeSkillInfo(LordInfo lord, TreeSkillCategory category, CommandData skillsData)
        {
            _lord = lord;
            this.category = category;
            if (skillsData == null || !skillsData.ContainsKey(category.ToString()))
            {
                return;
            }
            foreach (CommandData skillData in skillsData.GetArray(category.ToString()))
            {
                var skill = new SkillInfo(category, skillData.GetString("name"), skillData.GetInt("level", 0));
                if (lord != null)
                {
                    skill.lord = lord;
                }
                _skills.Add(skill);
            }
        }

        public List<SkillInfo> skills
        {
            get { return _skills; }
        }

        /// <summary>
        /// The skill points the learned levels of the tree's skills cost together.
        /// </summary>
        public int SpentSkillPoints
        {
            get
            {
                int spent = 0;
                foreach (SkillInfo skill in _skills)
                {
                    if (skill.Level <= 0)
                    {
                        continue;
                    }
                    List<SkillLevelConfigInfo> levels = skill.GetConfig().Levels;
                    for (int i = 0; i < skill.Level && i < levels.Count; i++)
                    {
                        spent += levels[i].skillPoints;
                    }
                }
                return spent;
            }
        }

        /// <summary>
        /// The skill as it was before learning, one level up, takes the place of the same skill in the
        /// tree, or joins it. Returns the skill kept in the tree.
        /// </summary>
        public SkillInfo AddLearnedSkill(SkillInfo learned)
        {
            var skill = new SkillInfo(category, learned.Name, learned.Level + 1);
            if (_lord != null)
            {
                skill.lord = _lord;
            }
            int ind = _skills.FindIndex(s => s.Name == learned.Name);
            if (ind == -1)
            {
                _skills.Add(skill);
            }
            else
            {
                _skills[ind] = skill;
            }
            return skill;
        }

        public TreeSkillInfo Clone()
        {
            var clone = new TreeSkillInfo(_lord, category, null);
            foreach (SkillInfo skill in _skills)
            {
                clone._skills.Add(_lord != null ? skill.Clone() : new SkillInfo(skill.Category, skill.Name, skill.Level));
            }
            return clone;
        }
    }
}
