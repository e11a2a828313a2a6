/*
 * Adds the purchased-count and name columns to the shared lot ordering for auto-purchase slots.
 * Every other column goes to the base comparer, whose Compare breaks ties by id.
 */
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>Orders auto-purchase slots; by purchased count from the largest, by last seller alphabetically.</summary>
    public class AutoPurchaseTradeLotComparer : BaseTradeLotComparer<AutoTradeLotInfo>
    {
        protected override int CompareBy(TradeLotSortType sortingType, AutoTradeLotInfo x, AutoTradeLotInfo y)
        {
            switch (sortingType)
            {
                case TradeLotSortType.ByPurchased:
                    // The arguments are swapped so larger counts come first: purchased 10 against
                    // 3 gives -1, so the first slot is placed earlier.
                    return y.purchasedQuantity.CompareTo(x.purchasedQuantity);
                case TradeLotSortType.ByLastBuyer:
                // The buyer and seller columns both sort by lastBuyerUsername, the one name a slot
                // keeps.
                case TradeLotSortType.ByLastSeller:
                    return CompareNames(x.lastBuyerUsername, y.lastBuyerUsername);
                default:
                    return base.CompareBy(sortingType, x, y);
            }
        }
    }
}
