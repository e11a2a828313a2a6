/*
 * Holds the editable state of the sale popup for one resource type at one base. Stock, pack size,
 * price bounds, tax rate and lot capacity are read live from the player model, config and
 * TradeController each time they are used. The setters clamp quantity to whole packs within the
 * stock and lot limit, and price within the buffed bounds, so the popup can assign raw input
 * safely. The constructor starts the price at the remembered default for this base and type, and
 * the quantity stays 0 until something sets it.
 */
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Player;

namespace AstroLords.UI.Oort {
    public sealed class SalePopUpData {
        private int _currentQuantity;
        private int _currentPrice;
        private float _tax;
        private int _limit;
        public readonly EntityType type;
        public readonly string resourceSpriteName;
        public readonly string resourceName;
        public readonly BaseInfo baseInfo;
        public SalePopUpData( EntityType type, BaseInfo baseInfo ) : base(){
            this.type = type;
            this.baseInfo = baseInfo;
            this.resourceSpriteName = AtlasManager.GetEntityPicName( type, true );
            this.resourceName = AstroLordsLocalization.getValue( string.Format( "weapons_{0}_TITLE", Entity.EntityTypeToName( type ) ) );
            // This goes through the clamping setter, so a stored default outside the current
            // buffed bounds is pulled back inside them.
            this.currentPrice = MarketDefaultPricesManager.GetDefaultPrice( BaseView2.ShownBaseId, type );
        }

        public int sourceQuantity {
            get {
                return PlayerModel.CurrPlayer.EntitiesCount( this.type, this.baseInfo.id );
            }
        }

        /// <summary>
        /// When the value is in the range from 1 up to packSize, the quantity becomes one pack if
        /// that many are in stock, otherwise 0. Any other value is rounded down to a whole pack and
        /// clamped to the stock or lot limit, whichever is smaller, also in whole packs. With
        /// packSize 100, a stock of 250 and a limit of 1000: 50 gives 100, 370 gives 200, and -30
        /// gives 0.
        /// </summary>
        public int currentQuantity {
            get {
                return this._currentQuantity;
            }
            set {
                if ( value <= this.packSize && value > 0 ) {
                    this._currentQuantity = ( this.packSize <= this.sourceQuantity ? this.packSize : 0 );
                    return;
                }
                this._currentQuantity = UnityEngine.Mathf.Clamp( value - value % this.packSize, 0, this.getMinLimitQuantity - this.getMinLimitQuantity % this.packSize );
            }
        }

        /// <summary>
        /// This is the stock left after the current quantity, and it never drops below 0. With 250
        /// in stock and 200 chosen, it is 50.
        /// </summary>
        public int currentSourceQuantity {
            get {
                return UnityEngine.Mathf.Clamp( this.sourceQuantity - this._currentQuantity, 0, this.sourceQuantity );
            }
        }

        /// <summary>
        /// The tax is rounded up. With a quantity of 200 and a rate of 0.05 it is 10, and with 210
        /// at the same rate it is 11.
        /// </summary>
        public int tax {
            get {
                return UnityEngine.Mathf.CeilToInt( this.currentQuantity * this.getBuffedTax );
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

        /// <summary>
        /// The price counts per pack, and the division truncates: 200 units at price 15 with
        /// packSize 100 give 30.
        /// </summary>
        public int totalPrice {
            get {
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

        public float getBuffedTax {
            get {
                return TradeController.GetTax( BaseView2.ShownPlayer.Id, this.baseInfo.id );
            }
        }

        public int packSize {
            get {
                return ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[ this.type ].packSize;
            }
        }

        /// <summary>
        /// The integer division happens before the cast to float. With a stock of 250 and packSize
        /// 100 the result is 2 + 1 = 3.
        /// </summary>
        public int scrollbarSteps {
            get {
                return UnityEngine.Mathf.FloorToInt( ( float )( this.sourceQuantity / this.packSize ) ) + 1;
            }
        }

        public int getLotLimit {
            get {
                return TradeController.GetLotCapacity( BaseView2.ShownPlayer.Id, this.baseInfo.id, Entity.EntityTypeToCategory( this.type ) );
            }
        }

        /// <summary>
        /// This is the most units one lot can take: the lower of the current stock and the buffed
        /// lot capacity for the type's category.
        /// </summary>
        public int getMinLimitQuantity {
            get {
                return UnityEngine.Mathf.Min( this.sourceQuantity, this.getLotLimit );
            }
        }

        private PredicatesCollection GetMacrosByEntityCategory() {
            return new PredicatesCollection().AddBaseId( this.baseInfo.id ).AddCategory( Entity.EntityTypeToCategory( this.type ) );
        }
    }
}
