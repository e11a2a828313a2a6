using Astrolords.Datatypes;

namespace AstroLords.Premium
{
    /// <summary>Automatic exploration from a base whenever it has the set number of pilots: {"pilots"}.</summary>
    public class AutoexplorationModel : BaseRelatedPremiumService, IAutoexplorationControllable
    {
        public AutoexplorationModel(CommandData data)
            : base(data)
        {
            Pilots = data.GetInt("pilots", 0);
        }

        public int Pilots { get; private set; }

        public void SetPilots(int pilots)
        {
            Pilots = pilots;
            NotifyObservers();
        }
    }
}
