using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Espionage
{
    /// <summary>
    /// The espionage around one of the player's bases, an entry of the diplomacy data's "bases":
    /// {"id", "totalSpies" (the player's spies sent from it), "totalEnemySpies" (spies on it),
    /// "banishAttemptDate", "activities": [EspionageActivityInfo of the players spying on it]}.
    /// </summary>
    public class EspionageActivityStorage
    {
        public readonly long baseId;
        public readonly int totalSpies;
        public readonly int totalEnemySpies;
        public readonly long banishAttemptDate;
        private readonly List<EspionageActivityInfo> _activities = new List<EspionageActivityInfo>();

        public EspionageActivityStorage(CommandData data)
        {
            baseId = data.GetLong("id", 0);
            totalSpies = data.GetInt("totalSpies", 0);
            totalEnemySpies = data.GetInt("totalEnemySpies", 0);
            banishAttemptDate = data.GetLong("banishAttemptDate", 0);
            ArrayList activities = data.GetArray("activities", null);
            if (activities != null)
            {
                foreach (CommandData activity in activities)
                {
                    _activities.Add(new EspionageActivityInfo(activity));
                }
            }
        }

        /// <summary>
        /// The name of the first player spying on the base, or null when none does.
        /// </summary>
        public string getFirstActivityUserName
        {
            get { return _activities.Count > 0 ? _activities[0].username : null; }
        }

        public EspionageActivityInfo GetActivityByName(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return null;
            }
            string upperName = userName.ToUpper();
            return _activities.Find(a => a.username == upperName);
        }

        public bool IsExistActivityByName(string userName)
        {
            return GetActivityByName(userName) != null;
        }
    }
}
