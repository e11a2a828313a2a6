/*
 * Withdraws a market lot from a base by sending the lot and base ids.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeCancelMarketLotCommand : TimeoutCommand
	{
		public readonly long baseId;
		public readonly long lotId;
		/// <summary>
		/// Kept, with quantity, for the caller to use after the reply; neither is written into the
		/// request.
		/// </summary>
		public readonly EntityType type;
		public readonly long quantity;
		
		public TradeCancelMarketLotCommand(long baseId, long lotId, EntityType type, long quantity) : base((int)ServerCommand.TradeCancelMarketLot)
		{
			this.baseId = baseId;
			this.lotId = lotId;
			this.type = type;
			this.quantity = quantity;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("lotId", this.lotId);
			data.SetLong("baseId", this.baseId);
		}
		
	}
}
