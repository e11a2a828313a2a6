/*
 * Base handler for server event commands. On each result it can push a generic Notification built
 * from the command data and then run an optional callback. Subclasses override OnCommandResult and
 * call the base method to keep both steps.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Notifications
{
    internal class GeneralEventNotificationHandler : ICommandHandler
    {
        private Action _onResult;
        private bool _createsEvent;

        public GeneralEventNotificationHandler(Action onResult = null, bool createsEvent = true)
        {
            _onResult = onResult;
            _createsEvent = createsEvent;
        }

        public virtual void OnCommandResult(CommandData commandData)
        {
            if (_createsEvent)
            {
                NotificationManager.PushNotification(new Domain.Notification(commandData));
            }

            // The callback runs even when _createsEvent is false, so a handler can use the
            // callback alone.
            if (_onResult != null)
            {
                _onResult();
            }
        }


        #region Not implemented

        public void OnCommandFail(Exception exception)
        {
        }
        #endregion

    }
}
