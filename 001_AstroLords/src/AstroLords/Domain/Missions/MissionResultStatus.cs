/*
 * Mission outcome: in progress, success, fault or cancelled, valued 0 to 3.
 */
namespace AstroLords.Domain.Missions
{
	public enum MissionResultStatus
	{
		IN_PROGRESS,
		RESULT_SUCCESS,
		RESULT_FAULT,
		CANCELED
	}
}
