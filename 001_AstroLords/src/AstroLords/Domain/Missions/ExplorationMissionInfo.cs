/*
 * Holds a pilot exploration of a radar sector, built either from server data or empty on the
 * client and filled by the caller. ApplyCommandData reads the shared fields through the base
 * class, then pilots, status, the sector destination and the result; the sector is tied to the
 * source base's id, or to -1 without a source. Only MOVING_TO_DESTINATION and RETURNING count as
 * in progress, so NONE and any other status count as done, and success needs a result with pilots
 * left.
 */
using Astrolords.Datatypes;
using AstroLords.Base;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Pilots sent to explore a sector of the source base's radar: {"pilots", "status",
	/// "destination": {"id", "index", "location"}, "result"}. The result comes once the pilots
	/// have reached the sector.
	/// </summary>
	public class ExplorationMissionInfo : MissionInfo
	{
		public int pilots;
		public ExplorationMissionStatus status = ExplorationMissionStatus.NONE;
		/// <summary>
		/// Hides the inherited destination with the sector type; code that reaches the mission
		/// through the base type sees the inherited field, not this one.
		/// </summary>
		public new ExplorationDestinationInfo destination;
		public ExplorationMissionResult result;

		/// <summary>
		/// An exploration made on the client, filled by the caller.
		/// </summary>
		public ExplorationMissionInfo () : base(null)
		{
			// With no data to read, the type is set here directly.
			type = MissionType.EXPLORATION;
		}

		public ExplorationMissionInfo (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			pilots = data.GetInt ("pilots", 0);
			status = EnumUtils.parse<ExplorationMissionStatus> (data.GetInt ("status", 0));
			CommandData destinationData = data.GetCommandDataOrNull ("destination");
			// A missing "destination" keeps the earlier destination instead of clearing it.
			if (destinationData != null) {
				destination = new ExplorationDestinationInfo (destinationData, source == null ? -1 : source.id);
			}
			result = CommandDataUtils.getTypeOrNull<ExplorationMissionResult> (data, "result");
		}

		public override FilterMissionFlags filterType {
			get {
				return handleFilter (FilterMissionFlags.Exploration);
			}
		}

		public override MissionResultStatus resultStatus {
			get {
				if (canceled && !isInProgress) {
					return MissionResultStatus.CANCELED;
				}
				if (isInProgress) {
					return MissionResultStatus.IN_PROGRESS;
				}
				// A finished exploration with no result or with 0 pilots left counts as a failure;
				// a result with remainingPilots 2 is a success.
				return result != null && result.remainingPilots > 0
					? MissionResultStatus.RESULT_SUCCESS
					: MissionResultStatus.RESULT_FAULT;
			}
		}

		public override string LocalizedStatus {
			get {
				if (status == ExplorationMissionStatus.RETURNING)
					return AstroLordsLocalization.getValue ("RETURNING");
				return base.LocalizedStatus;
			}
		}

		public override string LocalizedDestinationName {
			get {
				return destination == null ? string.Empty : destination.getLocalizeDestination;
			}
		}

		public override string LocalizedDestinationCoo {
			get {
				return destination == null || destination.location == null ? string.Empty : destination.getFormatedLocation;
			}
		}

		public override bool isInProgress {
			get {
				return status == ExplorationMissionStatus.MOVING_TO_DESTINATION || status == ExplorationMissionStatus.RETURNING;
			}
		}

		public override bool isReturning {
			get {
				return status == ExplorationMissionStatus.RETURNING;
			}
		}

		public override bool isMovingToDestination {
			get {
				return status == ExplorationMissionStatus.MOVING_TO_DESTINATION;
			}
		}

		protected override object customStatus {
			get {
				return status;
			}
		}

		public override IReadonlyOortLocationModel DestinationLocation {
			get {
				// Without a sector location this reads source, so source must be set; a new
				// location model is built on every call.
				var location = destination == null || destination.location == null ? source.ShownLocationInfo : destination.location;
				return new OortLocationModel (location.longitude, location.latitude);
			}
		}

		public override bool UpdatesGenerals {
			get {
				return false;
			}
		}

		public override bool UpdatesDiplomacy {
			get {
				return false;
			}
		}
	}
}
