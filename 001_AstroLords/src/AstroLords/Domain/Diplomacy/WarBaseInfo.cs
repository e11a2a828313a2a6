using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using UnityEngine;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// A base of a player the player spies on: {"spies" (the player's spies on it), "accessLevelId"
    /// (ObtainedAccessLevel number), "attemptsCath", "spiesLost", "enemySpiesKilled", "expireAt"
    /// (when the link to it is lost; 0: never), "lastEspionageDate", "sabotageType",
    /// "sabotagePercentage" (0..1), "sourceBaseIdToSpies": {own base id: spies sent from it}}.
    /// </summary>
    public class WarBaseInfo : DiplomacyBaseInfo
    {
        public ObtainedAccessLevel obtainedAccessLevel;
        public int attemptsCath;
        public int spiesLost;
        public int enemySpiesKilled;
        public long expireAt;
        public long lastEspionageDate;
        public SabotageType sabotageType = SabotageType.NONE;
        public float sabotagePercentage;
        public Dictionary<long, int> sourceBaseIdToSpies;

        public WarBaseInfo(long id)
            : base(id)
        {
        }

        public WarBaseInfo(CommandData data)
            : base(data)
        {
        }

        public override void ApplyCommandData(CommandData data)
        {
            base.ApplyCommandData(data);
            if (data.ContainsKey("accessLevelId"))
            {
                obtainedAccessLevel = (ObtainedAccessLevel)data.GetInt("accessLevelId");
            }
            attemptsCath = data.GetInt("attemptsCath", attemptsCath);
            spiesLost = data.GetInt("spiesLost", spiesLost);
            enemySpiesKilled = data.GetInt("enemySpiesKilled", enemySpiesKilled);
            expireAt = data.GetLong("expireAt", expireAt);
            lastEspionageDate = data.GetLong("lastEspionageDate", lastEspionageDate);
            if (data.ContainsKey("sabotageType"))
            {
                sabotageType = (SabotageType)data.GetInt("sabotageType");
            }
            sabotagePercentage = data.GetFloat("sabotagePercentage", sabotagePercentage);
            CommandData sources = data.GetCommandDataOrNull("sourceBaseIdToSpies");
            if (sources != null)
            {
                sourceBaseIdToSpies = new Dictionary<long, int>();
                foreach (string sourceBaseId in sources.GetKeys())
                {
                    sourceBaseIdToSpies[long.Parse(sourceBaseId)] = sources.GetInt(sourceBaseId);
                }
            }
        }

        /// <summary>
        /// The espionage level reached on the base, from 0 (nothing) upwards.
        /// </summary>
        public int accessLevel
        {
            get { return (int)obtainedAccessLevel; }
        }

        public override ObtainedAccessLevel AccessLevel
        {
            get { return obtainedAccessLevel; }
        }

        /// <summary>
        /// The running sabotage's strength in percent.
        /// </summary>
        public int CalcSabotagePercentage()
        {
            return Mathf.RoundToInt(sabotagePercentage * 100f);
        }
    }
}
