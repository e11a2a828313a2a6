/*
 * Expands one auto-purchase command into possibly several notifications.
 * TradeAutoPurchaseNotification parses the command data into notificationsList, and each entry is
 * pushed separately.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain;
using System;

namespace AstroLords.Notifications
{
    internal sealed class TradeAutoPurchaseNotificationHandler : ICommandHandler
    {

        public TradeAutoPurchaseNotificationHandler() { }

        public void OnCommandResult(CommandData commandData)
        {
            TradeAutoPurchaseNotification notificationList = new TradeAutoPurchaseNotification(commandData);

            // An empty list pushes nothing, and each entry passes the logged-in check on its own.
            foreach (var notification in notificationList.notificationsList)
            {
                NotificationManager.PushNotification(notification);
            }
        }

        #region Not implemented

        public void OnCommandFail(System.Exception exception)
        {
        }

        #endregion
    }
}
