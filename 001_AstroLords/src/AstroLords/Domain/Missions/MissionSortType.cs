/*
 * Keys by which a mission list can be ordered.
 */
namespace AstroLords.Domain.Missions
{
	public enum MissionSortType
	{
		RemainingTime,
		MissionType,
		Departure,
		Destination
	}
}
