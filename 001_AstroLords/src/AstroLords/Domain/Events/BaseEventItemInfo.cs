using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    /// <summary>
    /// The item an event is about, named in "name".
    /// </summary>
    public class BaseEventItemInfo
    {
        public readonly string name;

        public BaseEventItemInfo()
        {
        }

        public BaseEventItemInfo(CommandData data)
        {
            name = data.GetString("name", string.Empty);
        }
    }
}
