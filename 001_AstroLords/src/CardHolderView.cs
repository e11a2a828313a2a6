/*
 * Lists the cards of an observed card holder as slot views, adding empty placeholder slots for
 * unused artifact, officer and improve capacity. SetCardsHolder swaps the observer registration,
 * stores the drag and click callbacks and applies a filter. Each UpdateView rebuilds the filtered,
 * placeholder-padded, sorted list in _sortedModel and shows it by endless scroll, by pagination or
 * all at once. The static helpers fill the filter popups and turn a popup's selected index back
 * into a card-type, buff-type or contract-duration filter, so the item order in InitSelection and
 * in those helpers must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords;
using AstroLords.Base;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Shop;

public class CardHolderView : MonoBehaviour, IObserver
{
    [SerializeField]
	private UILabel _title;

    [SerializeField]
    private UIDraggablePanel _draggablePanel;
    [SerializeField]
    private StorageSlotView _itemPrefab;
    [SerializeField]
    private UIGrid _itemsParent;
    [SerializeField]
    private UITable _itemsParentTable;
    [SerializeField]
    private GameObject _noItemsParent;
    [SerializeField]
    private UILabel _artifactsCountAndLimit;
    [SerializeField]
    private UILabel _officersCountAndLimit;
    [SerializeField]
    private UILabel _improvesCountAndLimit;
    [SerializeField]
    private UILabel _inventoryCountAndLimit;
    [SerializeField]
    private UILabel _contractsCount;
    
    /// <summary>
    /// Pooled slot views. In paged mode, view k shows _sortedModel[startInd + k].
    /// </summary>
    private List<StorageSlotView> _itemViews = new List<StorageSlotView>();
    private bool _draggingEnabled;
    /// <summary>
    /// Stored by InitView and called by OnItemDropped. The lot is passed through an "as" cast, so
    /// it is null for lots that are not ShopIdentifiableLot.
    /// </summary>
    private Action<DragDropContainer, ShopIdentifiableLot> _onDropped;
    private bool _clickingEnabled;
    private Action<ShopIdentifiableLot> _onClicked;
    
    /// <summary>
    /// Cards that pass the filter plus placeholder models with id -1 and an empty name, in display
    /// order. Rebuilt from scratch on every UpdateView.
    /// </summary>
    private List<CardModel> _sortedModel = new List<CardModel>();

    [SerializeField]
    private bool _endlessScroll;
    [SerializeField]
    private UISprite _startScrollHelper;
    [SerializeField]
    private UISprite _endScrollHelper;
    /// <summary>
    /// Scroll position kept between frames and passed by ref to the endless-scroll helpers.
    /// </summary>
    private int _currOffset;

    [SerializeField]
    private int _pageSize = 8;
    [SerializeField]
    private PaginationView _pagination;    
    
    private CardFilter _cardFilter;
    
    /// <summary>
    /// The observed holder changed, so rebuild the whole list.
    /// </summary>
    void IObserver.UpdateData(IObservable data)
    {
        UpdateView();
    }

    /// <summary>
    /// Opens the holder popup for browsing only: no filter and no dragging. Clicking is on with a
    /// null handler, so a click falls back to the item info popup in OnItemClicked.
    /// </summary>
    public static void Show(IReadonlyCardsHolder cards, string title)
    {
	    var cardHolderView = PopUpController.Instance.showPopUp("General/CardHolderViewPopup").GetComponent<CardHolderView>();
        cardHolderView.SetCardsHolder(cards, null, false, null, true, null);

        if (cardHolderView._title != null)
        {
            cardHolderView._title.text = title;
        }
    }
    
    public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
    
    public IReadonlyCardsHolder ShownCards { get; private set; }
    
    public void SetCardsHolder(IReadonlyCardsHolder shownCards, CardFilter filter, bool draggingEnabled,
        Action<DragDropContainer, ShopIdentifiableLot> onDropped, bool clickingEnabled, Action<ShopIdentifiableLot> onClicked)
    {
        // Unregister from the old holder before registering with the new one. If the same holder
        // is passed again, it is removed and then added back.
        if (ShownCards != null)
        {
            ShownCards.RemoveObserver(this);
        }
        if (shownCards != null)
        {
            shownCards.AddObserver(this);
        }
        var changed = ShownCards != shownCards;
        ShownCards = shownCards;
        // Scroll resets only when a different holder is shown. InitView resets the panel again
        // regardless.
        if (changed && _draggablePanel != null)
        {
            _draggablePanel.ResetPosition();
        }
        // InitView ends in SetFilter, which already runs UpdateView, so _sortedModel is current
        // when the pagination count below is read.
        InitView(filter, draggingEnabled, onDropped, clickingEnabled, onClicked);
        if (ShownCards != null)
        {
            UpdateView();
            if (_pagination != null)
            {
                // The second argument is true here and false in UpdateView, so the first fill
                // after a new holder is flagged differently from later refreshes.
                _pagination.SetItemsCount(_sortedModel.Count, true);
            }
        }
    }

    void OnEnable()
    {
        if (ShownCards != null)
        {
            // Catches changes made while the object was disabled, when no observer was registered.
            UpdateView();
        }
        if (_pagination != null)
        {
            _pagination.OnPageChanged += OnPageChanged;
        }
    }

    void OnDisable()
    {
        // Passing a null holder unregisters the observer and clears the callbacks, so a disabled
        // view gets no updates. UpdateView returns early with no holder.
        SetCardsHolder(null, null, false, null, false, null);
        if (_pagination != null)
        {
            _pagination.OnPageChanged -= OnPageChanged;
        }
    }

    private GameObject ItemsParent
    {
        get
        {
            // Uses the grid when one is assigned and otherwise the table. One of the two must be
            // set.
            return _itemsParent != null ? _itemsParent.gameObject : _itemsParentTable.gameObject;
        }
    }
    
    private void InitView(CardFilter cardFilter, bool draggingEnabled, Action<DragDropContainer, ShopIdentifiableLot> onDropped, 
        bool clickingEnabled, Action<ShopIdentifiableLot> onClicked)
    {        
        if (_draggablePanel != null)
        {
            _draggablePanel.ResetPosition();
        }
        _draggingEnabled = draggingEnabled;
        _onDropped = onDropped;
        _clickingEnabled = clickingEnabled;
        _onClicked = onClicked;
        if (_itemPrefab != null)
        {
            // The prefab serves only as a template for cloned slot views, so it is hidden itself.
            _itemPrefab.gameObject.SetActive(false);            
        }
        SetFilter(cardFilter);
    }
    
    public void UpdateView()
    {
        // Returns with no holder, which also keeps _cardFilter from being read before SetFilter
        // has run.
        if (ShownCards == null)
        {
            return;
        }
        if (_artifactsCountAndLimit != null)
        {
            _artifactsCountAndLimit.text = string.Format("{0}/{1}", ShownCards.ArtifactsCount, ShownCards.ArtifactsCapacity);
        }
        if (_officersCountAndLimit != null)
        {
            _officersCountAndLimit.text = string.Format("{0}/{1}", ShownCards.OfficersCount, ShownCards.OfficersCapacity);
        }
        if (_improvesCountAndLimit != null)
        {
            _improvesCountAndLimit.text = string.Format("{0}/{1}", ShownCards.ImprovesCount, ShownCards.ImprovesCapacity);
        }
        if (_inventoryCountAndLimit != null)
        {
            // The inventory label uses the current player's inventory item count, not a count from
            // ShownCards, against the holder's total capacity.
            _inventoryCountAndLimit.text = string.Format("{0}/{1}", PlayerModel.CurrPlayer.CurrInventoryItemsCount, ShownCards.TotalCapacity);
        }
        if (_contractsCount != null)
        {
            _contractsCount.text = ShownCards.GetCardsCountByType(EntityType.Contract).ToString();
        }
        
        // Improves get at most one empty slot, and only while count < capacity. Artifacts and
        // officers get one slot per free place: capacity 5 with 3 artifacts gives 2 placeholders.
        // Mathf.Max keeps this at 0 when count is over capacity.
        var improvesPlaceholders = ShownCards.ImprovesCount < ShownCards.ImprovesCapacity ? 1 : 0;
        // Placeholders show only for card types the current filter lets through.
        if (!_cardFilter.ContainsByCardType(EntityType.Improve))
        {
            improvesPlaceholders = 0;
        }
        var artifactsPlaceholders = Mathf.Max(0, ShownCards.ArtifactsCapacity - ShownCards.ArtifactsCount);
        if (!_cardFilter.ContainsByCardType(EntityType.Artifact))
        {
            artifactsPlaceholders = 0;
        }
        var officersPlaceholders = Mathf.Max(0, ShownCards.OfficersCapacity - ShownCards.OfficersCount);
        if (!_cardFilter.ContainsByCardType(EntityType.Officer))
        {
            officersPlaceholders = 0;
        }
        _sortedModel.Clear();
        foreach (var card in ShownCards)
        {
            if (!_cardFilter.Contains(card))
            {
                continue;
            }
            _sortedModel.Add(card);
        }
        
        for (int i = 0; i < artifactsPlaceholders; i++)
        {
            // Placeholder: id -1 disables dragging in SetView, and the empty name makes the sort
            // put it after real cards.
            _sortedModel.Add(new ArtefactModel(-1, string.Empty));
        }
        for (int i = 0; i < officersPlaceholders; i++)
        {
            _sortedModel.Add(new OfficerModel(-1, string.Empty, -1, -1, false));
        }
        for (int i = 0; i < improvesPlaceholders; i++)
        {
            _sortedModel.Add(new ImproveModel(-1, string.Empty, -1, -1, false));
        }
        
        // The sort runs after the placeholders are added, so they end up at the end of the list.
        _sortedModel.Sort(SortCards);        
        
        if (_noItemsParent != null)
		{
			// The empty hint shows only when there are neither cards nor placeholders.
			_noItemsParent.SetActive(_sortedModel.Count == 0);
		}
        
        if (_endlessScroll)
        {
            // Endless scroll and pagination are exclusive. ShowItemsPage asserts that endless
            // scroll is off.
            AppUtils.UpdateEndlessScrollItems(_sortedModel, _itemViews, SetView, _itemPrefab, _draggablePanel, _itemsParent, 
                ref _currOffset, _pageSize, false, _startScrollHelper, _endScrollHelper);
        }
        else
        {
            if (_pagination != null)
            {
                _pagination.SetItemsCount(_sortedModel.Count, false);
            }
            ShowItemsPage();
        }
    }
    
    public void UpdateAfterDragging()
    {
	    // Views with dragging off never start a drag, so there is nothing to refresh.
	    if (!_draggingEnabled)
	    {
		    return;
	    }
	    if (_endlessScroll)
	    {
		    // Unlike the per-frame call in Update, this passes an extra true argument to the
		    // endless-scroll helper, so the scroll refreshes after a drag ends.
		    AppUtils.UpdateEndlessScroll(_sortedModel, _itemViews, SetView, _itemPrefab, _draggablePanel, _itemsParent, 
			    ref _currOffset, _pageSize, false, true);
	    }
	    else
	    {
		    // In paged mode the whole list is rebuilt, so the dragged slot is redrawn in its
		    // sorted place.
		    UpdateView();
	    }
    }

    void Update() 
    {
        if (_endlessScroll && _sortedModel != null && _draggablePanel != null)
        {
            // Endless scroll is refreshed every frame while the panel moves.
            AppUtils.UpdateEndlessScroll(_sortedModel, _itemViews, SetView, _itemPrefab, _draggablePanel, _itemsParent, 
                ref _currOffset, _pageSize, false);
        }
    }
    
    private void SetView(CardModel model, StorageSlotView view)
    {
        // Each view gets a fresh lot for its model. Placeholders (id -1) are never draggable, even
        // when dragging is on.
        view.Init(new ShopCardLot(model, false), _draggingEnabled && model.id != -1, OnItemDropped, OnItemClicked);
    }

    private void ShowItemsPage()
    {
        AppUtils.Assert(!_endlessScroll, "CardHooderView cant use endless scroll and pagination simultaneously");
        int startInd;
        int endInd;
        // Without pagination every item is shown. With an empty list endInd is -1 and showCount
        // becomes 0.
        if (_pagination == null)
        {
            startInd = 0;
            endInd = _sortedModel.Count - 1; 
        }
        else
        {
            startInd = _pagination.StartInd;
            endInd = _pagination.EndInd;
        }
        var showCount = Mathf.Max(0, endInd - startInd + 1);
        // Grows or shrinks the pool to showCount before the loop indexes _itemViews[i - startInd].
        AppUtils.AdjustViewsCount(_itemViews, ItemsParent, _itemPrefab, showCount);
        for (int i = startInd; i <= endInd; i++)
        {            
            SetView(_sortedModel[i], _itemViews[i - startInd]);
        }
        if (_itemsParent != null)
        {
            MonoBehaviourInstance.RepositionAfterSmallDelay(_itemsParent);
        }
        if (_itemsParentTable != null)
        {
            MonoBehaviourInstance.RepositionAfterSmallDelay(_itemsParentTable);
        }
    }

    /// <summary>
    /// A page change redraws only the visible slice. It does not re-filter or re-sort.
    /// </summary>
    private void OnPageChanged(int page)
    {
        ShowItemsPage();
        if (_draggablePanel != null)
        {
            _draggablePanel.ResetPosition();
        }
    }
        
    private void OnItemDropped(DragDropContainer target, ShopLot lot)
    {
        if (_onDropped != null)
        {
            _onDropped(target, lot as ShopIdentifiableLot);
        }
    }
    
    private void OnItemClicked(ShopLot lot)
    {
        // Clicks are ignored unless enabled. With no handler, the info popup is shown for the lot.
        if (_clickingEnabled)
        {
            if (_onClicked != null)
            {
                _onClicked(lot as ShopIdentifiableLot);
            }
            else
            {
                ShopItemInfoPopup.ShowIdentifiableInfo(lot as ShopIdentifiableLot);
            }
        }
    }
        
    /// <summary>
    /// Chained comparison, where each step is consulted only on a tie in the earlier ones: real
    /// cards before placeholders, then card type, then cover type, then name, then duration.
    /// </summary>
    private int SortCards(CardModel item1, CardModel item2)
    {
        var res = SortCardsThanPlaceHolders(item1, item2);
        if (res == 0)
        {
            res = SortCardsByType(item1, item2);
        }
        if (res == 0)
        {
            res = SortCardsByCoverType(item1, item2);
        }
        if (res == 0)
        {
            res = SortCardsByAlphabet(item1, item2);
        }
        if (res == 0)
        {
            res = SortCardsByDuration(item1, item2);
        }
	    return res;
    }

    private int SortCardsThanPlaceHolders(CardModel item1, CardModel item2)
    {
        var item1IsPlaceholder = string.IsNullOrEmpty(item1.name);
        var item2IsPlaceholder = string.IsNullOrEmpty(item2.name);
        if (item1IsPlaceholder == item2IsPlaceholder)
        {
            return 0;
        }
        // A positive result puts item1 after item2, so a placeholder sorts behind any named card.
        return item1IsPlaceholder ? 1 : -1;
    }
    
    private int SortCardsByType(CardModel item1, CardModel item2)
    {
        var item1Priority = GetTypeSortPriority(item1.EnhancementCardType);
        var item2Priority = GetTypeSortPriority(item2.EnhancementCardType);
        // Compares the two priorities through MathHlp.Sign of their difference, so a lower
        // priority number comes first: artifacts (0) before officers (1).
        return MathHlp.Sign(item1Priority - item2Priority);
    }
    
    private int GetTypeSortPriority(EntityType cardType)
    {
        // Types not listed, including Surprise, all share the last priority (6) and fall through
        // to the later comparisons.
        switch (cardType)
        {
            case EntityType.Artifact: return 0;
            case EntityType.Officer: return 1;
            case EntityType.Improve: return 2;
            case EntityType.Boss: return 3;            
            case EntityType.Contract: return 4;
            case EntityType.QuestCard: return 5;            
            default: return 6;
        }
    }
    
    private int SortCardsByCoverType(CardModel item1, CardModel item2)
    {
        var item1Priority = GetCoverTypeSortPriority(item1.cardCoverType);
        var item2Priority = GetCoverTypeSortPriority(item2.cardCoverType);
        return MathHlp.Sign(item1Priority - item2Priority);
    }

    private int GetCoverTypeSortPriority(CardCoverType cardType)
    {
#pragma warning disable 618
        switch (cardType)
        {
            case CardCoverType.GOLD: return 0;
            case CardCoverType.SILVER: return 1;
            case CardCoverType.BRONZE: return 2;
            case CardCoverType.REGULAR: return 3;
            default: return 4;
        }
#pragma warning restore 618    
    }

    private int SortCardsByAlphabet(CardModel item1, CardModel item2)
    {
        // Two contracts are never ordered by name, so their order is decided by duration.
        if (item1.EnhancementCardType == EntityType.Contract && item2.EnhancementCardType == EntityType.Contract)
        {
            return 0;
        }
        var name1 = item1.name;
        var name2 = item2.name;
        // A null name gives a tie rather than an exception. Placeholders use string.Empty, so they
        // still compare here.
        if (name1 == null || name2 == null)
        {
            return 0;
        }
        return name1.CompareTo(name2);
    }
    
    private int SortCardsByDuration(CardModel item1, CardModel item2)
    {
        var duration1 = item1 == null ? -1 : item1.Duration;
        var duration2 = item2 == null ? -1 : item2.Duration;
        // Negated, so larger durations come first: durations 3 and 1 give -Sign(2), which puts
        // item1 first.
        return -MathHlp.Sign(duration1 - duration2);
    }

    public static bool ContainsCardWithBuffs(List<EntityType> cardTypeFilter)
    {
        // A null filter means every type is allowed, so it counts as containing buff-carrying
        // cards.
        return cardTypeFilter == null ||
               cardTypeFilter.Contains(EntityType.Officer) ||
               cardTypeFilter.Contains(EntityType.Artifact) ||
               cardTypeFilter.Contains(EntityType.Improve);
    }

    public void SetFilter(CardFilter cardFilter)
    {
        _cardFilter = cardFilter;
        if (_cardFilter == null)
        {
            // A null filter becomes a CardFilter built with nulls, so UpdateView can always call
            // it.
            _cardFilter = new CardFilter(null, null);
        }
        UpdateView();
        if (_draggablePanel != null)
        {
            _draggablePanel.ResetPosition();
        }
    }

    public static void InitSelection(PopupListWithIcons cardTypeSelection, PopupListWithIcons buffTypeSelection, 
        PopupListWithIcons ownerTypeSelection, PopupListWithIcons contractDurationSelection)
    {
        if (cardTypeSelection != null)
        {
            var headers = new List<string>();
            // The order here must match the cases in GetCardTypeFilter: 0 all, 1 artifact, 2
            // officer, 3 improve, 4 other.
            headers.Add(AstroLordsLocalization.getValue("ALL"));
            headers.Add(AstroLordsLocalization.getValue("cardType_ARTIFACT_TITLE"));
            headers.Add(AstroLordsLocalization.getValue("cardType_OFFICER_TITLE"));
            headers.Add(AstroLordsLocalization.getValue("cardType_IMPROVE_TITLE"));
            headers.Add(AstroLordsLocalization.getValue("statistics_OTHER_TITLE"));
            cardTypeSelection.SetItems(null, headers, 0);
        }
        
        if (buffTypeSelection != null)
        {
            var icons = new List<string>();
            var headers = new List<string>();

            var selected = 0;
            headers.Add(AstroLordsLocalization.getValue("ALL"));
            // Index 0 is "all" with an empty icon. Each later index k maps to the k-th
            // BuffTypeNameToType value, matching the walk in GetSelectedBuffTypeFilter.
            icons.Add(string.Empty);
            
            foreach (var battInfo in StatisticsConfigInfo.BuffTypeNameToType.Values)
            {
                icons.Add(battInfo.icon);
                headers.Add(battInfo.LocalizedName);
            }
            buffTypeSelection.SetItems(icons, headers, selected);
        }

        if (ownerTypeSelection != null)
        {
            var icons = new List<string>();
            var headers = new List<string>();
            var ids = new ArrayList();
            var selected = 0;
            
            headers.Add(AstroLordsLocalization.getValue("ALL"));
            icons.Add(string.Empty);
            // The ids run parallel to the headers: 0 means all owners, -1 means free cards, then
            // one entry per owned lord and then per base. The literals are added as long values.
            ids.Add(0L);
            
            headers.Add(AstroLordsLocalization.getValue("FREE"));
            icons.Add(string.Empty);
            ids.Add(-1L);
            
            foreach (var lord in BaseView2.ShownPlayer.OwnLords)
            {
                icons.Add(AtlasManager.GetLordIcon(lord.type));
                headers.Add(lord.name);
                ids.Add(lord.Id);
            }
            foreach (var starbase in BaseView2.ShownPlayer.Bases)
            {
                icons.Add(AtlasManager.GetBuildingPicNameNoGlow(EntityType.Starbase));
                headers.Add(starbase.Name);
                ids.Add(starbase.Id);
            }
            
            ownerTypeSelection.SetItems(icons, headers, selected, ids);
        }

        if (contractDurationSelection != null)
        {
            var headers = new List<string>();
            headers.Add(AstroLordsLocalization.getValue("ALL"));
            foreach (var duration in ConfigContracts.DurationNames)
            {
                // Each header shows a configured duration formatted by
                // ToDayHourMinutesSecondsString(3). Index k here maps to DurationNames entry k-1
                // in GetSelectedContractDuration.
                headers.Add(ConfigContracts.GetContractDurationByName(duration).ToDayHourMinutesSecondsString(3));
            }
            contractDurationSelection.SetItems(null, headers, 0);
        }
    }
    
    public static StatisticsConfigInfo GetSelectedBuffTypeFilter(PopupListWithIcons buffTypeSelection)
    {
        var selectedInd = buffTypeSelection.SelectedInd;
        // Index 0 is "all", so no buff filter is returned.
        if (selectedInd == 0)
        {
            return null;
        }
        var ind = 1;
        StatisticsConfigInfo res = null;
        // Walks the values in the same order InitSelection added them. With SelectedInd 2 the
        // second value is returned. An index past the end returns null.
        foreach (var buffInfo in StatisticsConfigInfo.BuffTypeNameToType.Values)
        {
            if (ind == selectedInd)
            {
                res = buffInfo;
                break;
            }
            ind++;
        }
        return res;
    }
    
    public static List<EntityType> GetCardTypeFilter(PopupListWithIcons cardTypeSelection)
    {
        switch (cardTypeSelection.SelectedInd)
        {
            case 0: return null;
            case 1: return new List<EntityType> {EntityType.Artifact};
            // The officer option also matches contracts, and contracts appear again under the
            // "other" option.
            case 2: return new List<EntityType> {EntityType.Officer, EntityType.Contract};
            case 3: return new List<EntityType> {EntityType.Improve};
            case 4: return new List<EntityType> {EntityType.Contract, EntityType.QuestCard, EntityType.Boss, EntityType.Surprise};
        }
        return null;
    }
    
    /// <summary>
    /// Returns a duration name, not a time span. Index 0 is "all" and gives null.
    /// </summary>
    public static string GetSelectedContractDuration(PopupListWithIcons contractDurationSelection)
    {
        var selectedInd = contractDurationSelection.SelectedInd;
        if (selectedInd == 0)
        {
            return null;
        }
        var ind = 0;
        foreach (var duration in ConfigContracts.DurationNames)
        {
            if(ind == selectedInd - 1)
            {
                return duration;
            }
            ind++;
        }
        return null;
    }
}
