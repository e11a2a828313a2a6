/*
 * Holds an auto-purchase form for one entity type at one base. On every set, the price is clamped
 * to the shown player's buffed min and max from TradeController. The quantity is rounded down to
 * whole packs and capped at the lot capacity, also rounded down to whole packs. The constructor
 * seeds the price with the shown base's market default, which passes through the same clamp, and
 * the quantity starts at zero.
 */
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Player;

namespace AstroLords.UI.Oort {
    /// <summary>
    /// What the auto-purchase popup sets up for a base: the entity to buy, the price per pack
    /// (within the buffed bounds) and the count (in whole packs, up to the lot capacity).
    /// </summary>
    public sealed class AutoPurchasePopUpData {
        private int _currentQuantity;
        private int _currentPrice;
        public readonly EntityType type;
        public readonly BaseInfo baseInfo;

        public AutoPurchasePopUpData( EntityType type, BaseInfo baseInfo ) {
            this.type = type;
            this.baseInfo = baseInfo;
            this.currentPrice = MarketDefaultPricesManager.GetDefaultPrice( BaseView2.ShownBaseId, type );
        }

        public int currentQuantity {
            get {
                return this._currentQuantity;
            }
            set {
                // Example: a lot limit of 105 with a pack size of 10 gives 100. Setting 57 stores
                // 50, setting 230 stores 100, and a negative value ends at 0.
                int limit = this.getLotLimit - this.getLotLimit % this.packSize;
                this._currentQuantity = UnityEngine.Mathf.Clamp( value - value % this.packSize, 0, limit );
            }
        }

        public int currentPrice {
            get {
                return this._currentPrice;
            }
            set {
                this._currentPrice = UnityEngine.Mathf.Clamp( value, this.getBuffedMinPrice, this.getBuffedMaxPrice );
            }
        }

        public int totalPrice {
            get {
                // The price is per pack, so 50 units at 30 per pack of 10 cost 50 * 30 / 10 = 150;
                // integer division truncates.
                return this._currentQuantity * this._currentPrice / this.packSize;
            }
        }

        public int getBuffedMinPrice {
            get {
                return TradeController.GetMinPrice( BaseView2.ShownPlayer.Id, this.baseInfo.id, this.type );
            }
        }

        public int getBuffedMaxPrice {
            get {
                return TradeController.GetMaxPrice( BaseView2.ShownPlayer.Id, this.baseInfo.id, this.type );
            }
        }

        public int packSize {
            get {
                MarketConfig.LotConfig config;
                // A missing lot config or a non-positive pack size falls back to 1, so the modulo
                // and division above never divide by zero.
                if ( ConfigController.Instance.getConfig<MarketConfig>().lotConfigs.TryGetValue( this.type, out config ) && config.packSize > 0 ) {
                    return config.packSize;
                }
                return 1;
            }
        }

        public int getLotLimit {
            get {
                return TradeController.GetLotCapacity( BaseView2.ShownPlayer.Id, this.baseInfo.id, Entity.EntityTypeToCategory( this.type ) );
            }
        }
    }
}
