/*
 * Sorts trade lots for the market lists. Compare handles identity and nulls, then asks the
 * overridable CompareBy about the current SortingType. If that gives 0, Compare falls back to the
 * ids, so two distinct lots tie only when their ids match. Subclasses add their own columns and
 * send the rest back here.
 */
using System;
using System.Collections.Generic;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>
    /// Orders lots by the chosen column: counts and prices from the largest, names alphabetically;
    /// lots equal in it keep the order of their ids.
    /// </summary>
    public class BaseTradeLotComparer<T> : IComparer<T> where T : BaseTradeLotInfo
    {
        public TradeLotSortType SortingType { get; set; }

        public int Compare(T x, T y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            // A null lot sorts after every real lot, whichever argument holds it.
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }
            int result = CompareBy(SortingType, x, y);
            // Ties fall back to ascending id, and so does any column CompareBy does not know,
            // since it returns 0. For example, ids 7 and 12 put 7 first.
            return result != 0 ? result : x.id.CompareTo(y.id);
        }

        protected virtual int CompareBy(TradeLotSortType sortingType, T x, T y)
        {
            switch (sortingType)
            {
                case TradeLotSortType.ByCount:
                case TradeLotSortType.ByDesiredCount:
                    return y.quantity.CompareTo(x.quantity);
                case TradeLotSortType.ByPricePerUnit:
                    return y.price.CompareTo(x.price);
                case TradeLotSortType.ByPrice:
                    return y.totalPrice.CompareTo(x.totalPrice);
                default:
                    return 0;
            }
        }

        protected static int CompareNames(string x, string y)
        {
            // A null name counts as empty, so it sorts before any other name. Letter case is
            // ignored.
            return string.Compare(x ?? string.Empty, y ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }
}
