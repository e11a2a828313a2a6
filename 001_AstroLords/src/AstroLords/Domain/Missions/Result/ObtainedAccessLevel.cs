/*
 * Access levels with implicit values from 0 (NONE) through 5 (FULL_CONTROLL).
 */
namespace AstroLords.Domain.Missions.Result
{
	// Уровень доступа
	public enum ObtainedAccessLevel
	{
		NONE,
		BUILDINGS,
		HANGAR_AND_RESOURCES,
		MISSIONS,
		SECONDARY_ASTEROIDS,
		FULL_CONTROLL
	}

}
