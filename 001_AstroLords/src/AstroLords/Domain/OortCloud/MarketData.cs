using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain.OortCloud
{
    /// <summary>
    /// The market of one base: {"baseId", "extraLots", "purchaseLots": [...], "sellingLots": [...],
    /// "autoPurchaseSlots": [...]}. Lots are kept per entity type; the plain lists hold what the
    /// market screen shows now (filled from the maps by the trade controller). MarketLevel and
    /// MarketCapacity are set by the client from the base.
    /// </summary>
    public class MarketData
    {
        public long baseId;
        public int extraLots;
        public int MarketLevel;
        public int MarketCapacity;

        public readonly Dictionary<EntityType, List<PurchaseTradeLotInfo>> purchaseLotsMap = new Dictionary<EntityType, List<PurchaseTradeLotInfo>>();
        public readonly Dictionary<EntityType, List<SellingTradeLotInfo>> sellingLotsMap = new Dictionary<EntityType, List<SellingTradeLotInfo>>();
        public readonly Dictionary<EntityType, List<AutoTradeLotInfo>> autoLotsMap = new Dictionary<EntityType, List<AutoTradeLotInfo>>();

        public List<PurchaseTradeLotInfo> purchaseLots = new List<PurchaseTradeLotInfo>();
        public List<SellingTradeLotInfo> sellingLots = new List<SellingTradeLotInfo>();
        public List<AutoTradeLotInfo> autoLots = new List<AutoTradeLotInfo>();

        /// <summary>The lots to buy on this base's own market, of every type.</summary>
        public List<PurchaseTradeLotInfo> purchaseLotsLocal
        {
            get { return GetPurchaseLots(true); }
        }

        /// <summary>The lots to buy on the global market, of every type.</summary>
        public List<PurchaseTradeLotInfo> purchaseLotsGlobal
        {
            get { return GetPurchaseLots(false); }
        }

        private List<PurchaseTradeLotInfo> GetPurchaseLots(bool local)
        {
            var result = new List<PurchaseTradeLotInfo>();
            foreach (List<PurchaseTradeLotInfo> lots in purchaseLotsMap.Values)
            {
                foreach (PurchaseTradeLotInfo lot in lots)
                {
                    if (lot.IsLocal == local)
                    {
                        result.Add(lot);
                    }
                }
            }
            return result;
        }

        /// <summary>Replaces the lots by those of the data.</summary>
        public void ApplyCommandData(CommandData data)
        {
            baseId = data.GetLong("baseId", baseId);
            extraLots = data.GetInt("extraLots", extraLots);

            purchaseLotsMap.Clear();
            foreach (CommandData lotData in data.GetArray("purchaseLots", new System.Collections.ArrayList()))
            {
                AddToMap(purchaseLotsMap, new PurchaseTradeLotInfo(lotData));
            }
            sellingLotsMap.Clear();
            foreach (CommandData lotData in data.GetArray("sellingLots", new System.Collections.ArrayList()))
            {
                AddToMap(sellingLotsMap, new SellingTradeLotInfo(lotData));
            }
            autoLotsMap.Clear();
            foreach (CommandData lotData in data.GetArray("autoPurchaseSlots", new System.Collections.ArrayList()))
            {
                AddToMap(autoLotsMap, new AutoTradeLotInfo(lotData));
            }

            purchaseLots = Flatten(purchaseLotsMap);
            sellingLots = Flatten(sellingLotsMap);
            autoLots = Flatten(autoLotsMap);
        }

        private static void AddToMap<T>(Dictionary<EntityType, List<T>> map, T lot) where T : BaseTradeLotInfo
        {
            List<T> lots;
            if (!map.TryGetValue(lot.type, out lots))
            {
                lots = new List<T>();
                map.Add(lot.type, lots);
            }
            lots.Add(lot);
        }

        private static List<T> Flatten<T>(Dictionary<EntityType, List<T>> map)
        {
            var result = new List<T>();
            foreach (List<T> lots in map.Values)
            {
                result.AddRange(lots);
            }
            return result;
        }
    }
}
