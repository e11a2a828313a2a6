/*
 * Ship states from NotInitialized, the default 0, to LeftFromBattle at 4.
 */
namespace AstroLords.Domain
{
	public enum ShipState
	{
		NotInitialized,
		Initialized,
		ReadyForBattle,
		InBattle,
		LeftFromBattle
	}
}
