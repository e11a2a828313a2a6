/*
 * Wraps the server's mail auto-remove command in a MailAutoRemoveNotification. It pushes it
 * through NotificationManager's general notification event, not through the separate mail event.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Commands;
using System;

namespace AstroLords.Notifications
{
    internal sealed class MailAutoRemoveNotificationHandler : ICommandHandler
    {
        public MailAutoRemoveNotificationHandler() { }

        public void OnCommandResult(CommandData commandData)
        {
            NotificationManager.PushNotification(new MailAutoRemoveNotification(commandData));
        }

        #region Not implemented

        public void OnCommandFail(System.Exception exception)
        {
        }

        #endregion
    }
}
