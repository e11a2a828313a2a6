/*
 * Robbery mission stages, valued 0 to 5 from moving out to finished.
 */
namespace AstroLords.Domain.Missions
{
	// Тип миссии по грабежу
	public enum RobberyMissionStatus
	{
		MOVING_TO_DESTINATION,
		WAITING_IN_BATTLE_QUEUE,
        WAITING_TO_JOIN_BATTLE,
		WAITING_FOR_BATTLE_RESULTS,
		RETURNING,
		FINISHED
	}
}
