/*
 * Mission whose destination is a plain BaseInfo read from the optional "destination" key, and
 * whose flight destination name is the mission's own stored player name.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Domain.Missions
{
	public abstract class MissionWithBaseDestination : MissionWithAsteroidDestination
	{
		public BaseInfo destination;
		
		public MissionWithBaseDestination (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			// Without the key the previous destination is kept, which is null on first parse, so
			// DestinationLocation then returns null.
			if (data.ContainsKey ("destination")) {
				destination = new BaseInfo (data.GetCommandData ("destination"));
			}
		}

		public override BaseInfo DestinationAsteroid {
			get {
				return destination;
			}
		}

		public override string FlightDestinationUsername {
			get {
				return OriginalUsername;
			}
		}
	}
}
