using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    /// <summary>
    /// An event that concerns one of the player's asteroids, named in "baseName".
    /// </summary>
    public class EventWithBaseInfo : BaseEventInfo
    {
        public readonly string baseName;

        public EventWithBaseInfo(CommandData data) : base(data)
        {
            baseName = data.GetString("baseName", string.Empty);
        }
    }
}
