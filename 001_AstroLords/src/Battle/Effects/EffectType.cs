/*
 * Names the status effects a battle object can carry, with Error as value 0.
 */
namespace Battle.Effects
{
	public enum EffectType
	{
		Error,
		Blindness,
		Disability,
		Invisibility,
		Invulnerability,
		AnotherDimension,
		UnlimEnergy,
		InvulnerabilityToEffects,
		Dispel,
		Retreat,
		Bog,
		ImmortalityAfterJoin
	}
}
