/*
 * Asks the server to complete repairing at one base, identified by the long "baseId" field, then
 * defers to the base class's request preparation.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Services;
using AstroLords.Domain;
using AstroLords.Cards;

namespace AstroLords.Commands
{
	public class StarbaseCompleteRepairingCommand : TimeoutCommand
	{
		public readonly long baseId;
		
		public StarbaseCompleteRepairingCommand(long baseId) : base((int)ServerCommand.StarbaseCompleteRepairing)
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
