/*
 * Weapon categories with NONE as the default 0, followed by four kinds.
 */
namespace AstroLords.Domain
{
	public enum WeaponCategory
	{
		NONE,
		ROCKETS,
		LASERS,
		CONSTRUCTIONS,
		EXTRICATION
	}
}
