/*
 * Support mission model. It parses the status, retreat percentage, assistance time and a battle
 * result, and keeps lords as ids for own missions or as full lord objects for others. Staying at
 * the destination and the three battle statuses count as being on the target base, which keeps the
 * mission IN_PROGRESS. Any status other than moving, returning or on-base reads as RESULT_SUCCESS.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;

namespace AstroLords.Domain.Missions
{
	public class SupportMissionInfo : MissionWithResult
	{
		public int[] lordIds;
		public SupportStatus status;
		public int retreatPercentage;
		public long assistanceTime;

		private IList _lords;

		private List<LordInfo> _lords2 = new List<LordInfo>();
				
		public SupportMissionInfo(CommandData data) : base(data) {}
		
		public override void ApplyCommandData (CommandData data) {
			base.ApplyCommandData (data);
			status = EnumUtils.parse<SupportStatus>(data.GetInt("status"));
			// Own missions store only lord ids and do not fill _lords, which Lords iterates.
			if (accessory == MissionAccessory.OWN) {
				lordIds = ArrayUtils.convertArrayListTo<int>(data.GetArray("lords"));
			} else {
				ParseLords (data);
			}
			retreatPercentage = data.GetInt ("retreatPercentage");
			assistanceTime = data.GetLong ("assistanceTime");
			// Parsed after base parsing has resolved userName, so the statistics are computed for
			// that player.
			result = CommandDataUtils.getTypeOrNull<RobberyMissionResult>(data, "result");
			if (result != null) {
				result.calculateStatisticsForSupport (userName);
			}
		}
		
		public override string LocalizedStatus {
			get {
				// The staying and returning labels take precedence over the union label, which in
				// turn precedes the base text.
				if (status == SupportStatus.STAY_AT_DESTINATION)
					return AstroLordsLocalization.getValue ("STAY_ON_UNION_TITLE");
				else if (status == SupportStatus.RETURNING)
					return AstroLordsLocalization.getValue ("RETURNING");
				else if (accessory == MissionAccessory.UNION)
					return AstroLordsLocalization.getValue ("MISSION_STATUS_UNION");
				return base.LocalizedStatus;
			}
		}
		
		public override FilterMissionFlags filterType {
			get{
				return handleFilter(FilterMissionFlags.Helps);
			}
		}
		
		public override MissionResultStatus resultStatus {
			get{
				
				// For example, FINISHED yields RESULT_SUCCESS, and handleFilter then adds Finished
				// because isInProgress is false.
				return status==SupportStatus.MOVING_TO_DESTINATION || status==SupportStatus.RETURNING || isOnTargetBase? MissionResultStatus.IN_PROGRESS: MissionResultStatus.RESULT_SUCCESS;
			}
		}
		
		
		public IList getLords {
			get {
				return _lords;
			}
			set {
				_lords = value;
			}
		}

		/// <summary>
		/// Rebuilds the shared _lords2 list on each read, casting every stored lord to
		/// ExtendedLordInfo.
		/// </summary>
		public override List<LordInfo> Lords {
			get {
				_lords2.Clear();
				foreach (ExtendedLordInfo lord in _lords) {
					_lords2.Add (lord);
				}
				return _lords2;
			}
		}

		public override bool isInProgress {
			get {
				return status != SupportStatus.FINISHED;
			}
		}
		
		public bool isOnTargetBase {
			get{
				return status==SupportStatus.STAY_AT_DESTINATION || status == SupportStatus.WAITING_FOR_BATTLE_RESULTS || status == SupportStatus.WAITING_IN_BATTLE_QUEUE || status == SupportStatus.JOINING_TO_BATTLE;
			}
		}
		
		public bool CanJoinBattle {
			get {
				return status == SupportStatus.WAITING_FOR_BATTLE_RESULTS;
			}
		}
		
		/// <summary>
		/// Rebuilds _lords from the "lords" array, creating a non-alien player for userName when
		/// none is known. Each lord payload gets that player's name written in before an
		/// ExtendedLordInfo bound to the player's id is built.
		/// </summary>
		private void ParseLords (CommandData data)
		{
			if (_lords == null) {
				_lords = new List<ExtendedLordInfo> ();
			}
			_lords.Clear ();
			var ls = data.GetArray("lords");
			
			foreach (CommandData lordData in ls) {
				var user = PlayerModel.GetPlayer (userName);
				if (user == null) {
					user = PlayerModel.AddPlayer (userName, false, false);
				}
				LordUtils.HackAddLordOwnerName(lordData, user.Name);
				_lords.Add (LordUtils.applyLordUserName (new ExtendedLordInfo (lordData, PlayerModel.GetPlayer (userName).Id), userName));
			}
		}
		
		protected override object customStatus {
			get{
				return status;
			}
		}
		
		public override bool isMovingToDestination {
			get {
				return status==SupportStatus.MOVING_TO_DESTINATION;
			}
		}
		
		public override bool isReturning {
			get {
				return status==SupportStatus.RETURNING;
			}
		}
		
		public override bool UpdatesGenerals {
			get {
				return true;
			}
		}
		
		public override bool UpdatesDiplomacy {
			get {
				return true;
			}
		}

		public override bool IsFinished {
			get {
				return status == SupportStatus.FINISHED;
			}
		}

		public override bool IsInBattle {
			get {
				return status == SupportStatus.WAITING_FOR_BATTLE_RESULTS;
			}
		}
	}
	
}
