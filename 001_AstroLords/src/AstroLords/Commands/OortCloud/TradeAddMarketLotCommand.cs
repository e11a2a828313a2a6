/*
 * Puts a lot on the market from a base and records the id the server gives it. The input fields
 * are read-only. lotId and the raw reply in commandData are filled in DoProcessResponse and read
 * from the command by the caller.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeAddMarketLotCommand : TimeoutCommand
	{
		public readonly long baseId;
		public readonly int quantity;
		public readonly int price;
		public readonly EntityType type;
		public CommandData commandData;

		public long lotId;

		public TradeAddMarketLotCommand(long baseId, int quantity, int price, EntityType type) : base((int)ServerCommand.TradeAddMarketLot)
		{
			this.baseId = baseId;
			this.quantity = quantity;
			this.price = price;
			this.type = type;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", baseId);
			data.SetInt("quantity", quantity);
			data.SetInt("price", price);
			data.SetInt("type", (int)type);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			commandData = data;
			
			var commandDataResponse = data.GetCommandDataOrNull("data");
			// lotId stays 0 when the reply has no data object.
			if (commandDataResponse != null)
			{				
				lotId = commandDataResponse.GetLong("lotId");
			}
			
			return new Response(this, data);
		}
	}
}
