/*
 * The same three phase values, 0 to 2, as the capture mission statuses.
 */
namespace AstroLords.Domain.Missions
{
	public enum CounterEspionageStatus
	{
		MOVING_TO_DESTINATION,
		RETURNING,
		FINISHED
	}
}
