/*
 * A market purchase popup. On each data change it shows a title that depends on whether the offer
 * is local or global, the item with the current quantity, and the seller's avatar. The plus/minus
 * control changes the quantity by whole packs. OnProcessPurchase hands the final data to
 * TradeController, and the text field wins over the stepped value when it parses as an integer.
 */
using AstroLords.Shop;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Oort {
    public sealed class MakePurchasePopUpObserver : BaseRecursiveDataTypeObserverBehaviour<PurchasePopUpData> {
        [SerializeField]
        private UILabel _input;
        [SerializeField]
        private UILabel _titleLabel;
        [SerializeField]
        private StorageSlotView _item;
        [SerializeField]
        private AvatarView _seller;
        [SerializeField]
        private PlusMinusBehaviourWithAcceleration _incDecCount;
        /// <summary>
        /// The subscription happens in Awake, so the plus/minus control is wired before any data
        /// arrives.
        /// </summary>
        private void Awake() {
            if ( this._incDecCount != null ) {
                this._incDecCount.Subscribe( new System.Action<int>( this.OnIncreaseQuantity ), new System.Action<int>( this.OnDecreaseQuantity ) );
            }
        }

        /// <summary>
        /// The data goes to this popup's own GameObject as the only listener, and the title key is
        /// then chosen by data.info.IsLocal.
        /// </summary>
        protected override void DataHasChanged( string key, PurchasePopUpData data ) {
            base.DataHasChanged( key, data );
            this.SetValueToListener( data, base.gameObject );
            if ( this._titleLabel != null ) {
                this._titleLabel.text = ( ( !data.info.IsLocal ) ? AstroLordsLocalization.getValue( "OORT_TRADE_GLOBAL_PURCHASE_LABEL" ) : AstroLordsLocalization.getValue( "OORT_TRADE_PURCHASE_LABEL" ) );
            }
            if ( this._item != null ) {
                // The quantity is cast to int for the slot view, so the slot shows the current
                // stepped amount.
                this._item.Init( new ShopCountableLot( data.info.type, ( int ) data.currentQuantity, false ), false, null, null );
            }
            if ( this._seller != null ) {
                this._seller.SetUser( data.info.username );
            }
        }

        /// <summary>
        /// One step adds packSize times delta: with packSize 50 and delta 2, the quantity goes up
        /// by 100.
        /// </summary>
        public void OnIncreaseQuantity( int delta ) {
            this.GetData.currentQuantity += this.GetData.packSize * delta;
            this.UpdateData();
        }

        public void OnDecreaseQuantity( int delta ) {
            this.GetData.currentQuantity -= this.GetData.packSize * delta;
            this.UpdateData();
        }

        /// <summary>
        /// If the input text does not parse, for example when it is empty, the quantity from the
        /// plus/minus steps is sent unchanged.
        /// </summary>
        public void OnProcessPurchase() {
            int quantity;
            if ( int.TryParse( this._input.text, out quantity ) ) {
                this.GetData.currentQuantity = quantity;
            }
            TradeController.Instance.OnProcessPurchase( this.GetData );
        }

        private void onPurchaseSuccess( Response response ) {
            PopUpController.Instance.closePopup();
        }
    }
}
