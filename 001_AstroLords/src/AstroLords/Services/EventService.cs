/*
 * Keeps the player's event list, newest first. It is filled from the ServerReady data ("events")
 * and from the event pushes that reach NotificationManager, whose "data" object is the event.
 * Deleting sends EventDelete with the ids and drops them when the server agrees.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Events;
using AstroLords.Notifications;

namespace AstroLords.Services
{
    /// <summary>
    /// The list is kept newest first: InitEvents sorts it by time, and pushed events are put at the
    /// front.
    /// </summary>
    public class EventService : BaseService<EventService>
    {
        /// <summary>
        /// Static, so subscribers need no instance. It is raised after InitEvents, after a
        /// successful delete and after each accepted push.
        /// </summary>
        public static event Action OnEventsChange;

        private readonly List<BaseEventInfo> _events = new List<BaseEventInfo>();

        public List<BaseEventInfo> Events
        {
            get { return _events; }
        }

        protected override void registerNotifications()
        {
            base.registerNotifications();
            NotificationManager.NotificationReceived += OnNotificationReceived;
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
            // Removes the handler added in registerNotifications, so pushes stop reaching this
            // service.
            NotificationManager.NotificationReceived -= OnNotificationReceived;
        }

        public void InitEvents(CommandData serverReadyData)
        {
            _events.Clear();
            ArrayList events = serverReadyData.GetArray("events", null);
            if (events != null)
            {
                foreach (CommandData eventData in events)
                {
                    _events.Add(CreateEvent(eventData));
                }
            }
            // Sorts by time, newest first. Example: times 100, 300, 200 become 300, 200, 100. This
            // has to happen before ApplyLimits, which keeps the first events in the list.
            _events.Sort((x, y) => y.time.CompareTo(x.time));
            ApplyLimits();
            FireEventsChange();
        }

        public void deleteEvent(string id)
        {
            // No callback is passed; the result shows only through OnEventsChange.
            DeleteEvents(new List<string> { id }, null);
        }

        public static void DeleteEvents(List<string> ids, Action<bool> onResponse)
        {
            // An empty list reports success at once without contacting the server.
            if (ids.Count == 0)
            {
                if (onResponse != null)
                {
                    onResponse(true);
                }
                return;
            }

            CommandData request = new CommandData(ServerCommand.EventDelete);
            request.SetArray("events", new ArrayList(ids));
            NetworkCommandsProcessor.SendToServer(request,
                delegate(CommandData responseData, CommandData requestData)
                {
                    bool success = !NetworkCommandsProcessor.ShowErrorIfExists(responseData);
                    if (success)
                    {
                        // The method is static, so it reaches the list through the shared
                        // instance.
                        instance._events.RemoveAll(e => ids.Contains(e.id));
                        FireEventsChange();
                    }
                    if (onResponse != null)
                    {
                        onResponse(success);
                    }
                });
        }

        private void OnNotificationReceived(Notification notification)
        {
            CommandData eventData = notification.Data != null ? notification.Data.GetCommandDataOrNull("data") : null;
            // A notification without an event object carrying both "id" and "type" is ignored.
            if (eventData == null || !eventData.ContainsKey("id") || !eventData.ContainsKey("type"))
            {
                return;
            }
            BaseEventInfo newEvent = CreateEvent(eventData);
            // Removing by id first keeps one copy per id. The event goes to the front whatever its
            // time.
            _events.RemoveAll(e => e.id == newEvent.id);
            _events.Insert(0, newEvent);
            ApplyLimits();
            FireEventsChange();
        }

        /// <summary>
        /// Drops the oldest events beyond the configured limits, the exploration limit counting
        /// exploration events only.
        /// </summary>
        private void ApplyLimits()
        {
            EventsConfig config = EventsConfig.Instance;
            if (config == null)
            {
                // Without a config loaded, no limit is applied.
                return;
            }
            int explorations = 0;
            for (int i = 0; i < _events.Count; i++)
            {
                bool exploration = _events[i].type == EventsType.EXPLORATION_MISSION;
                if (exploration)
                {
                    explorations++;
                }
                // Example: EventsLimit 3, ExplorationEventsLimit 1, list [E1, E2, X, Y, Z] where
                // only the E events are explorations. E1 is kept (count 1), E2 is removed (count
                // 2), X and Y are kept, and Z is removed at index 3, leaving [E1, X, Y]. An
                // EventsLimit of 0 or less removes no event for the overall count.
                if ((exploration && explorations > config.ExplorationEventsLimit) || (config.EventsLimit > 0 && i >= config.EventsLimit))
                {
                    _events.RemoveAt(i);
                    i--;
                }
            }
        }

        private static BaseEventInfo CreateEvent(CommandData data)
        {
            // A missing "type" reads as 0. A type without its own class becomes a plain
            // BaseEventInfo.
            switch ((EventsType)data.GetInt("type", 0))
            {
                case EventsType.SCIENCE_COMPLETED:
                    return new ScienceEventInfo(data);
                case EventsType.AUCTION_OUTBID:
                case EventsType.AUCTION_WIN:
                    return new AuctionEventInfo(data);
                case EventsType.USER_GIFT_EVENT:
                    return new GiftEventInfo(data);
                case EventsType.START_SABOTAGE:
                case EventsType.CHANGE_SABOTAGE:
                    return new SabotageEventInfo(data);
                case EventsType.INCOMING_ESPIONAGE:
                    return new IncomingEspionageEventInfo(data);
                case EventsType.SPIES_EVACUATION:
                    return new SpiesEvacuationEventInfo(data);
                case EventsType.UNKNOWN_INCOMING_ESPIONAGE:
                    return new UnknownIncomingEspionageEventInfo(data);
                case EventsType.MARKET_SALE:
                case EventsType.MARKET_AUTO_PURCHASE:
                    return new MarketEventInfo(data);
                case EventsType.INCOMING_ROBBERY_MISSION:
                case EventsType.INCOMING_CAPTURE_MISSION:
                    return new IncomingRobberyEventInfo(data);
                case EventsType.EXPLORATION_MISSION:
                    return new ExplorationMissionEventInfo(data);
                case EventsType.TRADE_STATION:
                    return new TradeStationEventInfo(data);
                default:
                    return new BaseEventInfo(data);
            }
        }

        private static void FireEventsChange()
        {
            if (OnEventsChange != null)
            {
                OnEventsChange();
            }
        }
    }
}
