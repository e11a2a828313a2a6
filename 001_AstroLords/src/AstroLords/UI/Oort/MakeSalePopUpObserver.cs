/*
 * A market sale popup for one resource type, backed by a SalePopUpData that clamps quantity and
 * price in its own setters. Show opens it from a prefab and, on mobile, opens the resource picker
 * straight away. Plus/minus controls and text inputs change the data. OnSellClick stores the
 * chosen price as the default for this base and type, shows a waiting overlay and passes the data
 * to TradeController, whose callback hides the overlay. OpenTradeProductSelection is static and
 * builds the resource picker from the market's lot configuration. The auto-purchase popup reuses
 * it too.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Shop;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.UI.Oort {
    public sealed class MakeSalePopUpObserver : BaseRecursiveDataTypeObserverBehaviour<SalePopUpData> {
        [SerializeField]
        private WaitingArrowWithBlackout _buySellWaiting;
        [SerializeField]
        private List<GameObject> _listeners;
        [SerializeField]
        private PlusMinusBehaviourWithAcceleration _incdecCount;
        [SerializeField]
        private PlusMinusBehaviourWithAcceleration _incdecPrizePerPack;
        [SerializeField]
        private UILabel _quantityInput;
        [SerializeField]
        private UILabel _priceInput;
        [SerializeField]
        private StorageSlotView _resourceView;
        [SerializeField]
        private EntityTypeView _taxView;
        public static void Show( SalePopUpData data ) {
            var view = PopUpController.Instance.showPopUpWithData( "Market/MarketSellPopup", new object[] {
                data
            } ).GetComponent<MakeSalePopUpObserver>();
            if ( AppGlobalVariables.MobileUI ) {
                view.OpenResourceSelectionWindow();
            }
        }

        /// <summary>
        /// The controls are wired in Start here, where the other popups use Awake or Init. That
        /// means no step callback fires before the first frame of this object.
        /// </summary>
        private void Start() {
            if ( this._incdecCount != null ) {
                this._incdecCount.Subscribe( new System.Action<int>( this.OnIncreaseQuantity ), new System.Action<int>( this.OnDecreaseQuantity ) );
            }
            if ( this._incdecPrizePerPack != null ) {
                this._incdecPrizePerPack.Subscribe( new System.Action<int>( this.OnIncreasePrice ), new System.Action<int>( this.OnDecreasePrice ) );
            }
        }

        /// <summary>
        /// Every object in _listeners receives the data. The resource slot then shows the chosen
        /// type with the current quantity, and the tax view shows the type.
        /// </summary>
        protected override void DataHasChanged( string key, SalePopUpData data ) {
            base.DataHasChanged( key, data );
            foreach ( GameObject listener in this._listeners ) {
                this.SetValueToListener( data, listener );
            }
            if ( this._resourceView != null ) {
                this._resourceView.Init( new ShopCountableLot( data.type, data.currentQuantity, false ), false, null, null );
            }
            if ( this._taxView != null ) {
                this._taxView.Init( data.type );
            }
        }

        /// <summary>
        /// The quantity moves in whole packs, and SalePopUpData.currentQuantity then rounds and
        /// clamps the result to what the base holds and the lot limit.
        /// </summary>
        private void OnIncreaseQuantity( int delta ) {
            this.GetData.currentQuantity += this.GetData.packSize * delta;
            this.UpdateData();
        }

        private void OnDecreaseQuantity( int delta ) {
            this.GetData.currentQuantity -= this.GetData.packSize * delta;
            this.UpdateData();
        }

        /// <summary>
        /// The price moves by the raw delta and is clamped by the data's buffed minimum and
        /// maximum.
        /// </summary>
        public void OnIncreasePrice( int delta ) {
            this.GetData.currentPrice += delta;
            this.UpdateData();
        }

        public void OnDecreasePrice( int delta ) {
            this.GetData.currentPrice -= delta;
            this.UpdateData();
        }

        public void OnNextResourceClick() {
            AppFacade.UiSendMessageReceiver.SendMessage( "updateSellPopUp", 1, SendMessageOptions.DontRequireReceiver );
        }

        public void OnPrevResourceClick() {
            AppFacade.UiSendMessageReceiver.SendMessage( "updateSellPopUp", -1, SendMessageOptions.DontRequireReceiver );
        }

        /// <summary>
        /// A fresh SalePopUpData starts at quantity 0 and at the remembered default price for the
        /// new type.
        /// </summary>
        public void OnSelectNewProduct( TradeProductInfo product ) {
            this.DataChanged( this.Key, new SalePopUpData( product.type, this.GetData.baseInfo ) );
        }

        private void onPurchaseSuccess( AstroLords.Services.Response response ) {
            this._buySellWaiting.Hide();
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// The sale goes ahead only when both inputs parse as integers. Otherwise nothing is sent
        /// and no overlay appears.
        /// </summary>
        public void OnSellClick() {
            int price, quantity;
            if ( !int.TryParse( this._priceInput.processedText, out price ) || !int.TryParse( this._quantityInput.processedText, out quantity ) ) {
                return;
            }
            // These assignments go through the SalePopUpData setters, so the values sent can
            // differ from the typed ones. For example, typing 370 with packSize 100 and 250 in
            // stock stores 200.
            this.GetData.currentPrice = price;
            this.GetData.currentQuantity = quantity;
            // The clamped price is remembered per player, base and type, so the next sale popup
            // for this type opens with it.
            MarketDefaultPricesManager.SetDefaultPrice( AstroLords.Player.BaseView2.ShownBaseId, this.GetData.type, this.GetData.currentPrice );
            this._buySellWaiting.ShowWaiting();
            // The overlay is hidden in the callback whatever the success flag says, and the popup
            // itself stays open.
            TradeController.Instance.OnSellClick( this.GetData, delegate (bool success) {
                this.OnCreateSellingLotCreated( success );
            } );
        }

        private void OnCreateSellingLotCreated( bool success ) {
            this._buySellWaiting.Hide();
        }

        public void OpenResourceSelectionWindow() {
            MakeSalePopUpObserver.OpenTradeProductSelection( delegate (EntityType product) {
                if ( product == EntityType.None ) {
                    return;
                }
                this.OnSelectNewProduct( new TradeProductInfo( product ) );
            } );
        }

        /// <summary>
        /// The list of choices follows the enumeration order of
        /// MarketConfig.Instance.lotConfigs.Keys. The same order is used again to map the chosen
        /// index back to a type. The value -1 is passed as the initially selected index.
        /// </summary>
        public static void OpenTradeProductSelection( System.Action<EntityType> selectedProduct ) {
            List<string> icons = new List<string>();
            List<string> titles = new List<string>();
            int selectedIndex = -1;
            foreach ( var lotType in MarketConfig.Instance.lotConfigs.Keys ) {
                icons.Add( AtlasManager.GetEntityPicName( lotType, true ) );
                titles.Add( AstroLordsLocalization.GetCountableTitle( lotType ) );
            }
            // The chosen index is mapped back by walking the keys a second time. With keys A, B
            // and C, index 1 gives B, while an index outside the range, such as 5, leaves
            // EntityType.None, and the callers treat None as no choice.
            ElementSelectionPopup.Show( icons, titles, ( List<object> )null, selectedIndex, delegate (int selectedInd) {
                var selectedType = EntityType.None;
                int index = 0;
                foreach ( var lotType in MarketConfig.Instance.lotConfigs.Keys ) {
                    if ( index == selectedInd ) {
                        selectedType = lotType;
                        break;
                    }
                    index++;
                }
                selectedProduct.Invoke( selectedType );
            }, true, "MobileIconsAtlas" );
        }
    }
}
