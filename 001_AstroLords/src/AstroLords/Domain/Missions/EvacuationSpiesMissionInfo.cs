/*
 * Holds a spy evacuation read from server data, with the spy count and a status read after the
 * base class's shared fields. The flight runs backwards relative to the mission: FlightSource is
 * the destination's location and FlightDestination the source base's location, so the route goes
 * from the spied base back home. Progress, direction and result come from status alone, with a
 * cancel shown only once the flight is finished.
 */
using Astrolords.Datatypes;
using AstroLords.Base;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Spies brought back home from the destination base: {"spies", "status"}. They fly from the
	/// destination to the source base.
	/// </summary>
	public class EvacuationSpiesMissionInfo : MissionWithDestination
	{
		public int spies;
		public EvacuationSpiesMissionStatus status;

		public EvacuationSpiesMissionInfo (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			spies = data.GetInt ("spies", 0);
			status = EnumUtils.parse<EvacuationSpiesMissionStatus> (data.GetInt ("status", 0));
		}

		public override FilterMissionFlags filterType {
			get {
				return handleFilter (FilterMissionFlags.SpyEvacuation);
			}
		}

		public override MissionResultStatus resultStatus {
			get {
				if (canceled && !isInProgress) {
					return MissionResultStatus.CANCELED;
				}
				return isInProgress ? MissionResultStatus.IN_PROGRESS : MissionResultStatus.RESULT_SUCCESS;
			}
		}

		public override bool isInProgress {
			get {
				return status != EvacuationSpiesMissionStatus.FINISHED;
			}
		}

		public override bool isMovingToDestination {
			get {
				return status == EvacuationSpiesMissionStatus.MOVING_TO_DESTINATION;
			}
		}

		protected override object customStatus {
			get {
				return status;
			}
		}

		/// <summary>
		/// Swapped with FlightDestination because the spies travel from the destination back to the
		/// source base.
		/// </summary>
		public override IReadonlyOortLocationModel FlightSource {
			get {
				return DestinationLocation;
			}
		}

		public override IReadonlyOortLocationModel FlightDestination {
			get {
				return source.Location;
			}
		}

		public override bool UpdatesGenerals {
			get {
				return false;
			}
		}

		public override bool UpdatesDiplomacy {
			get {
				return true;
			}
		}
	}
}
