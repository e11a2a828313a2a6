/*
 * Requests a sabotage of the given type against one base of another player. The target goes in a
 * nested "destination" object holding "username" and "baseId", and the type is sent as its integer
 * value.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Commands
{
	public class CreateSabotageCommand : TimeoutCommand
	{
		private readonly string userName;
		private readonly long baseId;
		private readonly SabotageType type;

		public CreateSabotageCommand(string userName, long baseId, SabotageType type) : base((int)ServerCommand.DiplomacyCreateSabotage)
		{
			this.userName = userName;
			this.baseId = baseId;
			this.type = type;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			CommandData destination = new CommandData();
			destination.SetString("username", userName);
			destination.SetLong("baseId", baseId);
			data.SetCommandData("destination", destination);
			data.SetInt("type", (int)type);
			
			base.DoPrepareRequest(data);
		}
	}
}
