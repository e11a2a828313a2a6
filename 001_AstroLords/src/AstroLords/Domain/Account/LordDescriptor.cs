/*
 * A lord's skill as the source of a buff: the skill's title, and the lord's name as its owner.
 */
using AstroLords.Buffs;

namespace AstroLords.Domain.Account
{
    public class LordDescriptor : BuffableDescriptor
    {
        public readonly long LordId;
        public readonly string SkillName;
        /// <summary>
        /// The lord's name and the skill are kept only for display. Equals and GetHashCode never
        /// read them.
        /// </summary>
        private readonly string _lordName;
        private readonly SkillInfo _skill;

        public LordDescriptor(EntityType descriptorType, LordInfo lord, SkillInfo skill)
            : base(descriptorType)
        {
            LordId = lord.Id;
            _lordName = lord.name;
            SkillName = skill.Name;
            _skill = skill;
        }

        public override string localizedName
        {
            get { return _skill.GetLocalizedTitle(); }
        }

        public override string secondLocalizedName
        {
            get { return _lordName; }
        }

        public override bool Equals(object obj)
        {
            LordDescriptor other = obj as LordDescriptor;
            // Equality checks only the lord id and the skill name, not the descriptor type. String
            // == compares ordinally, and two null names count as equal.
            return other != null && other.LordId == LordId && other.SkillName == SkillName;
        }

        public override int GetHashCode()
        {
            // A null skill name adds 0 to the hash, which matches Equals treating two null names
            // as equal.
            return LordId.GetHashCode() ^ (SkillName != null ? SkillName.GetHashCode() : 0);
        }
    }
}
