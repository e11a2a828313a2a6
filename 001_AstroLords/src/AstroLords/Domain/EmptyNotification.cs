using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// A push that carries nothing but its arrival.
    /// </summary>
    public class EmptyNotification : Notification
    {
        public EmptyNotification(CommandData data) : base(data)
        {
        }
    }
}
