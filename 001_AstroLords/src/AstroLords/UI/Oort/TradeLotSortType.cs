/*
 * Sort keys for market trade lot lists, valued 0 to 8.
 */
namespace AstroLords.UI.Oort
{
	public enum TradeLotSortType
	{
		ByCount,
		ByPricePerUnit,
		ByPrice,
		BySeller,
		ByAvailiability,
		ByLastBuyer,
		ByDesiredCount,
		ByPurchased,
		ByLastSeller
	}
}
