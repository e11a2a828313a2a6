/*
 * Reads the defender's starbase after a battle from server data and formats its losses for
 * display. A null data object yields zeroed counts and a container built with false, so the
 * properties that read spent never meet a null container.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// The defender's starbase after a battle: {"level", "state", "spent" (entity container),
	/// "destroyedCannons", "destroyedRadars"}.
	/// </summary>
	public class MissionResultStarbaseInfo
	{
		public readonly int level;
		public readonly StarbaseState state;
		public readonly EntityContainer spent;
		public readonly int destroyedCannonCount;
		public readonly int destroyedRadarCount;

		public MissionResultStarbaseInfo (CommandData data)
		{
			// The defender side passes null when its data has no "starbase", so this path must
			// still build spent.
			if (data == null) {
				spent = new EntityContainer (false);
				return;
			}
			level = data.GetInt ("level", 0);
			state = EnumUtils.parse<StarbaseState> (data.GetInt ("state", 0));
			spent = new EntityContainer (data.GetCommandDataOrNull ("spent"));
			destroyedCannonCount = data.GetInt ("destroyedCannons", 0);
			destroyedRadarCount = data.GetInt ("destroyedRadars", 0);
		}

		public bool isStarbaseDestroyed {
			get {
				return state == StarbaseState.DESTROYED;
			}
		}

		public int spentMinibots {
			get {
				return spent.GetQuantityInEntityType (EntityType.Minibot);
			}
		}

		public int spentShells {
			get {
				return spent.GetQuantityByCategory (EntityCategory.Shell);
			}
		}

		public string GetLocalizeDestroyedCannonCount {
			get {
				// Prints the number, a space and the localized name, for example 3 followed by the
				// cannons title.
				return destroyedCannonCount + " " + AstroLordsLocalization.getValue ("STARBASE_CANNONS_NAME");
			}
		}

		public string GetLocalizeDestroyedRadarCount {
			get {
				return destroyedRadarCount + " " + AstroLordsLocalization.getValue ("HANGAR_STARBASE_RADARS");
			}
		}
	}
}
