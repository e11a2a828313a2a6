/*
 * Report of espionage against the player's base, read from command data: access level, nested
 * battle log, source base and base name.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.Events
{
	public sealed class IncomingEspionageEventInfo: BaseEventInfo {
	
		public readonly string baseName;
		public readonly int accessLevelId;
		public readonly BattleLogInfo battleLog;
		public readonly BaseInfo baseInfo;
		public readonly int evacuatedSpies;
	
		public IncomingEspionageEventInfo(CommandData commandData): base(commandData){
			accessLevelId = commandData.GetInt("accessLevelId");
			battleLog = new BattleLogInfo(commandData.GetCommandData("battleLog"));
			baseInfo = new BaseInfo(commandData.GetCommandData("sourceBase"));
			baseName = commandData.GetString("baseName");
			// The only optional key here; a missing evacuatedSpies count is read as 0, while the
			// other keys are read unconditionally.
			evacuatedSpies = commandData.ContainsKey("evacuatedSpies") ? commandData.GetInt("evacuatedSpies") : 0;
		}
	}
}
