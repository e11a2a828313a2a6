/*
 * Auction list tabs, valued from 0 (TritiyTab) to 4.
 */
namespace AstroLords.UI.Auction.Domain
{
	public enum AuctionTabType
	{
		TritiyTab = 0,
		PricePerOneTab,
		PriceTab,
		AuctionerNameTab,
		TimeLeftTab
	}
}
