/*
 * Mission whose destination is a full MissionDestinationBaseInfo that overrides the base
 * destination property. Location, display name and destination username all come from it, and fall
 * back to null or empty when it is absent.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Base;

namespace AstroLords.Domain.Missions
{
	public abstract class MissionWithDestination : MissionWithAsteroidDestination
	{
		public MissionWithDestination (CommandData data) : base(data) {}
		public override MissionDestinationBaseInfo destination {
			get;
			set;
		}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			destination = CommandDataUtils.getTypeOrNull<MissionDestinationBaseInfo> (data, "destination");
		}

		public override BaseInfo DestinationAsteroid {
			get {
				return destination == null ? null : destination.destinationBase;
			}
		}

		public override string FlightDestinationUsername {
			get {
				return destination != null ? destination.originalUserName : string.Empty;
			}
		}
	}
}
