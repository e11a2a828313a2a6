/*
 * Asks the server to break the espionage link with a player, sending a nested "destination" that
 * holds "playerName" and the player type as an integer.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Commands.Diplomacy
{
	public class EspionageBreakLinkWithEnemyCommand : TimeoutCommand
	{
		public readonly string userName;
		public readonly PlayerType playerType;

		public EspionageBreakLinkWithEnemyCommand(string userName, PlayerType playerType) : base((int)ServerCommand.EspionageBreakLinkWithEnemy)
		{
			this.userName = userName;
			this.playerType = playerType;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			CommandData destination = new CommandData();
			destination.SetString("playerName", userName);
			// The enum is sent by its numeric value, not its name.
			destination.SetInt("playerType", (int)playerType);
			data.SetCommandData("destination", destination);
			base.DoPrepareRequest(data);
		}
	}
}
