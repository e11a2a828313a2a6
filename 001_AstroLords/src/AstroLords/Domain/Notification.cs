using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;

namespace AstroLords.Domain
{
    /// <summary>
    /// A push from the server as NotificationManager hands it on; its kind is told by its class.
    /// </summary>
    public class Notification
    {
        public Notification(CommandData data)
        {
            Data = data;
        }

        public CommandData Data { get; private set; }

        public bool IsAuction
        {
            get { return this is AuctionNotification; }
        }

        public bool IsScience
        {
            get { return this is ScienceNotification; }
        }

        public bool IsTradeSale
        {
            get { return this is TradeSaleNotification; }
        }

        public bool IsTradeAutoPurchase
        {
            get { return this is AutoPurchaseNotificationData; }
        }
    }
}
