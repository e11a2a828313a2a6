/*
 * Static helpers that branch on a mission's concrete type to get its destination, location,
 * movement state and map colour, and to overwrite the player name of own missions.
 */
using AstroLords.Player;
using UnityEngine;
using AstroLords.Domain.Base;
using AstroLords.Services;
using AstroLords.Domain.Missions.Result;

namespace AstroLords.Domain.Missions
{
	public static class MissionUtils
	{
		public static MissionDestinationBaseInfo getDestinationByMission(MissionInfo mission)
		{
			// MissionWithDestination already holds a destination object, whereas
			// MissionWithBaseDestination holds only a BaseInfo, so a new wrapper is built from the
			// mission's userName; other types give null.
			if (mission is MissionWithDestination) {
				return (mission as MissionWithDestination).destination;
			} else if (mission is MissionWithBaseDestination) {
				return new MissionDestinationBaseInfo (mission.userName, (mission as MissionWithBaseDestination).destination);
			}
			return null;
		}

		public static bool isMovingMissionStatus (MissionInfo mission)
		{
			// Robbery and support missions count as moving only while in progress and,
			// respectively, not in battle or not on the target base.
			if (mission is RobberyMissionInfo)
				return !(mission as RobberyMissionInfo).isInBattle && mission.isInProgress;
			else if (mission is SupportMissionInfo)
				return !(mission as SupportMissionInfo).isOnTargetBase && mission.isInProgress;
			
			return mission.isInProgress;
		}
		
		public static BaseLocationInfo getLocationByMission (MissionInfo mission)
		{
			// Exploration missions take the location from their own destination; other missions
			// use the shown location of the destination base, or null when there is none.
			if (mission is ExplorationMissionInfo)
				return (mission as ExplorationMissionInfo).destination.location;
			var baseIfo = getDestinationByMission (mission);
			return baseIfo == null || baseIfo.destinationBase == null ? null : baseIfo.destinationBase.ShownLocationInfo;
		}
		
		public static Color colorByMission (MissionInfo mission)
		{
			if (mission is AttackMissionInfo) {
				// Own attacks get a darker red than foreign ones.
				return mission.accessory == MissionAccessory.OWN ? new Color (0.7058824f, 0.11764706f, 0) : Color.red;
			} else if(mission is EspionageMissionInfo) {
				return Color.red;
			} else if (mission is ExplorationMissionInfo) {
				return Color.blue;
			}
			
			return Color.white;
		}
		
		public static void applyOwnUserName (MissionInfo mission, string playerName)
		{
			// Only own missions are renamed, and the userName setter still ignores an empty name
			// or a single space.
			if(mission.accessory != MissionAccessory.OWN)
				return;
			mission.userName = playerName;
		}
	}
}
