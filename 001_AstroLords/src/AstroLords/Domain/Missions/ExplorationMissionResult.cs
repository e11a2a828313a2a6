/*
 * Holds what pilots found in a sector, built from server data or, on the client, from the found
 * object's type alone. Every resource count is read from the one entity container by entity type,
 * and the cards come from that same container. The client-only constructor leaves the pilot count
 * at 0 and the alien name empty.
 */
using Astrolords.Datatypes;
using AstroLords.Cards;
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// What pilots found in a sector: {"type" (OortEntityType), "remainingPilots", "resources"
	/// (an entity container, cards included), "alienName"}.
	/// </summary>
	public class ExplorationMissionResult
	{
		public readonly OortEntityType type;
		public readonly int remainingPilots;
		public readonly EntityContainer resources;
		public readonly string AlienName;

		/// <summary>
		/// A result known on the client only by the found object's type.
		/// </summary>
		public ExplorationMissionResult (OortEntityType type)
		{
			this.type = type;
			resources = new EntityContainer (false);
			AlienName = string.Empty;
		}

		public ExplorationMissionResult (CommandData data)
		{
			// A missing "type" falls back to NOTHING rather than to 0.
			type = EnumUtils.parse<OortEntityType> (data.GetInt ("type", (int)OortEntityType.NOTHING));
			remainingPilots = data.GetInt ("remainingPilots", 0);
			resources = new EntityContainer (data.GetCommandDataOrNull ("resources"));
			AlienName = data.GetString ("alienName", string.Empty);
		}

		public CardsHolder Identifiables {
			get {
				return resources.Identifiables;
			}
		}

		public int GetMineralCount {
			get {
				return resources.GetQuantityInEntityType (EntityType.Minerals);
			}
		}

		public int GetMicrochipCount {
			get {
				return resources.GetQuantityInEntityType (EntityType.Microchip);
			}
		}

		public int GetCreditsCount {
			get {
				return resources.GetQuantityInEntityType (EntityType.Credits);
			}
		}

		public int GetTritiumCount {
			get {
				return resources.GetQuantityInEntityType (EntityType.Tritium);
			}
		}

		public int GetSurprisesCount {
			get {
				return resources.GetQuantityInEntityType (EntityType.Surprise);
			}
		}

		public string GetFormatedResultType {
			get {
				// The type is formatted into the key, so each object type needs its own title
				// entry.
				return AstroLordsLocalization.getFormat ("OORTOBJECTS_{0}_TITLE", type);
			}
		}
	}
}
