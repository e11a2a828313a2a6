/*
 * Applies trade results pushed by the server as notifications to the current player's counts, then
 * passes them on to static event subscribers. Handlers are attached only between
 * registerNotifications and unregisterNotifications, and notifications of other kinds are ignored.
 */
using System;
using AstroLords.Player;
using AstroLords.Domain.OortCloud;
using AstroLords.Notifications;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Services
{
    public class TradeService : BaseService<TradeService>
    {
        public static event Action<TradeSaleNotification> OnTradeSaleNotificationRecieved;
        public static event Action<AutoPurchaseNotificationData> OnTradeAutoPurchaseNotificationRecieved;

        public TradeService()
        {
        }

        protected override void registerNotifications()
        {
            base.registerNotifications();
            NotificationManager.NotificationReceived += OnNotificationReceived;
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
            NotificationManager.NotificationReceived -= OnNotificationReceived;
        }

        void OnNotificationReceived(Notification notification)
        {
            if (notification.IsTradeSale)
            {
                TradeSaleNotification saleNotification = notification as TradeSaleNotification;
                // A sale's profit goes to credits on the currently selected base, not a base named
                // in the notification.
                PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Credits, saleNotification.Profit, BasesService.instance.CurrentBase.id);
                // Events fire after the counts change, so subscribers see updated totals.
                if (OnTradeSaleNotificationRecieved != null)
                    OnTradeSaleNotificationRecieved(saleNotification);
            }
            else if (notification.IsTradeAutoPurchase)
            {
                AutoPurchaseNotificationData purchaseNotification = notification as AutoPurchaseNotificationData;
                // An auto-purchase adds its quantity of its entity type to the base the
                // notification names.
                PlayerModel.CurrPlayer.AddToEntitiesCount(purchaseNotification.type, purchaseNotification.Quantity, purchaseNotification.baseId);
                if (OnTradeAutoPurchaseNotificationRecieved != null)
                    OnTradeAutoPurchaseNotificationRecieved(purchaseNotification);
            }
        }

        /// <summary>
        /// Adds nothing beyond the base initialization.
        /// </summary>
        public override void Init()
        {
            base.Init();
        }
    }
}
