/*
 * Turns each auction outbid command from the server into an AuctionNotification and passes it to
 * NotificationManager, which forwards it to listeners only while the player is logged in.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Commands;
using System;

namespace AstroLords.Notifications
{
    internal sealed class AuctionNotificationHandler : ICommandHandler
    {
        public AuctionNotificationHandler() { }

        public void OnCommandResult(CommandData commandData)
        {
            NotificationManager.PushNotification(new AuctionNotification(commandData));
        }

        #region Not implemented

        public void OnCommandFail(System.Exception exception)
        {
        }
        #endregion
    }
}
