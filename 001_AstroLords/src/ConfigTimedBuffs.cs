/*
 * Holds buff lists that each apply over a time window and turns them into live Buff objects on
 * request. The constructor parses every "timedBuffs" entry and records itself in a static field,
 * so the static GetBuffsForTime reads the instance built last and needs one to exist before it is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using UnityEngine;

public class ConfigTimedBuffs : BaseDataConfigInfo
{
    /// <summary>
    /// A missing "startTime" becomes 0 and a missing "endTime" becomes long.MaxValue, so an entry
    /// with neither key is always active.
    /// </summary>
    class TimedBuffsItem
    {
        public readonly long StartTime;
        public readonly long EndTime;
        public List<BuffConfig> Buffs;

        public TimedBuffsItem(CommandData data)
        {
            if (data.ContainsKey("startTime"))
            {
                StartTime = data.GetLong("startTime");
            }
            else
            {
                // mean "since the start of time!!!"
                StartTime = 0;
            }
            if (data.ContainsKey("endTime"))
            {
                EndTime = data.GetLong("endTime");
            }
            else
            {
                // mean "forever!!!"
                EndTime = long.MaxValue;
            }

            // "buffs" is read without a ContainsKey check, and each element must be CommandData
            // for the foreach cast to succeed.
            ArrayList buffsData = data.GetArray("buffs");
            Buffs = new List<BuffConfig>();
            foreach (CommandData buffData in buffsData)
            {
                var buff = new BuffConfig(buffData);
                Buffs.Add(buff);
            }
        }
    }

    private static ConfigTimedBuffs _instance;

    private List<TimedBuffsItem> _items;

    public ConfigTimedBuffs(CommandData data)
        : base(data)
    {
        _instance = this;
        _items = new List<TimedBuffsItem>();
        if (data.ContainsKey("timedBuffs"))
        {
            ArrayList buffsData = data.GetArray("timedBuffs");
            foreach (CommandData itemData in buffsData)
            {
                _instance._items.Add(new TimedBuffsItem(itemData));
            }
        }
    }

    public static IEnumerable<Buff> GetBuffsForTime(long time)
    {
        List<Buff> buffs = new List<Buff>();
        if (_instance._items == null)
        {
            return buffs;
        }
        foreach (TimedBuffsItem item in _instance._items)
        {
            // Both bounds are inclusive: with StartTime 100 and EndTime 200, times 100 and 200
            // match but 201 does not.
            bool started = item.StartTime <= time;
            bool notEnded = time <= item.EndTime;

            if (started && notEnded)
            {
                foreach (BuffConfig buffInfo in item.Buffs)
                {
                    // Each call builds new Buff objects with an empty macro dictionary.
                    buffs.Add(new Buff(buffInfo,
                        new Dictionary<BuffConfig.MacrosPredicate, long>(),
                        null
                        ));
                }
            }
        }
        return buffs;
    }
}
