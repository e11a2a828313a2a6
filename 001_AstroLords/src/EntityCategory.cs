/// <summary>
/// The group an <see cref="EntityType"/> belongs to; storages, spoiling, capacity buffs
/// ("/CATEGORY/SHELL/CAPACITY/") and sync requests are per category.
/// </summary>
public enum EntityCategory
{
    NotRelatedToAnyStorage,
    Resource,
    Currency,
    Microchip,
    Minibot,
    People,
    Shell,
    Card,
    General,
    AlienGeneral,
    Building,
    Asteroid,
    User
}
