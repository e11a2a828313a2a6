/*
 * Models an officer card whose service time runs only while it is in use. It adds its card type, a
 * name-based description key, and a way to lengthen the service with a contract's delay.
 */
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    public class OfficerModel : DurableCardModel
    {
        public OfficerModel(int id, string name, long duration, long endTime, bool inUse)
            : base(id, name, duration, endTime, inUse)
        {
        }

        public OfficerModel(CommandData data, bool inUse)
            : base(data, inUse)
        {
        }

        public override EntityType EnhancementCardType
        {
            get { return EntityType.Officer; }
        }

        public override string nameKey
        {
            get { return string.Format("officers_{0}_description", name); }
        }

        /// <summary>A contract lengthens the officer's service by its delay.</summary>
        public void ApplyContract(ContractModel contract)
        {
            // A null contract leaves the officer unchanged; otherwise Prolong adds the delay to
            // the end time while in use, or to the stored remaining duration when not.
            if (contract != null)
            {
                Prolong(contract.delay);
            }
        }
    }
}
