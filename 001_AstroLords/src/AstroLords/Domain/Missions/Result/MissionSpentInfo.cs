using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// What a side of a battle used up, as an entity container: minibots and shells.
	/// </summary>
	public class MissionSpentInfo
	{
		public readonly EntityContainer SpentContainer;

		public MissionSpentInfo (EntityContainer spent)
		{
			SpentContainer = spent ?? new EntityContainer (false);
		}

		public MissionSpentInfo (CommandData data) : this(new EntityContainer (data))
		{
		}

		public int minibots {
			get {
				return SpentContainer.GetQuantityInEntityType (EntityType.Minibot);
			}
		}

		public int shells {
			get {
				return SpentContainer.GetQuantityByCategory (EntityCategory.Shell);
			}
		}

		/// <summary>
		/// Adds what the other spent to this container.
		/// </summary>
		public void Add (MissionSpentInfo other)
		{
			foreach (var pair in other.SpentContainer.Quantities) {
				SpentContainer.Add (pair.Key, pair.Value);
			}
		}
	}
}
