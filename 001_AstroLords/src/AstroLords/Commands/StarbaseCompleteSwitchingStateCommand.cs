/*
 * Asks the server to finish switching the state of one base; the request carries only the long
 * "baseId" plus whatever the base class adds.
 */
using Astrolords.Datatypes;

using AstroLords.Domain;
using AstroLords.Cards;

namespace AstroLords.Commands
{
	public class StarbaseCompleteSwitchingStateCommand : TimeoutCommand
	{
		private long baseId;
		
		public StarbaseCompleteSwitchingStateCommand(long baseId) : base((int)ServerCommand.StarbaseCompleteSwitchingState)
		{
			this.baseId = baseId;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong ("baseId", baseId);
			
			base.DoPrepareRequest(data);
		}
	}
}
