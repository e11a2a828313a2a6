using System.Collections.Generic;
using AstroLords.Domain.Events;
using AstroLords.Observers;
using AstroLords.Services;

namespace AstroLords.UI.Events
{
    /// <summary>
    /// The player's events as list entries; tells its observers whenever the event list changes.
    /// </summary>
    public class EventsModel : Observable
    {
        public EventsModel()
        {
            EventService.OnEventsChange += NotifyObservers;
        }

        public List<BaseEventItemData> EventItems
        {
            get
            {
                List<BaseEventItemData> items = new List<BaseEventItemData>();
                foreach (BaseEventInfo eventInfo in EventService.instance.Events)
                {
                    items.Add(EventsController.getEventItemDataByItem(eventInfo));
                }
                return items;
            }
        }
    }
}
