/*
 * How a quest or event is shown: its advisor, title and description (localization keys "title"
 * and "description") and the picture that goes with it. The picture is a building
 * ("associatedBuilding", entity name), a science ("associatedScience"), a shell
 * ("associatedBullet", entity name), or a sprite ("picAtlasName", "picName") optionally loaded
 * from "picURL".
 */
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Quests
{
    /// <summary>
    /// Built once for each entry of the quests config. Each picture reference is set only when its
    /// key is present, so callers tell which kind of picture applies by checking
    /// AssociatedBuilding, AssociatedBullet and AssociatedScience for null and the sprite names for
    /// empty.
    /// </summary>
    public class QuestViewConfig
    {
        public class BuildingInfo
        {
            public readonly EntityType BuildingType;

            public BuildingInfo(EntityType buildingType)
            {
                BuildingType = buildingType;
            }
        }

        public class BulletInfo
        {
            public readonly EntityType BulletType;

            public BulletInfo(EntityType bulletType)
            {
                BulletType = bulletType;
            }
        }

        public class ScienceInfoRef
        {
            public readonly string Name;

            public ScienceInfoRef(string name)
            {
                Name = name;
            }
        }

        public readonly string Name;
        public readonly Advisors Advisor;
        public readonly BuildingInfo AssociatedBuilding;
        public readonly BulletInfo AssociatedBullet;
        public readonly ScienceInfoRef AssociatedScience;
        public readonly string AssociatedPicURL;
        public readonly string AssociatedPicName;
        public readonly string AssociatedPicAtlasName;
        private readonly string _titleKey;
        private readonly string _descriptionKey;

        public QuestViewConfig(CommandData data)
        {
            // "name" is read without a fallback. QuestsConfig stores the entry under this name, so
            // a later entry with the same name replaces an earlier one.
            Name = data.GetString("name");
            Advisor = ConfigDataReader.ReadEnum(data, "advisor", Advisors.MAIN);
            // These fields hold localization keys, not text. Title and Description look them up on
            // every read, so the text follows the current localization.
            _titleKey = data.ContainsKey("title") ? data.GetString("title") : string.Empty;
            _descriptionKey = data.ContainsKey("description") ? data.GetString("description") : string.Empty;
            if (data.ContainsKey("associatedBuilding"))
            {
                AssociatedBuilding = new BuildingInfo(Entity.NameToEntityType(data.GetString("associatedBuilding")));
            }
            if (data.ContainsKey("associatedBullet"))
            {
                AssociatedBullet = new BulletInfo(Entity.NameToEntityType(data.GetString("associatedBullet")));
            }
            if (data.ContainsKey("associatedScience"))
            {
                AssociatedScience = new ScienceInfoRef(data.GetString("associatedScience"));
            }
            // Unlike the sprite and atlas names, the URL falls back to null rather than empty, so
            // a null check tells whether the sprite has to be loaded at all.
            AssociatedPicURL = data.ContainsKey("picURL") ? data.GetString("picURL") : null;
            AssociatedPicName = data.ContainsKey("picName") ? data.GetString("picName") : string.Empty;
            AssociatedPicAtlasName = data.ContainsKey("picAtlasName") ? data.GetString("picAtlasName") : string.Empty;
        }

        public string Title
        {
            get { return AstroLordsLocalization.getValue(_titleKey); }
        }

        public string Description
        {
            get { return AstroLordsLocalization.getValue(_descriptionKey); }
        }
    }
}
