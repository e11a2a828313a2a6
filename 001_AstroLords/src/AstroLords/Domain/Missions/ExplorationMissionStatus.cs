/*
 * Mission phases with an extra NONE at -1, so MOVING_TO_DESTINATION stays at 0.
 */
namespace AstroLords.Domain.Missions
{
	public enum ExplorationMissionStatus
	{
		NONE = -1,
		MOVING_TO_DESTINATION,
		RETURNING,
		FINISHED
	}
}
