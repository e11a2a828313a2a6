using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// A main side of a mission battle; the defender's also holds its starbase, "starbase".
	/// </summary>
	public class RobberyMissionDefenderInfo : RobberyMissionAttackerInfo
	{
		public readonly MissionResultStarbaseInfo starbase;

		public RobberyMissionDefenderInfo (CommandData data) : base(data)
		{
			starbase = new MissionResultStarbaseInfo (data.GetCommandDataOrNull ("starbase"));
		}
	}
}
