/*
 * Models a contract card that adds its delay, in milliseconds, to an officer's service. The data
 * constructor takes the delay from the contracts config when the card's name is one of the
 * configured duration names, and otherwise from the data itself. Duration and the formatted text
 * both report that same fixed delay, which never counts down.
 */
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    /// <summary>
    /// A contract lengthens an officer's service by its delay (milliseconds). Its name is the
    /// duration's key in the contracts config.
    /// </summary>
    public class ContractModel : CardModel
    {
        public readonly long delay;

        public ContractModel(int id, long delay, string name)
            : base(id, name)
        {
            this.delay = delay;
        }

        public ContractModel(CommandData data)
            : base(data)
        {
            // A configured duration wins over the data's own "duration" field; when the name is
            // not configured and the field is absent, the delay is 0.
            delay = HasConfiguredDuration(name) ? ConfigContracts.GetContractDurationByName(name) : data.GetLong("duration", 0);
        }

        /// <summary>
        /// Scans the configured names one by one with an exact, case-sensitive comparison.
        /// </summary>
        private static bool HasConfiguredDuration(string name)
        {
            foreach (string durationName in ConfigContracts.DurationNames)
            {
                if (durationName == name)
                {
                    return true;
                }
            }
            return false;
        }

        public override EntityType EnhancementCardType
        {
            get { return EntityType.Contract; }
        }

        public override long Duration
        {
            get { return delay; }
        }

        public string getFormatedDelayTime
        {
            get { return delay.ToDayHourMinutesSecondsString(3); }
        }

        public override string nameKey
        {
            get { return "WEAPONS_CONTRACT_description"; }
        }
    }
}
