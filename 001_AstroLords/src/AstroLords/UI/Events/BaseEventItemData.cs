using AstroLords.Domain.Events;
using AstroLords.Quests;

namespace AstroLords.UI.Events
{
    /// <summary>
    /// An event as the events list shows it: the event and its advisor, title and description,
    /// the texts formatted with the event's own values.
    /// </summary>
    public class BaseEventItemData
    {
        public class LocalizationInfo
        {
            public readonly Advisors Advisor;
            public readonly string Title;
            public readonly string Description;

            public LocalizationInfo(Advisors advisor, string title, string description)
            {
                Advisor = advisor;
                Title = title;
                Description = description;
            }
        }

        public readonly BaseEventInfo eventInfo;
        public LocalizationInfo localizationInfo;

        public BaseEventItemData(BaseEventInfo eventInfo)
        {
            this.eventInfo = eventInfo;
            localizationInfo = GetLocalizationInfo(new object[] { eventInfo.username });
        }

        /// <summary>
        /// The view settings of the event with {0}, {1}, ... in title and description replaced by
        /// the arguments.
        /// </summary>
        protected LocalizationInfo GetLocalizationInfo(object[] args)
        {
            QuestViewConfig config = eventInfo.GetLocalizationInfo();
            return new LocalizationInfo(config.Advisor, Format(config.Title, args), Format(config.Description, args));
        }

        public string GetAssociatedPicName()
        {
            return eventInfo.GetLocalizationInfo().AssociatedPicName;
        }

        public string GetAssociatedPicAtlas()
        {
            return eventInfo.GetLocalizationInfo().AssociatedPicAtlasName;
        }

        private static string Format(string text, object[] args)
        {
            if (string.IsNullOrEmpty(text) || args == null || args.Length == 0)
            {
                return text;
            }
            try
            {
                return string.Format(text, args);
            }
            catch (System.FormatException)
            {
                return text;
            }
        }
    }
}
