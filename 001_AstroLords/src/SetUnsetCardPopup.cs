/*
 * Shows one card against either a starbase or a captain and lets the player attach it to that
 * target or detach it. The static Show entry points pick a popup prefab by UI mode and card kind,
 * open it through PopUpController, and then call Init. Init stores the card and its target, checks
 * whether the card is already in the target's card holder, and switches the set, unset and info
 * views to match. The set and unset handlers send a request through StarbaseController or
 * HangarService and close the popup without waiting for a reply. A contracts panel lists the
 * current player's contract cards, and clicking one starts applying that contract. Update
 * refreshes the remaining time of durable cards on every frame.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Cards;
using AstroLords.Shop;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Domain;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Buildings.View;
using AstroLords.Domain.Missions.Result;
using UnityEngine;


public class SetUnsetCardPopup : MonoBehaviour
{
    [SerializeField]
    private StorageSlotView _cardViewPrefab;
    [SerializeField]
    private GameObject _cardViewParent;

    /// <summary>
    /// Created from _cardViewPrefab on the first Init and reused by later Init calls on the same
    /// popup instance.
    /// </summary>
    private StorageSlotView _cardView;
    [SerializeField]
    private BuffsView _buffs;
    
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _description;
    [SerializeField]
    private UILabel _timeRemaining;
    
    [SerializeField]
    private GameObject _userCaptainParent;
    [SerializeField]
    private UISprite _userCaptainIco;
    [SerializeField]
    private UILabel _userCaptainName;
    [SerializeField]
    private GameObject _userCaptainSetParent;
    [SerializeField]
    private GameObject _userCaptainUnsetParent;
    
    [SerializeField]
    private GameObject _userStarbaseParent;
    [SerializeField]
    private UISprite _userStarbaseIco;
    [SerializeField]
    private UILabel _userStarbaseName;
    [SerializeField]
    private GameObject _userStarbaseSetParent;
    [SerializeField]
    private GameObject _userStarbaseUnsetParent;
    
    [SerializeField]
    private CardHolderView _contractsView;
    [SerializeField]
    private GameObject _applyContractsButton;
    
    [SerializeField]
    private GameObject _setButtonParent;
    [SerializeField]
    private GameObject _unsetButtonParent;
    [SerializeField]
    private GameObject _cantUnsetButtonParent;

    private CardModel _card;
    
    /// <summary>
    /// The public Show overloads set one of these two fields and pass null for the other. A null
    /// _starbase is read everywhere as meaning the captain is the target.
    /// </summary>
    private IReadonlyStarbaseModel _starbase;
    private LordInfo _captain;
    /// <summary>
    /// True when the target's card holder already contains the card. It picks between the set and
    /// unset views and is the flag passed to ApplyCardOnCaptain.
    /// </summary>
    private bool _cardInUse;


    [SerializeField]
    private PopupListWithIcons _contractDurationsFilter;
    [SerializeField]
    private GameObject _contractsParent;

    /// <summary>
    /// Lets OnClosePressed close the open contracts panel first, instead of closing the whole
    /// popup.
    /// </summary>
    private bool _contractsOpened;
    [SerializeField]
    private WaitingArrowWithBlackout _applyContractWaiting;

    
    public static void Show(CardModel card, IReadonlyStarbaseModel starbase)
    {
        Show(card, starbase, null);
    }

    public static void Show(CardModel card, LordInfo captain)
    {
        Show(card, null, captain);
    }
    
    /// <summary>
    /// In mobile UI one layout serves every card. On desktop, officers get their own layout and all
    /// other cards share the artifact/improve layout. Init runs on the component of the popup
    /// instance that showPopUp returns, so it fills in the popup that is actually on screen.
    /// </summary>
    private static void Show(CardModel card, IReadonlyStarbaseModel starbase, LordInfo captain)
    {
        OfficerModel officerModel = card as OfficerModel;
        string popupName;
        if (AppGlobalVariables.MobileUI)
        {
            popupName = "Hangar/SetUnsetCardPopup";
        }
        else
        {
            popupName = officerModel != null ?
                "Hangar/SetUnsetOfficerPopup" :
                "Hangar/SetUnsetArtifactImprovePopup";
        }

        SetUnsetCardPopup script = PopUpController.Instance.showPopUp( popupName ).GetComponent<SetUnsetCardPopup>(  );

        script.Init(card, starbase, captain);
    }

    /// <summary>
    /// Takes the player id and base id from the starbase, or else from the captain and the
    /// captain's position. Init must have set one of the two targets before this is called.
    /// </summary>
    private IReadonlyBaseModel GetBase()
    {
        long playerId = _starbase != null ? _starbase.PlayerId : _captain.PlayerId;
        PlayerModel playerModel = PlayerModel.GetPlayer( playerId );

        long baseId = _starbase != null ? _starbase.BaseId : _captain.position.BaseId;
        return playerModel.GetBaseModel( baseId );
    }
    
    private void Init(CardModel card, IReadonlyStarbaseModel starbase, LordInfo captain)
    {
        _card = card;
        _starbase = starbase;
        _captain = captain;

        // The base supplies the starbase name and the access level that controls the three action
        // buttons below.
        IReadonlyBaseModel baseModel = GetBase();
        
        IReadonlyCardsHolder cardsHolder = starbase != null ? starbase.CardsHolder : captain.CardsHolder;
        _cardInUse = cardsHolder.Contains(card.id);

        // NGUITools.AddChild parents the new view under _cardViewParent. Its local position and
        // scale are then reset so it sits at the parent's origin at unit size.
        if (_cardView == null && _cardViewPrefab != null)
        {
            _cardView = NGUITools.AddChild(_cardViewParent, _cardViewPrefab.gameObject, false).GetComponent<StorageSlotView>();
            _cardView.transform.localPosition = Vector3.zero;
            _cardView.transform.localScale = Vector3.one;
        }
        
        if (_cardView != null)
        {
            // The slot view renders shop lots, so the card is wrapped in a ShopCardLot.
            ShopCardLot shopCardLot = new ShopCardLot(card, false); 
            _cardView.Init(shopCardLot, false, null, null);
        }

        if (_title != null)
        {
            _title.text = card.title;
        }
        if (_description != null)
        {
            _description.text = AstroLordsLocalization.getValue(card.nameKey);
        }
        if (_buffs != null)
        {
            _buffs.Show(card.config.BuffsConfig);
        }

        // Only durable cards show a remaining time. For any other card the label is hidden.
        if (_timeRemaining != null)
        {
            DurableCardModel durableCardModel = _card as DurableCardModel;
            _timeRemaining.gameObject.SetActive(durableCardModel != null);
            if (durableCardModel != null)
            {
                _timeRemaining.text = durableCardModel.Duration.ToDayHourMinutesSecondsString(3);
            }
        }
        
        // Only one of the two target blocks is shown. Inside it, the set or unset sub-object
        // mirrors _cardInUse.
        if (starbase != null)
        {
            if (_userCaptainParent != null)
            {
                _userCaptainParent.SetActive(false);
            }
            if (_userStarbaseParent != null)
            {
                _userStarbaseParent.SetActive(true);
            }
            if (_userStarbaseIco != null)
            {
                bool usedStub;
                _userStarbaseIco.spriteName =
                    AtlasManager.GetBuildingPictureName(_starbase.BuildingType, _starbase.Level, out usedStub);
            }

            if (_userStarbaseName != null)
            {
                _userStarbaseName.text = baseModel.Name;
            }
            if (_userStarbaseSetParent != null)
            {
                _userStarbaseSetParent.SetActive(!_cardInUse);
            }
            if (_userStarbaseUnsetParent != null)
            {
                _userStarbaseUnsetParent.SetActive(_cardInUse);
            }
        }
        else
        {
            if (_userCaptainParent != null)
            {
                _userCaptainParent.SetActive(true);
            }
            if (_userStarbaseParent != null)
            {
                _userStarbaseParent.SetActive(false);
            }
            if (_userCaptainIco != null)
            {
                _userCaptainIco.spriteName = AtlasManager.GetLordIcon(_captain.type);
            }

            if (_userCaptainName != null)
            {
                _userCaptainName.text = captain.name;
            }
            if (_userCaptainSetParent != null)
            {
                _userCaptainSetParent.SetActive(!_cardInUse);
            }
            if (_userCaptainUnsetParent != null)
            {
                _userCaptainUnsetParent.SetActive(_cardInUse);
            }
        }

        // All three buttons need full control of the base; without it none is shown. For example,
        // an improvement card that is in use, with full control, shows only the cant-unset button,
        // so such cards cannot be detached from this popup. A card that is not in use shows only
        // the set button.
        if (_setButtonParent != null)
        {
            _setButtonParent.SetActive(!_cardInUse && 
                                        baseModel.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL);
        }
        if (_unsetButtonParent != null)
        {
            _unsetButtonParent.SetActive(_cardInUse && !(_card is ImproveModel) &&
                                        baseModel.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL);
        }
        if (_cantUnsetButtonParent != null)
        {
            _cantUnsetButtonParent.SetActive(_cardInUse && _card is ImproveModel &&
                                        baseModel.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL);
        }

        // Layouts that have a contracts panel start with it closed and fill it in
        // OnOpenContractsClicked. Layouts without the panel fill the contract list straight away.
        if (_contractsParent != null)
        {
            _contractsParent.SetActive(false);
            _contractsOpened = false;
        }
        else
        {
            ShowContracts();
        }

        if (_applyContractsButton != null)
        {
            // Only officer cards offer the option to apply contracts.
            _applyContractsButton.SetActive(_card is OfficerModel);
        }
    }

    /// <summary>
    /// Binds the contracts view to the current player's cards, filtered to the Contract entity
    /// type, with OnContractClicked as the click callback. It also resets the duration filter
    /// selection.
    /// </summary>
    private void ShowContracts()
    {
        if (_contractsView != null)
        {
            CardFilter filter = new CardFilter(new List<EntityType> { EntityType.Contract }, null);
            _contractsView.SetCardsHolder(
                PlayerModel.GetPlayer(PlayerModel.CurrPlayer.Id).Cards,
                filter, false, null, true, OnContractClicked);
        }
        if (_contractDurationsFilter != null)
        {
            CardHolderView.InitSelection(null, null, null, _contractDurationsFilter);
        }
    }

    /// <summary>
    /// Builds a fresh Contract filter that also carries the selected duration. This handler
    /// requires _contractsView to be assigned.
    /// </summary>
    public void OnContractsDurationFilterChanged()
    {
        string duration = CardHolderView.GetSelectedContractDuration(_contractDurationsFilter);
        _contractsView.SetFilter(new CardFilter(new List<EntityType> {EntityType.Contract}, null, duration));
    }
    
    public void OnOpenContractsClicked()
    {
        if (_contractsParent == null)
        {
            return;
        }
        _contractsParent.SetActive(true);
        _contractsOpened = true;
        ShowContracts();
    }

    /// <summary>
    /// Acts as a two-step back: the first press closes an open contracts panel, the next press
    /// closes the popup.
    /// </summary>
    public void OnClosePressed()
    {
        if (_contractsParent != null && _contractsOpened)
        {
            _contractsParent.SetActive(false);
            _contractsOpened = false;
            return;
        }
        Hide();
    }

    private void Hide()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnShopPressed()
    {
        ShopView2.Show(ProductCategory.IMPROVE);
    }
    
    /// <summary>
    /// In the captain branch, !_cardInUse is true here, because the set button is only shown when
    /// the card is not in use. Hide runs right after the request, with a null callback.
    /// </summary>
    public void OnSetPressed()
    {
        if (_starbase != null)
        {
            StarbaseController.SendSetCard(_card.id, _starbase.BaseId, _starbase.PlayerId, null);
        }
        else
        {
            HangarService.Instance.ApplyCardOnCaptain(_captain, _card, !_cardInUse, null);
        }
        
        Hide();
    }

    /// <summary>
    /// Mirrors OnSetPressed. Here !_cardInUse is false, because the unset button needs the card to
    /// be in use.
    /// </summary>
    public void OnUnsetPressed()
    {
        if (_starbase != null)
        {
            StarbaseController.SendUnsetCard(_card.id, _starbase.BaseId, _starbase.PlayerId, null);
        }
        else
        {
            HangarService.Instance.ApplyCardOnCaptain(_captain, _card, !_cardInUse, null);
        }
        
        Hide();
    }

    /// <summary>
    /// On desktop this wraps the officer card, with an empty contract list, and the chosen contract
    /// into slots and opens ContractApplyPopupView. In mobile UI it asks for confirmation and then
    /// sends the apply request directly.
    /// </summary>
    private void OnContractClicked(ShopIdentifiableLot contractLot)
    {
        long contractId = contractLot.Id;

        if (!AppGlobalVariables.MobileUI)
        {
            OfficerSlot officerSlot = new OfficerSlot(_card, !_cardInUse, new List<ContractModel>());
            ContractSlot contractSlot =
                new ContractSlot(PlayerModel.CurrPlayer.Cards.GetCard(contractId) as ContractModel, officerSlot);
            ContractApplyPopupView.Show(contractSlot);
        }
        else
        {
            ConfirmationPopup.Show(success =>
            {
                if (!success)
                {
                    return;
                }

                _applyContractWaiting.ShowWaiting();

                // With no captain, the base id comes from the base currently shown in BaseView2.
                // The captain id is -1 in that case.
                long baseId = _captain == null ? BaseView2.ShownBaseId : _captain.position.BaseId;
                long captainId = _captain != null ? _captain.Id : -1;
                
                StarbaseController.SendApplyContract(
                    _card.id,
                    contractId,
                    baseId,
                    PlayerModel.CurrPlayer.Id,
                    captainId,
                    (responseData, requestData) =>
                    {
                        // The response closes only the contracts panel and the waiting overlay.
                        // The popup itself stays open.
                        _contractsParent.SetActive(false);
                        _contractsOpened = false;
                        _applyContractWaiting.Hide();
                    });
            }, AstroLordsLocalization.getValue("CONTRACT_APPLY_CONFIRMATION"));
        }
    }

    private void Update()
    {
        UpdateRemainingTime();
    }

    private void UpdateRemainingTime()
    {
        if (_timeRemaining == null)
        {
            return;
        }

        DurableCardModel durableCardModel = _card as DurableCardModel;
        if (durableCardModel == null)
        {
            return;
        }
            
        // Each frame both the label and the slot view are rebuilt from a new ShopCardLot, so the
        // two stay in step with the card's current duration.
        _timeRemaining.text = durableCardModel.Duration.ToDayHourMinutesSecondsString(3);

        if (_cardView != null)
        {
            ShopCardLot shopCardLot = new ShopCardLot(_card, false);
            _cardView.Init(shopCardLot, false, null, null);
        }
    }
}
