namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Тип спайской миссии
	/// </summary>
	public enum SpionMissionStatus
	{
		MOVING_TO_DESTINATION,
		RETURNING,
		FINISHED
	}
}
