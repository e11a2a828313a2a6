using Astrolords.Datatypes;

namespace AstroLords.Premium
{
    /// <summary>A durable premium service that works for one lord: {"lordId"}.</summary>
    public class LordRelatedPremiumService : DurablePremiumService
    {
        public LordRelatedPremiumService(CommandData data)
            : base(data)
        {
            LordId = data.GetLong("lordId", -1);
        }

        public long LordId { get; private set; }

        public override bool IsGlobal
        {
            get { return false; }
        }
    }
}
