namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// The battle of an attack on one of the player's bases is over (push MissionNotificationIncomingRobberyResults).
	/// </summary>
	public class IncomingRobberyResultInfo : BaseIncomingMission
	{
	}
}
