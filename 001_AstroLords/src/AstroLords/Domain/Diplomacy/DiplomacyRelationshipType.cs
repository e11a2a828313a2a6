/*
 * Relationship kinds, with None placed last at 5 rather than at the default 0.
 */
namespace AstroLords.Domain.Diplomacy
{
	public enum DiplomacyRelationshipType
	{
		Own,
		Union,
		PirateRaid,
		Espionage,
		Agression,
		None
	}
}
