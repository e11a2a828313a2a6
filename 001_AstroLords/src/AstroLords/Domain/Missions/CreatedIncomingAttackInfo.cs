namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// A new mission against one of the player's bases (push MissionNotificationExternalChange).
	/// </summary>
	public class CreatedIncomingAttackInfo : BaseIncomingMission
	{
	}
}
