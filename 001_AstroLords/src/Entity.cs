/*
 * Maps entity types to the names the server uses, their categories and whether the player or each
 * base holds them, and converts category and battle type names both ways.
 * CreateEntityTypeDictionary first builds one table keyed by type number. The static constructor
 * then fills name-to-value lookups from that table and from every member of EntityCategory and
 * BattleType, so each lookup accepts the names the matching to-name method produces. Incoming
 * names are trimmed and upper-cased before lookup. Unknown names fall back to a default member,
 * with a warning for types and categories.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Common;

/// <summary>
/// What the client knows of each <see cref="EntityType"/>: the name the server uses for it
/// ("MAIN_BUILDING", "DEUTERIUM", ...), its category, and whether the player holds it
/// (currencies, cards) or each base holds its own (minerals, people, shells).
/// Names of types, categories and battle types are the members' names in upper snake case.
/// </summary>
public static class Entity
{
    /// <summary>
    /// One entry of the table; all its fields are fixed at construction.
    /// </summary>
    public class EntityTypeInfo
    {
        public readonly EntityType Type;
        public readonly string Name;
        public readonly EntityCategory Category;
        public readonly bool UserStorable;

        public EntityTypeInfo(EntityType type, EntityCategory category, bool userStorable)
        {
            Type = type;
            // CONVEYERS_BUILDING shares its number, so ToString() may give either name
            Name = type == EntityType.MainBuilding ? "MAIN_BUILDING" : ToServerName(type.ToString());
            Category = category;
            UserStorable = userStorable;
        }
    }

    /// <summary>Every known entity type by its number.</summary>
    public static readonly Dictionary<int, EntityTypeInfo> EntityTypeDictionary = CreateEntityTypeDictionary();

    /// <summary>
    /// These are filled in the static constructor, which runs after every field initializer, so
    /// EntityTypeDictionary is already built by then.
    /// </summary>
    private static readonly Dictionary<string, EntityType> _typesByName = new Dictionary<string, EntityType>();
    private static readonly Dictionary<string, EntityCategory> _categoriesByName = new Dictionary<string, EntityCategory>();
    private static readonly Dictionary<string, BattleType> _battleTypesByName = new Dictionary<string, BattleType>();

    static Entity()
    {
        // The keys are the Name fields, so lookups match upper snake case such as MAIN_BUILDING
        // once the input has been normalized.
        foreach (EntityTypeInfo info in EntityTypeDictionary.Values)
        {
            _typesByName[info.Name] = info.Type;
        }
        foreach (EntityCategory category in Enum.GetValues(typeof(EntityCategory)))
        {
            _categoriesByName[EntityCategoryToName(category)] = category;
        }
        foreach (BattleType battleType in Enum.GetValues(typeof(BattleType)))
        {
            _battleTypesByName[BattleTypeToString(battleType)] = battleType;
        }
    }

    private static Dictionary<int, EntityTypeInfo> CreateEntityTypeDictionary()
    {
        var result = new Dictionary<int, EntityTypeInfo>();
        // Each call writes by type number with the indexer, so a number given twice keeps the last
        // entry instead of throwing.
        Action<EntityCategory, bool, EntityType[]> add = (category, userStorable, types) =>
        {
            foreach (EntityType type in types)
            {
                result[(int)type] = new EntityTypeInfo(type, category, userStorable);
            }
        };

        add(EntityCategory.Resource, false, new[] { EntityType.Minerals });
        add(EntityCategory.NotRelatedToAnyStorage, false, new[] { EntityType.Energy, EntityType.Science, EntityType.Experiance });
        add(EntityCategory.Currency, true, new[]
        {
            EntityType.Credits, EntityType.Deuterium, EntityType.Tritium,
            EntityType.CreditsDiscount, EntityType.DeuteriumDiscount, EntityType.TritiumDiscount
        });
        add(EntityCategory.Microchip, false, new[] { EntityType.Microchip });
        add(EntityCategory.Minibot, false, new[] { EntityType.Minibot });
        add(EntityCategory.People, false, new[] { EntityType.Worker, EntityType.Pilot, EntityType.Spy });
        add(EntityCategory.Card, true, new[]
        {
            EntityType.Officer, EntityType.Improve, EntityType.Artifact, EntityType.Contract,
            EntityType.Boss, EntityType.QuestCard, EntityType.Surprise, EntityType.Pack
        });
        add(EntityCategory.NotRelatedToAnyStorage, true, new[] { EntityType.PremiumService });
        add(EntityCategory.General, false, new[]
        {
            EntityType.Lord, EntityType.Warrior, EntityType.Spier, EntityType.Operative, EntityType.Cyborg,
            EntityType.Navigator, EntityType.Defender, EntityType.Scientist
        });
        add(EntityCategory.Asteroid, false, new[] { EntityType.Asteroid });
        add(EntityCategory.Building, false, new[]
        {
            EntityType.MainBuilding, EntityType.Habitat, EntityType.Mine, EntityType.PowerPlant,
            EntityType.Warehouse, EntityType.MinibotsWarehouse, EntityType.MinibotsPlant, EntityType.Laboratory,
            EntityType.Academy, EntityType.Market, EntityType.RocketPlant, EntityType.LaserPlant,
            EntityType.BomberPlant, EntityType.NukePlant, EntityType.WeaponProductionSupport,
            EntityType.StarbaseSupport, EntityType.Starbase, EntityType.StarbasePremium
        });
        // every number from Move on is a shell
        foreach (EntityType type in Enum.GetValues(typeof(EntityType)))
        {
            // This loop runs last, so for any number at or above Move the Shell entry replaces
            // whatever an earlier add call wrote.
            if (type >= EntityType.Move)
            {
                result[(int)type] = new EntityTypeInfo(type, EntityCategory.Shell, false);
            }
        }
        return result;
    }

    /// <summary>"MainBuilding" -> "MAIN_BUILDING"; names already in upper case stay as they are.</summary>
    private static string ToServerName(string memberName)
    {
        var sb = new StringBuilder(memberName.Length + 8);
        for (int i = 0; i < memberName.Length; i++)
        {
            char c = memberName[i];
            // An underscore goes in only where an upper-case letter follows a lower-case letter or
            // a digit: MainBuilding gives MAIN_BUILDING, while a run of capitals such as XMLParser
            // stays one word, XMLPARSER.
            if (i > 0 && char.IsUpper(c) && (char.IsLower(memberName[i - 1]) || char.IsDigit(memberName[i - 1])))
            {
                sb.Append('_');
            }
            sb.Append(char.ToUpperInvariant(c));
        }
        return sb.ToString();
    }

    private static string Normalize(string name)
    {
        // Null becomes empty, and trimming and upper-casing let " main_building " match
        // MAIN_BUILDING; a name without underscores such as MainBuilding does not match.
        return name == null ? string.Empty : name.Trim().ToUpperInvariant();
    }

    public static string EntityTypeToName(EntityType type)
    {
        EntityTypeInfo info;
        if (EntityTypeDictionary.TryGetValue((int)type, out info))
        {
            return info.Name;
        }
        // A type missing from the table still gets a name, built the same way from its member
        // name.
        return ToServerName(type.ToString());
    }

    /// <summary>EntityType.None for an empty name, EntityType.Unknown for a name the client doesn't know.</summary>
    public static EntityType NameToEntityType(string name)
    {
        string key = Normalize(name);
        // An empty or blank name gives None directly, without the warning that unknown names get.
        if (key.Length == 0)
        {
            return EntityType.None;
        }
        EntityType type;
        if (_typesByName.TryGetValue(key, out type))
        {
            return type;
        }
        UnityEngine.Debug.LogWarning("Unknown entity type name: " + name);
        return EntityType.Unknown;
    }

    public static EntityCategory EntityTypeToCategory(EntityType type)
    {
        EntityTypeInfo info;
        // An unknown type number reports the same category as Energy or Science, so the result
        // alone cannot tell the two apart.
        return EntityTypeDictionary.TryGetValue((int)type, out info) ? info.Category : EntityCategory.NotRelatedToAnyStorage;
    }

    /// <summary>True for what the player holds once for all bases: currencies and cards.</summary>
    public static bool IsUserStorable(EntityType type)
    {
        EntityTypeInfo info;
        // This is false both for types outside the table and for types each base holds.
        return EntityTypeDictionary.TryGetValue((int)type, out info) && info.UserStorable;
    }

    public static IEnumerable<EntityType> ReturnAllEntityTypeByCategory(EntityCategory category)
    {
        var result = new List<EntityType>();
        foreach (EntityTypeInfo info in EntityTypeDictionary.Values)
        {
            if (info.Category == category)
            {
                result.Add(info.Type);
            }
        }
        // Sorting an enum list orders it by the underlying numbers, not by name. AlienGeneral and
        // User get an empty list, because no add call and no Shell assignment uses them.
        result.Sort();
        return result;
    }

    public static string EntityCategoryToName(EntityCategory category)
    {
        // This is the same conversion that fills _categoriesByName, so every name returned here
        // parses back.
        return ToServerName(category.ToString());
    }

    /// <summary>EntityCategory.NotRelatedToAnyStorage for a name the client doesn't know.</summary>
    public static EntityCategory NameToEntityCategory(string name)
    {
        EntityCategory category;
        // Empty and null names also miss here and log the warning.
        if (_categoriesByName.TryGetValue(Normalize(name), out category))
        {
            return category;
        }
        UnityEngine.Debug.LogWarning("Unknown entity category name: " + name);
        return EntityCategory.NotRelatedToAnyStorage;
    }

    public static string BattleTypeToString(BattleType type)
    {
        return ToServerName(type.ToString());
    }

    /// <summary>BattleType.Unknown for a name the client doesn't know.</summary>
    public static BattleType StringToBattleType(string name)
    {
        BattleType type;
        if (_battleTypesByName.TryGetValue(Normalize(name), out type))
        {
            return type;
        }
        // Unlike types and categories, an unknown battle type name logs nothing.
        return BattleType.Unknown;
    }
}
