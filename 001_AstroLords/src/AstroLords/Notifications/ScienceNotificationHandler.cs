/*
 * Wraps each completed-research command in a ScienceNotification and pushes it through
 * NotificationManager, which drops it unless the player is logged in.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain;
using System;

namespace AstroLords.Notifications
{
    internal sealed class ScienceNotificationHandler : ICommandHandler
    {
        public ScienceNotificationHandler() { }

        public void OnCommandResult(CommandData commandData)
        {
			NotificationManager.PushNotification(new ScienceNotification(commandData));
		}

        #region Not implemented

        public void OnCommandFail(System.Exception exception)
        {
        }

        #endregion
    }
}
