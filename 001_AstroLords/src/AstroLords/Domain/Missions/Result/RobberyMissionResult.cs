using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Missions.Result
{
	/// <summary>
	/// The battle of an attack mission: {"battleId", "battleStartTime" (-1 before the battle),
	/// "attacker", "defender", "attackers" and "defenders" (the players who joined either side),
	/// "robbed" and "microchips"}. The experience and the spendings of the mission user's own
	/// lords are summed by the calculateStatistics methods.
	/// </summary>
	public class RobberyMissionResult
	{
		public readonly string battleId;
		public readonly long BattleStartTime;
		public readonly RobberyMissionDefenderInfo attacker;
		public readonly RobberyMissionDefenderInfo defender;
		public readonly List<RobberyMissionAttackerInfo> attackers = new List<RobberyMissionAttackerInfo> ();
		public readonly List<RobberyMissionDefenderInfo> defenders = new List<RobberyMissionDefenderInfo> ();
		public readonly MissionRobbedInfo robbed;
		public readonly int microchips;

		public int exp;
		public MissionSpentInfo spent = new MissionSpentInfo ((EntityContainer)null);

		public RobberyMissionResult (CommandData data)
		{
			battleId = data.GetString ("battleId", null);
			BattleStartTime = data.GetLong ("battleStartTime", -1);
			attacker = new RobberyMissionDefenderInfo (data.GetCommandDataOrNull ("attacker") ?? new CommandData ());
			defender = new RobberyMissionDefenderInfo (data.GetCommandDataOrNull ("defender") ?? new CommandData ());
			foreach (CommandData attackerData in data.GetArray ("attackers", new ArrayList ())) {
				attackers.Add (new RobberyMissionAttackerInfo (attackerData));
			}
			foreach (CommandData defenderData in data.GetArray ("defenders", new ArrayList ())) {
				defenders.Add (new RobberyMissionDefenderInfo (defenderData));
			}
			robbed = new MissionRobbedInfo (data.GetCommandDataOrNull ("robbed"));
			microchips = data.GetInt ("microchips", 0);
		}

		/// <summary>
		/// Sums the user's lords on the attacking side, or on the defending side when the mission
		/// is an incoming attack.
		/// </summary>
		public void calculateStatisticsForAccessory (MissionAccessory accessory, string userName)
		{
			if (accessory == MissionAccessory.INCOMING_ATTACK) {
				calculateStatistics (defender, defenders, userName);
			} else {
				calculateStatistics (attacker, attackers, userName);
			}
		}

		/// <summary>
		/// Sums the lords that the user sent to support the defender.
		/// </summary>
		public void calculateStatisticsForSupport (string userName)
		{
			calculateStatistics (defender, defenders, userName);
		}

		private void calculateStatistics<T> (RobberyMissionAttackerInfo main, List<T> others, string userName) where T : RobberyMissionAttackerInfo
		{
			exp = 0;
			spent = new MissionSpentInfo ((EntityContainer)null);
			addUserLords (main, userName);
			foreach (T side in others) {
				addUserLords (side, userName);
			}
		}

		private void addUserLords (RobberyMissionAttackerInfo side, string userName)
		{
			foreach (MissionResutLordInfo lord in side.lords) {
				if (!string.Equals (lord.playerName, userName, System.StringComparison.OrdinalIgnoreCase)) {
					continue;
				}
				exp += lord.ernedExp;
				spent.Add (lord.spent);
			}
		}
	}
}
