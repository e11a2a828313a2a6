using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    /// <summary>An auction won, as the events list shows it: {"tritium"}.</summary>
    public class AuctionEventInfo : BaseEventInfo
    {
        public readonly int tritium;

        public AuctionEventInfo(CommandData data) : base(data)
        {
            tritium = data.GetInt("tritium");
        }
    }
}
