/*
 * Auction sort keys numbered 0 to 4 by declaration order.
 */
namespace AstroLords.Domain.Auction
{
	public enum AuctionSortType
	{
		ByName,
		ByPrice,
		ByPricePerOne,
		ByTime,
		ByTritiy
	}
}
