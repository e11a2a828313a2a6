using System;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Premium.Controller;

namespace AstroLords.Premium
{
    /// <summary>
    /// A premium service bought for a time: {"endTime" (server time, ms), "autoprolong",
    /// "suspended"}. A suspended service is kept but does not work.
    /// </summary>
    public class DurablePremiumService : PremiumService, IDurablePremiumServiceControllable
    {
        private const long Hour = 60L * 60 * 1000;
        private const long Day = 24 * Hour;

        public DurablePremiumService(CommandData data)
            : base(data)
        {
            EndTime = data.GetLong("endTime", 0);
            IsAutoProlong = data.GetBool("autoprolong", false);
            IsSuspended = data.GetBool("suspended", false);
        }

        public long EndTime { get; private set; }

        public bool IsAutoProlong { get; private set; }

        public bool IsSuspended { get; private set; }

        public bool Expired
        {
            get { return EndTime <= AppGlobalVariables.ServerTick; }
        }

        public override bool Active
        {
            get { return !Expired && !IsSuspended; }
        }

        /// <summary>
        /// Lengthens the service by the interval, counted from its end or, once it has ended, from
        /// serverTime.
        /// </summary>
        public void Prolong(string intervalName, long serverTime)
        {
            EndTime = Math.Max(EndTime, serverTime) + GetIntervalDuration(intervalName);
            NotifyObservers();
        }

        public void SetAutoProlong(bool enabled)
        {
            IsAutoProlong = enabled;
            NotifyObservers();
        }

        public void SetSuspended(bool suspended)
        {
            IsSuspended = suspended;
            NotifyObservers();
        }

        /// <summary>
        /// The length in milliseconds of an interval named by its unit, optionally after a count:
        /// "HOUR", "DAY", "WEEK", "MONTH" (30 days), "YEAR" (365 days), "3_DAYS", "2WEEKS". 0 for a
        /// name it can't read.
        /// </summary>
        public static long GetIntervalDuration(string intervalName)
        {
            if (string.IsNullOrEmpty(intervalName))
            {
                return 0;
            }
            string name = intervalName.Trim().ToUpperInvariant();
            int digits = 0;
            while (digits < name.Length && char.IsDigit(name[digits]))
            {
                ++digits;
            }
            long count = 1;
            if (digits > 0)
            {
                count = long.Parse(name.Substring(0, digits));
            }
            string unit = name.Substring(digits).Trim('_', ' ');
            if (unit.EndsWith("S"))
            {
                unit = unit.Substring(0, unit.Length - 1);
            }
            switch (unit)
            {
                case "HOUR":
                    return count * Hour;
                case "DAY":
                    return count * Day;
                case "WEEK":
                    return count * 7 * Day;
                case "MONTH":
                    return count * 30 * Day;
                case "YEAR":
                    return count * 365 * Day;
                default:
                    UnityEngine.Debug.LogWarning("Unknown premium interval: " + intervalName);
                    return 0;
            }
        }
    }
}
