using Astrolords.Datatypes;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>
    /// An auto-purchase slot: the player buys up to quantity at price per unit whenever someone
    /// sells; besides the lot, {"purchasedQuantity", "lastBuyerUsername"}.
    /// </summary>
    public class AutoTradeLotInfo : SellingTradeLotInfo
    {
        public long purchasedQuantity;

        public AutoTradeLotInfo(long id, double price, long quantity, EntityType type, long purchasedQuantity, string lastBuyerUsername)
            : base(id, price, quantity, type, lastBuyerUsername)
        {
            this.purchasedQuantity = purchasedQuantity;
        }

        public AutoTradeLotInfo(CommandData data)
            : base(data)
        {
            purchasedQuantity = data.GetLong("purchasedQuantity", 0);
        }
    }
}
