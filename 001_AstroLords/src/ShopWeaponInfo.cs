/*
 * Bundles a stored weapon with its category, quarter and unique flag; storage code reads the
 * weapon's type and quantity from it.
 */
using AstroLords.Domain;

public class ShopWeaponInfo
{
    public BaseWeaponInfo Weapon;
    public WeaponCategory WeaponCategory;
    public int Quarter;
    public bool Unique;

    public ShopWeaponInfo(BaseWeaponInfo weapon, WeaponCategory weaponCategory, int quarter, bool unique)
    {
        Weapon = weapon;
        WeaponCategory = weaponCategory;
        Quarter = quarter;
        Unique = unique;
    }
}
