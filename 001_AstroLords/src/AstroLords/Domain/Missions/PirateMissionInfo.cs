/*
 * Pirate raid variant of espionage missions: it is filtered as PirateRaid, and a canceled raid
 * whose status is still RETURNING stays IN_PROGRESS instead of taking the base result.
 */
using Astrolords.Datatypes;
namespace AstroLords.Domain.Missions
{
	public class PirateMissionInfo : EspionageMissionInfo
	{
		public PirateMissionInfo (CommandData data) : base(data) {}

		public override FilterMissionFlags filterType {
			get {
				return handleFilter(FilterMissionFlags.PirateRaid);
			}
		}

		public override MissionResultStatus resultStatus {
			get {
				if (canceled) {
					var custom = (SpionMissionStatus)customStatus;
					if (custom == SpionMissionStatus.RETURNING) {
						return MissionResultStatus.IN_PROGRESS;
					}
				}
				return base.resultStatus;
			}
		}
	}
}
