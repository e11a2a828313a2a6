using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// The push telling that the player's bid was outbid: {"lotId"}.
    /// </summary>
    public class AuctionNotification : Notification
    {
        public readonly string LotId;

        public AuctionNotification(CommandData data) : base(data)
        {
            LotId = data.GetString("lotId", string.Empty);
        }
    }
}
