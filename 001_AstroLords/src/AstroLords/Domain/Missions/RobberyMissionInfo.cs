/*
 * Client model of a robbery mission. It parses the status and, when a battle result is attached,
 * builds the lord list from the result's attacker sides, otherwise from the raw "lords" array. The
 * status drives the derived properties, and the three WAITING battle statuses count as in battle
 * and pin flight progress to 1. resultStatus turns the attacker's win flag into success or
 * failure, with the mapping flipped for incoming attacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;

namespace AstroLords.Domain.Missions
{	
	
	public class RobberyMissionInfo : MissionWithResult
	{
		public RobberyMissionStatus status;

		/// <summary>
		/// True when the lord entries carry battle results, either because a result exists or
		/// because the raw lord data has a "spent" key.
		/// </summary>
		public bool isLordContainsResults;
		/// <summary>
		/// Holds MissionResutLordInfo or ExtendedLordInfo objects, depending on
		/// isLordContainsResults.
		/// </summary>
		private IList _lords;

		/// <summary>
		/// Lords reuses this list on every read, so callers share one list that is rebuilt each
		/// time.
		/// </summary>
		private List<LordInfo> _lords2 = new List<LordInfo>();

		public RobberyMissionInfo(CommandData data) : base(data) {}
		
		public override void ApplyCommandData (CommandData data) {
			// The name is set before base parsing, because MissionInfo keeps the stored _userName
			// for own missions instead of reading playerName.
			if (!string.IsNullOrEmpty (Services.MissionsModel.CurrentlyParsedPlayerName)) {
				userName = Services.MissionsModel.CurrentlyParsedPlayerName;
			}
			base.ApplyCommandData (data);
			status = EnumUtils.parse<RobberyMissionStatus>(data.GetInt("status"));
			if (result != null) {
				// Runs after base parsing, so it receives the parsed accessory and resolved player
				// name.
				result.calculateStatisticsForAccessory (accessory, userName);
			}
			if (result != null) {
				// Copies the main attacker's lords into a list first, then appends the lords of
				// each entry in result.attackers.
				MissionResutLordInfo[] att = new MissionResutLordInfo[result.attacker.lords.Count];
				result.attacker.lords.CopyTo(att);
				var lords = ListUtils.convertArrayListToList<MissionResutLordInfo> (att);
				foreach (RobberyMissionAttackerInfo attackerSide in result.attackers) {
					lords.AddRange (attackerSide.lords);
				}
				
				_lords = lords;
				isLordContainsResults = true;
			} else {
				ParseLords (data);
			}
		}

		public DateTime GetBattleTime {
			get {
				return (result == null) ? default(DateTime) : AppUtils.localDateByTimestamp (result.BattleStartTime);
			}
		}

		public override string LocalizedStatus {
			get {
				if (status == RobberyMissionStatus.RETURNING)
					return AstroLordsLocalization.getValue ("RETURNING");
				else if (status == RobberyMissionStatus.MOVING_TO_DESTINATION)
					return AstroLordsLocalization.getValue ("MISSION_STATUS_MOVING_TO_DESTINATION");
				return base.LocalizedStatus;
			}
		}

		public string GetFormatedType {
			get {
				return AstroLordsLocalization.getFormat ("MISSION_TYPE_TITLE_{0}", type);
			}
		}

		/// <summary>
		/// Precedence is canceled first, then a FINISHED mission without results counts as
		/// canceled. RETURNING without results stays IN_PROGRESS. RETURNING with results maps an
		/// attacker win to RESULT_FAULT for incoming attacks and RESULT_SUCCESS for other
		/// accessories. Moving or in-battle missions are IN_PROGRESS, and the remaining cases,
		/// including finished with results, fall to the base rule.
		/// </summary>
		public override MissionResultStatus resultStatus {
			get {
				if (canceled == true) {
					return MissionResultStatus.CANCELED;
				}
				if (status == RobberyMissionStatus.FINISHED) {
					if (!isLordContainsResults || result == null) {
						return MissionResultStatus.CANCELED;
					}
				}
				
				if (status == RobberyMissionStatus.RETURNING) {
					if (!isLordContainsResults || result == null)
						return MissionResultStatus.IN_PROGRESS;

					if (accessory == MissionAccessory.INCOMING_ATTACK) {
						return isAttackerWin ? MissionResultStatus.RESULT_FAULT : MissionResultStatus.RESULT_SUCCESS;
					} else {
						return isAttackerWin ? MissionResultStatus.RESULT_SUCCESS : MissionResultStatus.RESULT_FAULT;
					}
				}
				
				if (status == RobberyMissionStatus.MOVING_TO_DESTINATION || isInBattle)
					return MissionResultStatus.IN_PROGRESS;

				return base.resultStatus;
			}
		}
		
		public override bool isReturning {
			get {
				return status == RobberyMissionStatus.RETURNING;
			}
		}

		/// <summary>
		/// The battle waiting statuses report progress 1 regardless of the timestamps.
		/// </summary>
		public override float FlightProgress {
			get {
				if (status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS || status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE || status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE) {
					return 1;
				}
				return base.FlightProgress;
			}
		}

		/// <summary>
		/// Only FINISHED counts here, replacing the resultStatus-based default, so a canceled
		/// mission still under way is not finished.
		/// </summary>
		public override bool IsFinished {
			get {
				return status == RobberyMissionStatus.FINISHED;
			}
		}

		protected override bool isAttackerWin {
			get {
				return (result == null) ? false : result.attacker.isWin;
			}
		}
		
		public override bool isInProgress {
			get {
				return status != RobberyMissionStatus.FINISHED;
			}
		}
		
		public bool isInBattle {
			get {
				return status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS || status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE || status == RobberyMissionStatus.WAITING_TO_JOIN_BATTLE;
			}
		}

		public bool CanJoinBattle {
			get {
				return status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS;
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

		public override List<LordInfo> Lords {
			get {
				_lords2.Clear();
				// Each element is cast to ExtendedLordInfo, and _lords must have been set, since
				// the loop dereferences it.
				foreach (ExtendedLordInfo lord in _lords) {
					_lords2.Add (lord);
				}
				return _lords2;
			}
		}

		/// <summary>
		/// True while the mission is unfinished and either not returning or without a result, and
		/// also for any canceled mission.
		/// </summary>
		public bool isNeedLords {
			get {
				return (status != RobberyMissionStatus.FINISHED && (!isReturning || result == null)) || canceled;
			}
		}

		/// <summary>
		/// Rebuilds _lords in place from the "lords" array. The first entry's "spent" key picks
		/// MissionResutLordInfo or ExtendedLordInfo for every entry, so a mixed array is built as
		/// one type. Lords are bound to the current player's id for own missions, or to the named
		/// player's id otherwise, and that player is created when unknown.
		/// </summary>
		protected virtual void ParseLords (CommandData data)
		{
			if (_lords == null) {
				_lords = new List<ExtendedLordInfo> ();
			}
			_lords.Clear ();
			var ls = data.GetArray("lords");
			isLordContainsResults = ls.Count > 0 ? ((CommandData)ls[0]).ContainsKey("spent") : false;
			var type = isLordContainsResults ? typeof(MissionResutLordInfo) : typeof(ExtendedLordInfo);
			var userId = PlayerModel.CurrPlayer.Id;
			if (accessory != MissionAccessory.OWN) {
				var user = PlayerModel.GetPlayer(userName);
				if (user == null) {
					// The new player is flagged as alien when the diplomacy service reports that
					// type for the name.
					user = PlayerModel.AddPlayer(userName, Services.DiplomacyService.GetPlayerTypeFromName(userName) == Domain.Diplomacy.PlayerType.ALIEN, false);
				}
				userId = user.Id;
			}

			foreach (CommandData lordData in ls) {
				// With the debug flag set, each lord is built from an empty payload instead of its
				// own data.
				var config = DebugPanel.DebugFailToShowRobberyMissionCaptains ? new CommandData() : lordData;
				var lord = LordUtils.applyLordUserName((ExtendedLordInfo)ClassUtils.createInstance(type, config, userId), userName);
				lord.SetUseOnlyCaptainCalculatedBuffs();
				_lords.Add(lord);
			}
		}
		
		protected override object customStatus {
			get{
				return status;
			}
		}
		
		public override bool isMovingToDestination {
			get {
				return status==RobberyMissionStatus.MOVING_TO_DESTINATION;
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

		public void ShowRobbedShellsWindow() {
			// result must be non-null when this is called.
			UsedWeaponsPopup.Show(new WeaponContainer(result.robbed.Container), false);
		}

		public void ShowSpentWeaponWindow() {
			// The popup opens only when some shells were spent.
			if(result.spent.SpentContainer.GetQuantityByCategory(EntityCategory.Shell) != 0)
				UsedWeaponsPopup.Show(new WeaponContainer(result.spent.SpentContainer), true);
		}

		public override bool IsInBattle {
			get {
				return status == RobberyMissionStatus.WAITING_FOR_BATTLE_RESULTS;
			}
		}

		public override void OnMissionFinished() {
			base.OnMissionFinished ();
			// Finishing a robbery also sends a fraction update.
			SyncCommand.SendUpdateFraction (null);
		}
	}
	
}
