using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
    public static class EventsController
    {
        /// <summary>
        /// The list entry for an event; events whose texts take their own values get their own kind.
        /// </summary>
        public static BaseEventItemData getEventItemDataByItem(BaseEventInfo eventInfo)
        {
            AuctionEventInfo auction = eventInfo as AuctionEventInfo;
            if (auction != null)
            {
                return new AuctionEventItemData(auction);
            }
            return new BaseEventItemData(eventInfo);
        }
    }
}
