/*
 * Pairs two CardHolderView lists: the owning player's inventory and the cards in use by either a
 * captain or a starbase, never both at once. InitCaptain or InitStarbase must run first to pick
 * the owner, set up both lists and reset the filter. Dragging from one list onto the other list's
 * target equips or unequips a card through StarbaseController or HangarService. Improves and
 * clicks go to a set/unset popup instead. Both lists share one CardFilter driven by the card-type
 * and buff-type popups.
 */
using System;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Shop;
using UnityEngine;

public class CardsDraggingView : MonoBehaviour
{
    [SerializeField]
    private CardHolderView _inventoryView;
    [SerializeField]
    private CardHolderView _cardsInUseView;
    [SerializeField]
    private GameObject _inventoryNotEnoughAccessLevel;
	[SerializeField]
	private GameObject _notOnBaseParent;
    [SerializeField]
    private bool _disableDrag;

    private LordInfo _captain;
    private IReadonlyStarbaseModel _starbase;
    /// <summary>
    /// True when a captain is shown. The Init methods keep _captain and _starbase mutually
    /// exclusive.
    /// </summary>
    private bool CaptainOrStarbase
    {
        get { return _captain != null; }
    }
    private long BaseId
    {
        get { return CaptainOrStarbase ? _captain.position.BaseId : _starbase.BaseId; }
    }
    /// <summary>
    /// For a captain, the captain's own EquippingAllowed flag decides. For a starbase, the owner's
    /// base model must have full control access. Any missing player or base gives false.
    /// </summary>
    private bool EquippingEnabled
    {
        get 
        {
            if (CaptainOrStarbase)
            {
                return _captain.EquippingAllowed;
            }
            if (_starbase == null)
            {
                return false;
            }
            var player = PlayerModel.GetPlayer(_starbase.PlayerId);
            if (player == null)
            {
                return false;
            }
            var baseModel = player.GetBaseModel(_starbase.BaseId);
            if (baseModel == null)
            {
                return false;
            }
            return baseModel.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL;
        }
    }

    [SerializeField]
    private DragDropContainer _inventoryDragTarget;
    [SerializeField]
    private DragDropContainer _inUseDragTarget;

    public void InitStarbase(long baseId, long playerId)
    {
        var baseModel = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
        _starbase = baseModel.Starbase;
        _captain = null;
        // EquippingEnabled is read after _starbase and _captain are set, so it reflects this
        // owner. Dragging also stays off when _disableDrag is set.
        _inventoryView.SetCardsHolder(PlayerModel.GetPlayer(playerId).Cards, null, EquippingEnabled && !_disableDrag, 
            OnItemFromInventoryDropped, true, OnItemFromInventoryClicked);
        _cardsInUseView.SetCardsHolder(_starbase.CardsHolder, null, EquippingEnabled && !_disableDrag, 
            OnItemFromInUseDropped, true, OnItemFromInUseClicked);
        InitSelection();
        ShowNotEnoughAccessLevelForInventory(_starbase.PlayerId);
    }

    public void InitCaptain(LordInfo captain)
    {
        _captain = captain;
        _starbase = null;
        _inventoryView.SetCardsHolder(PlayerModel.GetPlayer(captain.PlayerId).Cards, null, EquippingEnabled && !_disableDrag, 
            OnItemFromInventoryDropped, true, OnItemFromInventoryClicked);
        _cardsInUseView.SetCardsHolder(_captain.CardsHolder, null, EquippingEnabled && !_disableDrag, 
            OnItemFromInUseDropped, true, OnItemFromInUseClicked);
        InitSelection();
        ShowNotEnoughAccessLevelForInventory(_captain.PlayerId);
    }

    /// <summary>
    /// Two flags pick at most one of two panels. The access warning shows when there is neither
    /// access nor the "not on base" case. The not-on-base panel shows when there is no access and
    /// that case applies. If the warning object is not assigned, neither panel is touched.
    /// </summary>
    private void ShowNotEnoughAccessLevelForInventory(long playerId)
    {
        if (_inventoryNotEnoughAccessLevel == null)
        {
            return;
        }
        var showAccess = false;
        var showOnBase = false;
        var player = PlayerModel.GetPlayer(playerId);
	    if (player!=null)
			{
		    if (_captain != null)
		    {
			    // A captain docked at a base counts as having access if any of the player's bases
			    // has at least full control.
			    if (_captain.position.Type == BaseLordLocation.LordsPositionType.BASE)
			    {
				    foreach (var baseInfo in player.Bases)
				    {
					    if (baseInfo.AccessLevel >= ObtainedAccessLevel.FULL_CONTROLL)
					    {
						    showAccess = true;
						    break;
					    }
				    }
			    }
				else
				{
					showAccess = false;
					showOnBase = true;
				}
		    }
		    else
		    {
			    // For a starbase, access comes from the maximum access level allowed by the
			    // diplomatic relation between that player's name and PlayerType.USER.
			    var relationType = DiplomacyService.instance.getRelation(PlayerModel.GetPlayer(playerId).Name, PlayerType.USER);
			    showAccess = relationType.GetMaxAccessLevel() >= ObtainedAccessLevel.FULL_CONTROLL;
				showOnBase = false;
		    }
			}
	    if (BattleClient.BattleEntered)
	    {
		    // During a battle the not-on-base panel takes priority, overriding the other results.
		    showOnBase = true;
	    }
        _inventoryNotEnoughAccessLevel.SetActive(!showAccess && !showOnBase);
		if (_notOnBaseParent != null)
		{
			_notOnBaseParent.SetActive(!showAccess && showOnBase);
		}
    }

