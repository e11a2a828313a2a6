using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// The push telling that old letters were removed from the mailbox.
    /// </summary>
    public class MailAutoRemoveNotification : Notification
    {
        public MailAutoRemoveNotification(CommandData data) : base(data)
        {
        }
    }
}
