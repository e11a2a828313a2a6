/*
 * Holds per-weapon-type counts for a battle result. The CommandData constructor reads the
 * "shootsByType" and "usedWeapons" entries, which are keyed by the same names. The EntityContainer
 * constructor keeps only shell-category entities and leaves UsedAmmo null.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;

public class WeaponContainer
{
    private Dictionary<EntityType, int> _weapons; // кол-во потраченных
    private Dictionary<EntityType, int> _usedAmmo; // кол-во оставшихся боеприпасов

    // Используется при выводе отрицательного результата. 
    // Оружие переданное по dictionary означает количество потраченного.
    public WeaponContainer(CommandData playerData)
    {
        _weapons = new Dictionary<EntityType, int>();
        _usedAmmo = new Dictionary<EntityType, int>();

        var weaponDataDictionary = playerData.GetCommandData("shootsByType");
        // Only the names found in shootsByType become keys, and a name missing from usedWeapons
        // gets 0.
        var keys = weaponDataDictionary.GetCopyOfDictonary();

        var usedAmmoDataDictionary = playerData.GetCommandData("usedWeapons");

        foreach (var key in keys.Keys)
        {
            var type = Entity.NameToEntityType(key);
            var weaponsCount = weaponDataDictionary.GetInt(key, 0);
            var usedAmmoCount = usedAmmoDataDictionary.GetInt(key, 0);
            // Dictionary.Add throws if two names map to the same EntityType.
            _weapons.Add(type, weaponsCount);
            _usedAmmo.Add(type, usedAmmoCount);
        }
    }

    // Используется при выводе положительного результата. 
    // Оружие переданное по entityContainer означает количество полученного.
    public WeaponContainer(EntityContainer entityContainer)
    {
        _weapons = new Dictionary<EntityType, int>();

        foreach (var entityType in entityContainer.Quantities.Keys)
        {
            // Non-shell entities are dropped, so Weapons may end up empty.
            if (Entity.EntityTypeToCategory(entityType) == EntityCategory.Shell)
            {
                _weapons.Add(entityType, entityContainer.Quantities[entityType]);
            }
        }
    }

    public Dictionary<EntityType, int> Weapons { get { return _weapons; } }
    public Dictionary<EntityType, int> UsedAmmo { get { return _usedAmmo; } }
}
