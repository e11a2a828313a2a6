/*
 * Holds a cyborg transport mission between two bases as read from server data, and maps its
 * transport status onto the shared mission flags. ApplyCommandData first lets the base class read
 * the common fields, then reads the status and rebuilds the cyborg list. The worker, pilot and spy
 * counts sum that list by entity type, and the result, progress and direction properties derive
 * from status alone.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions
{
	/// <summary>
	/// People carried between two own bases: {"status", "cyborgs": [{"type", "quantity"}]}.
	/// </summary>
	public class CyborgsTransportationInfo : MissionWithBaseDestination
	{
		public CyborgsTransportationStatus status;
		public List<ResourceInfo> cyborgs = new List<ResourceInfo> ();

		public CyborgsTransportationInfo (CommandData data) : base(data) {}

		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			// A missing "status" is parsed from 0.
			status = EnumUtils.parse<CyborgsTransportationStatus> (data.GetInt ("status", 0));
			// A new list on every update, so entries from an earlier update never stay behind; a
			// missing "cyborgs" array leaves it empty.
			cyborgs = new List<ResourceInfo> ();
			foreach (CommandData cyborgData in data.GetArray ("cyborgs", new System.Collections.ArrayList ())) {
				cyborgs.Add (new ResourceInfo ((EntityType)cyborgData.GetInt ("type"), cyborgData.GetInt ("quantity")));
			}
		}

		/// <summary>
		/// Sums over every entry of the given type, so duplicate entries add up: Worker entries of
		/// 3 and 4 give 7, and no match gives 0.
		/// </summary>
		private int GetCount (EntityType type)
		{
			int count = 0;
			foreach (ResourceInfo cyborg in cyborgs) {
				if (cyborg.type == type) {
					count += cyborg.quantity;
				}
			}
			return count;
		}

		public int GetWorkerCount {
			get {
				return GetCount (EntityType.Worker);
			}
		}

		public int GetPilotsCount {
			get {
				return GetCount (EntityType.Pilot);
			}
		}

		public int GetSpyCount {
			get {
				return GetCount (EntityType.Spy);
			}
		}

		public override FilterMissionFlags filterType {
			get {
				return handleFilter (FilterMissionFlags.CyborgTransportation);
			}
		}

		public override MissionResultStatus resultStatus {
			get {
				// Canceled shows only once the transport is finished; a canceled transport still
				// under way reports IN_PROGRESS.
				if (canceled && !isInProgress) {
					return MissionResultStatus.CANCELED;
				}
				return isInProgress ? MissionResultStatus.IN_PROGRESS : MissionResultStatus.RESULT_SUCCESS;
			}
		}

		public override string LocalizedStatus {
			get {
				if (status == CyborgsTransportationStatus.RETURNING)
					return AstroLordsLocalization.getValue ("RETURNING");
				return base.LocalizedStatus;
			}
		}

		/// <summary>
		/// Every status but FINISHED, returning included, counts as in progress.
		/// </summary>
		public override bool isInProgress {
			get {
				return status != CyborgsTransportationStatus.FINISHED;
			}
		}

		public override bool isReturning {
			get {
				return status == CyborgsTransportationStatus.RETURNING;
			}
		}

		public override bool isMovingToDestination {
			get {
				return status == CyborgsTransportationStatus.MOVING_TO_DESTINATION;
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
				return false;
			}
		}
	}
}
