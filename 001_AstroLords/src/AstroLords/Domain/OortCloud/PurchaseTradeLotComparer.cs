/*
 * Adds the seller and availability columns to the shared ordering of lots to buy. Other columns go
 * to the base comparer.
 */
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>Orders lots to buy; by seller alphabetically, by availability local lots first.</summary>
    public class PurchaseTradeLotComparer : BaseTradeLotComparer<PurchaseTradeLotInfo>
    {
        protected override int CompareBy(TradeLotSortType sortingType, PurchaseTradeLotInfo x, PurchaseTradeLotInfo y)
        {
            switch (sortingType)
            {
                case TradeLotSortType.BySeller:
                    return CompareNames(x.username, y.username);
                case TradeLotSortType.ByAvailiability:
                    // bool.CompareTo ranks true above false, so swapping the arguments puts local
                    // lots before global ones.
                    return y.IsLocal.CompareTo(x.IsLocal);
                default:
                    return base.CompareBy(sortingType, x, y);
            }
        }
    }
}
