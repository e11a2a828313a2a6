/*
 * Reads a won-lot push and keeps the raw command data. The lot id and tritium amount default to an
 * empty string and zero when their keys are absent.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Domain.Auction
{
    /// <summary>The push telling the player won an auction lot: {"lotId", "tritium"}.</summary>
    public sealed class AuctionWinNotification : ICommandAdapter
    {
        public CommandData Data { get; private set; }

        public string lotId { get; private set; }

        public int tritiy { get; private set; }

        public void ApplyCommandData(CommandData data)
        {
            Data = data;
            lotId = data.GetString("lotId", string.Empty);
            tritiy = data.GetInt("tritium", 0);
        }
    }
}
