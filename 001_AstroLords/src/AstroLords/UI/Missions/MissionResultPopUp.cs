/*
 * Supplies the data for the mission result popup. MissionLordAdapter extends a lord with selection
 * state, consumption and ship level for the mission screens. MissionResultPopUpInfo copies the
 * attacker, defender and starbase from a finished mission's result once, in its constructor. It
 * also merges the lords of every side into one attacker list and one defender list, and its
 * properties build the localized header, outcome and status texts from that mission.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.UI.Missions
{
    using AstroLords.Domain.Missions;
	using Astrolords.Datatypes;
	using System.Collections.Generic;
	using AstroLords;
	
	using AstroLords.Player;
    
	public class MissionLordAdapter : ExtendedLordInfo
	{
		public bool isSelected;
		
		// consumption in minerals, pvp prize
		public int consumption;
		public int baseConsumption;
        public int shipLevel;

		public MissionLordAdapter(CommandData data, long playerId) : base(data, playerId)
		{
			
		}

        public MissionLordAdapter(LordInfo lord, string playerName, long playerId, PlayerType playerType)
            : base(lord, playerName, playerId, playerType)
        {

        }
    }

	//ripping off mission result popup into a separate class.
	//executes result calculations one time on popup creation
	public class MissionResultPopUpInfo
	{		
		public readonly RobberyMissionDefenderInfo	defender;
		public readonly RobberyMissionDefenderInfo	attacker;
		
		public readonly List<MissionResutLordInfo> attackerLords;
		public readonly List<MissionResutLordInfo> defenderLords;
		public readonly MissionResultStarbaseInfo starbase;
		
		private MissionWithResult _missionInfo;
		
		public MissionResultPopUpInfo(MissionWithResult mission)
		{
			_missionInfo = mission;
			defender = mission.result.defender;
			attacker = mission.result.attacker;
			attackerLords = new List<MissionResutLordInfo>();
			defenderLords = new List<MissionResutLordInfo>();
			starbase = mission.result.defender.starbase;	
			AddLordsRange();
		}
		

		/// <summary>
		/// Lords of the additional attackers come first and the main attacker's lords last, and
		/// defenders follow the same order. This runs only from the constructor, so calling it
		/// again would duplicate entries.
		/// </summary>
		private void AddLordsRange()
		{
			foreach (var attackerInfo in _missionInfo.result.attackers)
			{
				attackerLords.AddRange(attackerInfo.lords);
			}
			
			attackerLords.AddRange(attacker.lords);
			
			foreach (var attackerInfo in _missionInfo.result.defenders)
			{
				defenderLords.AddRange(attackerInfo.lords);
			}
			defenderLords.AddRange(defender.lords);
		}
	    #region Properties
		
		public string GetLocalizeHeader
		{
			get
			{
				// Reads as the ATTACK_FROM text, source name, TO text and destination base name,
				// joined by single spaces.
				return AstroLordsLocalization.getValue( "ATTACK_FROM" ) + " "+ _missionInfo.source.name + " "+AstroLordsLocalization.getValue( "TO" ) + " " + _missionInfo.destination.destinationBase.name;
			}
		}
		
		public string GetLocalizeWinnerTitle
		{
			get
			{
				// Only RESULT_SUCCESS gives the victory title; every other status shows the lose
				// title.
				if (_missionInfo.resultStatus == MissionResultStatus.RESULT_SUCCESS)
				{
					return AstroLordsLocalization.getValue("VICTORY_TITLE");
				}
				else
				{
					return AstroLordsLocalization.getValue("LOSE_TITLE");
				}
			}
		}
      
        public string GetAttackerStatusLabel
        {
            get
            {
                // Each side's label depends only on its own isWin flag, not on the mission's
                // overall result status.
                return attacker.isWin ? AstroLordsLocalization.getValue("WINNER") : AstroLordsLocalization.getValue("LOSER");
            }
        }

        public string GetDefenderStatusLabel
        {
            get
            {
                return defender.isWin ? AstroLordsLocalization.getValue("WINNER") : AstroLordsLocalization.getValue("LOSER");
            }
        }
      
	    public string GetFomattingArrivalDate
        {
           get
            {
                 return _missionInfo.getArivalDateFormated;
            }
        }
	    
	    public string BattleId
		{
			get
			{
				return _missionInfo.result.battleId;
			}
		}
		

		#endregion
	}
}
