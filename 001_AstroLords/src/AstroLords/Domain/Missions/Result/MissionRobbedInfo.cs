using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// What the attackers carried away from the base, as an entity container.
	/// </summary>
	public class MissionRobbedInfo
	{
		public readonly EntityContainer Container;

		public MissionRobbedInfo (CommandData data)
		{
			Container = new EntityContainer (data);
		}
	}
}
