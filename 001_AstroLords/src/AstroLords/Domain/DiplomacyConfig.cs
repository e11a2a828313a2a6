/*
 * Holds diplomacy limits and intervals read from a config record: war, union and raid slot counts,
 * caps on incoming and outgoing union offers, a daily cap on attacks at one asteroid, and several
 * time intervals. Only the data constructor assigns the static Instance. A parameterless
 * construction leaves Instance as it was and leaves every field at zero.
 */
using System;
using Astrolords.Datatypes;


namespace AstroLords.Domain
{
    public sealed class DiplomacyConfig : BaseDataConfigInfo
    {
        public readonly int aggressionLifeTimeIntervalInHours;
        public readonly Int64 unionBreakingTimeInterval;
        public readonly int warSlotsLimit;
        public readonly int unionsNumLimit;
        public readonly int raidSlotsLimit;
        public readonly int inputUnionOffersNumLimit;
        public readonly int outputUnionOffersNumLimit;
        public readonly int attacksLimitAtSameAsteroidPerDay;
        public readonly long espionageBanishCooldownInterval;
        public readonly long baseInspectionCacheTimeInterval;

        public DiplomacyConfig()
        {
        }

        public DiplomacyConfig(CommandData data) : this()
        {
            // Instance is assigned before the fields are read, so code that reads Instance while
            // this constructor is running sees zero values.
            Instance = this;
            aggressionLifeTimeIntervalInHours = data.GetInt("aggressionLifeTimeIntervalInHours");
            unionBreakingTimeInterval = data.GetLong("unionBreakingTimeInterval");
            // The three slot limits are read from the initial...Slots keys, not from keys that
            // match the field names.
            warSlotsLimit = data.GetInt("initialWarSlots");
            unionsNumLimit = data.GetInt("initialUnionSlots");
            raidSlotsLimit = data.GetInt("initialRaidSlots");
            inputUnionOffersNumLimit = data.GetInt("inputUnionOffersNumLimit");
            outputUnionOffersNumLimit = data.GetInt("outputUnionOffersNumLimit");
            attacksLimitAtSameAsteroidPerDay = data.GetInt("attacksLimitAtSameAsteroidPerDay");
            espionageBanishCooldownInterval= data.GetLong("espionageBanishCooldownInterval");
            baseInspectionCacheTimeInterval = data.GetLong("baseInspectionCacheTimeInterval");
        }

        public static DiplomacyConfig Instance{get; private set;}
    }
}
