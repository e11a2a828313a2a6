/*
 * Follows spies sent to an ally's base to push out other spies. ApplyCommandData reads the base
 * mission fields first, then the spy count and the status. The progress, returning, moving and
 * result properties all derive from that status, and the mission updates diplomacy rather than the
 * generals.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Spies sent to an ally's base to drive out the spies of a third player: {"spies",
	/// "status"}.
	/// </summary>
	public class CounterEspionageOnAllyMissionInfo : MissionWithDestination
	{
		public int spies;
		public CounterEspionageStatus status;

		public CounterEspionageOnAllyMissionInfo (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			// A missing spy count reads as 0, and a missing status is parsed from 0.
			spies = data.GetInt ("spies", 0);
			status = EnumUtils.parse<CounterEspionageStatus> (data.GetInt ("status", 0));
		}

		public override FilterMissionFlags filterType {
			get {
				return handleFilter (FilterMissionFlags.CounterEspionageOnAlly);
			}
		}

		public override MissionResultStatus resultStatus {
			get {
				// Canceled is reported only once the mission is finished; while spies are still
				// out it stays in progress.
				if (canceled && !isInProgress) {
					return MissionResultStatus.CANCELED;
				}
				// A finished mission that was not canceled counts as a success.
				return isInProgress ? MissionResultStatus.IN_PROGRESS : MissionResultStatus.RESULT_SUCCESS;
			}
		}

		public override string LocalizedStatus {
			get {
				if (status == CounterEspionageStatus.RETURNING)
					return AstroLordsLocalization.getValue ("RETURNING");
				return base.LocalizedStatus;
			}
		}

		public override bool isInProgress {
			get {
				return status != CounterEspionageStatus.FINISHED;
			}
		}

		public override bool isReturning {
			get {
				return status == CounterEspionageStatus.RETURNING;
			}
		}

		public override bool isMovingToDestination {
			get {
				return status == CounterEspionageStatus.MOVING_TO_DESTINATION;
			}
		}

		protected override object customStatus {
			get {
				return status;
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
