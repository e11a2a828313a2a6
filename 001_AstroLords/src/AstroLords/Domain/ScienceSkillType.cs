/*
 * Science branches and skill categories, each numbered from 0; LEADERSHIP appears in both.
 */
namespace AstroLords.Domain
{
	public enum TreeScienceType
	{
		ATTACK,
		PROTECTION,
		CONSTRUCTION,
		LEADERSHIP
	}

	public enum TreeSkillCategory : int
	{
		WEAPON,
		LEADERSHIP,
		PILOT
	}
}
