/*
 * Runs the shop popup. Show builds the singleton instance, registers it as an observer of the shop
 * model, the player and the shown base, and opens the storage panel beside it. Change
 * notifications only set a dirty flag, and Update rebuilds the tabs, discount label, asteroid list
 * and shop lots at most once per frame while ShopModel2.Instance exists. The tab chooses which
 * shop lists appear and the default currency, the asteroid combobox chooses the base that storage
 * and observation follow, and drags or clicks open buy, sell or info popups. OnPopupClosed removes
 * the three observer registrations.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.UI;
using UnityEngine;

namespace AstroLords.Shop
{
	public class ShopView2 : PopupNoParameters, IObserver
	{
		/// <summary>
		/// Drop targets for dragging between shop and storage; DragNDropEnabled is true only when
		/// both are assigned.
		/// </summary>
		[SerializeField]
		private DragDropContainer _shopDraggingTarget;
		[SerializeField]
		private DragDropContainer _storageDraggingTarget;
		
		/// <summary>
		/// Section views built by AddShopCategorySeparator; they are destroyed and rebuilt on every
		/// tab content update.
		/// </summary>
		private List<ShopSeparatorView> _shopSections = new List<ShopSeparatorView>();
		/// <summary>
		/// Pooled slot views reused by AddShopLots: one pool for countable lots (basic and unique
		/// tabs), one for the improve tab.
		/// </summary>
		private List<ShopSlotView> _shopItemViewsCountable = new List<ShopSlotView>();
		private List<ShopSlotView> _shopItemViewsIdentifyable = new List<ShopSlotView>();
		
		/// <summary>
		/// Resource types whose changes trigger a rebuild, in addition to None, non-resource
		/// notifications and Shell-category types; shared by all instances.
		/// </summary>
		private static List<EntityType> _observedResources = new List<EntityType>()
		{
			EntityType.CreditsDiscount,
			EntityType.DeuteriumDiscount,
			EntityType.TritiumDiscount
		};
		
		private bool DragNDropEnabled
		{
			get
			{
				return _shopDraggingTarget != null && _storageDraggingTarget != null;
			}
		}
		
		/// <summary>
		/// Static callback given to the storage panel. It refreshes both views after any drop, and
		/// only a drop onto the shop target goes on to the sell popup.
		/// </summary>
		private static void OnStorageItemDropped(DragDropContainer target, ShopLot lot)
		{
			Instance.UpdateAfterDragging();
			if (target != Instance._shopDraggingTarget)
			{
				return;
			}
			ShowSellPopup(lot);
		}
		
		private static void OnStorageItemPressed(ShopLot lot)
		{
			ShowSellPopup(lot);
		}
		
		/// <summary>
		/// Lot types the shop can't buy back get an info popup instead of a sell dialog.
		/// </summary>
		private static void ShowSellPopup(ShopLot lot)
		{
			if (!ShopController2.CanBeSoldInShop(lot.Type))
			{
				ShopItemInfoPopup.ShowInfoPopup(lot);
			}
			else
			{
				ShopSellLotPopup.Show(lot);
			}
		}
		
		/// <summary>
		/// Mirror of the storage drop: a shop lot dropped onto the storage target opens the buy
		/// popup, and drops elsewhere only refresh.
		/// </summary>
		private void OnShopItemDropped(DragDropContainer target, ShopLot lot)
		{
			Instance.UpdateAfterDragging();
			if (target != Instance._storageDraggingTarget)
			{
				return;
			}
			ShopBuyLotPopup.Show(lot);
		}
		
		private void OnShopItemClicked(ShopLot lot)
		{
			ShopBuyLotPopup.Show(lot);
		}
		
		private bool _changesExist;
		
		/// <summary>
		/// Observer entry point. It never rebuilds directly; it only sets _changesExist for Update.
		/// A null notification, one that isn't a OneResourceObservable, or one with type None
		/// always marks changes. A resource notification marks them only for the three discount
		/// types or a Shell-category type; other resource types are ignored.
		/// </summary>
		public void UpdateData(IObservable data)
		{
			OneResourceObservable resourceObservable = data as OneResourceObservable;
			if (resourceObservable == null || resourceObservable.Type == EntityType.None)
			{
				_changesExist = true;
				return;
			}
			if (_observedResources.Contains(resourceObservable.Type) || Entity.EntityTypeToCategory(resourceObservable.Type) == EntityCategory.Shell)
			{
				_changesExist = true;
			}
		}
		
		/// <summary>
		/// Coalesces notifications, so several UpdateData calls in one frame cause a single
		/// UpdateAll. While ShopModel2.Instance is null the flag stays set and the rebuild waits
		/// for a later frame. The currency combobox is initialised lazily on the first rebuild.
		/// </summary>
		private void Update()
		{
			if (_changesExist && ShopModel2.Instance != null)
			{
				_changesExist = false;
				if (!_currencySelection.Inited)
				{
					InitCurrencySelection();
				}
				UpdateAll();
			}
		}
		
		/// <summary>
		/// Set by Show; the static callbacks and OnHide reach the open shop through it.
		/// </summary>
		private static ShopView2 _instance;
		public static ShopView2 Instance
		{
			get
			{
				return _instance;
			}
		}
		
		[SerializeField]
		private GameObject _basicTabActiveParent;
		[SerializeField]
		private GameObject _uniqueTabActiveParent;
		[SerializeField]
		private GameObject _improvesTabActiveParent;
		[SerializeField]
		private UILabel _storageTitleLabel;
		[SerializeField]
		private UILabel _inventoryTitleLabel;
		
		/// <summary>
		/// Tab currently shown. It selects the shop lists, the default currency, the asteroid
		/// combobox visibility and the assortment refresh price.
		/// </summary>
		private ProductCategory _shownCategory;
		
		/// <summary>
		/// Opens the basic tab for the base currently shown by BaseView2.
		/// </summary>
		public static void Show()
		{
			Show(ProductCategory.BASIC);
		}
		
		public static void Show(ProductCategory shownTab)
		{
			Show(shownTab, BaseView2.ShownBaseId);
		}
		
		/// <summary>
		/// The order matters. The first rebuild runs synchronously through Update before any
		/// observer is attached, and then the currency is aligned with the tab.
		/// InitWithModelInstance uses ShopModel2.Instance without a null check, so the model must
		/// exist at this point. Next the storage receives the drop and press callbacks, the lot
		/// list scrolls back to the start, ShopController2 is asked for an update, and the view
		/// starts on the shop side of the toggle.
		/// </summary>
		public static void Show(ProductCategory shownTab, long baseId)
		{
			_instance = PopUpController.Instance.showPopUp("Shop/ShopView").GetComponent<ShopView2>();
			_instance.transform.localScale = Vector3.one;
			_instance.ShownAsteroidId = baseId;
			_instance._shownCategory = shownTab;
			_instance._changesExist = true;
			_instance.Update();
			_instance.UpdateCurrencySelectionAfterTabChanged();
			PlayerModel.CurrPlayer.GetBaseModel(_instance.ShownAsteroidId).AddResourceObserver(_instance);
			PlayerModel.CurrPlayer.AddResourceObserver(_instance);
			InitWithModelInstance();
			_instance._storage.Show(null, null, true, false, WeaponCategory.NONE, _instance._shownCategory, _instance.ShownAsteroidId, PlayerModel.CurrPlayer.Id, null, _instance.DragNDropEnabled, false, new Action<DragDropContainer, ShopLot>(OnStorageItemDropped), true, new Action<ShopLot>(OnStorageItemPressed), true);
			_instance._shopPanel.ResetPosition();
			ShopController2.Instance.SendUpdateRequest(null);
			_instance.ShowDiscountsAlertIfNeeded();
			_instance._storageOrShopShown = false;
			_instance.UpdateShopStorageToggle();
		}
		
		private static void InitWithModelInstance()
		{
			ShopModel2.Instance.AddObserver(_instance);
		}
		
		public static void Hide()
		{
			PopUpController.Instance.closePopup();
		}
		
		/// <summary>
		/// Removes the observers from the base currently shown (ShownAsteroidId may have changed
		/// since Show), from the player and from the shop model. Returns early when no shop was
		/// ever shown.
		/// </summary>
		private static void OnHide()
		{
			if (_instance == null)
			{
				return;
			}
			if (_instance._storage != null)
			{
				_instance._storage.Hide();
			}
			PlayerModel.CurrPlayer.GetBaseModel(_instance.ShownAsteroidId).RemoveResourceObserver(_instance);
			PlayerModel.CurrPlayer.RemoveResourceObserver(_instance);
			ShopModel2.Instance.RemoveObserver(_instance);
		}
		
		public void OnClosePressed()
		{
			Hide();
		}
		
		public override void OnDisable()
		{
			base.OnDisable();
		}
		
		public void OnPopupClosed()
		{
			OnHide();
		}
		
		/// <summary>
		/// The prefab templates are hidden on enable so that only their instantiated copies appear.
		/// </summary>
		public override void OnEnable()
		{
			base.OnEnable();
			_countableItemViewPrefab.gameObject.SetActive(false);
			_identifiableViewPrefab.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Tab highlights, titles and discount state are refreshed before the tab contents. The
		/// improve tab swaps the storage title for the inventory title.
		/// </summary>
		private void UpdateAll()
		{
			_basicTabActiveParent.SetActive(_shownCategory == ProductCategory.BASIC);
			_uniqueTabActiveParent.SetActive(_shownCategory == ProductCategory.UNIQUE);
			_improvesTabActiveParent.SetActive(_shownCategory == ProductCategory.IMPROVE);
			
			if (_storageTitleLabel != null)
			{
				_storageTitleLabel.gameObject.SetActive(!(_shownCategory == ProductCategory.IMPROVE));
			}
			if (_inventoryTitleLabel != null)
			{
				_inventoryTitleLabel.gameObject.SetActive(_shownCategory == ProductCategory.IMPROVE);
			}
			UpdateAvailableDiscount();
			UpdateAsteroidSelectionCombobox();
			UpdateTabContents();
		}
		
		public void OnBasicTabPressed()
		{
			OnTabButtonPressed(ProductCategory.BASIC);
		}
		
		public void OnUniqueTabPressed()
		{
			OnTabButtonPressed(ProductCategory.UNIQUE);
		}
		
		public void OnImprovesTabPressed()
		{
			OnTabButtonPressed(ProductCategory.IMPROVE);
		}
		
		/// <summary>
		/// Pressing the current tab again is ignored once tabs are initialised; _tabsInited lets
		/// the very first press through even when it matches the tab set by Show. A real switch
		/// resets the currency, rebuilds, passes the new tab to the storage and scrolls the list
		/// back.
		/// </summary>
		public void OnTabButtonPressed(ProductCategory newShownCategory)
		{
			if (newShownCategory == _shownCategory && _tabsInited)
			{
				return;
			}
			_tabsInited = true;
			_shownCategory = newShownCategory;
			UpdateCurrencySelectionAfterTabChanged();
			UpdateAll();
			_storage.UpdateTab(_shownCategory);
			_shopPanel.ResetPosition();
		}
		
		private void UpdateTabContents()
		{
			UpdateShopTabContents();
			UpdateUpdateAssortmentPrice();
		}
		
		/// <summary>
		/// Old sections are destroyed immediately, so they are gone before the new ones are placed.
		/// </summary>
		private void UpdateShopTabContents()
		{
			foreach (ShopSeparatorView item in _shopSections)
			{
				UnityEngine.Object.DestroyImmediate(item.gameObject);
			}
			_shopSections.Clear();
			switch (_shownCategory)
			{
			case ProductCategory.BASIC:
				AddBasicShopItems();
				break;
			case ProductCategory.UNIQUE:
				AddUniqueShopItems();
				break;
			case ProductCategory.IMPROVE:
				AddImproveShopItems();
				break;
			}
			// Sections are added dynamic list first, then permanent, and handed to
			// PlaceItemsVertically in reverse of that order.
			List<Transform> objectsToPlace = new List<Transform>();
			for (int num = _shopSections.Count - 1; num >= 0; num--)
			{
				ShopSeparatorView shopSeparatorView = _shopSections[num];
				objectsToPlace.Add(shopSeparatorView.transform);
			}
			StorageView.PlaceItemsVertically(objectsToPlace);
		}
		
		/// <summary>
		/// Each tab adds separators for its dynamic and permanent lists and also calls AddShopLots;
		/// whether _shopItemsTable is assigned decides which of the two builds anything.
		/// </summary>
		private void AddBasicShopItems() {
			AddShopCategorySeparator(ShopModel2.Instance.basicsDynamic, "SHOP_AMMO_PRODUCTS");
			AddShopCategorySeparator(ShopModel2.Instance.basicsPermanent, "SHOP_RESOURCE_PRODUCTS");
			AddShopLots(ShopModel2.Instance.basicsPermanent, ShopModel2.Instance.basicsDynamic, true);
		}
		
		private void AddUniqueShopItems() {
			AddShopCategorySeparator(ShopModel2.Instance.uniqueDynamic, "SHOP_UNIQUE_AMMO_PRODUCTS");
			AddShopCategorySeparator(ShopModel2.Instance.uniquePermanent, "SHOP_UNIQUE_RESOURCE_PRODUCTS");
			AddShopLots(ShopModel2.Instance.uniquePermanent, ShopModel2.Instance.uniqueDynamic, true);
		}
		
		private void AddImproveShopItems()
		{
			AddShopCategorySeparator(ShopModel2.Instance.improvesDynamic, "SHOP_IMPROVEMENTS_PRODUCTS");
			AddShopCategorySeparator(ShopModel2.Instance.improvesPermanent, "SHOP_BOOSTERS_PRODUCTS");
			AddShopLots(ShopModel2.Instance.improvesPermanent, ShopModel2.Instance.improvesDynamic, false);
		}
		
		/// <summary>
		/// Used only when no _shopItemsTable is assigned, and an empty list produces no section.
		/// Each lot gets a freshly instantiated slot, countable or identifiable prefab by lot
		/// class, wired to the buy callbacks and priced in the selected currency.
		/// </summary>
		private void AddShopCategorySeparator(List<ShopLot> lots, string sectorTitleKey)
		{
			if (_shopItemsTable != null)
			{
				return;
			}
			
			if (lots.Count == 0)
			{
				return;
			}
			ShopSeparatorView shopSeparatorView = ClassUtils.Instantiate(_separatorPrefab, true) as ShopSeparatorView;
			shopSeparatorView.transform.parent = ((_shopItemsTable == null) ? _shopPanel.transform : _shopItemsTable.transform);
			shopSeparatorView.transform.localScale = Vector3.one;
			
			List<StorageSlotView> slots = new List<StorageSlotView>();
			foreach (ShopLot lot in lots)
			{
				ShopSlotView item;
				if (lot is ShopCountableLot)
				{
					item = ClassUtils.Instantiate(_countableItemViewPrefab, true) as ShopSlotView;
				}
				else
				{
					item = ClassUtils.Instantiate(_identifiableViewPrefab, true) as ShopSlotView;
				}
				item.transform.localScale = Vector3.one;
				item.transform.parent = shopSeparatorView.transform;
				item.Init(lot, DragNDropEnabled, new Action<DragDropContainer, ShopLot>(OnShopItemDropped), new Action<ShopLot>(OnShopItemClicked));
				item.ShowSellingInShop(_currencySelection.SelectedCurrency);
				slots.Add(item);
			}
			shopSeparatorView.Init(sectorTitleKey, slots);
			_shopSections.Add(shopSeparatorView);
		}
		
		[SerializeField]
		private UITable _shopItemsTable;
		[SerializeField]
		private ShopSeparatorView _separatorPrefab;
		[SerializeField]
		private ShopSlotView _countableItemViewPrefab;
		[SerializeField]
		private ShopSlotView _identifiableViewPrefab;
		
		/// <summary>
		/// Table layout path, used only when _shopItemsTable is assigned. Basic and unique tabs
		/// pass countables true and the improve tab passes false. The pool of the other kind is
		/// asked for zero views, and the chosen pool is sized to the combined lot count. Permanent
		/// lots fill the first slots and dynamic ones follow: with 3 permanent and 2 dynamic lots,
		/// views 0 to 2 show permanent lots and views 3 and 4 dynamic lots.
		/// </summary>
		private void AddShopLots(List<ShopLot> permanentLots, List<ShopLot> dynamicLots, bool countables)
		{
			
			if (_shopItemsTable == null)
			{
				return;
			}
			ShopSlotView prefab;
			List<ShopSlotView> views;
			if (countables)
			{
				prefab = _countableItemViewPrefab;
				views = _shopItemViewsCountable;
				AppUtils.AdjustViewsCount<ShopSlotView>(_shopItemViewsIdentifyable, _shopItemsTable.gameObject, _countableItemViewPrefab, 0, true, 0);
			}
			else
			{
				prefab = _identifiableViewPrefab;
				views = _shopItemViewsIdentifyable;
				AppUtils.AdjustViewsCount<ShopSlotView>(_shopItemViewsCountable, _shopItemsTable.gameObject, _identifiableViewPrefab, 0, true, 0);
			}
			AppUtils.AdjustViewsCount<ShopSlotView>(views, _shopItemsTable.gameObject, prefab, permanentLots.Count + dynamicLots.Count, true, 0);
			
			for (int num = 0; num < permanentLots.Count; num++)
			{
				views[num].Init(permanentLots[num], DragNDropEnabled, new Action<DragDropContainer, ShopLot>(OnShopItemDropped), new Action<ShopLot>(OnShopItemClicked));
			}
			for (int num2 = 0; num2 < dynamicLots.Count; num2++)
			{
				views[permanentLots.Count + num2].Init(dynamicLots[num2], DragNDropEnabled, new Action<DragDropContainer, ShopLot>(OnShopItemDropped), new Action<ShopLot>(OnShopItemClicked));
			}
			
			for (int num3 = 0; num3 < views.Count; num3++) {
				views[num3].ShowSellingInShop(_currencySelection.SelectedCurrency);
			}
			
			MonoBehaviourInstance.RepositionAfterSmallDelay(_shopItemsTable);
		}
		
		private void UpdateCurrencyInShopTabContents()
		{
		}
		
		[SerializeField]
		private UILabel _availableDiscountLabel;
		[SerializeField]
		private UISprite _availableDiscountPic;
		[SerializeField]
		private CurrencySelectionCombobox _currencySelection;
		
		/// <summary>
		/// Shows how many discount entities the player holds for the selected currency; for
		/// example, with tritium selected it shows the TritiumDiscount count.
		/// </summary>
		private void UpdateAvailableDiscount()
		{
			EntityType discountTypeByCurrency = GetDiscountTypeByCurrency(_currencySelection.SelectedCurrency);
			_availableDiscountLabel.text = PlayerModel.CurrPlayer.EntitiesCount(discountTypeByCurrency).ToString();
			if (_availableDiscountPic != null)
			{
				_availableDiscountPic.spriteName = AtlasManager.GetCurrencyPicName(_currencySelection.SelectedCurrency, false);
				_availableDiscountPic.MakePixelPerfect();
			}
		}
		
		/// <summary>
		/// Any currency other than deuterium or tritium falls back to the credits discount.
		/// </summary>
		public static EntityType GetDiscountTypeByCurrency(CurrencyType currency)
		{
			switch (currency)
			{
				default:
					return EntityType.CreditsDiscount;
				case CurrencyType.DEUTERIUM:
					return EntityType.DeuteriumDiscount;
				case CurrencyType.TRITIUM:
					return EntityType.TritiumDiscount;
			}
		}
		
		private void InitCurrencySelection()
		{
			_currencySelection.Init(GetDefaultCurrencyByTab(_shownCategory), null);
			UpdateAvailableDiscount();
		}
		
		/// <summary>
		/// Resets only when the tab's default differs or the combobox isn't initialised, so every
		/// tab switch returns to that tab's default currency. It writes the combobox directly
		/// rather than SelectedCurrency, so it doesn't rebuild; callers rebuild afterwards.
		/// </summary>
		private void UpdateCurrencySelectionAfterTabChanged()
		{
			CurrencyType defaultCurrencyByTab = GetDefaultCurrencyByTab(_shownCategory);
			
			if (defaultCurrencyByTab != _currencySelection.SelectedCurrency || !_currencySelection.Inited)
			{
				_currencySelection.SelectedCurrency = defaultCurrencyByTab;
				UpdateAvailableDiscount();
			}
		}
		
		/// <summary>
		/// The basic tab defaults to credits; every other tab defaults to deuterium.
		/// </summary>
		private static CurrencyType GetDefaultCurrencyByTab(ProductCategory category)
		{
			if (category == ProductCategory.BASIC)
			{
				return CurrencyType.CREDITS;
			}
			return CurrencyType.DEUTERIUM;
		}
		
		/// <summary>
		/// Called by the combobox; rebuilds the lots so their prices show in the new currency.
		/// </summary>
		public void OnCurrencyChangedFromGUI()
		{
			UpdateTabContents();
			UpdateAvailableDiscount();
		}
		
		/// <summary>
		/// Setting it from code triggers the same refresh as a change made in the GUI.
		/// </summary>
		public CurrencyType SelectedCurrency
		{
			get
			{
				return _currencySelection.SelectedCurrency;
			}
			set
			{
				_currencySelection.SelectedCurrency = value;
				UpdateTabContents();
				UpdateAvailableDiscount();
			}
		}
		
		[SerializeField]
		private UILabel _updatePrice;
		[SerializeField]
		private WaitingArrowWithBlackout _updateWaiting;
		
		/// <summary>
		/// Shows only the deuterium part of the tab's assortment refresh price, the same amount the
		/// confirmation popup charges.
		/// </summary>
		private void UpdateUpdateAssortmentPrice()
		{
			_updatePrice.text = ShopConfig.Instance.GetUpdateShopItemsPrice(_shownCategory).Deuterium.ToString();
		}
		
		public void OnUpdateAssortmentPressed()
		{
			SpendingConfirmationPopup.Show(new Action<bool>(OnUpdateAssortmentConfirmPressed), AstroLordsLocalization.getValue("SHOP_UPDATE_PRODUCT_CONFIRM"), ShopConfig.Instance.GetUpdateShopItemsPrice(_shownCategory).Deuterium, CurrencyType.DEUTERIUM);
		}
		
		/// <summary>
		/// A declined confirmation does nothing. Otherwise the waiting overlay stays up until the
		/// category update response calls its Hide.
		/// </summary>
		private void OnUpdateAssortmentConfirmPressed(bool confirmed)
		{
			if (!confirmed)
			{
				return;
			}
			_updateWaiting.ShowWaiting();
			ShopController2.Instance.SendUpdateCategoryRequest(_shownCategory, new NetworkCommandsProcessor.SendToServerResponseDelegate(_updateWaiting.Hide));
		}
		
		public long ShownAsteroidId { get; private set; }
		
		[SerializeField]
		private PopupListWithIcons _asteroidSelectionCombobox;
		
		/// <summary>
		/// Base ids in combobox order, so a selected index maps back to a base id.
		/// </summary>
		private List<long> _asteroidListIds;
		
		/// <summary>
		/// Hidden on the improve tab. Labels are numbered from 1 in the player's base order, as
		/// "1:" followed by the base name. If ShownAsteroidId is not among the bases, the selected
		/// index passed is -1.
		/// </summary>
		private void UpdateAsteroidSelectionCombobox()
		{
			if (_shownCategory == ProductCategory.IMPROVE)
			{
				_asteroidSelectionCombobox.gameObject.SetActive(false);
				return;
			}
			_asteroidSelectionCombobox.gameObject.SetActive(true);
			_asteroidListIds = new List<long>();
			List<string> labels = new List<string>();
			List<string> iconNames = new List<string>();
			int baseNumber = 1;
			foreach (IReadonlyBaseModel readonlyBaseModel in PlayerModel.CurrPlayer.Bases)
			{
				labels.Add(string.Format("{0}:{1}", baseNumber, readonlyBaseModel.Name));
				iconNames.Add(string.Empty);
				_asteroidListIds.Add(readonlyBaseModel.Id);
				baseNumber++;
			}
			_asteroidSelectionCombobox.SetItems(iconNames, labels, _asteroidListIds.IndexOf(ShownAsteroidId));
		}
		
		/// <summary>
		/// Moves the base resource observer from the previous base to the newly selected one before
		/// rebuilding, then points the storage at the new base.
		/// </summary>
		public void OnAsteroidSelectionChanged()
		{
			int selectedInd = _asteroidSelectionCombobox.SelectedInd;
			PlayerModel.CurrPlayer.GetBaseModel(_instance.ShownAsteroidId).RemoveResourceObserver(_instance);
			ShownAsteroidId = _asteroidListIds[selectedInd];
			PlayerModel.CurrPlayer.GetBaseModel(_instance.ShownAsteroidId).AddResourceObserver(_instance);
			UpdateAll();
			_storage.UpdateAsteroid(ShownAsteroidId, PlayerModel.CurrPlayer.Id);
		}
		
		[SerializeField]
		private StorageView _storage;
		
		public static void ShowDiscountInfoPopupStatic()
		{
			GeneralInfoPopup.Show(AstroLordsLocalization.getValue("SHOP_DISCOUNT_INFO_TITLE"), AstroLordsLocalization.getValue("SHOP_DISCOUNT_INFO_DESCRIPTION"), "Sale_V");
		}
		
		/// <summary>
		/// Marks the shop dirty (a null notification always does) and refreshes the storage.
		/// </summary>
		public void UpdateAfterDragging()
		{
			UpdateData(null);
			_storage.UpdateData(null);
		}
		
		[SerializeField]
		private WaitingArrowWithBlackout _buyAllWaiting;
		
		/// <summary>
		/// The price is computed once, when the button is pressed, and captured for the
		/// confirmation callback.
		/// </summary>
		public void OnBuyAllPressed()
		{
			EntityContainer price = ShopController2.GetBuyAllPrice(_shownCategory, _currencySelection.SelectedCurrency);
			SpendingConfirmationPopup.Show(delegate(bool confirmed)
			{
				OnBuyAllConfirmed(confirmed, price);
			}, AstroLordsLocalization.getValue("SHOP_BUY_ALL_CONFIRMATION"), price);
		}
		
		/// <summary>
		/// Checks balances in the order credits, deuterium, tritium, only for currencies with a
		/// positive price; the first shortfall shows its alert and stops. For example, a price of 0
		/// credits and 50 deuterium with 40 deuterium owned gives the not-enough-deuterium alert.
		/// The waiting overlay is hidden on the response whether or not it succeeded.
		/// </summary>
		private void OnBuyAllConfirmed(bool confirmed, EntityContainer price)
		{
			if (!confirmed)
			{
				return;
			}
			if (price.Credits > 0 && PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits) < price.Credits)
			{
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughCredits, new object[0]);
				return;
			}
			if (price.Deuterium > 0 && PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) < price.Deuterium)
			{
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium, new object[0]);
				return;
			}
			if (price.Tritium > 0 && PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium) < price.Tritium)
			{
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughTritium, new object[0]);
				return;
			}
			_buyAllWaiting.ShowWaiting();
			ShopController2.Instance.SendBuyAllFromShopRequest(_shownCategory, _currencySelection.SelectedCurrency, ShownAsteroidId, delegate(bool success)
			{
				_buyAllWaiting.Hide();
			});
		}
		
		[SerializeField]
		private List<GameObject> _shopShown; 
		[SerializeField]
		private List<GameObject> _storageShown; 
		[SerializeField]
		private UIButtonTween _showStorageTweener;
		[SerializeField]
		private UIButtonTween _hideShopTweener;
		
		/// <summary>
		/// False shows the shop objects, true shows the storage objects; Show resets it to false.
		/// </summary>
		private bool _storageOrShopShown;
		
		public void OnShopStorageTogglePressed()
		{
			_storageOrShopShown = !_storageOrShopShown;
			UpdateShopStorageToggle();
		}
		
		/// <summary>
		/// Each list and tweener is optional; the tweeners play forward or backward according to
		/// the same flag.
		/// </summary>
		private void UpdateShopStorageToggle()
		{
			if (_shopShown != null)
			{
				foreach (GameObject shopObject in _shopShown)
				{
					shopObject.SetActive(!_storageOrShopShown);
				}
			}
			if (_storageShown != null)
			{
				foreach (GameObject storageObject in _storageShown)
				{
					storageObject.SetActive(_storageOrShopShown);
				}
			}
			if (_showStorageTweener != null)
			{
				_showStorageTweener.Play(_storageOrShopShown);
			}
			if (_hideShopTweener != null)
			{
				_hideShopTweener.Play(!_storageOrShopShown);
			}
		}
		
		[SerializeField]
		private UIDraggablePanel _shopPanel;
		
		public void ShowDiscountInfoPopup()
		{
			ShowDiscountInfoPopupStatic();
		}
		
		/// <summary>
		/// Runs on mobile UI only and at most once per view instance. The flag is set before the
		/// buff lookup, so if no price buff exists this time, this instance won't alert later
		/// either.
		/// </summary>
		private void ShowDiscountsAlertIfNeeded()
		{
			if (!AppGlobalVariables.MobileUI)
			{
				return;
			}
			if (_discountsAlertAlreadyShown)
			{
				return;
			}
			_discountsAlertAlreadyShown = true;
			Buff existingPriceBuff = GetExistingPriceBuff();
			if (existingPriceBuff == null)
			{
				return;
			}
			string alertText = existingPriceBuff.Config.LocalizedTitle + " " + existingPriceBuff.Config.GetBuffValue;
			AlertsManager.ShowAlert(alertText);
		}
		
		/// <summary>
		/// Scans all buffs and returns the last one named SHOP_PRICE whose SHOP_OPERATION predicate
		/// is present and equals BUY_FROM_SHOP, or null if there is none.
		/// </summary>
		public static Buff GetExistingPriceBuff()
		{
			Buff result = null;
			using (IEnumerator<Buff> enumerator = PlayerModel.CurrPlayer.Buffs.GetBuffs().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Buff buff = enumerator.Current;
					int predicateInd = buff.Config.GetPredicateInd(BuffConfig.MacrosPredicate.SHOP_OPERATION);
					if (predicateInd != -1 && !(buff.Config.Name != "SHOP_PRICE") && buff.GetValueByMacrosPredicate(BuffConfig.MacrosPredicate.SHOP_OPERATION) == (long)ShopController2.ShopOperation.BUY_FROM_SHOP)
					{
						result = buff;
					}
				}
			}
			return result;
		}
		
		private bool _discountsAlertAlreadyShown;
		private bool _tabsInited;
	}
}
