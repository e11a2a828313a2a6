/*
 * Shows one of the player's market selling or auto-purchase lots: type, count, unit price, total,
 * and the last buyer. The buyer's avatar and profile button are enabled only when the lot has a
 * real last buyer name. Otherwise the name on the data object is replaced with a localized
 * placeholder, and later updates of the same object recognise that placeholder as no buyer.
 */
using AstroLords.Domain.OortCloud;
using UnityEngine;
using AstroLords.Domain;

namespace AstroLords.UI.Oort {
    public class SellingSlotObserver : BaseRecursiveDataTypeObserverBehaviour<SellingTradeLotInfo> {
        [SerializeField]
        private GameObject _buyersAvatar;
        [SerializeField]
        private Collider _profileButton;
        [SerializeField]
        private EntityTypeView _entityView;
        [SerializeField]
        private UILabel _entityCount;
        [SerializeField]
        private UILabel _pricePerEntity;
        [SerializeField]
        private UILabel _priceTotal;
        [SerializeField]
        private UILabel _lastBuyer;
        /// <summary>
        /// The profile button stays disabled until data shows a real last buyer.
        /// </summary>
        public override void Init() {
            base.Init();
            this._profileButton.enabled = false;
        }

        protected override void DataHasChanged( string key, SellingTradeLotInfo data ) {
            base.DataHasChanged( key, data );
            // The flag is true only when lastBuyerUsername is non-empty and matches neither
            // placeholder label. That check also covers data whose name was already replaced by an
            // earlier call.
            bool flag = true;
            if ( !string.IsNullOrEmpty( data.lastBuyerUsername ) ) {
                flag = ( !data.lastBuyerUsername.Equals( AstroLordsLocalization.getValue( "OORT_TRADE_NO_AUTOPURCHASES_LABEL" ) ) && !data.lastBuyerUsername.Equals( AstroLordsLocalization.getValue( "OORT_TRADE_NO_SALES_LABEL" ) ) );
            } else {
                flag = false;
            }
            this._buyersAvatar.SetActive( flag );
            // The data object itself is changed here. When both type checks match, the
            // auto-purchase label is assigned last, so that one remains.
            if ( data.Is<SellingTradeLotInfo>() && !flag ) {
                data.lastBuyerUsername = AstroLordsLocalization.getValue( "OORT_TRADE_NO_SALES_LABEL" );
            }
            if ( data.Is<AutoTradeLotInfo>() && !flag ) {
                data.lastBuyerUsername = AstroLordsLocalization.getValue( "OORT_TRADE_NO_AUTOPURCHASES_LABEL" );
            }
            this._profileButton.enabled = flag;
            // Listeners see the name after any placeholder replacement.
            this.SetValueToListener( data, base.gameObject );
            this.UpdateView( data );
        }

        private void UpdateView( SellingTradeLotInfo data ) {
            if ( this._entityView != null ) {
                this._entityView.Init( data.type );
            }
            if ( this._entityCount != null ) {
                this._entityCount.text = data.quantity.ToString();
            }
            if ( this._pricePerEntity != null ) {
                this._pricePerEntity.text = data.price.ToString();
            }
            if ( this._priceTotal != null ) {
                this._priceTotal.text = data.totalPrice.ToString();
            }
            if ( this._lastBuyer != null ) {
                this._lastBuyer.text = data.lastBuyerUsername;
            }
        }
    }
}
