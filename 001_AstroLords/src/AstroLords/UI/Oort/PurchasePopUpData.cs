using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;

namespace AstroLords.UI.Oort {
    /// <summary>
    /// What the buy popup of a market lot shows: how much of the lot to buy, in whole packs and
    /// no more than the lot holds, and what that costs.
    /// </summary>
    public sealed class PurchasePopUpData {
        private long _currentQuantity;
        public readonly PurchaseTradeLotInfo info;

        public PurchasePopUpData( PurchaseTradeLotInfo info ) {
            this.info = info;
            this.currentQuantity = this.packSize;
        }

        public long currentQuantity {
            get {
                return this._currentQuantity;
            }
            set {
                long available = this.info.quantity - this.info.quantity % this.packSize;
                this._currentQuantity = UnityEngine.Mathf.Clamp( ( int )( value - value % this.packSize ), 0, ( int )available );
            }
        }

        public int totalPrice {
            get {
                return UnityEngine.Mathf.RoundToInt( ( float )( this.info.price * this._currentQuantity ) );
            }
        }

        public int packSize {
            get {
                MarketConfig.LotConfig config;
                if ( ConfigController.Instance.getConfig<MarketConfig>().lotConfigs.TryGetValue( this.info.type, out config ) && config.packSize > 0 ) {
                    return config.packSize;
                }
                return 1;
            }
        }
    }
}
