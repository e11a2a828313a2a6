/*
 * A building as the source of a buff: its type, level and id.
 */
using AstroLords.Buffs;

namespace AstroLords.Domain.Account
{
    /// <summary>
    /// A building is identified by its type, building id and level. The same building at a higher
    /// level counts as a separate buff source.
    /// </summary>
    public class BuildingDescriptor : BuffableDescriptor
    {
        public readonly int Level;
        public readonly long BuildingId;

        public BuildingDescriptor(EntityType buildingType, int level, long buildingId)
            : base(buildingType)
        {
            Level = level;
            BuildingId = buildingId;
        }

        public override string localizedName
        {
            get
            {
                // The localized level label and the level are appended after the building title.
                // For example, level 3 gives the title, a space, the label, a space and "3".
                return AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(descriptorType))
                    + " " + string.Format(AstroLordsLocalization.getValue("CURRENTBUILDING_LEVEL") + " {0}", Level);
            }
        }

        public override bool Equals(object obj)
        {
            BuildingDescriptor other = obj as BuildingDescriptor;
            // The descriptors are equal only when the type, building id and level all match.
            return other != null && other.descriptorType == descriptorType && other.BuildingId == BuildingId && other.Level == Level;
        }

        public override int GetHashCode()
        {
            // The building id and the level, which Equals compares, are XORed into the base hash.
            return base.GetHashCode() ^ BuildingId.GetHashCode() ^ Level;
        }
    }
}
