/*
 * Three mission phases numbered 0 to 2, ending with FINISHED.
 */
namespace AstroLords.Domain.Missions
{
	public enum CyborgsTransportationStatus
	{
		MOVING_TO_DESTINATION,
		RETURNING,
		FINISHED
	}
}
