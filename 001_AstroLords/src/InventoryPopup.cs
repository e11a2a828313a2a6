/*
 * Inventory popup that lists the cards of the player shown in the base view. The cards are
 * gathered from the player, its own lords and its bases, with card-type, buff-type and owner
 * filters. OnEnable builds the view and then subscribes to the player's card changes. Every change
 * rebuilds everything through InitView, which also resets the owner choice to all and clears the
 * filter. Choosing an owner rebuilds the card list, while choosing a type only updates the filter.
 */
using UnityEngine;
using AstroLords.Cards;
using AstroLords.Player;
using AstroLords.Observers;
using AstroLords.Domain;
using AstroLords.Base;
using System;

public class InventoryPopup:MonoBehaviour, IObserver
{
	[SerializeField] private CardHolderView _inventoryView;
	
	[SerializeField] private PopupListWithIcons _cardTypeSelection;
	[SerializeField] private PopupListWithIcons _buffTypeSelection;
	[SerializeField] private PopupListWithIcons _ownerSelection;

    private CardFilter _filter;
	private long _ownerId;
	
	CardsHolder _cards;

    private PlayerModel _observedPlayer;

	public static void Show()
	{
        PopUpController.Instance.showPopUp("Profile/ProfileInventoryPopUp");
	}
	
	void OnEnable()
	{
		// InitView reads BaseView2.ShownPlayer itself, and it runs before the subscription below.
		InitView();
        _observedPlayer = BaseView2.ShownPlayer;
        if (_observedPlayer !=null)
        {
            _observedPlayer.AddCardsObserver(this);
        }
    }

    void OnDisable()
    {
        if (_observedPlayer != null)
        {
            _observedPlayer.RemoveCardsObserver(this);
        }
        _observedPlayer = null;
    }

	private void InitView()
	{
        _filter = new CardFilter(null, null);

		// Owner id 0 means every owner.
		_ownerId = 0;
		
		CardHolderView.InitSelection(_cardTypeSelection, _buffTypeSelection, _ownerSelection, null);

        InitCardHolder();
		
		UpdateCardHolderFilters();
	}
	
	public void UpdateData(IObservable data)
    {
		// Any card change resets the filter, the owner choice and the dropdown selections, not
		// just the list.
		InitView();
	}
	
	private void InitCardHolder()
	{
		_cards = new CardsHolder();
		
		// Player-level cards and one surprise card per Surprise entity are included for owner 0 or
		// -1. Owner -1 therefore shows only player-level cards, unless a lord or base also has id
		// -1.
		if (_ownerId == 0 || _ownerId==-1)
		{
			foreach(var card in BaseView2.ShownPlayer.Cards)
			{
				_cards.Add(card);
			}
            for (int i = 0; i < BaseView2.ShownPlayer.EntitiesCount(EntityType.Surprise); i++)
            {
                _cards.Add(new SurprizeCardModel());
            }
		}

        foreach (var ownLord in BaseView2.ShownPlayer.OwnLords)
        {
			// A specific owner id keeps only the lord or base with that id.
			if (ownLord.Id == _ownerId || _ownerId == 0)
			{
                foreach (var card in ownLord.CardsHolder) _cards.Add(card);
            }
		}
		foreach(var ownBase in BaseView2.ShownPlayer.Bases)
		{
			if (ownBase.Id == _ownerId || _ownerId == 0)
			{
                foreach (var card in ownBase.Starbase.CardsHolder) _cards.Add(card);
            }
		}
		
		_inventoryView.SetCardsHolder(_cards, _filter, false, null, true, (clickedLot) => 
            {
                AstroLords.Shop.ShopItemInfoPopup.ShowInfoPopup(clickedLot);
            });
	}
	
	private void UpdateCardHolderFilters()
	{		
		_inventoryView.SetFilter(_filter);
	}
			
	public void OnBuffsTypeSelectionChanged()
	{
		_filter.SetBuffTypeFilter(CardHolderView.GetSelectedBuffTypeFilter(_buffTypeSelection));
		UpdateCardHolderFilters();
	}
	
	public void OnCardTypeSelectionChanged()
	{
	    _filter.SetCardTypeFilter(CardHolderView.GetCardTypeFilter(_cardTypeSelection));

	    // If contracts are among the chosen card types, the buff dropdown goes back to its first
	    // entry and the buff filter is cleared.
	    if (_filter.ContainsByCardType(EntityType.Contract))
	    {
	        _buffTypeSelection.SelectedInd = 0;
	        _filter.SetBuffTypeFilter(null);
	    }
		UpdateCardHolderFilters();
	}
	
	public void OnOwnerTypeSelectionChanged()
	{
        // SelectedItem holds the owner id as a boxed long. Choosing the same owner again does
        // nothing, and a rebuild keeps the current _filter.
        long selectedOwnerId = (long)_ownerSelection.SelectedItem;
		if (selectedOwnerId == _ownerId)
            return;
		_ownerId = selectedOwnerId;
		InitCardHolder();
	}
	
	public void OnClosePressed()
	{
		PopUpController.Instance.closePopup();
	}
}
