/*
 * Wraps each profile gift command in a ProfileNotification and pushes it through
 * NotificationManager, which drops it unless the player is logged in.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain;
using System;

namespace AstroLords.Notifications
{
    internal sealed class ProfileNotificationHandler : ICommandHandler
    {
        public ProfileNotificationHandler() { }

        public void OnCommandResult(CommandData commandData)
        {			
			NotificationManager.PushNotification(new ProfileNotification(commandData));
        }

        #region Not implemented

        public void OnCommandFail(System.Exception exception)
        {
        }

        #endregion
    }
}
