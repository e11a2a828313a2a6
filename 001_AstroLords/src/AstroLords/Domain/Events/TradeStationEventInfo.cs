/*
 * Trade station event that adds the station name from "tradeStationName" to the base-linked event
 * data.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
	public class TradeStationEventInfo : EventWithBaseInfo
	{
		public readonly string tradeStationName;
		
		public TradeStationEventInfo( CommandData data) : base(data) {
			tradeStationName = data.GetString("tradeStationName");
		}
	}
}
