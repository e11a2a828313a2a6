namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Тип миссии по вспомогательной атаке
	/// </summary>
	public enum SupportStatus
	{
		MOVING_TO_DESTINATION,
		STAY_AT_DESTINATION,
		WAITING_IN_BATTLE_QUEUE,
		JOINING_TO_BATTLE,
		WAITING_FOR_BATTLE_RESULTS,
		RETURNING,
		FINISHED
	}
}
