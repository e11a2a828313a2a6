/*
 * Sends the SetInteractiveFakeData command for one user name, under the interactingUserName key,
 * with default reply handling.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public class SetInteractiveFakeDataCommand : TimeoutCommand
	{
		public readonly string name;
		
		public SetInteractiveFakeDataCommand(string name) : base((int)ServerCommand.SetInteractiveFakeData)
		{
			this.name = name;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("interactingUserName", name);
		}
	}
	
}
