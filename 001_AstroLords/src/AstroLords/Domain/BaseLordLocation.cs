/*
 * Records where a lord currently is (at a base, in a battle, in a team battle, on a mission, in
 * training or defending during a mission) along with the id that belongs to that place. Instances
 * come from server command data, from a bare base id, or from CreateTrainingLocation, and they
 * expose no setters; Clone copies every field. The getters check the stored type: BaseId returns
 * -1 when the type is MISSION, and each string id getter logs an error under the wrong type but
 * still returns its field. SupportingBaseId reads the shown player's missions.
 */
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Domain.Base;
using AstroLords.Domain.Missions;
using UnityEngine;

namespace AstroLords.Domain
{
	public sealed class BaseLordLocation : IBaseLordLocationReadonly
	{
		/// <summary>
		/// The command-data constructor casts the integer "type" straight to this enum, so these
		/// numeric values must stay as they are.
		/// </summary>
		public enum LordsPositionType {
            BASE=1,
            BATTLE=2,
            BATTLE_TEAM=3,
            MISSION=4,
            TRAINING=5,
            MISSION_DEFENDING_BATTLE=6
        }

        private readonly LordsPositionType _type;

        private long _baseId;

        private string _baseBattleId;
        private string _baseBattleTeamId;

        private string _baseMissionId;
		
		/// <summary>
		/// Used by Clone and CreateTrainingLocation; all three string ids start as null.
		/// </summary>
		private BaseLordLocation (LordsPositionType type, long baseId) {
			_type = type;
            _baseId = baseId;
		}
		
		/// <summary>
		/// "baseId" is optional and stays 0 when absent. At most one string id is read, chosen by
		/// type, so BASE, TRAINING and MISSION_DEFENDING_BATTLE locations keep all of them null.
		/// </summary>
		public BaseLordLocation(CommandData commandData) {
            _type = (LordsPositionType) commandData.GetInt ("type");
            if (commandData.ContainsKey ("baseId")) {
			    _baseId = commandData.GetInt ("baseId");
            }

            if (Type == LordsPositionType.BATTLE) {
                _baseBattleId = commandData.GetString ("battleId");
            } else if (Type == LordsPositionType.BATTLE_TEAM) {
                _baseBattleTeamId = commandData.GetString ("battleTeamId");
            } else if (Type == LordsPositionType.MISSION) {
                _baseMissionId = commandData.GetString ("missionId");
            }
        }

        public BaseLordLocation (long baseId) {
            
            _type = LordsPositionType.BASE;
            _baseId = baseId;
        }
		
		public LordsPositionType Type {
			get {
                    return _type;
            }
		}

        /// <summary>
        /// The object initializer can set the private id fields because it runs inside this class.
        /// </summary>
        public BaseLordLocation Clone() {
            return new BaseLordLocation (Type, _baseId) {
                _baseBattleId = _baseBattleId,
                _baseBattleTeamId = _baseBattleTeamId,
                _baseMissionId = _baseMissionId
            };
        }

		public long BaseId {
			get {
				// Of the six enum values only MISSION gives -1; any integer outside the enum that
				// came through the cast also gives -1.
				if (Type != LordsPositionType.BASE && Type != LordsPositionType.BATTLE && Type != LordsPositionType.MISSION_DEFENDING_BATTLE && Type != LordsPositionType.BATTLE_TEAM && Type != LordsPositionType.TRAINING) {
                    return -1;
                }
				return _baseId;
			}
		}

		public long SupportingBaseId {
			get {
				// Goes through BaseMissionId, so calling this for a non-mission location logs that
				// getter's error first. Returns the destination asteroid id only for a
				// SupportMissionInfo whose status is STAY_AT_DESTINATION, otherwise -1.
				SupportMissionInfo supportMission = BaseView2.ShownPlayer.Missions.getMissionById(BaseMissionId) as SupportMissionInfo;
				if (supportMission != null && supportMission.status == SupportStatus.STAY_AT_DESTINATION) {
					return supportMission.DestinationAsteroid.id;
				}
				return -1;
			}
		}
		
		public string BaseBattleId {
			get {
			    // Only logs and does not throw; the field is null unless the location was read
			    // from command data with type BATTLE or cloned from such a location.
			    if (Type != LordsPositionType.BATTLE) { Debug.LogError(string.Format("BaseBattleId shouldn't be accessed while general is in {0}", Type));  }
			    return _baseBattleId;
			}
		}

        public string BaseBattleTeamId {
            get {
                if (Type != LordsPositionType.BATTLE_TEAM) { Debug.LogError(string.Format("BaseBattleTeamId shouldn't be accessed while general is in {0}", Type));  }
                return _baseBattleTeamId;
            }
        }
		
		public string BaseMissionId {
			get {
			    if (Type != LordsPositionType.MISSION) { Debug.LogError(string.Format("BaseMissionId shouldn't be accessed while general is in {0}", Type));  }
			    return _baseMissionId;
			}
		}
		
		public static BaseLordLocation CreateTrainingLocation(long baseId) {
			return new BaseLordLocation(LordsPositionType.TRAINING, baseId);
		}
    }
}
