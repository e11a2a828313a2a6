using AstroLords.Configs;
using AstroLords.Domain;

namespace AstroLords.UI.Oort {
    /// <summary>The offer of one more auto-purchase slot for deuterium.</summary>
    public sealed class PremiumAutobuySlotPopUpData {
        public int price {
            get {
                return ConfigController.Instance.getConfig<MarketConfig>().increasingAutoPurchaseSlotLimitPriceInDeuterium;
            }
        }
    }
}
