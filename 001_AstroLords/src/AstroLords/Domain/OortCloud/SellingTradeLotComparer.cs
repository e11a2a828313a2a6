/*
 * Adds the name columns to the shared ordering of the player's lots for sale. Any other column
 * goes to the base comparer, with ties broken by id.
 */
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>Orders the player's lots for sale; by last buyer alphabetically.</summary>
    public class SellingTradeLotComparer : BaseTradeLotComparer<SellingTradeLotInfo>
    {
        protected override int CompareBy(TradeLotSortType sortingType, SellingTradeLotInfo x, SellingTradeLotInfo y)
        {
            switch (sortingType)
            {
                case TradeLotSortType.ByLastSeller:
                // Both name columns read lastBuyerUsername, the only name a selling lot keeps.
                case TradeLotSortType.ByLastBuyer:
                    return CompareNames(x.lastBuyerUsername, y.lastBuyerUsername);
                default:
                    return base.CompareBy(sortingType, x, y);
            }
        }
    }
}
