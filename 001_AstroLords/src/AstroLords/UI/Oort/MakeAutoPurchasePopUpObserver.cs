/*
 * A market popup for setting up an automatic purchase of one resource type. Show opens it from a
 * prefab with an AutoPurchasePopUpData, and on mobile it also opens the resource picker right
 * away. Each DataHasChanged call fills every listener and label from that shared data object. The
 * plus/minus controls and the product picker change that object. Price steps move by the raw
 * delta, and quantity steps move by whole packs. The next/previous buttons only send a message to
 * the UI receiver and leave any reaction to its handler.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Shop;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.UI.Oort {
    /// <summary>
    /// Every serialized view reference except _listeners is null-checked before use, so one prefab
    /// layout can leave any of them unassigned.
    /// </summary>
    public sealed class MakeAutoPurchasePopUpObserver : BaseRecursiveDataTypeObserverBehaviour<AutoPurchasePopUpData> {
        [SerializeField]
        private List<GameObject> _listeners;
        [SerializeField]
        private StorageSlotView _selectedProduct;
        [SerializeField]
        private EntityTypeView _selectedProduct2;
        [SerializeField]
        private UILabel _pricePerUnit;
        [SerializeField]
        private PlusMinusBehaviourWithAcceleration _pricePlusMinus;
        [SerializeField]
        private UILabel _count;
        [SerializeField]
        private PlusMinusBehaviourWithAcceleration _countPlusMinus;
        [SerializeField]
        private UILabel _totalPrice;
        /// <summary>
        /// The data goes into the object array that showPopUpWithData receives. The component is
        /// then looked up on the popup it returns.
        /// </summary>
        public static void Show( AutoPurchasePopUpData data ) {
            var view = PopUpController.Instance.showPopUpWithData( "Market/MarketAutopurchasePopup", new object[] {
                data
            } ).GetComponent<MakeAutoPurchasePopUpObserver>();
            if ( AppGlobalVariables.MobileUI ) {
                view.OpenResourceSelectionWindow();
            }
        }

        /// <summary>
        /// The plus/minus controls are wired here and not in Awake, so their callbacks run only
        /// after the base Init has set up the observer.
        /// </summary>
        public override void Init() {
            base.Init();
            if ( this._pricePlusMinus != null ) {
                this._pricePlusMinus.Subscribe( new System.Action<int>( this.OnIncreasePrice ), new System.Action<int>( this.OnDecreasePrice ) );
            }
            if ( this._countPlusMinus != null ) {
                this._countPlusMinus.Subscribe( new System.Action<int>( this.OnIncreaseQuantity ), new System.Action<int>( this.OnDecreaseQuantity ) );
            }
        }

        protected override void Update() {
            base.Update();
        }

        /// <summary>
        /// Each listener gets the data through SetValueToListener. After that, the product slot,
        /// type icon, unit price, quantity and total labels are set directly from the same object.
        /// </summary>
        protected override void DataHasChanged( string key, AutoPurchasePopUpData data ) {
            base.DataHasChanged( key, data );
            foreach ( GameObject listener in this._listeners ) {
                this.SetValueToListener( data, listener );
            }
            if ( this._selectedProduct != null ) {
                // The slot receives a lot built with -1 as its count, not the current quantity.
                this._selectedProduct.Init( new ShopCountableLot( data.type, -1, false ), false, null, null );
            }
            if ( this._selectedProduct2 != null ) {
                this._selectedProduct2.Init( data.type );
            }
            if ( this._pricePerUnit != null ) {
                this._pricePerUnit.text = data.currentPrice.ToString();
            }
            if ( this._count != null ) {
                this._count.text = data.currentQuantity.ToString();
            }
            if ( this._totalPrice != null ) {
                this._totalPrice.text = data.totalPrice.ToString();
            }
        }

        public void OnIncreasePrice( int delta ) {
            this.GetData.currentPrice += delta;
            this.UpdateData();
        }

        public void OnDecreasePrice( int delta ) {
            this.GetData.currentPrice -= delta;
            this.UpdateData();
        }

        /// <summary>
        /// The quantity moves by whole packs: with packSize 100 and delta 3, it rises by 300. Any
        /// limits come from the data type's own setter.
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
        /// DontRequireReceiver lets the message go out without an error when no object handles
        /// "updateAutoPurchasePopUp". The argument 1 or -1 gives the direction.
        /// </summary>
        public void OnNextResourceClick() {
            AppFacade.UiSendMessageReceiver.SendMessage( "updateAutoPurchasePopUp", 1, SendMessageOptions.DontRequireReceiver );
        }

        public void OnPrevResourceClick() {
            AppFacade.UiSendMessageReceiver.SendMessage( "updateAutoPurchasePopUp", -1, SendMessageOptions.DontRequireReceiver );
        }

        /// <summary>
        /// A new data object replaces the current one under the same key and keeps only the current
        /// baseInfo. Quantity and price start from whatever the new object's constructor gives.
        /// </summary>
        public void OnSelectNewProduct( TradeProductInfo product ) {
            this.DataChanged( this.Key, new AutoPurchasePopUpData( product.type, this.GetData.baseInfo ) );
        }

        /// <summary>
        /// This uses the sale popup's shared picker. EntityType.None means nothing was matched, and
        /// in that case the current product stays.
        /// </summary>
        public void OpenResourceSelectionWindow() {
            MakeSalePopUpObserver.OpenTradeProductSelection( delegate (EntityType product) {
                if ( product == EntityType.None ) {
                    return;
                }
                this.OnSelectNewProduct( new TradeProductInfo( product ) );
            } );
        }
    }
}
