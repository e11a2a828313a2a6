namespace AstroLords.Domain.Missions
{
	// Обозначает положение слоёв в интерфейсе
	public enum MissionAccessory
	{
		OWN,
		INCOMING_ATTACK,
		UNION
	}
}
