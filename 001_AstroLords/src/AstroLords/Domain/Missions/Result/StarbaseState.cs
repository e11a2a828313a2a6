namespace AstroLords.Domain.Missions.Result
{
	// Состояние базы в бою
	public enum StarbaseState
	{
		SURVIVED,
		RETREATED,
		DESTROYED
	}
}
