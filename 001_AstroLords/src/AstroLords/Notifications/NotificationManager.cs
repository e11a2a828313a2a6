/*
 * Central hub that links server commands to client notification events. RegisterHandlers binds
 * each notification command type to its handler on the CommandProcessor singleton. The handlers
 * build domain objects and call back into PushNotification or PushMailNotification, which raise
 * NotificationReceived or MailNotificationReceived for subscribers. Mail travels on its own event
 * carrying BaseEventInfo, and everything else goes on the Notification event. Both push paths
 * discard their input while BaseModel.LoggedIn is false, so nothing is kept for later delivery.
 */
using Astrolords.Datatypes;
using Assets.Scripts.Base.Logic;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using System;

namespace AstroLords.Notifications
{
    public static class NotificationManager
    {
        public static event Action<Domain.Notification> NotificationReceived;
        public static event Action<BaseEventInfo> MailNotificationReceived;

        static NotificationManager() { }

        /// <summary>
        /// Binds nine server commands, each to a fresh handler instance. DiplomacyReceiveUnionOffer
        /// uses a GeneralEventNotificationHandler subclass, and EventNotification uses the plain
        /// base with its defaults: a notification is created and there is no callback.
        /// </summary>
        public static void RegisterHandlers()
        {
            CommandProcessor.Instance.RegisterHandler(ServerCommand.AuctionOutBidNotification,
                                                      new AuctionNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.InternalMailNotification,
                                                      new MailNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.InternalMailAutoRemoveCommand,
                                                      new MailAutoRemoveNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.ProfileGiftNotification,
                                                      new ProfileNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.ScienceNotificationCompleteResearch,
                                                      new ScienceNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.TradeNotificationSale,
                                                      new TradeSaleNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.TradeNotificationAutoPurchase,
                                                      new TradeAutoPurchaseNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.DiplomacyReceiveUnionOffer,
                                                      new UnionOfferEventNotificationHandler());
            CommandProcessor.Instance.RegisterHandler(ServerCommand.EventNotification,
                                                      new GeneralEventNotificationHandler());
        }

        /// <summary>
        /// Unregisters the same nine commands by command key. Keep this list in step with
        /// RegisterHandlers when adding a notification type.
        /// </summary>
        public static void UnRegisterHandlers()
        {
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.AuctionOutBidNotification);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.InternalMailNotification);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.InternalMailAutoRemoveCommand);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.ProfileGiftNotification);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.ScienceNotificationCompleteResearch);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.TradeNotificationSale);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.TradeNotificationAutoPurchase);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.DiplomacyReceiveUnionOffer);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.EventNotification);

        }

        public static void PushNotification(Domain.Notification notification)
        {
            // Notifications that arrive while the player is logged out are dropped outright, not
            // buffered.
            if (BaseModel.LoggedIn == false)
                return;

			// With no subscribers, the notification is simply discarded.
			if (NotificationReceived != null)
				NotificationReceived(notification);
        }

        public static void PushMailNotification(BaseEventInfo eventNotification)
        {
            if (BaseModel.LoggedIn == false)
                return;

            // Same logged-in gate and no-subscriber behaviour as PushNotification, but on the mail
            // event.
            if (MailNotificationReceived != null)
                MailNotificationReceived(eventNotification);
        }
    }
}
