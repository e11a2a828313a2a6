/*
 * Robbery event against a base, read from command data: win flag, microchip count, robbed
 * resources, assistant user and base names, starbase result and an optional battle id.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using System.Collections;

namespace AstroLords.Domain.Events
{
	public class IncomingRobberyEventInfo : EventWithBaseInfo
	{
		public readonly bool isWin;
		public readonly int microchips;
		public readonly EntityContainer robbed;
		public readonly ArrayList assistantUserNames;
		public readonly ArrayList assistantBaseNames;
		public readonly MissionResultStarbaseInfo starbase;
		public readonly string battleId;
			
		public IncomingRobberyEventInfo(CommandData data) : base(data)
		{
			isWin = data.GetBool("isWin");
			microchips = data.GetInt("microchips");
			
			if (data.ContainsKey("robbed")) {
				robbed = new EntityContainer(data.GetCommandData("robbed"));
			}
			assistantUserNames = data.GetArray("assistantUserNames");
			assistantBaseNames = data.GetArray ("assistantBaseNames");
			
			starbase = new MissionResultStarbaseInfo (data.GetCommandData ("starbase"));
			
			if (data.ContainsKey("battleId")) {
				battleId = data.GetString ("battleId");
			} else {
				// A null battleId marks an event without a battle reference.
				battleId = null;
			}
			
			// Runs after all parsing and repeats the key check because robbed is null without it;
			// on a win the microchip entry in the robbed container is set to the separate
			// microchips count.
			if (isWin && data.ContainsKey("robbed")) {
				robbed.SetQuantityInEntityType(EntityType.Microchip, microchips);
			}
		}
	}
}
