using Astrolords.Datatypes;

namespace AstroLords.Domain.Profile
{
    /// <summary>
    /// An ally's asteroid as inspecting the ally shows it: {"id", "productionCurrent",
    /// "productionLimit", "processedBuildingsNumber", "lordsNumber", "inputAttacksNumber"}.
    /// </summary>
    public class ProfileUnionBaseInfo
    {
        public readonly long id;
        public readonly int productionCurrent;
        public readonly int productionLimit;
        public readonly int processedBuildingsNumber;
        public readonly int lordsNumber;
        public readonly int inputAttacksNumber;

        public ProfileUnionBaseInfo(CommandData data)
        {
            id = data.GetLong("id");
            productionCurrent = data.GetInt("productionCurrent", 0);
            productionLimit = data.GetInt("productionLimit", 0);
            processedBuildingsNumber = data.GetInt("processedBuildingsNumber", 0);
            lordsNumber = data.GetInt("lordsNumber", 0);
            inputAttacksNumber = data.GetInt("inputAttacksNumber", 0);
        }

        /// <summary>
        /// Running conveyors against the asteroid's limit, e.g. "2/5".
        /// </summary>
        public string GetProductionCurrentAndLimit
        {
            get { return string.Format("{0}/{1}", productionCurrent, productionLimit); }
        }
    }
}
