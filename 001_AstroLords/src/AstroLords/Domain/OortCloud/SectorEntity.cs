/*
 * An object in a radar sector as the sector panels show it: its type, id, name (a localization
 * key) and place. isSelected and ind (its position in the sector's list, -1 when not listed)
 * are set by the panels.
 */
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.OortCloud;

namespace AstroLords.Domain.OortCloud
{
	public class SectorEntity
	{
		public OortEntityType type;
		public string id;
		public string name;
		public BaseLocationInfo location;
		public bool isSelected;
		public int ind = -1;

		public SectorEntity (OortEntityType type, string id, string name, BaseLocationInfo location)
		{
			this.type = type;
			this.id = id ?? string.Empty;
			this.name = name ?? string.Empty;
			this.location = location;
		}

		/// <summary>
		/// The base the object stands for; null for an object that is not a base.
		/// </summary>
		public virtual DiplomacyBaseInfo DiplomacyBase {
			get {
				return null;
			}
		}

		public bool ShouldShowStarbaseInfo {
			get {
				return DiplomacyBase != null && DiplomacyBase.starBase != null;
			}
		}

		public static SectorEntity GetSectorEntityForOortEntityModel (OortEntityModel model)
		{
			if (model == null) {
				return null;
			}
			BaseLocationInfo location = model.Location == null ? null : model.Location.ToBaseLocation ();
			OortAsteroidModel asteroid = model as OortAsteroidModel;
			if (asteroid == null) {
				return new SectorEntity (model.Type, string.Empty, model.Name, location);
			}
			DiplomacyBaseInfo baseInfo = asteroid.BaseModel;
			if (baseInfo == null || asteroid.Type == OortEntityType.EMPTY_ASTEROID) {
				return new EmptyAsteroidInfo (asteroid.StringId, string.Format ("OORTOBJECTS_{0}_TITLE", OortEntityType.EMPTY_ASTEROID), asteroid.Coo.ToBaseLocation ());
			}
			if (asteroid.Type == OortEntityType.ALIEN_ASTEROID) {
				return new AlienAsteroidInfo (baseInfo);
			}
			return new SectorWithBaseEntity (asteroid.Type, baseInfo);
		}
	}
}
