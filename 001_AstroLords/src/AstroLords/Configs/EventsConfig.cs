/*
 * Reads event notification and storage limits from a server config record and publishes the most
 * recently built object through the static Instance property. The data constructor chains to the
 * parameterless one first, and that one sets Instance, so every construction, even an empty one,
 * replaces the shared object.
 */
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Configs
{
    public sealed class EventsConfig : BaseDataConfigInfo
    {
        public EventsConfig()
        {
            Instance = this;
        }

        public EventsConfig(CommandData data) : this()
        {
            maxNotificationsInBar = data.GetInt("maxNotificationsInBar");
            EventsLimit = data.GetInt("storageSizeLimit");

            // The exploration limit becomes int.MaxValue when the per-type table is missing or has
            // no EXPLORATION_MISSION entry.
            if (data.ContainsKey("storageSizeLimitByTypes"))
            {
                CommandData limits = data.GetCommandData("storageSizeLimitByTypes");
                if (limits.ContainsKey("EXPLORATION_MISSION"))
                {
                    ExplorationEventsLimit = limits.GetInt("EXPLORATION_MISSION");
                }
                else
                {
                    ExplorationEventsLimit = int.MaxValue;
                }
            }
            else
            {
                ExplorationEventsLimit = int.MaxValue;
            }
            archiveSizeLimit = data.GetInt("archiveSizeLimit");
            // storageSizeLimit reads the same key as EventsLimit, but only when the key is
            // present; otherwise it keeps 0.
            if (data.ContainsKey("storageSizeLimit"))
            {
                storageSizeLimit = data.GetInt("storageSizeLimit");
            }
        }

        public static EventsConfig Instance{get; private set;}
        public readonly int maxNotificationsInBar;
        public readonly int EventsLimit;
        public readonly int ExplorationEventsLimit;
        public readonly int archiveSizeLimit;
        public readonly int storageSizeLimit;
    }
}
