/*
 * Card cover grades, from EMPTY at 0 to GOLD at 4.
 */
namespace AstroLords.Domain
{
	public enum CardCoverType
	{
		EMPTY,
		REGULAR,
		BRONZE,
		SILVER,
		GOLD
	}
}
