/*
 * Holds a spy mission against another player's base as read from server data: the number of spies,
 * its status and, once known, a result. ApplyCommandData lets the base class read the shared
 * fields first, then reads these three; the result is null when the data has no "result".
 * resultStatus checks the cancel, then the status, then the obtained access level, so the outcome
 * is judged only after the mission is finished.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Spies sent to another player's base: {"spies", "status", "result": {"remainingSpies",
	/// "obtainedAccessLevel"}}. The result comes once the spies have reached the base.
	/// </summary>
	public class EspionageMissionInfo : MissionWithDestination
	{
		public int spies;
		public SpionMissionStatus status;
		public EspionageMissionResult result;

		public EspionageMissionInfo (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			spies = data.GetInt ("spies", 0);
			status = EnumUtils.parse<SpionMissionStatus> (data.GetInt ("status", 0));
			result = CommandDataUtils.getTypeOrNull<EspionageMissionResult> (data, "result");
		}

		public override FilterMissionFlags filterType {
			get {
				return handleFilter (FilterMissionFlags.Espionage);
			}
		}

		public override MissionResultStatus resultStatus {
			get {
				// Unlike the other missions here, a cancel wins at once, even while the spies are
				// still flying.
				if (canceled) {
					return MissionResultStatus.CANCELED;
				}
				if (status != SpionMissionStatus.FINISHED) {
					return MissionResultStatus.IN_PROGRESS;
				}
				// A finished mission with no result, or with access level NONE, counts as a
				// failure.
				return result != null && result.obtainedAccessLevel != ObtainedAccessLevel.NONE
					? MissionResultStatus.RESULT_SUCCESS
					: MissionResultStatus.RESULT_FAULT;
			}
		}

		public override string LocalizedStatus {
			get {
				if (status == SpionMissionStatus.RETURNING)
					return AstroLordsLocalization.getValue ("RETURNING");
				return base.LocalizedStatus;
			}
		}

		public override bool isInProgress {
			get {
				return status != SpionMissionStatus.FINISHED;
			}
		}

		public override bool isReturning {
			get {
				return status == SpionMissionStatus.RETURNING;
			}
		}

		public override bool isMovingToDestination {
			get {
				return status == SpionMissionStatus.MOVING_TO_DESTINATION;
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
