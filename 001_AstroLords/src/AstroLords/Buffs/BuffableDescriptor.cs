/*
 * The source that grants a buff: its entity type and, for sources the client names itself (a
 * science, a premium service), its localized name. Buildings, cards and lord skills have their
 * own subclasses in AstroLords.Domain.Account. The server describes a source as {"type": entity
 * type name or number, "id", "level", "name"}.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Account;

namespace AstroLords.Buffs
{
    public class BuffableDescriptor
    {
        public readonly EntityType descriptorType;
        private readonly string _localizedName;

        public BuffableDescriptor(EntityType descriptorType)
            : this(descriptorType, null)
        {
        }

        public BuffableDescriptor(EntityType descriptorType, string localizedName)
        {
            this.descriptorType = descriptorType;
            _localizedName = localizedName;
        }

        /// <summary>
        /// The name given at creation, or the localized title of the entity type.
        /// </summary>
        public virtual string localizedName
        {
            get { return _localizedName ?? AstroLordsLocalization.GetCountableTitle(descriptorType); }
        }

        /// <summary>
        /// The owner of the source (a lord's or a starbase's name), empty when it has none.
        /// </summary>
        public virtual string secondLocalizedName
        {
            get { return string.Empty; }
        }

        public static BuffableDescriptor buffableDescriptorByCommandData(CommandData data)
        {
            if (data == null || !data.ContainsKey("type"))
            {
                return null;
            }
            object rawType = data.GetRawValue("type");
            EntityType type = rawType is string ? Entity.NameToEntityType((string)rawType) : (EntityType)data.GetInt("type");
            long id = data.GetLong("id", -1);
            string name = data.GetString("name", null);
            switch (Entity.EntityTypeToCategory(type))
            {
                case EntityCategory.Building:
                    return new BuildingDescriptor(type, data.GetInt("level", 0), id);
                case EntityCategory.Card:
                    return new CardDescriptor(type, name, data.GetString("ownerName", string.Empty), id);
                default:
                    return new BuffableDescriptor(type, name);
            }
        }

        public override bool Equals(object obj)
        {
            BuffableDescriptor other = obj as BuffableDescriptor;
            return other != null && other.GetType() == GetType() && other.descriptorType == descriptorType
                && other._localizedName == _localizedName;
        }

        public override int GetHashCode()
        {
            return ((int)descriptorType * 397) ^ (_localizedName != null ? _localizedName.GetHashCode() : 0);
        }
    }
}
