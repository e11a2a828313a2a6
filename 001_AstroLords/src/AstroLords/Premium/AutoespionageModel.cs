using Astrolords.Datatypes;

namespace AstroLords.Premium
{
    /// <summary>Automatic espionage from a base whenever it has the set number of spies: {"spies"}.</summary>
    public class AutoespionageModel : BaseRelatedPremiumService, IAutoespionageControllable
    {
        public AutoespionageModel(CommandData data)
            : base(data)
        {
            Spies = data.GetInt("spies", 0);
        }

        public int Spies { get; private set; }

        public void SetSpies(int spies)
        {
            Spies = spies;
            NotifyObservers();
        }
    }
}
