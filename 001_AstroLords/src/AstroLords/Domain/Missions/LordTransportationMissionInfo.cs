/*
 * Models a mission that moves lords to another base. It adds a status enum and lord ids to the
 * base-destination parsing, and derives every progress flag from that status.
 * MOVING_TO_DESTINATION and RETURNING count as in progress for resultStatus, any other status
 * yields RESULT_SUCCESS, and only FINISHED clears isInProgress and CanReject.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain.Missions {
	
	public class LordTransportationMissionInfo : MissionWithBaseDestination {
		public int[] lordIds;
		public LordTransportationStatus status;
		/// <summary>
		/// ApplyCommandData stores only lordIds and does not fill this list; getLords and Lords
		/// both hand out this same instance.
		/// </summary>
		private List<LordInfo> _lords = new List<LordInfo>();
		
		public LordTransportationMissionInfo(CommandData data) : base(data) { }
		
		public override void ApplyCommandData (CommandData data)
		{
			base.ApplyCommandData (data);
			status = EnumUtils.parse<LordTransportationStatus>(data.GetInt("status"));
			lordIds = ArrayUtils.convertArrayListTo<int>(data.GetArray("lords"));
		}
		
		public override MissionResultStatus resultStatus {
			get{
				return status==LordTransportationStatus.MOVING_TO_DESTINATION ||status==LordTransportationStatus.RETURNING?MissionResultStatus.IN_PROGRESS:MissionResultStatus.RESULT_SUCCESS;
			}
		}
		
		public override FilterMissionFlags filterType {
			get{
				// handleFilter adds Current while isInProgress holds, which is for any status but
				// FINISHED, and Finished otherwise.
				return handleFilter(FilterMissionFlags.LordTransportation);
			}
		}
		
		public List<LordInfo> getLords {
			get{
				return _lords;
			}
		}
		
		public override List<LordInfo> Lords{
			get{
				return getLords;
			}
		}
		
		public override bool isReturning {
			get {
				return status==LordTransportationStatus.RETURNING;
			}
		}
		
		public virtual bool CanReject{
			get{
				return status!=LordTransportationStatus.FINISHED;
			}
		}
		
		public override bool isInProgress {
			get {
				return status != LordTransportationStatus.FINISHED;
			}
		}
		
		protected override object customStatus {
			get{
				return status;
			}
		}
		
		public override bool isMovingToDestination {
			get {
				return status==LordTransportationStatus.MOVING_TO_DESTINATION;
			}
		}
		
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
