/*
 * Market trade event: upper-cased username, base name, quantity, price per unit and resource type.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Domain.Events
{
	public class MarketEventInfo: BaseEventInfo
	{
		public readonly string baseName;
		public readonly string username;
		public readonly int quantity;
		public readonly double PricePerUnit;
		public readonly EntityType resourceType;
		
		public MarketEventInfo(CommandData data): base(data)
		{
			username = data.GetString("username").ToUpper();
			baseName = data.GetString("baseName");
			quantity = data.GetInt("quantity");
			// The price is read as a float and widened into the double field.
			PricePerUnit = data.GetFloat("price");
			resourceType = EnumUtils.parse<EntityType>(data.GetInt("resourceType"));
		}
	}
}
