using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// What spies achieved at the base they were sent to.
	/// </summary>
	public class EspionageMissionResult
	{
		public readonly int remainingSpies;
		public readonly ObtainedAccessLevel obtainedAccessLevel;

		public EspionageMissionResult (CommandData data)
		{
			remainingSpies = data.GetInt ("remainingSpies", 0);
			obtainedAccessLevel = EnumUtils.parse<ObtainedAccessLevel> (data.GetInt ("obtainedAccessLevel", 0));
		}
	}
}
