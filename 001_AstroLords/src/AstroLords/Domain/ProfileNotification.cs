using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// The push telling that another player sent a gift.
    /// </summary>
    public class ProfileNotification : Notification
    {
        public ProfileNotification(CommandData data) : base(data)
        {
        }
    }
}
