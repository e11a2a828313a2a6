namespace AstroLords.Domain.Missions.Result
{
	// Состояние лорда в бою
	public enum MissionLordState
	{
		SURVIVED,
		RETREATED,
		DESTROYED
	}
}
