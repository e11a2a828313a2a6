/*
 * Holds two outcome flags for an auction: won and outbid.
 */
namespace AstroLords.Services
{
    public class AuctionStatistics
    {
        public bool win;
        public bool outBid;
    }
}
