/*
 * Two phases without a return leg: moving is 0 and finished is 1.
 */
namespace AstroLords.Domain.Missions
{
	public enum EvacuationSpiesMissionStatus
	{
		MOVING_TO_DESTINATION,
		FINISHED
	}
}