    private void OnItemFromInventoryDropped(DragDropContainer target, ShopIdentifiableLot lot)
    {
        // The source list is refreshed first, even for drops outside the target, so the dragged
        // slot returns to its place.
        _inventoryView.UpdateAfterDragging();
        if (target != _inUseDragTarget)
        {
            return;
        }
        var card = _inventoryView.ShownCards.GetCard(lot.Id);
        // Cards that cannot be equipped are silently ignored on drop. Improves always go through
        // the confirmation popup.
        if (card.CanBeEquipped)
        {
            if (card is ImproveModel)
            {
                ShowCardSetUnsetPopup(lot);
            }
            else if (_starbase != null)
            {
                // The starbase path sends a server request. The captain path applies the card
                // directly, with true meaning equip.
                StarbaseController.SendSetCard(card.id, _starbase.BaseId, _starbase.PlayerId);
            }
            else
            {
                HangarService.Instance.ApplyCardOnCaptain(_captain, card, true);
            }
        }
    }

    private void OnItemFromInventoryClicked(ShopIdentifiableLot lot)
    {   
        var card = _inventoryView.ShownCards.GetCard(lot.Id);
        if (!card.CanBeEquipped)
        {
            // Non-equippable cards only get the read-only info popup.
            ShopItemInfoPopup.ShowInfoPopup(new ShopCardLot(card, false));
            return;
        }
        ShowCardSetUnsetPopup(lot);
    }
    
    private void OnItemFromInUseDropped(DragDropContainer target, ShopIdentifiableLot lot)
    {
        _cardsInUseView.UpdateAfterDragging();
        if (target != _inventoryDragTarget)
        {
            return;
        }
        // No CanBeEquipped check is needed when removing. The captain path passes false to
        // unequip.
        var card = _cardsInUseView.ShownCards.GetCard(lot.Id);
        if (card is ImproveModel)
        {
            ShowCardSetUnsetPopup(lot);
        }
        else if (_starbase != null)
        {
            StarbaseController.SendUnsetCard(card.id, _starbase.BaseId, _starbase.PlayerId);
        }
        else
        {
            HangarService.Instance.ApplyCardOnCaptain(_captain, card, false);
        }
    }
    
    private void OnItemFromInUseClicked(ShopIdentifiableLot lot)
    {
        ShowCardSetUnsetPopup(lot);
    }

    private void ShowCardSetUnsetPopup(ShopIdentifiableLot lot)
    {
        // Looks in the in-use holder first and falls back to the inventory, so one popup method
        // serves both lists.
        var card = _cardsInUseView.ShownCards.GetCard(lot.Id);
        if (card == null)
        {
            card = _inventoryView.ShownCards.GetCard(lot.Id);
        }
        // Contracts never open the set/unset popup.
        if (card is ContractModel)
        {
            return;
        }
        if (CaptainOrStarbase)
        {
            // A captain who may not equip gets the read-only info popup. Starbases always get the
            // set/unset popup.
            if (_captain.EquippingAllowed)
            {
                SetUnsetCardPopup.Show(card, _captain);
            }
            else
            {
                ShopItemInfoPopup.ShowInfoPopup(lot);
            }
        }
        else
        {
            SetUnsetCardPopup.Show(card, _starbase);
        }
    }	

    [SerializeField]
    private PopupListWithIcons _cardTypeSelection;
    [SerializeField]
    private PopupListWithIcons _buffTypeSelection;
    private CardFilter _cardFilter;
	
    private void InitSelection()
    {        
        // Starts with a CardFilter built with nulls. The owner and duration popups are not used in
        // this view.
        _cardFilter = new CardFilter(null, null);
		CardHolderView.InitSelection(_cardTypeSelection, _buffTypeSelection, null, null);
        UpdateBuffTypesComboboxVisibility();
    }
    
    private void UpdateBuffTypesComboboxVisibility()
    {
        if (_buffTypeSelection != null)
        {
            // The buff popup is hidden while the filter reports QuestCard among its types, which
            // happens for the "other" card-type option.
            _buffTypeSelection.gameObject.SetActive(!_cardFilter.ContainsFilterWithCardType(EntityType.QuestCard));
        }
    }
    
    public void OnBuffsTypeSelectionChanged()
    {
        _cardFilter.SetBuffTypeFilter(CardHolderView.GetSelectedBuffTypeFilter(_buffTypeSelection));
        UpdateFilters();
    }
    
    public void OnCardTypeSelectionChanged()
    {
        _cardFilter.SetCardTypeFilter(CardHolderView.GetCardTypeFilter(_cardTypeSelection));
        if (_cardFilter.ContainsFilterWithCardType(EntityType.Contract))
        {
            // Choosing an option that includes contracts resets the buff popup to "all" and clears
            // the buff filter, so the popup and the filter stay in agreement.
            _buffTypeSelection.SelectedInd = 0;
            _cardFilter.SetBuffTypeFilter(null);
        }
        UpdateFilters();
    }
    
    private void UpdateFilters()
    {
        // Both lists receive the same CardFilter instance. Each SetFilter rebuilds its list and
        // resets its scroll.
        _inventoryView.SetFilter(_cardFilter);
        _cardsInUseView.SetFilter(_cardFilter);
        UpdateBuffTypesComboboxVisibility();
    }
}
