using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// An attack mission that may end in a battle; "result" holds the battle result once there
	/// is one.
	/// </summary>
	public abstract class MissionWithResult : AttackMissionInfo
	{
		public RobberyMissionResult result;

		public MissionWithResult (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			result = CommandDataUtils.getTypeOrNull<RobberyMissionResult> (data, "result");
		}

		protected virtual bool isAttackerWin {
			get {
				return result != null && result.attacker != null && result.attacker.isWin;
			}
		}
	}
}
