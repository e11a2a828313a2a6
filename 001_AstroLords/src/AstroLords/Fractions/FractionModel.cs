/*
 * The fraction a player belongs to, by name; its union comes from the fractions config.
 */
using Astrolords.Datatypes;

namespace AstroLords.Fractions
{
    public class FractionModel
    {
        public FractionModel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The fraction's config; one with an empty union when the config doesn't know it.
        /// </summary>
        public FractionsConfig.FractionConfig Config
        {
            get
            {
                FractionsConfig.FractionConfig config = FractionsConfig.Instance != null ? FractionsConfig.Instance.GetFraction(Name) : null;
                return config ?? new FractionsConfig.FractionConfig(Name, new CommandData());
            }
        }

        public void UpdateFrom(FractionModel fraction)
        {
            Name = fraction.Name;
        }
    }
}
