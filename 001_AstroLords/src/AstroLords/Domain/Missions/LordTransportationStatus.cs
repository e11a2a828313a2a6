namespace AstroLords.Domain.Missions
{
	// Тип миссии на доставку лордов
	public enum LordTransportationStatus
	{
	    MOVING_TO_DESTINATION,
		RETURNING,
		FINISHED
	}
}
