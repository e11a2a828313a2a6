/*
 * Sends the slot-limit increase command with no parameters, and with default request and response
 * handling.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeIncreaseAutoPurchaseSlotLimitCommand : TimeoutCommand
	{

		public TradeIncreaseAutoPurchaseSlotLimitCommand() : base((int)ServerCommand.TradeIncreaseAutoPurchaseSlotLimit)
		{
		}
		
		
	}
}
