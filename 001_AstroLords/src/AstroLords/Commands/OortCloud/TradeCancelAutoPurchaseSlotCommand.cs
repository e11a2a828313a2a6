/*
 * Cancels an auto-purchase slot on a base. It reads back the credits the server reports as
 * returned, given as a plain int under data.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeCancelAutoPurchaseSlotCommand : TimeoutCommand
	{
		public readonly long baseId;
		public readonly long slotId;
		public int returnedCreditsQuantity;
		public CommandData commandData;

		public TradeCancelAutoPurchaseSlotCommand(long baseId, long slotId) : base((int)ServerCommand.TradeCancelAutoPurchaseSlot)
		{
			this.baseId = baseId;
			this.slotId = slotId;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("slotId", this.slotId);
			data.SetLong("baseId", this.baseId);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			commandData = data;
			// Here the data key holds a bare number, not an object as in the add-slot reply.
			returnedCreditsQuantity = data.GetInt("data");
			return new Response(this, data);
		}
		
	}
}
