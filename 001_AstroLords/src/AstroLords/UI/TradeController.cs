/*
 * Runs the market trading screen: it fills the base and product pickers, turns sell, buy,
 * auto-purchase and cancel clicks into TradeService requests, and updates the local model when
 * each response arrives. The shared state is the model's CurrentBase and CurrentMarket, whose
 * per-type lot maps (sellingLotsMap, purchaseLotsMap, autoLotsMap) hold the lots and whose flat
 * lists (sellingLots, purchaseLots, autoLots) are what the view shows. Responders and server
 * notifications change entity counts and lots in place, then call dataChanged on model properties
 * so the view redraws. Any fault, an unknown lot in a notification, or a timer in Update leads to
 * GetMarket, which reloads all market data. selectBase has to run before the handlers that read
 * CurrentBase or CurrentMarket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Commands.OortCloud;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.Oort;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.UI
{
    public class TradeController : BaseTypeSceneController<TradeModel, TradeView>
    {
        #region static

        /// <summary>
        /// Set in Init and cleared in OnDisable, so it is null whenever this controller is
        /// disabled.
        /// </summary>
        public static TradeController Instance { get; private set; }

        /// <summary>
        /// Returns true only when the shown base has a Market building that is not paused. It
        /// returns false, with no market alert, when ShowEnableStarbaseIfDisabled returns true. It
        /// returns false and shows NoBasesWithMarket when the base has no market or the market is
        /// paused.
        /// </summary>
        public static bool handleShowMarket()
        {
            var shownBase = BaseView2.ShownBase;
            if (BaseView2.ShowEnableStarbaseIfDisabled())
                return false;
            var market =
                shownBase.GetBuildingByType(EntityType.Market) as IReadonlySwitchableBuildingModel;

            if (market != null && !market.Paused)
                return true;

            PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NoBasesWithMarket);
            return false;
        }
        #endregion

        #region view components

        [SerializeField]
        private PopupListWithIcons _basesCombobox;

        [SerializeField]
        private PopupListWithIcons _productsFilterCombobox;

        [SerializeField]
        private WaitingArrowWithBlackout _loadMarketWaiting;

        #endregion

        /// <summary>
        /// Holds the callback from the most recent OnSellClick until onSellSuccess or
        /// onSellFaultAction calls it. A second sell started before the first one answers replaces
        /// it.
        /// </summary>
        private TradeUIController _uiController;
        private Action<bool> _onCreateSellingLotComplete;
        /// <summary>
        /// Client tick of the last GetMarket request. UpdateAutoRefresh measures the refresh
        /// interval from this value.
        /// </summary>
        private long _lastUpdateClientTick;

        public int SelectedBaseInd
        {
            get { return _basesCombobox.SelectedInd; }
            // Returns early when the index is unchanged, so the combobox is not touched if the
            // same base is set again.
            set
            {
                if (_basesCombobox.SelectedInd == value)
                    return;
                _basesCombobox.SelectedInd = value;
            }
        }

        protected override void Init()
        {
            // base.Init runs first so the internal controller is created on an initialised base
            // controller, and Instance is published only after _uiController exists.
            base.Init();
            _uiController = InitInternalController<TradeUIController>();
            Instance = this;
            // Starts the refresh timer here, so the first automatic reload comes one full
            // MarketUpdateInterval after Init.
            _lastUpdateClientTick = AppGlobalVariables.ClientTick;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Recomputes the auto-purchase limit each time the screen opens, because buffs may
            // have changed while it was closed.
            UpdateAutoPurchaseSlotsCount();
            if (_loadMarketWaiting != null)
                _loadMarketWaiting.ShowWaiting();

            List<string> icons = new List<string>();
            List<string> titles = new List<string>();
            int i = 0;
            // Stays -1 when the shown base is not among PlayerBases. SetItems then gets -1 as the
            // selection index.
            int selInd = -1;
            foreach (var item in _model.PlayerBases)
            {
                titles.Add(item.BaseName);
                icons.Add(AtlasManager.GetBaseIconPicName(item.Type));
                // Positions in the combobox follow the order of PlayerBases. For example, if the
                // shown base is the third entry, selInd becomes 2.
                if (item.id == BaseView2.ShownBaseId)
                    selInd = i;
                i++;
            }
            _basesCombobox.SetItems(icons, titles, selInd);
            _uiController.SelectBase(BaseView2.ShownBase.Name);
            InitProductsFilter();
        }

        public void UpdateAutoPurchaseSlotsCount()
        {
            // The base value is 0, so the limit comes only from buffs stored under this key. Each
            // BuffableInt is read once and then destroyed.
            BuffableInt limit = new BuffableInt(0, "MARKET/AUTO_PURCHASE_SLOTS_LIMIT", PlayerModel.CurrPlayer.Id,
                new PredicatesCollection());

            _model.AutoSlotsLimit = limit.Value;
            limit.Destroy();
        }

        private void InitProductsFilter()
        {
            if (_productsFilterCombobox == null)
                return;
            List<string> icons = new List<string>();
            List<string> titles = new List<string>();
            // Index 0 is the "ALL" entry with an empty icon. Entry k (k ≥ 1) is the k-th key of
            // lotConfigs in enumeration order, and OnProductFilterChanged depends on that same
            // order.
            icons.Add(string.Empty);
            titles.Add(AstroLordsLocalization.getValue("ALL"));
            foreach (var lotConfig in MarketConfig.Instance.lotConfigs)
            {
                icons.Add(AtlasManager.GetEntityPicName(lotConfig.Key, true));
                titles.Add(AstroLordsLocalization.GetCountableTitle(lotConfig.Key));
            }
            _productsFilterCombobox.SetItems(icons, titles, 0);
        }

        public void OnProductFilterChanged()
        {
            // Index 0 means every resource. Any other index is mapped back to a lot-config key by
            // walking lotConfigs in the order InitProductsFilter used.
            if (_productsFilterCombobox.SelectedInd == 0)
            {
                _uiController.OnChooseAllResourcesClick();
            }
            else
            {
                EntityType selectedType = EntityType.None;
                // Counting starts at 1 to skip the "ALL" entry. For example, SelectedInd 2 gives
                // cnt 1 for the first key and then matches the second key. An index past the end
                // leaves selectedType as None.
                int cnt = 1;
                foreach (var lotConfig in MarketConfig.Instance.lotConfigs)
                {
                    if (cnt == _productsFilterCombobox.SelectedInd)
                    {
                        selectedType = lotConfig.Key;
                        break;
                    }
                    cnt++;
                }

                TradeProductInfo product = new TradeProductInfo(selectedType);
                _uiController.OnSelectNewProduct(product);
            }
        }

        #region Notifications
        protected override void registerNotifications()
        {
            // Subscriptions are removed again in unRegisterNotifications, so handlers only run
            // between those two calls.
            TradeService.OnTradeSaleNotificationRecieved += TradeSaleNotificationHandler;
            TradeService.OnTradeAutoPurchaseNotificationRecieved += TradeAutoPurchaseNotificationHandler;
            base.registerNotifications();
        }

        protected override void unRegisterNotifications()
        {
            TradeService.OnTradeSaleNotificationRecieved -= TradeSaleNotificationHandler;
            TradeService.OnTradeAutoPurchaseNotificationRecieved -= TradeAutoPurchaseNotificationHandler;
            base.unRegisterNotifications();
        }

        #endregion

        protected override void OnConfigLoad()
        {
            base.OnConfigLoad();
        }

        public override void OnDisable()
        {
            Instance = null;
            base.OnDisable();
        }

        public override void mainRequest()
        {
        }

        #region Handling UI Events

        /// <summary>
        /// Removes the lot from the model before the server confirms, so the view updates at once.
        /// On failure, onFaultAction reloads the whole market and restores the real state.
        /// </summary>
        public void OnCancelLotClick(SellingTradeLotInfo lot)
        {
            _model.CurrentMarket.sellingLots.Remove(lot);

            // The lot's type is not used here: each type's list is searched, and the lot is
            // removed from the first list that contains it.
            foreach (var type in _model.Config.lotConfigs.Keys)
            {
                if (!_model.CurrentMarket.sellingLotsMap.ContainsKey(type))
                    continue;

                if (_model.CurrentMarket.sellingLotsMap[type].Contains(lot))
                {
                    _model.CurrentMarket.sellingLotsMap[type].Remove(lot);
                    break;
                }
            }

            _model.CurrentMarketProperty.dataChanged();

            // onCancelLotSuccess later adds lot.quantity back to the current base's stock.
            var asyncToken = AppService.TradeService.TradeCancelMarketLot(_model.CurrentBase.id, lot.id, lot.type, lot.quantity);
            asyncToken.AddResponderWithCommand<TradeCancelMarketLotCommand>(onCancelLotSuccess, onFaultAction);
        }

        /// <summary>
        /// Same local-first removal as OnCancelLotClick, but for auto-purchase slots.
        /// onCancelAutoPurchaseLotSuccess refunds the returned credits.
        /// </summary>
        public void OnCancelAutoPurchaseLotClick(AutoTradeLotInfo slot)
        {
            _model.CurrentMarket.autoLots.Remove(slot);

            foreach (var type in _model.Config.lotConfigs.Keys)
            {
                if (!_model.CurrentMarket.autoLotsMap.ContainsKey(type))
                    continue;

                if (_model.CurrentMarket.autoLotsMap[type].Contains(slot))
                {
                    _model.CurrentMarket.autoLotsMap[type].Remove(slot);
                    break;
                }
            }

            _model.CurrentMarketProperty.dataChanged();

            var asyncToken = AppService.TradeService.TradeCancelAutoPurchaseSlot(_model.CurrentBase.id, slot.id);
            asyncToken.AddResponderWithCommand<TradeCancelAutoPurchaseSlotCommand>(onCancelAutoPurchaseLotSuccess, onFaultAction);
        }

        public void OnProcessPurchase(PurchasePopUpData lot)
        {
            // A zero quantity returns with no alert and no request.
            if (lot.currentQuantity == 0)
                return;

            // Checks the player's credits against the popup's totalPrice before sending.
            // onPurchaseSuccess deducts the charge locally.
            if (PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits) < lot.totalPrice)
            {
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughCredits);
                return;
            }

            var asyncToken = AppService.TradeService.TradeMakePurchase(lot.currentQuantity, lot.info.id, lot.info.username, lot.info.baseInfo.id, _model.CurrentBase.id, lot.info.type);
            asyncToken.AddResponderWithCommand<TradeMakePurchaseCommand>(onPurchaseSuccess, onFaultAction);

            // Shown after the request is sent. onPurchaseSuccess hides it.
            WaitingTimerPopup.Show();
        }


        public void OnSellClick(SalePopUpData data, Action<bool> onComplete)
        {
            // Every early exit calls onComplete(false), so the caller always gets a result, even
            // when no request is sent.
            if (data.currentQuantity == 0)
            {
                PopUpController.Instance.showAlertWithMessageKey("SHOP_EMPTY_SELLINNG_SLOT");
                if (onComplete != null)
                    onComplete(false);
                return;
            }

            // The base must hold the lot quantity plus the tax. For example, selling 100 with a
            // tax of 5 needs at least 105 in stock.
            if (model.CurrentBase.entityContainer.GetQuantityInEntityType(data.type) < data.currentQuantity + data.tax)
            {
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes
                   .NotEnoughtResourcesForPayTax);
                if (onComplete != null)
                    onComplete(false);
                return;
            }

            _onCreateSellingLotComplete = onComplete;
            // The quantity sent to the server is the value returned by PreSpoil, which is assigned
            // after the stock check above.
            data.currentQuantity = SpoilingController.PreSpoil(data.currentQuantity, data.type, data.baseInfo.id);
            var asyncToken = AppService.TradeService.TradeAddMarketLot(data.baseInfo.id, data.currentQuantity, data.currentPrice, data.type);
            asyncToken.AddResponderWithCommand<TradeAddMarketLotCommand>(onSellSuccess, onSellFaultAction);
        }

        /// <summary>
        /// Reports failure to the pending sell callback, then does the common fault handling: close
        /// the popup and reload the market.
        /// </summary>
        private void onSellFaultAction(ServiceException exception)
        {
            if (_onCreateSellingLotComplete != null)
            {
                _onCreateSellingLotComplete(false);
            }
            onFaultAction(exception);
        }

        public void OnMakeAutoPurchaseClick(AutoPurchasePopUpData data)
        {
            // Unlike OnProcessPurchase, a zero quantity here shows an alert. No waiting popup is
            // opened in that case.
            if (data.currentQuantity == 0)
            {
                PopUpController.Instance.showAlertWithMessageKey("CHOOSE_DESIRED_QUANTITY_MESSAGE");
                return;
            }
            var asyncToken = AppService.TradeService.TradeAddAutoPurchaseSlot(data.baseInfo.id, data.currentQuantity, data.currentPrice, data.type, data.packSize);
            asyncToken.AddResponderWithCommand<TradeAddAutoPurchaseSlotCommand>(onMakeAutoPurchaseSuccess, onFaultAction);
            WaitingTimerPopup.Show();
        }

        /// <summary>
        /// Switches the screen to another base. It rebuilds CurrentMarket, the slot counters and
        /// the product list for that base, then resets the UI to the all-resources view.
        /// </summary>
        public void selectBase(ExtendedBaseInfo baseInfo)
        {
            var baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseInfo.id);
            // A disabled starbase cannot be selected, so the UI selection goes back to the base
            // that is currently selected.
            if (!baseModel.Starbase.Switch.Enabled)
            {
                PopUpController.Instance.showAlertWithMessageKey("STARBASE_DISABLED");
                _uiController.SelectBase(_model.CurrentBase.BaseName);
                return;
            }

            MarketData marketCopy = model.getMarketByBase(baseInfo.id);

            // A market level of 0 in the cached data triggers a full reload. Setup still continues
            // with the cached copy, which onMarketLoaded updates later.
            if (marketCopy.MarketLevel == 0)
                GetMarket();

            // CurrentBase must be set before UpdateCurrentProducts, which reads
            // _model.CurrentBase.id.
            _model.CurrentBase = baseInfo;

            var market = baseModel.GetBuildingByType(EntityType.Market);
            // The level comes from the base's own Market building. It is 0 when the base has no
            // market.
            marketCopy.MarketLevel = market != null ? market.Level : 0;

            marketCopy.MarketCapacity = _model.getMarketCapacityBySelectedResource();
            _model.CurrentMarket = marketCopy;
            _model.InitialLotsLimitProperty.dataChanged();
            _model.AvailiableExtraLots = marketCopy.extraLots;

            if (_model.CurrentMarket != null)
            {
                _model.AutoSlotsCount = _model.CurrentMarket.autoLots.Count;
                _model.SellingSlotsCount = _model.CurrentMarket.sellingLots.Count;
                _model.LocalMarketLotsCount = _model.CurrentMarket.purchaseLotsLocal.Count;
                _model.GlobalMarketLotsCount = _model.CurrentMarket.purchaseLotsGlobal.Count;
            }

            _model.currentBaseSpriteName = AtlasManager.GetBaseIconPicName(baseInfo.Type);

            UpdateCurrentProducts();
            // Requires at least one lot config. With none, CurrentProducts is empty and indexing
            // it throws.
            _model.selectedResource = _model.CurrentProducts[0].type;

            _uiController.OnChooseAllResourcesClick();
        }

        /// <summary>
        /// Builds one product per lot-config key. The title uses the localization key
        /// "weapons_&lt;name&gt;_TITLE", and the amount is that entity's count on the current base.
        /// </summary>
        public void UpdateCurrentProducts()
        {
            var products = new List<TradeProductInfo>();

            foreach (var type in _model.Config.lotConfigs.Keys)
            {
                var title = AstroLordsLocalization.getValue(string.Format("weapons_{0}_TITLE", Entity.EntityTypeToName(type)));
                var icon = AtlasManager.GetEntityPicName(type, true);
                var productAmount = PlayerModel.CurrPlayer.GetBaseModel(_model.CurrentBase.id).EntitiesCountOnBase(type);
                products.Add(new TradeProductInfo(type, title, icon, productAmount));
            }

            _model.CurrentProducts = products;
        }

        /// <summary>
        /// With a single resource chosen, the flat lists are replaced by that type's lists from the
        /// maps, and types with no entry get a new empty list.
        /// </summary>
        public void UpdateLotLists()
        {
            if (_model.IsAllProductFilterEnabled)
            {
                _uiController.UpdateAllLotsLists();
            }
            else
            {
                var market = _model.CurrentMarket;
                market.purchaseLots = GetLotsListByEntity(market.purchaseLotsMap, _model.selectedResource);
                market.sellingLots = GetLotsListByEntity(market.sellingLotsMap, _model.selectedResource);
                market.autoLots = GetLotsListByEntity(market.autoLotsMap, _model.selectedResource);
                _model.CurrentMarketProperty.dataChanged();
            }
        }

        /// <summary>
        /// Moves the selected resource by offset positions and wraps only to an end, not modulo.
        /// With 4 products at index 3, +1 gives index 4, which is out of range, so the selection
        /// goes to index 0. With -1 from index 0 it goes to index 3.
        /// </summary>
        public EntityType NextResource(int offset)
        {
            foreach (var item in _model.CurrentProducts)
            {
                if (item.type == _model.selectedResource)
                {
                    int index = (_model.CurrentProducts.IndexOf(item) + offset * 1);
                    if (index >= 0 && index < _model.CurrentProducts.Count)
                    {
                        _model.selectedResource = _model.CurrentProducts[_model.CurrentProducts.IndexOf(item) + offset * 1].type;
                    }
                    else
                    {
                        if (offset < 0)
                        {
                            _model.selectedResource = _model.CurrentProducts[_model.CurrentProducts.Count - 1].type;
                        }
                        else
                        {
                            _model.selectedResource = _model.CurrentProducts[0].type;
                        }
                    }
                    return _model.selectedResource;
                }
            }

            // Reached only when the selected resource is not in CurrentProducts. selectedResource
            // is left unchanged in that case.
            return EntityType.Minerals;
        }

        #endregion

        #region Notification Handling

        /// <summary>
        /// Applies a sale of one of the player's lots. The lot is searched by id across the selling
        /// lots of every base's market. An unknown id reloads the whole market instead.
        /// </summary>
        private void TradeSaleNotificationHandler(TradeSaleNotification tradeNotification)
        {
            var lot = GetAllMarkets().SelectMany(m => m.sellingLotsMap.Values).SelectMany(l => l).FirstOrDefault(l => l.id == tradeNotification.lotId);
            if (lot == null)
            {
                GetMarket();
                return;
            }
            lot.quantity -= tradeNotification.Quantity;
            // The total is recomputed from the remaining quantity. For example, price 1.2 with 7
            // left gives 8.4, which rounds to 8.
            lot.totalPrice = Mathf.RoundToInt((float)lot.price * lot.quantity);
            lot.lastBuyerUsername = tradeNotification.lastBuyerUserName;
            _model.CurrentMarketProperty.dataChanged();
        }

        private void TradeAutoPurchaseNotificationHandler(AutoPurchaseNotificationData tradeNotification)
        {
            // An unknown slot id causes a full reload. A known slot only adds the bought quantity
            // and records the last buyer.
            var lot = GetAutoPurchaseSlotById(tradeNotification.slotId);
            if (lot == null)
            {
                GetMarket();
                return;
            }
            lot.purchasedQuantity += tradeNotification.Quantity;
            lot.lastBuyerUsername = tradeNotification.lastBuyerUserName;
            _model.CurrentMarketProperty.dataChanged();
        }

        #endregion

        #region Services Calls

        /// <summary>
        /// The tick is stored when the request is sent, not when it answers, so auto-refresh waits
        /// one interval from this call.
        /// </summary>
        public void GetMarket()
        {
            _lastUpdateClientTick = AppGlobalVariables.ClientTick;
            AppService.TradeService.TradeGetMarket().AddResponderWithCommand<TradeGetMarketCommand>(onMarketLoaded);
        }


        /// <summary>
        /// Returns the token so callers can add their own responders after
        /// onExtraSlotLimitIncreased.
        /// </summary>
        public AsyncToken IncreaseExtraLotLimit(int baseId)
        {
            return AppService.TradeService.TradeIncreaseExtraSlotsQuantity(baseId).AddResponderWithCommand<TradeIncreaseExtraLotsQuantityCommand>(onExtraSlotLimitIncreased);
        }


        public void IncreaseAutoPurchaseSlotLimit()
        {
            // Registers only a success responder, so a failure does not reach onFaultAction or
            // reload the market.
            AppService.TradeService.TradeIncreaseAutoPurchaseSlotLimit().AddResponder(new Responder(onAutoPurchaseSlotLimitIncreased));
        }
        #endregion

        #region ResponseHandling

        private void onMarketLoaded(TradeGetMarketCommand command)
        {
            // Hides the loading indicator that OnEnable showed.
            if (_loadMarketWaiting != null)
                _loadMarketWaiting.Hide();
            _model.ApplyDataToMarkets(command.data);
            UpdateMeliorsGUI();
        }

        /// <summary>
        /// Re-applies capacity, extra lots and lot lists after market data changes. It does nothing
        /// until a base has been selected.
        /// </summary>
        private void UpdateMeliorsGUI()
        {
            if (_model.CurrentMarket == null)
                return;
            _model.CurrentMarket.MarketCapacity = _model.getMarketCapacityBySelectedResource();
            _model.AvailiableExtraLots = _model.CurrentMarket.extraLots;
            _model.InitialLotsLimitProperty.dataChanged();
            _model.CurrentMarketProperty.dataChanged();
            UpdateLotLists();

            if (_model.CurrentMarket != null)
            {
                // These counts are taken after UpdateLotLists. With a single-resource filter
                // active, they count only that resource's lots.
                _model.AutoSlotsCount = _model.CurrentMarket.autoLots.Count;
                _model.SellingSlotsCount = _model.CurrentMarket.sellingLots.Count;
                _model.LocalMarketLotsCount = _model.CurrentMarket.purchaseLotsLocal.Count;
                _model.GlobalMarketLotsCount = _model.CurrentMarket.purchaseLotsGlobal.Count;
            }
        }

        private void onPurchaseSuccess(TradeMakePurchaseCommand command)
        {
            WaitingTimerPopup.Hide();
            PopUpController.Instance.closePopup();

            // Looks up the lot in the purchase map of the selected market under the bought type.
            // That type must be a key in the map.
            MarketData market = _model.getMarketByBase(_model.CurrentMarket.baseId);

            var tPLI = market.purchaseLotsMap[command.type];

            for (int i = tPLI.Count - 1; i >= 0; i--)
            {
                if (tPLI[i].id != command.lotId) continue;
                // Credits are charged from the local unit price. For example, buying 4 at price
                // 1.5 costs Math.Round(6.0), which is 6.
                PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Credits, (int)Math.Round(command.quantity * tPLI[i].price));
                PlayerModel.CurrPlayer.AddToEntitiesCount(command.type, (int)command.quantity, command.playerBaseId);
                // A purchase of the whole lot removes it. A partial purchase lowers its quantity
                // and total price. Only the first matching id is handled.
                if (tPLI[i].quantity == command.quantity)
                {
                    tPLI.RemoveAt(i);
                    break;
                }
                tPLI[i].quantity -= command.quantity;
                tPLI[i].totalPrice -= Mathf.RoundToInt((float)tPLI[i].price * command.quantity);
                break;
            }

            UpdateMeliorsGUI();
        }

        #endregion

        #region static methods



        /// <summary>
        /// Each static getter starts from a MarketConfig value, applies the player's buffs under
        /// its key with base (and category or type) predicates, reads the value and destroys the
        /// buffable. So every call works out a fresh value and keeps nothing.
        /// </summary>
        public static int GetCapacity(long playerId, long baseId, EntityCategory soldCategory)
        {
            var initialCapacity = ConfigController.Instance.getConfig<MarketConfig>().initialMarketCapacity;
            var capacity = new BuffableInt(initialCapacity, "MARKET/CAPACITY", playerId, new PredicatesCollection().AddBaseId((int)baseId).AddCategory(soldCategory));
            int result = capacity.Value;
            capacity.Destroy();
            return result;
        }

        public static int GetLotCapacity(long playerId, long baseId, EntityCategory soldCategory)
        {
            var initialCapacity = ConfigController.Instance.getConfig<MarketConfig>().initialLotCapacity;
            var capacity = new BuffableInt(initialCapacity, "MARKET/LOT/CAPACITY", playerId, new PredicatesCollection().AddBaseId((int)baseId).AddCategory(soldCategory));
            int result = capacity.Value;
            capacity.Destroy();
            return result;
        }

        /// <summary>
        /// lotConfigs is indexed directly, so soldEntity must have a lot config.
        /// </summary>
        public static int GetMinPrice(long playerId, long baseId, EntityType soldEntity)
        {
            var initialPrice = ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[soldEntity].minPrice;
            var buffableMinPrice = new BuffableInt(initialPrice, "MARKET/MIN_PRICE", playerId, new PredicatesCollection().AddBaseId((int)baseId).AddEntityType(soldEntity));
            int result = buffableMinPrice.Value;
            buffableMinPrice.Destroy();
            return result;
        }

        public static int GetMaxPrice(long playerId, long baseId, EntityType soldEntity)
        {
            var initialPrice = ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[soldEntity].maxPrice;
            var buffableMaxPrice = new BuffableInt(initialPrice, "MARKET/MAX_PRICE", playerId, new PredicatesCollection().AddBaseId((int)baseId).AddEntityType(soldEntity));
            int result = buffableMaxPrice.Value;
            buffableMaxPrice.Destroy();
            return result;
        }

        public static int GetLotsLimit(long playerId, long baseId)
        {
            var initialLimit = ConfigController.Instance.getConfig<MarketConfig>().initialLotsLimit;
            var buffableLimit = new BuffableInt(initialLimit, "MARKET/LOTS_LIMIT", playerId, new PredicatesCollection().AddBaseId((int)baseId));
            int result = buffableLimit.Value;
            buffableLimit.Destroy();
            return result;
        }

        public static float GetTax(long playerId, long baseId)
        {
            var initialTax = ConfigController.Instance.getConfig<MarketConfig>().tax;
            var buffableTax = new BuffableFloat(initialTax, "MARKET/TAX", playerId, new PredicatesCollection().AddBaseId((int)baseId));
            float result = buffableTax.Value;
            buffableTax.Destroy();
            return result;
        }

        #endregion

        /// <summary>
        /// Adds the confirmed lot to the current market and deducts the sold goods plus tax from
        /// the selling base.
        /// </summary>
        private void onSellSuccess(TradeAddMarketLotCommand command)
        {
            PopUpController.Instance.closePopup();

            // Types without a lot config count as a pack size of 1. For example, price 50 with
            // pack size 10 gives a unit price of 5.0.
            int packSize = 1;
            if (ConfigController.Instance.getConfig<MarketConfig>().lotConfigs.ContainsKey(command.type))
            {
                packSize = ConfigController.Instance.getConfig<MarketConfig>().lotConfigs[command.type].packSize;
            }
            double priceForUnit = command.price / (double)packSize;

            _model.AddElementToMap<SellingTradeLotInfo>(_model.CurrentMarket.sellingLotsMap, new SellingTradeLotInfo(command.lotId, priceForUnit, command.quantity, command.type, string.Empty), command.type);
            var taxConfig = ConfigController.Instance.getConfig<MarketConfig>().tax;
            var soldCategory = Entity.EntityTypeToCategory(command.type);
            var soldCategoryName = Entity.EntityCategoryToName(soldCategory);
            var buffableTax = new BuffableFloat(taxConfig, "MARKET/TAX", BaseView2.ShownPlayer.Id,
                new PredicatesCollection().AddBaseId(_model.CurrentBase.id));
            var playerBaseId = command.baseId;
            var countOnBase = PlayerModel.CurrPlayer.GetBaseModel(playerBaseId).EntitiesCountOnBase(command.type);
            // The new stock is the count minus quantity minus the tax rounded up. For example, 200
            // on base, selling 100 at tax 0.05, leaves 200 - 100 - 5 = 95.
            PlayerModel.CurrPlayer.ChangeEntitiesCount(command.type, countOnBase - command.quantity - Mathf.CeilToInt(command.quantity * buffableTax.Value), playerBaseId);
            buffableTax.Destroy();
            // When selling slots already reach the initial limit, the new lot uses one extra lot.
            // The displayed counter changes only if the sell was made from the current base.
            if (_model.SellingSlotsCount >= _model.InitialLotsLimit)
            {
                MarketData mdh = _model.getMarketByBase(command.baseId);
                mdh.extraLots--;
                if (_model.CurrentBase.id == command.baseId)
                {
                    _model.AvailiableExtraLots--;
                }
            }
            _model.SellingSlotsCount++;
            UpdateLotLists();
            // The completion callback runs after the lot lists are rebuilt, so the caller sees the
            // new lot.
            if (_onCreateSellingLotComplete != null)
            {
                _onCreateSellingLotComplete(true);
            }
            UpdateCurrentProducts();
        }

        private void onCancelLotSuccess(TradeCancelMarketLotCommand command)
        {
            // The cancelled quantity is returned to the currently selected base.
            PlayerModel.CurrPlayer.AddToEntitiesCount(command.type, (int)command.quantity, _model.CurrentBase.id);

            _model.SellingSlotsCount--;
            UpdateCurrentProducts();
        }

        private void onCancelAutoPurchaseLotSuccess(TradeCancelAutoPurchaseSlotCommand command)
        {
            PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Credits, command.returnedCreditsQuantity);

            _model.AutoSlotsCount--;
        }

        private void onMakeAutoPurchaseSuccess(TradeAddAutoPurchaseSlotCommand command)
        {
            WaitingTimerPopup.Hide();
            PopUpController.Instance.closePopup();
            // The charge is rounded down. For example, quantity 30 at price 7 with pack size 10
            // gives floor(21.0), which is 21.
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Credits, Mathf.FloorToInt((float)command.quantity * (float)command.price / command.packSize));

            // When the server filled the whole order at once, no slot is kept, so nothing is added
            // to the lists.
            if (command.purchasedQuantity == command.quantity)
                return;

            _model.AddElementToMap<AutoTradeLotInfo>(_model.CurrentMarket.autoLotsMap, new AutoTradeLotInfo(command.slotId, command.pricePerUnit, command.quantity, command.type, 0, string.Empty), command.type);
            _model.AutoSlotsCount++;
            UpdateLotLists();
        }

        /// <summary>
        /// Adds one extra lot to the market of the base named in the response, and raises the
        /// displayed counter only if that base is selected.
        /// </summary>
        private void onExtraSlotLimitIncreased(TradeIncreaseExtraLotsQuantityCommand command)
        {
            var market = _model.getMarketByBase(command.baseId);

            market.extraLots++;
            if (_model.CurrentBase.id == command.baseId)
            {
                _model.AvailiableExtraLots++;
            }
            var amountOfDeut = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
            // Deuterium is charged by setting the shown base's count to the player-wide total
            // minus the configured price.
            AppUtils.changeEntitiesCountOnBase(BaseView2.ShownBaseId, EntityType.Deuterium, amountOfDeut - _model.Config.increasingExtraLotsQuantityPriceInDeuterium);
        }

        private void onAutoPurchaseSlotLimitIncreased(Response response)
        {
            _model.AutoSlotsLimit++;

            var amountOfDeut = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
            // Uses the same way of charging deuterium as onExtraSlotLimitIncreased, with the
            // auto-purchase slot price.
            AppUtils.changeEntitiesCountOnBase(BaseView2.ShownBaseId, EntityType.Deuterium, amountOfDeut - _model.Config.increasingAutoPurchaseSlotLimitPriceInDeuterium);
        }

        /// <summary>
        /// Shared failure path: close any popup and reload everything, which also undoes the
        /// local-first removals made by the cancel handlers.
        /// </summary>
        private void onFaultAction(ServiceException exception)
        {
            PopUpController.Instance.closePopup();
            GetMarket();
        }

        /// <summary>
        /// Gathers purchase lots from every base's market into one list and returns the first lot
        /// with the id, or null.
        /// </summary>
        private PurchaseTradeLotInfo GetPurchaseLotById(int id)
        {
            var markets = GetAllMarkets();
            if (markets.Count == 0)
                return null;

            List<PurchaseTradeLotInfo> allLots = new List<PurchaseTradeLotInfo>();
            foreach (var market in markets)
            {
                if (market.purchaseLotsMap.Count == 0)
                    continue;
                foreach (var type in market.purchaseLotsMap.Keys)
                {
                    if (market.purchaseLotsMap[type].Count == 0)
                        continue;
                    allLots.AddRange(market.purchaseLotsMap[type]);
                }
            }

            foreach (var lot in allLots)
            {
                if (lot.id == id)
                    return lot;
            }
            return null;
        }

        private AutoTradeLotInfo GetAutoPurchaseSlotById(int id)
        {
            var markets = GetAllMarkets();
            if (markets.Count == 0)
                return null;

            List<AutoTradeLotInfo> allLots = new List<AutoTradeLotInfo>();
            foreach (var market in markets)
            {
                if (market.autoLotsMap.Count == 0)
                    continue;
                foreach (var type in market.autoLotsMap.Keys)
                {
                    if (market.autoLotsMap[type].Count == 0)
                        continue;
                    allLots.AddRange(market.autoLotsMap[type]);
                }
            }

            foreach (var lot in allLots)
            {
                if (lot.id == id)
                    return lot;
            }
            return null;
        }

        /// <summary>
        /// Gives one market per player base, in PlayerBases order, using getMarketByBase.
        /// </summary>
        private List<MarketData> GetAllMarkets()
        {
            var markets = new List<MarketData>();
            foreach (var item in _model.PlayerBases)
            {
                markets.Add(_model.getMarketByBase(item.id));
            }

            if (markets.Count == 0)
            {
                return new List<MarketData>();
            }
            return markets;
        }

        /// <summary>
        /// Returns the list stored in the map itself, not a copy. After UpdateLotLists, the flat
        /// lists and the map entries are the same list objects.
        /// </summary>
        public List<T> GetLotsListByEntity<T>(Dictionary<EntityType, List<T>> outMap, EntityType type)
        {
            if (!(outMap.ContainsKey(type)))
                return new List<T>();
            return outMap[type];
        }

        #region Auto-Update
        /// <summary>
        /// Unity calls this once per frame while the component is enabled.
        /// </summary>
        private void Update()
        {
            UpdateAutoRefresh();

        }

        private void UpdateAutoRefresh()
        {
            // Reloads once more than MarketUpdateInterval ticks have passed since the last
            // GetMarket. That call resets the timer.
            if (_lastUpdateClientTick + ConfigGeneralVisualization.Instance.MarketUpdateInterval < AppGlobalVariables.ClientTick)
            {
                GetMarket();
            }
        }
        #endregion

        #region Global Market

        public void OnUpdateGlobalMarketPressed()
        {
            // Checks deuterium before asking for confirmation. The charge is deducted locally only
            // after the server answers without an error.
            if (PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) < MarketConfig.Instance.GlobalMarketUpdatePrice)
            {
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
            }
            else
            {
                SpendingConfirmationPopup.Show(OnUpdateGlobalMarketConfirmed, AstroLordsLocalization.getValue("MARKET_UPDATE_QUESTION"), MarketConfig.Instance.GlobalMarketUpdatePrice, CurrencyType.DEUTERIUM);
            }
        }

        private void OnUpdateGlobalMarketConfirmed(bool confirmed)
        {
            if (!confirmed)
                return;
            // Requests new global-market stock for the current base, with OnMarketUpdated as the
            // final callback.
            SendUpdateGlobalMarketAssortment(_model.CurrentBase.id, OnMarketUpdated);
        }

        private void OnMarketUpdated(CommandData responseData, CommandData requestData)
        {
            // Shows the error code as an alert when there is one, and otherwise confirms that the
            // assortment was updated.
            if (NetworkCommandsProcessor.GetError(responseData) != AppGlobalConstants.ErrorCodes.None)
            {
                PopUpController.Instance.showAlertWithMessageKey(NetworkCommandsProcessor.GetError(responseData));
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey("SHOP_ASSORTMENT_UPDATED");
            }
        }

        /// <summary>
        /// Static, so it can be called without an instance. Its success path calls
        /// Instance.GetMarket, so it relies on the trade screen being active when the response
        /// arrives.
        /// </summary>
        public static void SendUpdateGlobalMarketAssortment(long baseId, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
        {
            var requestData = new CommandData(ServerCommand.MarketGlobalLotsUpdate);
            requestData.SetLong("baseId", baseId);

            NetworkCommandsProcessor.SendToServer(requestData, (responseData, data) =>
            {
                // When an error is shown, the method stops there: no deuterium is deducted and
                // onResponse is not called.
                if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                    return;
                PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, MarketConfig.Instance.GlobalMarketUpdatePrice);
                TradeController.Instance.GetMarket();
                if (onResponse != null)
                {
                    onResponse(responseData, data);
                }
            });
        }
        #endregion

        #region buttons
        public void OnClosePressed()
        {
            // Closes the popup through PopUpController instead of disabling this component
            // directly.
            PopUpController.Instance.closePopup();
        }
        #endregion
    }
}
