using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// The push telling that a research is complete: the science's new state under "scienceItem",
    /// named by its "name".
    /// </summary>
    public class ScienceNotification : Notification
    {
        public readonly CommandData data;
        public readonly string key;

        public ScienceNotification(CommandData data) : base(data)
        {
            this.data = data.ContainsKey("scienceItem") ? data.GetCommandData("scienceItem") : data;
            key = this.data.GetString("name", string.Empty);
        }
    }
}
