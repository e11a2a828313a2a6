/*
 * Rating list filters numbered 0 to 5, with ALL as the default.
 */
namespace AstroLords.Domain
{
	public enum RatingFilter
	{
		ALL,
		ALLIES,
		ENEMIES,
		ME,
		CLANS,
		FRACTIONS
	}
}
