namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Another player's spies have reached one of the player's bases (push MissionNotificationIncomingEspionageResults).
	/// </summary>
	public class IncomingEspionageResultInfo : BaseIncomingMission
	{
	}
}
