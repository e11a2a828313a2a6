/*
 * Follows a mission that takes an empty asteroid, driven entirely by its "status" value.
 * ApplyCommandData reads the base mission fields first, then the status and the lord ids; the
 * progress, returning, moving and result properties all derive from that status. getLords and
 * Lords return the same list object, so lords added through either appear in both. When the base
 * class has no destination name, the localized empty-asteroid title is shown instead.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// Own lords sent to take an empty asteroid: {"status", "lords": [lord ids]}. The lords
	/// themselves are looked up among the player's lords by MissionsModel.
	/// </summary>
	public class CaptureEmptyAsteroidInfo : MissionWithBaseDestination
	{
		/// <summary>
		/// Replaced as a whole on every update; a missing "lords" array leaves it empty.
		/// </summary>
		public int[] lordIds = new int[0];
		public CaptureEmptyAsteroidStatus status;
		private List<LordInfo> _lords = new List<LordInfo> ();

		public CaptureEmptyAsteroidInfo (CommandData data) : base(data) {}

		public static string LocalizedEmptyAsteroidName {
			get {
				return AstroLordsLocalization.getFormat ("OORTOBJECTS_{0}_TITLE", OortEntityType.EMPTY_ASTEROID);
			}
		}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			// A missing "status" is parsed from 0.
			status = EnumUtils.parse<CaptureEmptyAsteroidStatus> (data.GetInt ("status", 0));
			lordIds = ArrayUtils.convertArrayListTo<int> (data.GetArray ("lords", new ArrayList ()));
		}

		public List<LordInfo> getLords {
			get {
				return _lords;
			}
		}

		public override List<LordInfo> Lords {
			get {
				return _lords;
			}
		}

		public override string LocalizedDestinationName {
			get {
				string name = base.LocalizedDestinationName;
				// A null or empty destination name falls back to the generic empty-asteroid title.
				return string.IsNullOrEmpty (name) ? LocalizedEmptyAsteroidName : name;
			}
		}

		public override FilterMissionFlags filterType {
			get {
				return handleFilter (FilterMissionFlags.CaptureEmptyAsteroid);
			}
		}

		public override MissionResultStatus resultStatus {
			get {
				// Canceled is reported only once the mission is finished; a canceled mission still
				// on its way stays in progress.
				if (canceled && !isInProgress) {
					return MissionResultStatus.CANCELED;
				}
				// A finished mission that was not canceled counts as a success.
				return isInProgress ? MissionResultStatus.IN_PROGRESS : MissionResultStatus.RESULT_SUCCESS;
			}
		}

		public override string LocalizedStatus {
			get {
				// Returning has its own text; every other status uses the base class's text.
				if (status == CaptureEmptyAsteroidStatus.RETURNING)
					return AstroLordsLocalization.getValue ("RETURNING");
				return base.LocalizedStatus;
			}
		}

		public override bool isInProgress {
			get {
				return status != CaptureEmptyAsteroidStatus.FINISHED;
			}
		}

		public override bool isReturning {
			get {
				return status == CaptureEmptyAsteroidStatus.RETURNING;
			}
		}

		public override bool isMovingToDestination {
			get {
				return status == CaptureEmptyAsteroidStatus.MOVING_TO_DESTINATION;
			}
		}

		protected override object customStatus {
			get {
				return status;
			}
		}

		public override bool UpdatesGenerals {
			get {
				// Finishing this mission updates the generals but not the diplomacy data.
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
