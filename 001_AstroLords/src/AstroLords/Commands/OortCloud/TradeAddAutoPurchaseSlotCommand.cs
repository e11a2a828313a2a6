/*
 * Creates an auto-purchase slot on a base. When the server answers, it overwrites the request
 * fields with the slot the server stored. Callers read the results straight from the command's
 * public fields after the response arrives, and the raw reply is kept in commandData.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Services;
using LitJson;

namespace AstroLords.Commands.OortCloud
{
	public sealed class TradeAddAutoPurchaseSlotCommand : TimeoutCommand
	{
		public long baseId;
		public long quantity;
		public long price;
		/// <summary>
		/// Sent as an int. It is replaced by the server's type when the reply carries a data
		/// object.
		/// </summary>
		public EntityType type;
		public long packSize;

		public long slotId;
		/// <summary>
		/// Read with GetFloat and widened to double.
		/// </summary>
		public double pricePerUnit;
		public int purchasedQuantity;
		public string lastSellerUserName;
		
		public CommandData commandData;
		
		public TradeAddAutoPurchaseSlotCommand(long baseId, long quantity, long price, EntityType type, long packSize) : base((int)ServerCommand.TradeAddAutoPurchaseSlot)
		{
			this.baseId = baseId;
			this.quantity = quantity;
			this.price = price;
			this.type = type;
			this.packSize = packSize;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetLong("baseId", this.baseId);
			data.SetLong("quantity", this.quantity);
			data.SetLong("price", this.price);
			data.SetInt("type", (int)this.type);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			commandData = data;
			
			// Reply fields are applied only when a data object is present. Otherwise slotId,
			// pricePerUnit and purchasedQuantity keep their defaults, and quantity and type keep
			// the request values.
			CommandData commandDataResponse = data.GetCommandDataOrNull("data");
			if (commandDataResponse != null)
			{
				slotId = commandDataResponse.GetInt("id");
				type = EnumUtils.parse<EntityType>(commandDataResponse.GetInt("type"));
				quantity = commandDataResponse.GetLong("quantity");
				pricePerUnit = commandDataResponse.GetFloat("price");
				purchasedQuantity = commandDataResponse.GetInt("purchasedQuantity");
				if (commandDataResponse.ContainsKey("lastSellerUserName")) {
					// Upper-cased on read; stays null when the key is absent.
					lastSellerUserName = commandDataResponse.GetString("lastSellerUserName").ToUpper();
				}
			}
			
			return new Response(this, data);
		}
		
	}
}
