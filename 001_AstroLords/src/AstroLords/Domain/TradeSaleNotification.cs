using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// The push telling that someone bought from the player's lot: {"lotId", "quantity", "profit"
    /// (credits earned), "lastBuyerUserName"}.
    /// </summary>
    public class TradeSaleNotification : Notification
    {
        public readonly int lotId;
        public readonly int Quantity;
        public readonly int Profit;
        public readonly string lastBuyerUserName;

        public TradeSaleNotification(CommandData data) : base(data)
        {
            lotId = data.GetInt("lotId");
            Quantity = data.GetInt("quantity");
            Profit = data.GetInt("profit", 0);
            lastBuyerUserName = data.GetString("lastBuyerUserName", string.Empty);
        }
    }
}
