/*
 * Saves a battle as a repeat under a given name by sending the battle id and the name. The reply
 * gets default handling.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public class SaveBattleRepeatCommand : TimeoutCommand
	{
		public readonly string battleId;
		public readonly string name;
		
		public SaveBattleRepeatCommand(string battleId, string name) : base((int)ServerCommand.ProfileSaveBattleRepeat)
		{
			this.battleId = battleId;
			this.name = name;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("battleId", battleId);
			data.SetString("name", name);
		}
	}
}
