using Astrolords.Datatypes;

namespace AstroLords.Premium
{
    /// <summary>A durable premium service that works on one base: {"baseId"}.</summary>
    public class BaseRelatedPremiumService : DurablePremiumService
    {
        public BaseRelatedPremiumService(CommandData data)
            : base(data)
        {
            BaseId = data.GetLong("baseId", -1);
        }

        public long BaseId { get; private set; }

        public override bool IsGlobal
        {
            get { return false; }
        }
    }
}
