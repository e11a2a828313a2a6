/*
 * Shows the item storage of one player's base, or of a supplied entity container, as slot views
 * for shell and resource stacks or for identifiable cards. Show stores the filters and callbacks,
 * drops the observers of the previously shown base and player, and registers on the new ones only
 * when the viewed player is the current player. UpdateAll then rebuilds the list for the active
 * tab. Model notifications arrive through UpdateData and refresh either one resource view or the
 * whole list. The per-frame Update animates the minibot counter and, in endless-scroll mode, moves
 * the visible window over the lot list that the last rebuild stored.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using Battle.Weapons;
using LinqTools;
using UnityEngine;

namespace AstroLords.Shop
{
    /// <summary>
    /// Registers itself as an observer on the base resources, the player resources and the player's
    /// cards, but only while it shows the current player's own data; Hide and OnDisable undo that
    /// registration.
    /// </summary>
    public class StorageView : MonoBehaviour, IObserver
    {
        [SerializeField] private UIDraggablePanel _storePanel;
        [SerializeField] private ShopSeparatorView _separatorPrefab;
        [SerializeField] private ShopSeparatorView _invisibleSeparatorPrefab;
        [SerializeField] private ShopResourceSeparatorView _resourceSeparatorPrefab;
        [SerializeField] private StorageSlotView _countableItemViewPrefab;
		[SerializeField] private ShopSlotView _identifiableViewPrefab;
		[SerializeField] private GameObject _emptyStorageTip;
		[SerializeField] private UILabel _asteroidName;

        /// <summary>
        /// Header view for a single resource, created only in the shop on the BASIC or UNIQUE tab
        /// when separators are used; the Update*SeparateView methods refresh it only when it shows
        /// their resource type.
        /// </summary>
        private ShopResourceSeparatorView _resourceView;

        [SerializeField] private UILabel _minibotsCountAndCap;
        /// <summary>
        /// Set when Show switches to a different base or player and passed to the minibot counter's
        /// SetTargetValue; UpdateIndissolables clears it on the next frame's Update.
        /// </summary>
        private bool _observedBaseChangedCurrLoop;

        [SerializeField] private GameObject _minibotsIncrementing;
        [SerializeField] private GameObject _minibotsDecrementing;

        [SerializeField] private StorageSlotView _minibotsDraggablePrefab;
        [SerializeField] private StorageSlotView _minibotsDraggable;
        [SerializeField] private GameObject _minibotsDraggableParent;

		[SerializeField] private UIGrid _itemsGrid;
		[SerializeField] private UITable _itemsTable;
		[SerializeField] private UIGrid _identifyablesGrid;
		[SerializeField] private PaginationView _pagination;
		[SerializeField] private bool _endlessScrollEnabled;
		[SerializeField] private UISprite _startScrollHlp;
		[SerializeField] private UISprite _endScrollHlp;

		/// <summary>
		/// Scroll offsets that the endless-scroll helpers read and write by ref, one for countable
		/// lots and one for identifiable lots.
		/// </summary>
		int _currOffsetCountables;
		int _currOffsetIdentifiables;

		/// <summary>
		/// Passed as the first constructor argument of the animated minibot counter.
		/// </summary>
		private const float ChangeSpeed = 2.0f;

		[SerializeField] private UILabel shellsCountAndCap;
		[SerializeField] private GameObject shellsCountAndCapParent;
		[SerializeField] private UISprite improvesCountAndCapPic;
		[SerializeField] private GameObject improvesParent;

        // not accessible
		[SerializeField] private GameObject _notAccessibleParent;
		[SerializeField] private GameObject _notEnoughAccessLevelParent;
		[SerializeField] private GameObject _notOnBaseParent;

        // filters
        [SerializeField] private PopupListWithIcons _shellCategorySelection;
        [SerializeField] private PopupListWithIcons _premiumShellSelection;
        [SerializeField] private PopupListWithIcons _cardTypeSelection;
        [SerializeField] private PopupListWithIcons _buffTypeSelection;



        /// <summary>
        /// -1 until Show or UpdateAsteroid assigns real ids; the BaseModel property and the count
        /// lookups read these two fields.
        /// </summary>
        private long _baseId = -1;
        private long _playerId = -1;

        /// <summary>
        /// Caller callbacks from Show; the OnItemDropped and OnItemClick wrappers gate them by
        /// _draggingEnabled and _clickingEnabled.
        /// </summary>
        private System.Action<DragDropContainer, ShopLot> _onItemDropped;
        private System.Action<ShopLot> _onItemClick;

        private bool _draggingEnabled = false;
        private bool _clickingEnabled = false;
        private bool _showFreeCards = false;
        private bool _showInUseCards = false;
        /// <summary>
        /// Null means that every identifiable type is listed; a list limits AddImproveStoreItems to
        /// the types it contains.
        /// </summary>
        private List<EntityType> _identifyableEntityTypeFilter;
        /// <summary>
        /// Null means no buff filtering; otherwise a card is listed only if HasBuffsOfType accepts
        /// it, and surprises are dropped entirely.
        /// </summary>
        private StatisticsConfigInfo _identifyableBuffTypeFilter;
        /// <summary>
        /// WeaponCategory.NONE turns the shell category filter off.
        /// </summary>
        private WeaponCategory _shellFilter;
		/// <summary>
		/// When set, counts and cards come from this container instead of the player model, and
		/// Show skips the base access checks.
		/// </summary>
		private EntityContainer _entities;
		/// <summary>
		/// Stays false until Show gets past the access check; UpdateData and OnEnable do nothing
		/// until then.
		/// </summary>
		private bool _dataExists = false;
		/// <summary>
		/// In the shop, countable slots are cast to ShopSlotView and get the raw callbacks, and
		/// BASIC or UNIQUE tabs gain a resource header or lot.
		/// </summary>
		private bool _isInShop = false;
		private ProductCategory _tab;

        /// <summary>
        /// Sections created by the last rebuild; ClearItems destroys them all before the next one.
        /// </summary>
        private List<ShopSeparatorView> _storeSections = new List<ShopSeparatorView>();
        /// <summary>
        /// True stacks sections vertically with no pagination; false uses a flat grid or table with
        /// optional pagination or endless scroll.
        /// </summary>
        [SerializeField] private bool _useSeparators = true;
		/// <summary>
		/// Last page OnPageChanged rebuilt for, so a repeated event for the same page is ignored.
		/// </summary>
		private int _prevShownPage = -1;

		

        /// <summary>
        /// Animated minibot count shown in the label; UpdateData moves its target and
        /// UpdateIndissolables steps it toward that target each frame.
        /// </summary>
        IndissolubleNumber _shownMinibots = new IndissolubleNumber(ChangeSpeed, 0);

		/// <summary>
		/// Handed to slot views instead of the caller's callback, so drops are ignored unless Show
		/// enabled dragging.
		/// </summary>
		private void OnItemDropped(DragDropContainer dropTarget, ShopLot lot)
		{
            if(_draggingEnabled)
			    _onItemDropped(dropTarget, lot);
		}

		/// <summary>
		/// Clicks do nothing unless pressing was enabled. A caller callback takes precedence;
		/// without one, a countable lot opens the weapon info popup with its count, base and
		/// player, and any other lot goes to the item info popup as a card lot.
		/// </summary>
		private void OnItemClick(ShopLot lot)
		{
			if (_clickingEnabled)
			{
                if(_onItemClick != null)
                {
                    _onItemClick(lot);
                }
                else
                {
				    ShopCountableLot cLot = lot as ShopCountableLot;
				    if(cLot != null)
				    {
					    WeaponInfoPopup.Show(lot.Type, cLot.Count, _baseId, -1, false, _playerId);
				    }
				    else
				    {
					    ShopCardLot cardLot = lot as ShopCardLot;

					    ShopItemInfoPopup.ShowInfoPopup(cardLot);
				    }
                }
			}
		}

        /// <summary>
        /// Null when the player is not loaded; otherwise the player's model of the base with id
        /// _baseId.
        /// </summary>
        private IReadonlyBaseModel BaseModel
        {
            get
            {
                return PlayerModel.GetPlayer(_playerId) == null ? null : PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId);
            }
        }

		/// <summary>
		/// Reads the count from the supplied container when there is one, otherwise from the
		/// player's storage on _baseId.
		/// </summary>
		private int GetEntitiesCount(EntityType type)
		{
			return _entities == null ? PlayerModel.GetPlayer(_playerId).EntitiesCount(type, _baseId) : _entities.GetQuantityInEntityType(type);
		}

		private int GetEntitiesCount(EntityCategory category)
		{
			return _entities == null ? PlayerModel.GetPlayer(_playerId).EntitiesCountByCategoryOnBase(category, _baseId) : _entities.GetQuantityByCategory(category);
		}

		/// <summary>
		/// Cards come from the container's identifiables when a container is supplied, otherwise
		/// from the player's card holder.
		/// </summary>
		private IReadonlyCardsHolder Cards
		{
			get
			{
				return _entities == null ? PlayerModel.GetPlayer(_playerId).Cards : _entities.Identifiables;
			}
		}

        /// <summary>
        /// Entry point for displaying storage. The observer swap depends on the order of steps: the
        /// old ids are compared and their observers dropped through Hide before _baseId and
        /// _playerId take the new values.
        /// </summary>
        public void Show(List<EntityType> identifyableFilter, StatisticsConfigInfo buffTypeFilter,
			bool showFreeCards, bool showInUseCards, WeaponCategory shellFilter,
			ProductCategory tab, long baseId, long playerId, EntityContainer entities,
			bool draggingEnabled, bool showCaptainNotOnBaseAnyway,
			System.Action<DragDropContainer, ShopLot> onItemDropped, bool pressingEnabled, 
			System.Action<ShopLot> onItemClick, bool isInShop)
		{
			_entities = entities;
			_isInShop = isInShop;

            IReadonlyBaseModel baseModel = PlayerModel.GetPlayer(playerId) == null ? null : PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
			// A base counts as accessible only when it is loaded, has been inspected and no battle
			// is in progress.
			bool baseAccessible = baseModel != null && baseModel.Inspected && !BattleClient.BattleEntered;
			bool currPlayersBase = playerId == PlayerModel.CurrPlayer.Id;

			// Without an entity container, the content is replaced by the not-accessible panel
			// when the caller forces it, when the base is inaccessible, or when its access level
			// is at most BUILDINGS. Short-circuit evaluation reads AccessLevel only after
			// baseModel is known to be non-null.
			if(_entities == null &&
			   (showCaptainNotOnBaseAnyway || !baseAccessible || baseModel.AccessLevel <= AstroLords.Domain.Missions.Result.ObtainedAccessLevel.BUILDINGS))
			{
				ShowBaseNotAccessible(currPlayersBase);
                ClearItems();
				// Shrinks both slot pools to zero so that no slots from an earlier view stay
				// visible under the not-accessible panel.
				AppUtils.AdjustViewsCount(_slotViewsCountable, CountableItemsParent.gameObject, _countableItemViewPrefab, 0);
				if(_identifyablesGrid != null)
				AppUtils.AdjustViewsCount(_slotViewsIdentifyable, _identifyablesGrid.gameObject, _identifiableViewPrefab, 0);
				return;
			}

			_dataExists = true;

			if(_storePanel != null)
				_storePanel.ResetPosition();

            _clickingEnabled = pressingEnabled;
            _draggingEnabled = draggingEnabled;
            _onItemClick = onItemClick;
            _onItemDropped = onItemDropped;
            _identifyableEntityTypeFilter = identifyableFilter;
            _identifyableBuffTypeFilter = buffTypeFilter;
			_showFreeCards = showFreeCards;
			_showInUseCards = showInUseCards;
            _shellFilter = shellFilter;
            _tab = tab;

            // Compared before the ids are overwritten; the flag feeds the minibot counter's
            // SetTargetValue on the next data update.
            if(_baseId != baseId || _playerId != playerId)
                _observedBaseChangedCurrLoop = true;

            // Runs while the fields still hold the previous ids, so it removes the observers from
            // the old base and player.
            Hide();

            _baseId = baseId;
            _playerId = playerId;

            if (_countableItemViewPrefab != null)
                _countableItemViewPrefab.gameObject.SetActive(false);

            if (_notAccessibleParent != null)
                _notAccessibleParent.SetActive(false);

            // Only the current player's own data is observed; views of other players are built
            // once and not refreshed by notifications.
            if (_playerId == PlayerModel.CurrPlayer.Id)
            {
                BaseModel.AddResourceObserver(this);
                PlayerModel.GetPlayer(_playerId).AddResourceObserver(this);
                PlayerModel.GetPlayer(_playerId).Cards.AddObserver(this);
            }

            // Initial rebuild, which also resets pagination to page 0 and, without endless scroll,
            // resets the scroll position.
            UpdateAll(true);
			UpdateMinibotsDraggable(true);
            InitShellsFilters();
            // Sets both identifiable filters back to null after the rebuild above and resets the
            // type and buff combos; it does not rebuild the list itself.
            InitIdentifyableFilters();

		}



        /// <summary>
        /// Subscribes to page changes. After a successful Show it re-registers the observers and
        /// rebuilds without resetting pagination.
        /// </summary>
        private void OnEnable()
		{
			if (_pagination != null)
				_pagination.OnPageChanged += OnPageChanged;

			if(_dataExists)
			{
				if (_playerId == PlayerModel.CurrPlayer.Id)
				{
					// Hide runs first, so each Add below follows a matching Remove for the same
					// view.
					Hide();
					if (BaseModel != null)
						BaseModel.AddResourceObserver(this);
					PlayerModel.GetPlayer(_playerId).AddResourceObserver(this);
					PlayerModel.GetPlayer(_playerId).Cards.AddObserver(this);
				}
				UpdateAll(false);
			}
        }

        /// <summary>
        /// Drops the observers and the page subscription that OnEnable added.
        /// </summary>
        private void OnDisable()
		{
			Hide();
			if (_pagination != null)
                _pagination.OnPageChanged -= OnPageChanged;			
        }



		/// <summary>
		/// Removes the view from the current player's cards and resources and from the base; it
		/// does nothing when another player is shown.
		/// </summary>
		public void Hide()
		{
			if (_playerId == PlayerModel.CurrPlayer.Id)
			{
				PlayerModel.GetPlayer(_playerId).Cards.RemoveObserver(this);

				if (BaseModel != null)
					BaseModel.RemoveResourceObserver(this);

				PlayerModel.GetPlayer(_playerId).RemoveResourceObserver(this);
			}
		}



        /// <summary>
        /// Each UpdateFilter overload returns early when the value is unchanged; the list overload
        /// compares references. Otherwise it resets the scroll and triggers a full rebuild through
        /// UpdateData(null).
        /// </summary>
        public void UpdateFilter(List<EntityType> filter)
        {
            if(_identifyableEntityTypeFilter == filter)
                return;

			if(_storePanel != null)
				_storePanel.ResetPosition();

            _identifyableEntityTypeFilter = filter;
            UpdateData(null);
        }

        public void UpdateFilter(StatisticsConfigInfo buffTypeFilter)
        {
            if(_identifyableBuffTypeFilter == buffTypeFilter)
                return;

			if(_storePanel != null)
				_storePanel.ResetPosition();

            _identifyableBuffTypeFilter = buffTypeFilter;
            UpdateData(null);
        }

        public void UpdateFilter(ProductCategory tab)
        {
            if(_tab == tab)
                return;

			if(_storePanel != null)
				_storePanel.ResetPosition();

            _tab = tab;
            UpdateData(null);
        }

        public void UpdateFilter(WeaponCategory countableFilter)
        {
            if(_shellFilter == countableFilter)
                return;

			if(_storePanel != null)
				_storePanel.ResetPosition();

            _shellFilter = countableFilter;
            UpdateData(null);
        }

        /// <summary>
        /// Unlike UpdateFilter, always rebuilds as an initial pass, so pagination returns to page 0
        /// even when the tab stays the same; the scroll resets only on a real tab change.
        /// </summary>
        public void UpdateTab(ProductCategory tab)
        {
            if(_tab != tab)
                _storePanel.ResetPosition();

            _tab = tab;
            UpdateAll(true);
        }
        
		/// <summary>
		/// Moves the resource observer from the old base to the new one; the player and card
		/// observers are left unchanged.
		/// </summary>
		public void UpdateAsteroid(long baseId, long playerId)
		{
			if(_baseId != -1 && BaseModel != null)
				BaseModel.RemoveResourceObserver(this);

			_baseId = baseId;
			_playerId = playerId;

            if(BaseModel != null)
			    BaseModel.AddResourceObserver(this);

			UpdateData(null);
        }

        /// <summary>
        /// Observer callback, also called with null to force a full rebuild. It is ignored before
        /// Show succeeds or while the component is disabled.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            if(!_dataExists || !enabled)
                return;
            
            // Every notification retargets the animated minibot count, even when only another
            // resource changed.
            _shownMinibots.SetTargetValue(GetEntitiesCount(EntityType.Minibot), _observedBaseChangedCurrLoop);

			// A single-resource notification with a concrete type takes the cheaper targeted path;
			// anything else rebuilds the whole list.
			OneResourceObservable resourceAdded = data as OneResourceObservable;
			if(resourceAdded == null || resourceAdded.Type == EntityType.None)
				UpdateAll(false);
			else
				UpdateResource(resourceAdded.Type, resourceAdded.BaseId);

            UpdateBuffTypesComboboxVisibility();
        }

		/// <summary>
		/// Minerals, microchips and minibots only refresh their header or counter. Shell and card
		/// types need a full rebuild because lots may appear or vanish. Other types change nothing
		/// here.
		/// </summary>
		private void UpdateResource(EntityType type, long baseId)
		{
			if(type == EntityType.Minerals)
				UpdateMineralsSeparateView();
			else if(type == EntityType.Microchip)
				UpdateMicrochipsSeparateView();
			else if(type == EntityType.Minibot)
				UpdateMinibotsSeparateView();			
			else if(Entity.EntityTypeToCategory(type) == EntityCategory.Shell || Entity.EntityTypeToCategory(type) == EntityCategory.Card)
				UpdateAll(false);
		}

        /// <summary>
        /// Countable slots go under the table if there is one, else under the grid, else directly
        /// under the store panel.
        /// </summary>
        private Transform CountableItemsParent
        {
            get
            {
                return _itemsTable != null ? _itemsTable.transform : (_itemsGrid == null ? _storePanel.transform : _itemsGrid.transform);
            }
        }

        /// <summary>
        /// DestroyImmediate removes the sections at once, so the sections built right after are the
        /// only ones present when they are placed.
        /// </summary>
        private void ClearItems()
        {
            foreach(var view in _storeSections)
                DestroyImmediate(view.gameObject);

            _storeSections.Clear();
        }

		/// <summary>
		/// Full rebuild: clears the sections, fills the view for the current tab, stacks the
		/// sections, then refreshes the capacity label and the minibot view. Tabs other than the
		/// five listed add no items.
		/// </summary>
		private void UpdateAll(bool initial)
		{
			if(_asteroidName != null)
				_asteroidName.text = BaseModel == null ? "????" : BaseModel.Name;
			
			ClearItems();

            switch(_tab)
            {
                case ProductCategory.BASIC:
                case ProductCategory.UNIQUE:
                case ProductCategory.ALL_SHELLS:
                case ProductCategory.ALL_COUNTABLES:
                    AddCountableStoreItems(initial, _tab);
                    break;

                case ProductCategory.IMPROVE:
                    AddImproveStoreItems(initial);
                    break;
            }

            // With separators, every section is stacked top to bottom by its measured height.
            if(_useSeparators)
            {
                List<Transform> transforms = new List<Transform>();
			    foreach(var view in _storeSections)
				    transforms.Add(view.transform);

                PlaceItemsVertically(transforms);
            }

            UpdateShellsCountAndCap();
			UpdateMinibotsSeparateView();

			if(_storePanel != null)
			{
				// Endless scroll keeps its own position; otherwise only an initial rebuild jumps
				// back to the top.
				if(!_endlessScrollEnabled && initial)
					_storePanel.ResetPosition();
			}
		}

		/// <summary>
		/// Page changes trigger a non-initial rebuild, so the current page is kept and the list is
		/// sliced by it.
		/// </summary>
		private void OnPageChanged(int page)
		{
			if(_prevShownPage == page)
				return;

			UpdateAll(false);
			_prevShownPage = page;
		}

        /// <summary>
        /// Builds the countable lots for the tab, sets up pagination from their number, toggles the
        /// empty tip and hands the lots to AddShellsSeparatorToStore for display.
        /// </summary>
        private void AddCountableStoreItems(bool initial, ProductCategory category)
        {
			EntityType resourceType = EntityType.None;

			// Only the shop pairs a resource with a tab: BASIC shows microchips and UNIQUE shows
			// minibots; every other case leaves the type at None.
			if(_isInShop)
			{
				switch(category)
				{
					case ProductCategory.BASIC:
					resourceType = EntityType.Microchip;
						break;

					case ProductCategory.UNIQUE:
						resourceType = EntityType.Minibot;

						break;
				}
			}
			
			if(_resourceSeparatorPrefab != null && _useSeparators && resourceType != EntityType.None)
			{
				_resourceView = ClassUtils.Instantiate(_resourceSeparatorPrefab, true) as ShopResourceSeparatorView;
                _resourceView.transform.parent = CountableItemsParent;
                _resourceView.transform.localScale = Vector3.one;
                _resourceView.transform.localPosition = Vector3.one;
				_resourceView.ShowResource(resourceType, _baseId);
				
				_storeSections.Add(_resourceView);
			}

			


            List<ShopCountableLot> lots = GetShellLotsInStoreByType(category, _shellFilter);

			// Without separators the resource becomes the first lot instead of a header, and only
			// when its count is above zero, so it is included in the paging and empty-tip counts.
			if(!_useSeparators && resourceType != EntityType.None)
			{
				int resourceCount = GetEntitiesCount(resourceType);
				if(resourceCount > 0)
					lots.Insert(0, new ShopCountableLot(resourceType, resourceCount, true));
			}

            UpdatePagination(lots.Count, initial);

			// The empty tip depends on the summed counts, not on the number of lots; for example
			// lots with counts 3 and 0 give a total of 3 and hide the tip.
			int allEntitiesCount = 0;
			foreach(var lot in lots)
			{
				allEntitiesCount += lot.Count;
			}
			if(_emptyStorageTip != null)
			_emptyStorageTip.SetActive(allEntitiesCount == 0);


            AddShellsSeparatorToStore(lots);
		}

		private void UpdateMineralsSeparateView()
		{
            if(_resourceView == null || _resourceView.Type != EntityType.Minerals)
                return;

            _resourceView.UpdateValue();
		}

		private void UpdateMicrochipsSeparateView()
		{
            if(_resourceView == null || _resourceView.Type != EntityType.Microchip)
                return;

            _resourceView.UpdateValue();
		}

		/// <summary>
		/// Label shows the animated value against the base's minibot capacity, for example 7/20,
		/// and ???/??? without a base; the draggable minibot slot is re-initialised on each call.
		/// </summary>
		private void UpdateMinibotsSeparateView()
		{
            if(_resourceView != null)
            {
                if(_resourceView.Type == EntityType.Minibot)
                    _resourceView.UpdateValue();
            }

			if(_minibotsCountAndCap != null)
				_minibotsCountAndCap.text = BaseModel == null ? "???/???" : string.Format("{0}/{1}", _shownMinibots.IntValue, BaseModel.GetStorageCapacity(EntityCategory.Minibot));

			UpdateMinibotsDraggable(true);
		}

		
        /// <summary>
        /// Called every frame from Update. While the counter moves, it shows the up or down
        /// indicator by comparing the current and target integers, steps the counter and refreshes
        /// the label; once settled, both indicators are hidden.
        /// </summary>
        private void UpdateIndissolables()
		{
            if(_observedBaseChangedCurrLoop)
                _observedBaseChangedCurrLoop = false;

			if(_shownMinibots.IsChanging)
			{
				if(_minibotsIncrementing != null)
					_minibotsIncrementing.SetActive(_shownMinibots.IntValue < _shownMinibots.IntTargetValue);

				if(_minibotsDecrementing != null)
					_minibotsDecrementing.SetActive(_shownMinibots.IntValue > _shownMinibots.IntTargetValue);

                _shownMinibots.Update();
                UpdateMinibotsSeparateView();
			}
			else
			{
				if(_minibotsIncrementing != null)
					_minibotsIncrementing.SetActive(false);

				if(_minibotsDecrementing != null)
					_minibotsDecrementing.SetActive(false);
			}
		}

        /// <summary>
        /// Creates the draggable minibot slot under its parent the first time. A forced call
        /// re-inits it with the current count, and only when a base is loaded; Update calls it
        /// unforced, so after creation it only ensures the slot exists.
        /// </summary>
        private void UpdateMinibotsDraggable(bool force)
		{
			if(_minibotsDraggablePrefab == null)
				return;

            if(_minibotsDraggable == null || force)
            {
			    _minibotsDraggablePrefab.gameObject.SetActive(false);
			    
				if(_minibotsDraggable == null)
					_minibotsDraggable = NGUITools.AddChild(_minibotsDraggableParent, _minibotsDraggablePrefab.gameObject, false).GetComponent<StorageSlotView>();

			    _minibotsDraggable.gameObject.SetActive(true);
			    
			    if(BaseModel != null)
                {
                    ShopCountableLot lot = new ShopCountableLot(EntityType.Minibot, GetEntitiesCount(EntityType.Minibot), _isInShop);
                    _minibotsDraggable.Init(lot, _draggingEnabled, OnItemDropped, OnItemClick);
                }
            }
        }



        /// <summary>
        /// Lot list kept for the per-frame endless scroll on the IMPROVE tab, together with the
        /// pools of countable and identifiable slot views reused across rebuilds.
        /// </summary>
        List<ShopLot> _identifyableLots = new List<ShopLot>();
        List<StorageSlotView> _slotViewsCountable = new List<StorageSlotView>();
        List<StorageSlotView> _slotViewsIdentifyable = new List<StorageSlotView>();

        /// <summary>
        /// Collects identifiable lots in a fixed order: free artifacts, improves and officers, then
        /// in-use artifacts, improves and officers, then free bosses, quest cards, surprises and
        /// contracts. Each group is gated by the type filter and by the free or in-use flag.
        /// </summary>
        private void AddImproveStoreItems(bool initial)
        {
            List<ShopLot> lots = new List<ShopLot>();
            if(_showFreeCards)
            {
                if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Artifact))
                    foreach(var artifact in Cards.GetArtifacts())
                        if(_identifyableBuffTypeFilter == null || artifact.HasBuffsOfType(_identifyableBuffTypeFilter))
                            lots.Add(new ShopIdentifiableLot(artifact.id, artifact.EnhancementCardType, artifact.name, 0, _isInShop));
            }

            if(_showFreeCards)
			{
				if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Improve))
					foreach(var improve in Cards.GetImproves())
						if(_identifyableBuffTypeFilter == null || improve.HasBuffsOfType(_identifyableBuffTypeFilter))
							lots.Add(new ShopIdentifiableLot(improve.id, improve.EnhancementCardType, improve.name, improve.Duration, _isInShop));
			}

            if(_showFreeCards)
            {
                if (_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Officer))
                {
                    List<OfficerModel> officers = Cards.GetOfficers().ToList();
                    // Officers are ordered by Duration, longest first; durations 5, 12 and 3 come
                    // out as 12, 5, 3.
                    officers.Sort((a, b) => b.Duration.CompareTo(a.Duration));

                    foreach (var officer in officers)
                    {
                        if (_identifyableBuffTypeFilter == null || officer.HasBuffsOfType(_identifyableBuffTypeFilter))
                            lots.Add(new ShopIdentifiableLot(officer.id, officer.EnhancementCardType, officer.name, officer.Duration, _isInShop));
                    }
                }
			}

            // In-use cards come from the player's used identifiables instead of the cards holder
            // and always pass true as the last lot argument.
            if(_showInUseCards)
            {
                if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Artifact))
                    foreach(var artifact in PlayerModel.GetPlayer(_playerId).GetUsedIdentifables(EntityType.Artifact))
                        if(_identifyableBuffTypeFilter == null || artifact.HasBuffsOfType(_identifyableBuffTypeFilter))
                            lots.Add(new ShopIdentifiableLot(artifact.id, artifact.EnhancementCardType, artifact.name, 0, true));
            }

            if(_showInUseCards)
			{
				if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Improve))
					foreach(var improve in PlayerModel.GetPlayer(_playerId).GetUsedIdentifables(EntityType.Improve))
						if(_identifyableBuffTypeFilter == null || improve.HasBuffsOfType(_identifyableBuffTypeFilter))
							lots.Add(new ShopIdentifiableLot(improve.id, improve.EnhancementCardType, improve.name, improve.Duration, true));
			}

            if(_showInUseCards)
            {
                if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Officer))
                    foreach(var officer in PlayerModel.GetPlayer(_playerId).GetUsedIdentifables(EntityType.Officer))
                        if(_identifyableBuffTypeFilter == null || officer.HasBuffsOfType(_identifyableBuffTypeFilter))
                            lots.Add(new ShopIdentifiableLot(officer.id, officer.EnhancementCardType, officer.name, officer.Duration, true));
            }


            if(_showFreeCards)
			{
				if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Boss))
					foreach(var boss in Cards.GetBosses())
						if(_identifyableBuffTypeFilter == null || boss.HasBuffsOfType(_identifyableBuffTypeFilter))
							lots.Add(new ShopCardLot(boss, _isInShop));
			}

			if(_showFreeCards)
			{
				if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.QuestCard))
					foreach(var questCard in Cards.GetQuestCards())
						if(_identifyableBuffTypeFilter == null || questCard.HasBuffsOfType(_identifyableBuffTypeFilter))
							lots.Add(new ShopQuestLot(questCard.id, questCard.name, _isInShop));
			}

			if(_showFreeCards)
			{
				// One lot per surprise in storage, since surprises have no id; GetEntitiesCount is
				// evaluated again on each iteration, and any active buff filter skips all of them.
				if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Surprise))
					for(int i = 0; i < GetEntitiesCount(EntityType.Surprise); i++)
                        if(_identifyableBuffTypeFilter == null)
						    lots.Add(new ShopSurprizeLot(_isInShop));
			}

			if(_showFreeCards)
			{
				if(_identifyableEntityTypeFilter == null || _identifyableEntityTypeFilter.Contains(EntityType.Contract))
					foreach(var contract in Cards.GetContracts())
						if(_identifyableBuffTypeFilter == null || contract.HasBuffsOfType(_identifyableBuffTypeFilter))
							lots.Add(new ShopIdentifiableLot(contract.id, EntityType.Contract, contract.name, contract.delay, _isInShop));
			}

			UpdatePagination(lots.Count, initial);

			// Slice for the current page: with 12 lots, a page size of 5 and page 2, startIndex is
			// 10 and endIndex is 10 + min(5, 2) - 1 = 11. Without pagination it covers every lot,
			// and an empty list gives endIndex -1 and zero views.
			var startIndex = 0;
			var endIndex = lots.Count - 1;
			if(_paginationEnabled)
			{
				startIndex = _pagination.CurrPage * _paginationPageSize;
				endIndex = startIndex + Mathf.Min(_paginationPageSize, lots.Count - startIndex) - 1;
            }

            if(!_endlessScrollEnabled)
            {
                // Countable slots are hidden by shrinking their pool to zero, then the
                // identifiable pool is resized to the slice and each view is initialised with the
                // caller's callbacks directly.
                AppUtils.AdjustViewsCount(_slotViewsCountable, CountableItemsParent.gameObject, _countableItemViewPrefab, 0);

			    AppUtils.AdjustViewsCount(_slotViewsIdentifyable, _identifyablesGrid.gameObject, _identifiableViewPrefab, Mathf.Max(0, endIndex - startIndex + 1));
			    for(int i = startIndex; i <= endIndex; ++i)
			    {
				    var lot = lots[i];
				    _slotViewsIdentifyable[i - startIndex].Init(lot, _draggingEnabled, _onItemDropped, _onItemClick);
			    }
            }
            else
            {
				// Switching to identifiables in endless mode empties the countable list and hides
				// its views, so only one kind of slot is visible.
				_countableLots.Clear();
                foreach (var view in _slotViewsCountable)
					view.gameObject.SetActive(false);

                _identifyableLots = lots;
				AppUtils.UpdateEndlessScrollItems(_identifyableLots, _slotViewsIdentifyable, 
                    SetIdentifyableItem,
					_identifiableViewPrefab, _storePanel, _itemsGrid, ref _currOffsetIdentifiables, _paginationPageSize, false,
					_startScrollHlp, _endScrollHlp);
            }

			if(_emptyStorageTip != null)
				_emptyStorageTip.SetActive(lots.Count == 0);

			(_identifyablesGrid).RepositionAfterSmallDelay();
		}


		/// <summary>
		/// Per-frame endless-scroll refresh for identifiable lots; it runs only in endless mode on
		/// the IMPROVE tab.
		/// </summary>
		private void UpdateIdentifyables()
		{
			if(!_endlessScrollEnabled || _countableLots == null || _tab != ProductCategory.IMPROVE)
				return;

			AppUtils.UpdateEndlessScroll(_identifyableLots, _slotViewsIdentifyable,
                SetIdentifyableItem,
                _identifiableViewPrefab, _storePanel, _itemsGrid, ref _currOffsetIdentifiables, _paginationPageSize);
        }

        private void SetIdentifyableItem(ShopLot model, StorageSlotView view)
        {
            view.Init(model, _draggingEnabled, _onItemDropped, _onItemClick);
        }



		/// <summary>
		/// Stacks the transforms downward from y = 0, each below the previous one by its widget
		/// height; heights 40 and 60 place them at 0 and -40.
		/// </summary>
		public static void PlaceItemsVertically(List<Transform> transforms)
        {
			float nextYPosition = 0;


			for(int i = 0; i < transforms.Count; ++i)
        	{
        		var transform = transforms[i];

				// place vertically
				var bounds = transform.CalculateRelativeWidgetBounds();
				transform.localPosition = new Vector3(0, nextYPosition, 0);
				nextYPosition -= bounds.size.y;
			}
		}


        /// <summary>
        /// Enabled on an initial rebuild when there are at least as many lots as the threshold; the
        /// page size also sets the window size of the endless-scroll helpers.
        /// </summary>
        private bool _paginationEnabled = false;
		[SerializeField] private int _paginationEnablingTreshold = 30;
		[SerializeField] private int _paginationPageSize = 5;

		/// <summary>
		/// Does nothing with separators or without a pagination widget. An initial call decides
		/// whether pagination is shown and restarts at page 0; the page count is the item count
		/// divided by the page size, rounded up, so 31 items at 5 per page give 7 pages.
		/// </summary>
		private void UpdatePagination(int itemsCount, bool initial)
		{
			if(_useSeparators || _pagination == null)
				return;

			int currPage = _pagination.CurrPage;

            if(initial)
            {
				_paginationEnabled = itemsCount >= _paginationEnablingTreshold;
				_pagination.gameObject.SetActive(_paginationEnabled);
                currPage = 0;
            }

			if(_paginationEnabled)
				_pagination.SetPagesCount((int)Mathf.Ceil((float)itemsCount / (float)_paginationPageSize), currPage);
		}

        List<ShopCountableLot> _countableLots = new List<ShopCountableLot>();
		/// <summary>
		/// Hides the identifiable slots first, then shows the countable lots either in one
		/// separator section, as a paged slice in the grid or table, or through endless scroll.
		/// </summary>
		private void AddShellsSeparatorToStore(List<ShopCountableLot> lots)
		{
			if(_identifyablesGrid != null)
				AppUtils.AdjustViewsCount(_slotViewsIdentifyable, _identifyablesGrid.gameObject, _identifiableViewPrefab, 0);

            if(_useSeparators)
            {
			    AddShellsSeparatorToStoreWithSeparators(lots);
            }
            else
            {
                var startIndex = 0;
				var endIndex = lots.Count - 1;
				if(_paginationEnabled)
				{
					startIndex = _pagination.CurrPage * _paginationPageSize;
					endIndex = startIndex + Mathf.Min(_paginationPageSize, lots.Count - startIndex) - 1;
                }
                
                if(!_endlessScrollEnabled)
                {
					AppUtils.AdjustViewsCount(_slotViewsCountable, CountableItemsParent.gameObject, _countableItemViewPrefab, Mathf.Max(0, endIndex - startIndex + 1));
					// Same slicing as AddImproveStoreItems; each reused view is reactivated and
					// rescaled before it is initialised.
					for(int i = startIndex; i <= endIndex; ++i)
					{
						var lot = lots[i];

                        var view = _slotViewsCountable[i - startIndex];
                        view.gameObject.SetActive(true);
						view.transform.localScale = Vector3.one;
						SetCountableItem(lot, view);
					}
					
					if(_itemsGrid != null)
					_itemsGrid.RepositionAfterSmallDelay();
					if(_itemsTable != null)
					_itemsTable.RepositionAfterSmallDelay();
                }
                else
                {
					// Mirrors the identifiable branch: the other kind's list and views are cleared
					// before the countable list is stored for the per-frame scroll.
					_identifyableLots.Clear();
                    foreach (var view in _slotViewsIdentifyable)
						view.gameObject.SetActive(false);

                    _countableLots = lots;

					AppUtils.UpdateEndlessScrollItems(_countableLots, _slotViewsCountable,
                        SetCountableItem,
						_countableItemViewPrefab, _storePanel, _itemsGrid, ref _currOffsetCountables, _paginationPageSize, false, 
						_startScrollHlp, _endScrollHlp);
                }
            }
		}

		/// <summary>
		/// Per-frame endless-scroll refresh for countable lots; it runs on every tab except
		/// IMPROVE.
		/// </summary>
		private void UpdateCountables()
		{
			if(!_endlessScrollEnabled || _countableLots == null || _tab == ProductCategory.IMPROVE)
				return;

			AppUtils.UpdateEndlessScroll(_countableLots, _slotViewsCountable, 
                SetCountableItem,
				_countableItemViewPrefab, _storePanel, _itemsGrid, ref _currOffsetCountables, _paginationPageSize,false);
		}

        /// <summary>
        /// Shop slots get the caller's callbacks plus the in-storage display; outside the shop the
        /// gated wrappers are used.
        /// </summary>
        private void SetCountableItem(ShopLot model, StorageSlotView view)
        {
            if(_isInShop)
            {
                var shopSlot = view as ShopSlotView;
                shopSlot.Init(model, _draggingEnabled, _onItemDropped, _onItemClick);
                shopSlot.ShowInUserStorage();
            }
            else
            {
                view.Init(model, _draggingEnabled, OnItemDropped, OnItemClick);
            }
        }

        /// <summary>
        /// Creates one section holding a slot view per lot, parented under the section, and
        /// registers it in _storeSections so ClearItems and the vertical placement handle it.
        /// </summary>
        private void AddShellsSeparatorToStoreWithSeparators(List<ShopCountableLot> lots)
		{
			ShopSeparatorView separator = ClassUtils.Instantiate(_separatorPrefab, true) as ShopSeparatorView;
			separator.transform.parent = CountableItemsParent;
			separator.transform.localScale = Vector3.one;

			string shellsText = "SHOP_AMMUNITION_TITLE";

			List<StorageSlotView> views = new List<StorageSlotView>();
			foreach(var lot in lots)
			{
                StorageSlotView view = ClassUtils.Instantiate(_countableItemViewPrefab, false) as StorageSlotView;
				
                view.gameObject.SetActive(true);
				view.transform.localScale = Vector3.one;
                view.transform.parent = separator.transform;

				if(_isInShop)
				{
					var shopSlot = view as ShopSlotView;
					shopSlot.Init(lot, _draggingEnabled, _onItemDropped, _onItemClick);
					shopSlot.ShowInUserStorage();
				}
				else
				{
					view.Init(lot, _draggingEnabled, OnItemDropped, OnItemClick);
				}

				views.Add(view);
			}

			separator.Init(shellsText, views);

			_storeSections.Add(separator);
		}

		void AddWeaponsToStore(List<ShopLot> lots, GameObject parent)
		{
			foreach(var lot in lots)
			{
                ShopSlotView view = NGUITools.AddChild(parent, _countableItemViewPrefab.gameObject, false).GetComponent<ShopSlotView>();
				
                view.Init(lot, _draggingEnabled, _onItemDropped, _onItemClick);
				view.ShowInUserStorage();
			}
		}

		/// <summary>
		/// ALL_COUNTABLES lists every type in the supplied container, so it needs _entities to be
		/// set; other tabs list all shell types. Types with a zero count are skipped.
		/// </summary>
		List<ShopCountableLot> GetShellLotsInStoreByType(ProductCategory category, WeaponCategory shellFilter)
		{
            IEnumerable<EntityType> entityTypes;
			if(category == ProductCategory.ALL_COUNTABLES)
				entityTypes = _entities.Quantities.Keys;
			else
                entityTypes = Entity.ReturnAllEntityTypeByCategory(EntityCategory.Shell);

			List<ShopCountableLot> lots = new List<ShopCountableLot>();

            foreach(var entityType in entityTypes)
			{
				int count = GetEntitiesCount(entityType);
				if(count == 0)
					continue;

				ShopCountableLot storable = new ShopCountableLot(entityType, count, _isInShop);

                // A type without a weapon config passes every filter below; with a config, BASIC
                // drops unique types, UNIQUE keeps only unique ones, and a category other than
                // NONE must match.
                WeaponConfigInfo conf = WeaponConfig.Instance.GetConfig(entityType);
				
				if(category == ProductCategory.BASIC && conf != null && conf.unique)
					continue;
				if(category == ProductCategory.UNIQUE && conf != null && !conf.unique)
					continue;
                if(shellFilter != WeaponCategory.NONE && conf != null && conf.category != shellFilter)
					continue;

				lots.Add(storable);
			}

            lots.Sort(SortShells);

            return lots;
        }

        /// <summary>
        /// Orders by weapon category, then by shell sector, then by the numeric type value, so two
        /// shells of the same category and sector fall back to type order.
        /// </summary>
        private int SortShells(ShopCountableLot item1, ShopCountableLot item2)
        {
            int cat1 = (int)ShellConfig.GetWeaponCategory(item1.Type);
            int cat2 = (int)ShellConfig.GetWeaponCategory(item2.Type);
            if(cat1 != cat2)
                return cat1.CompareTo(cat2);

            int sector1 = (int)ShellConfig.GetShellSector(item1.Type);
            int sector2 = (int)ShellConfig.GetShellSector(item2.Type);
            if(sector1 != sector2)
                return sector1.CompareTo(sector2);

            return ((int)item1.Type).CompareTo((int)item2.Type);
        }

		/// <summary>
		/// Outside IMPROVE it counts shells against the base's shell capacity (0 without a base);
		/// on IMPROVE it counts inventory items against the card capacity, and it swaps the
		/// matching header objects.
		/// </summary>
		private void UpdateShellsCountAndCap()
		{
			int itemsCount;
			int itemsCap;

			if (_tab != ProductCategory.IMPROVE)
			{
				itemsCount = GetEntitiesCount(EntityCategory.Shell);
				itemsCap = BaseModel == null ? 0 : BaseModel.GetStorageCapacity(EntityCategory.Shell);

				if (shellsCountAndCapParent != null)
					shellsCountAndCapParent.gameObject.SetActive(true);

				if(improvesCountAndCapPic != null)
					improvesCountAndCapPic.gameObject.SetActive(false);

				if(improvesParent != null)
					improvesParent.gameObject.SetActive(false);
			}
			else
			{
				itemsCount = PlayerModel.GetPlayer(_playerId).CurrInventoryItemsCount;
				itemsCap = PlayerModel.GetPlayer(_playerId).CurrCardsCapacity;

				if (shellsCountAndCapParent != null)
					shellsCountAndCapParent.gameObject.SetActive(false);

				if(improvesCountAndCapPic != null)
					improvesCountAndCapPic.gameObject.SetActive(true);

				if(improvesParent != null)
					improvesParent.gameObject.SetActive(true);
			}


			string format;
			// A count above the cap is wrapped in a colour tag; 12 of 10 shows the 12 tinted. With
			// no base the cap is 0, so any stored shell is tinted.
			if (itemsCount <= itemsCap)
				format = "{0}/{1}";
			else
				format = "[FF9A9A]{0}[-]/{1}";

			if (shellsCountAndCap != null)
				shellsCountAndCap.text = string.Format(format, itemsCount, itemsCap);
		}

        /// <summary>
        /// On the current player's own base the not-on-base panel is shown; for another player's
        /// base the access-level panel is shown instead.
        /// </summary>
        private void ShowBaseNotAccessible(bool currPlayersBase)
        {
            if(_notAccessibleParent != null)
                _notAccessibleParent.SetActive(true);

            if(_notEnoughAccessLevelParent != null)
                _notEnoughAccessLevelParent.SetActive(!currPlayersBase);

            if(_notOnBaseParent != null)
               _notOnBaseParent.SetActive(currPlayersBase); 
        }

        /// <summary>
        /// Per-frame order: ensure the minibot slot exists, animate the minibot counter, then step
        /// whichever endless scroll matches the tab.
        /// </summary>
        private void Update()
        {
            UpdateMinibotsDraggable(false);
			UpdateIndissolables();
			UpdateCountables();
			UpdateIdentifyables();
        }

        /// <summary>
        /// The category combo gets one entry per WeaponCategory value in enum order; NONE becomes
        /// the localized ALL entry with no icon, and its position is the default selection (-1 if
        /// NONE is missing).
        /// </summary>
        private void InitShellsFilters()
        {
            if(_shellCategorySelection != null)
            {
                List<string> icons = new List<string>();
                List<string> strings = new List<string>();
                int defaultInd = -1;
                foreach(WeaponCategory category in Enum.GetValues(typeof(WeaponCategory)))
                    if(category == WeaponCategory.NONE)
                    {
                        defaultInd = strings.Count;
                        strings.Add(AstroLordsLocalization.getValue("ALL"));
                        icons.Add(string.Empty);
                    }
                    else
                    {
                        icons.Add(AtlasManager.GetWeaponCategoryPicName(category));
                        strings.Add(AstroLordsLocalization.GetWeaponCategoryName(category));
                    }

                _shellCategorySelection.SetItems(icons, strings, defaultInd);
            }

            if(_premiumShellSelection != null)
            {
                List<string> strings = new List<string>();
                strings.Add(AstroLordsLocalization.getValue("ALL"));
                strings.Add(AstroLordsLocalization.getValue("SHOP_TAB_BASE"));
                strings.Add(AstroLordsLocalization.getValue("SHOP_TAB_UNIQUE"));
                _premiumShellSelection.SetItems(null, strings, 0);
            }
        }

        /// <summary>
        /// Maps the selected index back to a category by walking the enum in the same order
        /// InitShellsFilters used. An index that matches no value leaves NONE, which turns the
        /// filter off.
        /// </summary>
        public void OnShellCategorySelectionChange()
        {
            var selectedInd = _shellCategorySelection.SelectedInd;

            int iter = 0;
            WeaponCategory selectedCategory = WeaponCategory.NONE;
            foreach(WeaponCategory category in Enum.GetValues(typeof(WeaponCategory)))
            {
                if(iter == selectedInd)
                {
                    selectedCategory = category;
                    break;
                }

                ++iter;
            }

            UpdateFilter(selectedCategory);
        }

        /// <summary>
        /// Index 0 means all shells, 1 BASIC and 2 UNIQUE, matching the order of the strings added
        /// in InitShellsFilters.
        /// </summary>
        public void OnPremiumOrCommonSelectionChange()
        {
            var selectedInd = _premiumShellSelection.SelectedInd;
            ProductCategory cat = ProductCategory.ALL_SHELLS;
            if(selectedInd == 1)
                cat = ProductCategory.BASIC;
            if(selectedInd == 2)
                cat = ProductCategory.UNIQUE;
            
            UpdateFilter(cat);
        }




        private void InitIdentifyableFilters()
		{
            _identifyableEntityTypeFilter = null;
            _identifyableBuffTypeFilter = null;
            CardHolderView.InitSelection(_cardTypeSelection, _buffTypeSelection, null, null);

            UpdateBuffTypesComboboxVisibility();
        }

        /// <summary>
        /// The buff combo is visible only when the current type filter includes a card type that
        /// carries buffs.
        /// </summary>
        private void UpdateBuffTypesComboboxVisibility()
        {
            if(_buffTypeSelection != null)
                _buffTypeSelection.gameObject.SetActive(CardHolderView.ContainsCardWithBuffs(_identifyableEntityTypeFilter));
        }

        public void OnBuffsTypeSelectionChanged()
        {
            UpdateFilter(CardHolderView.GetSelectedBuffTypeFilter(_buffTypeSelection));
        }

        /// <summary>
        /// When the new type selection contains no buff-bearing cards, the buff combo returns to
        /// its first entry and the buff filter is cleared before the type filter is applied, so a
        /// stale buff filter cannot hide every card.
        /// </summary>
        public void OnCardTypeSelectionChanged()
        {
            var cardTypes = CardHolderView.GetCardTypeFilter(_cardTypeSelection);
            if(!CardHolderView.ContainsCardWithBuffs(cardTypes))
            {
                _buffTypeSelection.SelectedInd = 0;
                _identifyableBuffTypeFilter = null;
            }

            UpdateFilter(cardTypes);
        }
    }
}
