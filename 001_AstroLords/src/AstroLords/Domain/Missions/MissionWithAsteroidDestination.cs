/*
 * Bridges a subclass-provided destination BaseInfo into MissionInfo's destination location and
 * display name, returning a null location and an empty name when no destination is set.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Domain.Missions {
	public abstract class MissionWithAsteroidDestination : MissionInfo {
		public MissionWithAsteroidDestination (CommandData data) : base(data) {}

		public override AstroLords.Base.IReadonlyOortLocationModel DestinationLocation {
			get {
				return DestinationAsteroid == null ? null : DestinationAsteroid.Location;
			}
		}

		public abstract BaseInfo DestinationAsteroid { get; }

		public override string LocalizedDestinationName {
			get {
				return DestinationAsteroid == null ? string.Empty : DestinationAsteroid.name;
			}
		}
	}
}
