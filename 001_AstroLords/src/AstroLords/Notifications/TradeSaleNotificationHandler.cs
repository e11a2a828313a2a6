/*
 * Wraps each trade sale command in a TradeSaleNotification and pushes it through
 * NotificationManager, which drops it when the player is logged out.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain;
using System;

namespace AstroLords.Notifications
{
    internal sealed class TradeSaleNotificationHandler : ICommandHandler
    {
        public TradeSaleNotificationHandler() { }

        public void OnCommandResult(CommandData commandData)
        {
            NotificationManager.PushNotification(new TradeSaleNotification(commandData));
        }

        #region Not implemented

        public void OnCommandFail(System.Exception exception)
        {
        }

        #endregion
    }
}
