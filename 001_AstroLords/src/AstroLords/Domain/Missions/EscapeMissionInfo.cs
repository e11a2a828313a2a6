/*
 * Holds an escape flight read from server data, with its progress taken from a single status that
 * ApplyCommandData reads after the base class's own fields. Every status but FINISHED counts as in
 * progress, and a cancel shows only once the flight is finished.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// A flight to the destination base with no way back: {"status"}.
	/// </summary>
	public class EscapeMissionInfo : MissionWithBaseDestination
	{
		public EscapeStatus status;

		public EscapeMissionInfo (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			status = EnumUtils.parse<EscapeStatus> (data.GetInt ("status", 0));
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
				return status != EscapeStatus.FINISHED;
			}
		}

		public override bool isMovingToDestination {
			get {
				return status == EscapeStatus.MOVING_TO_DESTINATION;
			}
		}

		protected override object customStatus {
			get {
				return status;
			}
		}

		/// <summary>
		/// The only mission type in these files that reports a change to generals.
		/// </summary>
		public override bool UpdatesGenerals {
			get {
				return true;
			}
		}

		public override bool UpdatesDiplomacy {
			get {
				return false;
			}
		}
	}
}
