/*
 * Forwards incoming mail commands to NotificationManager's mail event as MailEventInfo, except
 * those whose payload names the NEWS mailbox type.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain.Events;
using System;

namespace AstroLords.Notifications
{
    internal sealed class MailNotificationHandler : ICommandHandler
    {
        public MailNotificationHandler() { }

        public void OnCommandResult(CommandData commandData)
        {
            // A missing data object or a missing mailBoxTypeId key does not filter anything, so
            // such mail is still pushed.
            if (commandData.ContainsKey("data")
                && commandData.GetCommandData("data").ContainsKey("mailBoxTypeId"))
            {
                int mailTypeId = commandData.GetCommandData("data").GetInt("mailBoxTypeId");
                if (mailTypeId == (int)MailBoxType.NEWS)
                {
                    return;
                }
            }

            NotificationManager.PushMailNotification(new MailEventInfo(commandData));
        }

        #region Not implemented

        public void OnCommandFail(Exception exception)
        {
        }

        #endregion
    }
}
