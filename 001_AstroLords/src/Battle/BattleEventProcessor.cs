/*
 * Holds the battle's received events until the battle clock (AppGlobalVariables.ServerTick, the
 * replay's clock during a replay) reaches their time, then executes them in time order; events
 * with the same time keep their arrival order. A report equal to one still waiting is dropped.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Battle.BattleEvents;
using UnityEngine;

namespace Battle
{
    public class BattleEventProcessor
    {
        private readonly List<BattleEvent> _events = new List<BattleEvent>();

        // Delays (battle clock at execution minus event time) since the last LogDelays.
        private long _maxDelay;
        private long _totalDelay;
        private int _executedCount;

        public bool EventsListClear
        {
            get { return _events.Count == 0; }
        }

        public void AddEvent(BattleEvent battleEvent)
        {
            if (battleEvent == null)
            {
                return;
            }

            foreach (BattleEvent waiting in _events)
            {
                if (waiting.Equals(battleEvent))
                {
                    return;
                }
            }

            int index = _events.Count;
            while (index > 0 && _events[index - 1].CreationServerTime > battleEvent.CreationServerTime)
            {
                index--;
            }
            _events.Insert(index, battleEvent);
        }

        public void Update()
        {
            long now = AppGlobalVariables.ServerTick;
            while (_events.Count > 0 && _events[0].CreationServerTime <= now)
            {
                BattleEvent battleEvent = _events[0];
                _events.RemoveAt(0);

                long delay = now - battleEvent.CreationServerTime;
                _maxDelay = Math.Max(_maxDelay, delay);
                _totalDelay += delay;
                _executedCount++;

                try
                {
                    battleEvent.Execute();
                }
                catch (Exception e)
                {
                    Debug.LogError("Battle event failed: " + battleEvent + "\n" + e);
                }

                // An event may end the battle (leaving the scene clears the instance).
                if (BattleInstance.Instance == null || BattleInstance.Instance.battleEventProcessor != this)
                {
                    return;
                }
            }
        }

        public void LogDelays()
        {
            if (_executedCount > 0 && AppGlobalVariables.LoggingNetworkEnabled)
            {
                Debug.Log(string.Format("Battle events executed: {0}, max delay {1} ms, average delay {2} ms, waiting {3}",
                                        _executedCount, _maxDelay, _totalDelay / _executedCount, _events.Count));
            }
            _maxDelay = 0;
            _totalDelay = 0;
            _executedCount = 0;
        }
    }
}
