/*
 * Sends a single base id under the TradeFakeSet command id, with default response handling.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeFakeSetCommand : TimeoutCommand
	{
		public readonly long baseId;
		
		public TradeFakeSetCommand(long baseId) : base((int)ServerCommand.TradeFakeSet)
		{
			this.baseId = baseId;
		}
		
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", this.baseId);
		}
		
	}
}
