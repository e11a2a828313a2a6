/*
 * Market settings. lotConfigs holds, per traded entity (keyed by its server name), the pack size
 * and the minimum, maximum and recommended prices of a lot.
 */
using System.Collections.Generic;
using AstroLords.Configs;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// Each constructed config registers itself as Instance, so the most recently built one is the
    /// one other code reads.
    /// </summary>
    public class MarketConfig : BaseDataConfigInfo
    {
        public class LotConfig
        {
            public readonly int packSize;
            public readonly int minPrice;
            public readonly int maxPrice;
            public readonly int recommendedPrice;

            public LotConfig(CommandData data)
            {
                packSize = data.GetInt("packSize");
                minPrice = data.GetInt("minPrice");
                maxPrice = data.GetInt("maxPrice");
                recommendedPrice = data.GetInt("recommendedPrice");
            }
        }

        public static MarketConfig Instance { get; private set; }

        /// <summary>
        /// Keyed by entity type; the reader passes each entity's name to the factory, which reads
        /// that entity's own lot object from the map.
        /// </summary>
        public readonly Dictionary<EntityType, LotConfig> lotConfigs;
        public readonly float tax;
        public readonly int initialMarketCapacity;
        public readonly int initialLotCapacity;
        public readonly int initialLotsLimit;
        public readonly int GlobalMarketUpdatePrice;
        public readonly int increasingExtraLotsQuantityPriceInDeuterium;
        public readonly int increasingAutoPurchaseSlotLimitPriceInDeuterium;

        public MarketConfig(CommandData data) : base(data)
        {
            // Set before any field is read, so Instance points to this object even while it is
            // still being filled.
            Instance = this;
            lotConfigs = ConfigDataReader.ReadEntityMap(data, "lotConfigs", (map, name) => new LotConfig(map.GetCommandData(name)));
            tax = data.GetFloat("tax");
            initialMarketCapacity = data.GetInt("initialMarketCapacity");
            initialLotCapacity = data.GetInt("initialLotCapacity");
            initialLotsLimit = data.GetInt("initialLotsLimit");
            GlobalMarketUpdatePrice = data.GetInt("GlobalMarketUpdatePrice");
            increasingExtraLotsQuantityPriceInDeuterium = data.GetInt("increasingExtraLotsQuantityPriceInDeuterium");
            increasingAutoPurchaseSlotLimitPriceInDeuterium = data.GetInt("increasingAutoPurchaseSlotLimitPriceInDeuterium");
        }
    }
}
