/*
 * Asks to raise the extra lot count for one base, sending only its id. The reply gets default
 * handling.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeIncreaseExtraLotsQuantityCommand : TimeoutCommand
	{
		public readonly long baseId;
		
		public TradeIncreaseExtraLotsQuantityCommand(long baseId) : base((int)ServerCommand.TradeIncreaseExtraLotsQuantity)
		{
			this.baseId = baseId;
		}
	
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", this.baseId);
		}
		
	}
}
