/*
 * Nine relationship kinds numbered 0 to 8, with ENEMY as the default 0.
 */
namespace AstroLords.Domain.Diplomacy
{
	public enum DiplomacyRelationship
	{
		ENEMY,
		UNION,
		NEUTRAL,
		AI,
		OWN,
		TRADE_STATION,
		CONFLICT,
		EMPTY,
		NONE
	}
}
