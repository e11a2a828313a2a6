/*
 * Builds a selling lot either from plain values, as AutoTradeLotInfo does, or from server data
 * through the base reader.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>The player's own lot for sale: besides the lot, {"lastBuyerUsername"}.</summary>
    public class SellingTradeLotInfo : BaseTradeLotInfo
    {
        public string lastBuyerUsername;

        public SellingTradeLotInfo(long id, double price, long quantity, EntityType type, string lastBuyerUsername)
            : base(id, price, quantity, type)
        {
            this.lastBuyerUsername = lastBuyerUsername;
        }

        public SellingTradeLotInfo(CommandData data)
            : base(data)
        {
            // A missing name reads as empty, which CompareNames sorts first.
            lastBuyerUsername = data.GetString("lastBuyerUsername", string.Empty);
        }
    }
}
