/*
 * Only two phases, 0 and 1, with no RETURNING step.
 */
namespace AstroLords.Domain.Missions
{
	public enum EscapeStatus
	{
		MOVING_TO_DESTINATION,
		FINISHED
	}
}
