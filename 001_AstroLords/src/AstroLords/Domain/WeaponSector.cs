/*
 * Weapon sectors from Undefined at 0 through Unique at 5.
 */
namespace AstroLords.Domain
{
	public enum WeaponSector
	{
		Undefined,
		Basic,
		Level1,
		Level2,
		Level3,
		Unique
	}
}
