/*
 * The fractions and their unions: {"fractions": {"<name>": {"Union": ["<name>", ...]}}}, and the
 * penalties (milliseconds) for attacking one's own or a union fraction.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Fractions
{
    public class FractionsConfig : BaseDataConfigInfo
    {
        public class FractionConfig
        {
            public readonly string Name;
            public readonly List<string> Union;

            public FractionConfig(string name, CommandData data)
            {
                Name = name;
                Union = ConfigDataReader.ReadList<string>(data, "Union");
            }
        }

        public static FractionsConfig Instance { get; private set; }

        public readonly long OwnFractionAttackPenaltyDuration;
        public readonly long UnionFractionAttackPenaltyDuration;
        private readonly Dictionary<string, FractionConfig> _fractions = new Dictionary<string, FractionConfig>();

        public FractionsConfig(CommandData data) : base(data)
        {
            Instance = this;
            OwnFractionAttackPenaltyDuration = data.GetLong("OwnFractionAttackPenaltyDuration");
            UnionFractionAttackPenaltyDuration = data.GetLong("UnionFractionAttackPenaltyDuration");
            CommandData fractions = data.GetCommandData("fractions");
            foreach (string name in fractions.GetKeys())
            {
                _fractions[name] = new FractionConfig(name, fractions.GetCommandData(name));
            }
        }

        /// <summary>
        /// The fraction of that name, or null.
        /// </summary>
        public FractionConfig GetFraction(string name)
        {
            FractionConfig fraction;
            return name != null && _fractions.TryGetValue(name, out fraction) ? fraction : null;
        }

        /// <summary>
        /// Whether other is in the union of fraction.
        /// </summary>
        public bool FractionsAreAllied(string fraction, string other)
        {
            FractionConfig config = GetFraction(fraction);
            return config != null && other != null && config.Union.Contains(other);
        }

        /// <summary>
        /// Two known, different fractions that are not in a union.
        /// </summary>
        public bool FractionsAreEnemies(string fraction, string other)
        {
            return GetFraction(fraction) != null && GetFraction(other) != null && fraction != other
                && !FractionsAreAllied(fraction, other);
        }
    }
}
