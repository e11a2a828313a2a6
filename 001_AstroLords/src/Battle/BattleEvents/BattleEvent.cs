/*
 * One thing that happened in a battle, as the server reported it: {"type": BattleEventType,
 * "time": server ms, ...}. Create turns a command's event data into event objects (an "events"
 * array holds several), ImmediateExecute runs on arrival and Execute when the battle clock
 * reaches the event's time (see BattleEventProcessor). Equals tells two reports of the same
 * event apart from different ones; by default only the same object is equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.BattleEvents
{
    public abstract class BattleEvent
    {
        // More events than this within one second are logged while network logging is on.
        private const int EventsPerSecondLoggingThreshold = 5;

        /// <summary>
        /// Speed-counting state shared by every event: the client-clock start of the current
        /// one-second window and how many events were created in it.
        /// </summary>
        private static long _speedCountingSecondStart;
        private static int _eventsInSecond;

        protected BattleEvent(CommandData data, long battleServerTime)
        {
            CreationServerTime = battleServerTime;
            // Without data or a "type" key the type falls back to ShipShoot; a number outside the
            // enum is still cast and kept as is.
            EventType = data != null && data.ContainsKey("type") ? (BattleEventType)data.GetInt("type") : BattleEventType.ShipShoot;
            // Compared with CreationServerTime this shows how early the event came: time 10500
            // arriving at tick 10420 came 80 ms before it is due.
            ReceivedServerTime = AppGlobalVariables.ServerTick;
        }

        public long CreationServerTime { get; private set; }

        public BattleEventType EventType { get; private set; }

        /// <summary>
        /// The battle clock when the event arrived.
        /// </summary>
        public long ReceivedServerTime { get; private set; }

        public abstract void Execute();

        public virtual void ImmediateExecute()
        {
        }

        /// <summary>
        /// BattleEventProcessor.AddEvent drops a new event that this reports equal to one still
        /// waiting. This is an overload, not an override of object.Equals, so Equals(object),
        /// GetHashCode and == keep comparing references.
        /// </summary>
        public virtual bool Equals(BattleEvent inEvent)
        {
            return ReferenceEquals(this, inEvent);
        }

        /// <summary>
        /// The text BattleEventProcessor writes into its log when Execute throws.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: type {1}, time {2}", GetType().Name, EventType, CreationServerTime);
        }

        /// <summary>
        /// Starts a fresh window, so events counted before this call do not count toward the next
        /// log line.
        /// </summary>
        public static void InitBattleEventSpeedCounting()
        {
            _speedCountingSecondStart = AppGlobalVariables.ClientTick;
            _eventsInSecond = 0;
        }

        private static void CountEventSpeed()
        {
            long now = AppGlobalVariables.ClientTick;
            // Windows are not aligned to whole seconds: the first event at least 1000 ms after the
            // window start opens the next window at its own time. With a start at 0, events at 100
            // and 1100 fall in different windows, and the second one starts a window at 1100 with
            // a count of 1.
            if (now - _speedCountingSecondStart >= 1000)
            {
                _speedCountingSecondStart = now;
                _eventsInSecond = 0;
            }
            _eventsInSecond++;
            // Testing equality rather than greater-than logs once per window, on the sixth event;
            // the seventh and later events in the same window stay silent.
            if (_eventsInSecond == EventsPerSecondLoggingThreshold + 1 && AppGlobalVariables.LoggingNetworkEnabled)
            {
                Debug.Log("More than " + EventsPerSecondLoggingThreshold + " battle events within a second");
            }
        }

        /// <summary>
        /// The events in the data, in the order given; kinds with no class and events that cannot be
        /// read are logged and left out.
        /// </summary>
        public static List<BattleEvent> Create(CommandData data)
        {
            // Null data gives an empty list, never null.
            List<BattleEvent> events = new List<BattleEvent>();
            AddEvents(data, events);
            return events;
        }

        private static void AddEvents(CommandData data, List<BattleEvent> events)
        {
            if (data == null)
            {
                return;
            }

            // When an "events" array is present, only its elements are read, depth first and in
            // order, so nested arrays flatten into one list and the other fields of this object
            // are ignored. Null elements add nothing.
            ArrayList nested = data.GetArray("events", null);
            if (nested != null)
            {
                foreach (CommandData eventData in nested)
                {
                    AddEvents(eventData, events);
                }
                return;
            }

            BattleEvent battleEvent;
            // A failure while reading one event, in CreateOne or in a subclass constructor, is
            // logged with the event's JSON and skips only that event; its siblings are still read.
            try
            {
                battleEvent = CreateOne(data);
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot read battle event " + data.ToJson() + ": " + e.Message);
                return;
            }

            // Null results (the replay-start marker and unknown types) are neither counted in the
            // speed window nor added.
            if (battleEvent != null)
            {
                CountEventSpeed();
                events.Add(battleEvent);
            }
        }

        private static BattleEvent CreateOne(CommandData data)
        {
            // A missing type becomes -1, which has no case below and is logged. A missing time
            // becomes 0, which the processor treats as already due on any clock at or above zero.
            int type = data.GetInt("type", -1);
            long time = data.GetLong("time", 0L);

            // The replay-start marker comes from another enum and is dropped without a warning.
            if (type == (int)Assets.Scripts.Utilities.BattleEvents.EventTypes.EventReplayStarted)
            {
                return null;
            }

            // Not every mapping is one-to-one: ShellExplode makes EventShellDestroy, and MegaNuke
            // and CenterNuke share EventMegaOrCenterNuke. ShipShoot, the constructor's fallback
            // type, has no case and ends in the warning below.
            switch ((BattleEventType)type)
            {
                case BattleEventType.ShellCreate:
                    return new EventShellCreate(data, time);
                case BattleEventType.ShellExplode:
                    return new EventShellDestroy(data, time);
                case BattleEventType.AsteroidCreate:
                    return new EventAsteroidCreate(data, time);
                case BattleEventType.AsteroidExplode:
                    return new EventAsteroidExplode(data, time);
                case BattleEventType.ShipDamage:
                    return new EventShipDamage(data, time);
                case BattleEventType.ShipMove:
                    return new EventShipMove(data, time);
                case BattleEventType.ShieldReload:
                    return new EventShieldReload(data, time);
                case BattleEventType.GameOver:
                    return new EventGameOver(data, time);
                case BattleEventType.ShellUpdate:
                    return new EventShellUpdate(data, time);
                case BattleEventType.MegaNuke:
                case BattleEventType.CenterNuke:
                    return new EventMegaOrCenterNuke(data, time);
                case BattleEventType.RestoreHP:
                    return new EventHeal(data, time);
                case BattleEventType.StatusEffect:
                    return new EventAddEffect(data, time);
                case BattleEventType.Respawn:
                    return new EventRespawn(data, time);
                case BattleEventType.TakeSurprise:
                    return new EventTakeSurprize(data, time);
                case BattleEventType.ConstructionDeploy:
                    return new EventConstructionDeployed(data, time);
                case BattleEventType.ConstructionDestroy:
                    return new EventConstructionDestroyed(data, time);
                case BattleEventType.AskForRespawn:
                    return new EventAskForRespawn(data, time);
                case BattleEventType.ShellsCollizion:
                    return new EventShellsCollizion(data, time);
                case BattleEventType.ShipJoin:
                    return new EventShipJoin(data, time);
                case BattleEventType.StarbasePortalCreated:
                    return new EventStarbasePortalDeployed(data, time);
                case BattleEventType.DrawDebugGeometry:
                    return new EventDrawDebugGeometry(data, time);
                case BattleEventType.Dispel:
                    return new EventDispel(data, time);
                case BattleEventType.AutopilotEnabled:
                    return new EventAutopilotEnabled(data, time);
                case BattleEventType.EffectRemove:
                    return new EventRemoveEffect(data, time);
                default:
                    Debug.LogWarning("No battle event class for type " + type);
                    return null;
            }
        }
    }
}
