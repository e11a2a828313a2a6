using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// A mission that sends lords against another player's base: robbery, capture, assistance
	/// and support.
	/// </summary>
	public abstract class AttackMissionInfo : MissionWithDestination
	{
		public AttackMissionInfo (CommandData data) : base(data) {}
	}
}
