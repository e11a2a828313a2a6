/*
 * Drives the hangar screen. It shows the 3D model of the current lord's ship, steps through lords
 * and bases, and keeps the tab buttons exclusive. Card apply and unset requests go to
 * HangarService, aimed at the captain or at the starbase depending on IsStarBaseObserv. It also
 * runs the starbase enable, disable, accelerate and repair flows behind confirmation popups. Init
 * must run before most handlers, because it supplies the view, the model and the button list. The
 * static Instance, set in Awake, lets static server callbacks reach the live controller. Two
 * static fields carry a contract or an equipment index from a request to the callback that
 * finishes it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Premium;
using AstroLords.Domain.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using AstroLords.UI.Hangar;
using AstroLords.UI.Premium;
using AstroLords.UI.Hangar.Domain.Starbase;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.UI.Hangar.Domain;
using AstroLords.Cards;

public class HangarUiController : BaseBehaviour
{
    /// <summary>
    /// Used only as a bit shift: 1 &lt;&lt; 8 gives the layer mask 256 used by isMouseoverOnGui.
    /// </summary>
    private const int GUI_LAYER = 8;

    private HangarView _view;
    private ExtendedHangarModel _model;

    /// <summary>
    /// Tab buttons that are currently checked. onUnicalButtonListClick leaves only the clicked
    /// button here, and onHangarTabButtonClick empties the list. It is null before Init and after
    /// Dealloc.
    /// </summary>
    private List<GameObject> _unicalListButtons;
    private Dictionary<ShipType, GameObject> _shipTypePrefabsMap;
    /// <summary>
    /// Chooses the starbase branch instead of the captain branch in the enhancement methods.
    /// </summary>
    private bool _isStarBaseObserv = false;

    public static HangarUiController Instance { get; private set; }

    /// <summary>
    /// Ship type whose model is currently instantiated, so updateShip can skip rebuilding it.
    /// </summary>
    private ShipType _shownShip;

    /// <summary>
    /// Holds the contract between onApplyContractClick and OnContractApplied, and is cleared once
    /// the response is handled.
    /// </summary>
    private static ContractSlot _appliedContract;
    /// <summary>
    /// Radar or cannon index waiting on a spending confirmation. The Finish…Repairing methods write
    /// it, and the matching …Confirmed handlers read it.
    /// </summary>
    private static int _confirmingRepairingEquipmentInd;
    

    public bool IsStarBaseObserv
    {
        get { return _isStarBaseObserv; }
        set { _isStarBaseObserv = value; }
    }

    /// <summary>
    /// _view must be assigned before updateShip runs, because updateShip returns at once while
    /// _view is null.
    /// </summary>
    public override void Init()
    {
        this._view = HangarFacade.view;
        this._model = BindingHangarModel.Instance;
        this._unicalListButtons = new List<GameObject>();

        base.Init();

        updateShip();
    }

	/// <summary>
	/// Publishes this object for the static callbacks (UpdateCaptainInOldHangar, BuyPremiumShip),
	/// which check Instance for null before using it.
	/// </summary>
	protected override void Awake()
	{
        Instance = this;
        base.Awake();
	}
    
    /// <summary>
    /// After this, onHangarTabButtonClick returns early because the button list is null.
    /// </summary>
    public override void Dealloc()
    {
        this._view = null;
        this._model = null;
        
        this._unicalListButtons.Clear();
        this._unicalListButtons = null;

        base.Dealloc();
    }
    
    /// <summary>
    /// Wraps with modulo: with 3 lords, index 2 becomes (2 + 1) % 3 = 0. When lordsOnBase is empty,
    /// the modulo by zero throws DivideByZeroException.
    /// </summary>
    public void OnNextShip()
    {
        BindingHangarModel.Instance.currentLordIndex = (BindingHangarModel.Instance.currentLordIndex + 1) % BindingHangarModel.Instance.lordsOnBase.Count;
        this.updateShip();
        GeneralExperianceWastingObserver.ShowAlertIfNeeded();
    }

    /// <summary>
    /// Count is added before the modulo because C# % keeps the sign of a negative left side: with 3
    /// lords, index 0 becomes (0 - 1 + 3) % 3 = 2 rather than -1.
    /// </summary>
    public void OnPreviousShip()
    {
        BindingHangarModel.Instance.currentLordIndex = (BindingHangarModel.Instance.currentLordIndex - 1 + BindingHangarModel.Instance.lordsOnBase.Count ) % BindingHangarModel.Instance.lordsOnBase.Count;
        this.updateShip();
        GeneralExperianceWastingObserver.ShowAlertIfNeeded();
    }

    /// <summary>
    /// Ignored while a scene change is running. It wraps like the lord index: with 2 bases, index 1
    /// goes to 0.
    /// </summary>
    public void OnNextBase()
    {
        if (Scene.IsSceneChanging)
        {
            return;
        }
        BaseView2.SetShownBase(BaseView2.ShownPlayer.GetBaseIdByIndex((BaseView2.ShownBase.Index + 1) % BaseView2.ShownPlayer.BasesCount));
    }

    public void OnPreviousBase()
    {
        if (Scene.IsSceneChanging)
        {
            return;
        }
        // BasesCount is added first so the result stays non-negative: with 2 bases, index 0 goes
        // to (2 + 0 - 1) % 2 = 1.
        BaseView2.SetShownBase(BaseView2.ShownPlayer.GetBaseIdByIndex((BaseView2.ShownPlayer.BasesCount + BaseView2.ShownBase.Index - 1) % BaseView2.ShownPlayer.BasesCount));
    }
    
    /// <summary>
    /// Rebuilds the hangar ship model only when the current lord's ship type differs from the one
    /// shown. No lord counts as NONE.
    /// </summary>
    public void updateShip()
    {
        if (this._view == null)
        {
            return;
        }
        
        ShipType newShip = ShipType.NONE;
        
        if (this._model.currentLord != null)
        {
            newShip = this._model.currentLord.ship.shipType;
        }
        // Two lords with the same ship type share the existing model, so stepping between them
        // does not reload it.
        if (this._shownShip == newShip)
        {
            return;
        }
        // Recorded before loading. If the load fails, later calls for the same type return above
        // without retrying.
        this._shownShip = newShip;
        
        // The old model is destroyed before the new one is loaded, so a failed lookup or load
        // leaves no ship on screen.
        if (null != this._view.ship)
        {
            Destroy(this._view.ship);
        }
        
        if (this._model.currentLord != null)
        {
            // The resource path is the base type name plus "_PREM" for premium variants, e.g.
            // PREMIUM_CRUISER gives "Ships/Hangar/CRUISER_PREM".
            string shipPrefabRef = "Ships/Hangar/";
            switch (this._model.currentLord.ship.shipType)
            {
                case ShipType.ATLANTIS:
                    shipPrefabRef += "ATLANTIS";
                    break;
                case ShipType.PREMIUM_ATLANTIS:
                    shipPrefabRef += "ATLANTIS_PREM";
                    break;
                case ShipType.BATTLESHIP:
                    shipPrefabRef += "BATTLESHIP";
                    break;
                case ShipType.PREMIUM_BATTLESHIP:
                    shipPrefabRef += "BATTLESHIP_PREM";
                    break;
                case ShipType.CRUISER:
                    shipPrefabRef += "CRUISER";
                    break;
                case ShipType.PREMIUM_CRUISER:
                    shipPrefabRef += "CRUISER_PREM";
                    break;
                case ShipType.DESTROYER:
                    shipPrefabRef += "DESTROYER";
                    break;
                case ShipType.PREMIUM_DESTROYER:
                    shipPrefabRef += "DESTROYER_PREM";
                    break;
                case ShipType.FRIGATE:
                    shipPrefabRef += "FRIGATE";
                    break;
                case ShipType.PREMIUM_FRIGATE:
                    shipPrefabRef += "FRIGATE_PREM";
                    break;
                case ShipType.SCOUT:
                    shipPrefabRef += "SCOUT";
                    break;
                case ShipType.PREMIUM_SCOUT:
                    shipPrefabRef += "SCOUT_PREM";
                    break;
                case ShipType.TITAN:
                    shipPrefabRef += "TITAN";
                    break;
                case ShipType.PREMIUM_TITAN:
                    shipPrefabRef += "TITAN_PREM";
                    break;
                // Any type not listed is logged and no model is created.
                default:
                    Debug.LogError("Could not find ship prefab of type " + this._model.currentLord.ship.shipType);
                    return;
            }
        
            GameObject prefab = DLC.Load(shipPrefabRef, "ShipsHangar") as GameObject;
        
            if (prefab == null)
            {
                Debug.LogError("Could not load a ship.");
                return;
            }
            
            // Stored in the view so the next type change can destroy it. resetDistance runs only
            // after a successful instantiate.
            this._view.ship = HangarFactory.Instance.createPrefab(prefab, this._view.scene3d, this._view.shipInstatiatePosition);
            this._view.resetDistance();
        }
        else
        {
            this._shownShip = ShipType.NONE;
        }
    }
    
    /// <summary>
    /// Unchecks every other checked tab and plays its tweens backwards. It then empties the list,
    /// the clicked button included, so no tab stays recorded.
    /// </summary>
    public void onHangarTabButtonClick( GameObject button )
    {
        if (null == this._unicalListButtons)
        {
            return;
        }
        foreach (GameObject cacheButton in this._unicalListButtons)
        {

            if (button == cacheButton)
            {
                continue;
            }
			
            // Buttons without a UIToggle, or already unchecked, need no closing.
            UIToggle toggle = cacheButton.GetComponent<UIToggle>();
			
            if ((null == toggle) || ( ! toggle.isChecked))
            {
                continue;
            }
			
            toggle.isChecked = false;
            UIButtonTween[] tweens = cacheButton.GetComponents<UIButtonTween>();
            foreach (UIButtonTween tween in tweens)
            {
                tween.Play(false);
            }
        }
        this._unicalListButtons.Clear();
    }

    /// <summary>
    /// Closes every other open tab: unchecks its toggle and toggle colour, resets scroll panels,
    /// and reverses its tweens. It then records the clicked button as the only open one and
    /// refreshes the general's bindings. A null button just closes all tabs and leaves the list
    /// empty.
    /// </summary>
    public void onUnicalButtonListClick( GameObject button )
    {
        foreach (GameObject cacheButton in this._unicalListButtons)
        {
            
            if (button == cacheButton)
            {
                continue;
            }
			
            UIToggle toggle = cacheButton.GetComponent<UIToggle>();

            if ((null == toggle) || ! toggle.isChecked)
            {
                continue;
            }

            UIToggleColor toggleColor = cacheButton.GetComponent<UIToggleColor>();
            if (toggleColor != null)
            {
                toggleColor.isChecked = false;
            }
            toggle.isChecked = false;
            UIButtonTween[] tweens = cacheButton.GetComponents<UIButtonTween>();
            foreach (UIButtonTween tween in tweens)
            {
                // Resets the scroll position so the panel reopens at its start instead of where it
                // was left.
                UIDraggablePanel draggablePanel = tween.tweenTarget.GetComponentInChildren<UIDraggablePanel>();
                if (draggablePanel != null)
                {
                    draggablePanel.ResetPosition();
                }
                tween.Play(false);
            }
        }
        this._unicalListButtons.Clear();
        
        if (null == button)
        {
            return;
        }
        this._unicalListButtons.Add(button);

        UpdateCurrentGeneralInfo();
    }

    /// <summary>
    /// Marks every child widget as changed so NGUI redraws the list after it appears.
    /// </summary>
    public void onListActivated(Component component)
    {
        UIWidget[] widgets = component.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgets)
            widget.MarkAsChanged();
    }


    public void onOpenShopClick()
    {
        if (!BaseView2.IsPlayersBase)
            return;
        AstroLords.Shop.ShopView2.Show();
    }


    public void onOpenShopClick(AstroLords.Cards.CardModel enhancement)
    {
        AstroLords.Shop.ShopView2.Show();
    }

    public void onOpenAuctionClick()
    {
        AuctionView.Show();
    }

    /// <summary>
    /// Runs when a panel tween finishes. The panel stays active only if its y scale is exactly 1,
    /// meaning fully opened. Buttons no longer active in the hierarchy are then unchecked, reversed
    /// and dropped from the list.
    /// </summary>
    public void onAnimationCompleteCloseDisabledWindows(Component component)
    {
        onListActivated(component);
        component.gameObject.SetActive(component.gameObject.transform.localScale.y == 1f);
        
        // Iterates over a copy because matching buttons are removed from the list inside the loop.
        GameObject[] activeButtons = this._unicalListButtons.ToArray();
        foreach (GameObject activeButton in activeButtons)
        {
            if (activeButton.activeInHierarchy)
            {
                continue;    
            }
            
            UIToggle toggle = activeButton.GetComponent<UIToggle>();
            
            if ((null == toggle) || (! toggle.isChecked))
            {
                continue;
            }
            toggle.isChecked = false;
            // Only the first UIButtonTween is reversed here, unlike the tab handlers that reverse
            // all of them.
            activeButton.GetComponent<UIButtonTween>().Play(false);
            this._unicalListButtons.Remove(activeButton);
        }

        BindingHangarModel.Instance.currentLord = BindingHangarModel.Instance.currentLord;
    }    
       
    /// <summary>
    /// Casts a ray from the hangar camera through the mouse position and line-casts 10 units along
    /// it. The mask allows only the GUI layer, so it is true when a GUI collider lies within that
    /// distance.
    /// </summary>
    public bool isMouseoverOnGui
    {
        get
        {
            Ray ray = this._view.camera.ScreenPointToRay(AstroInput.mousePosition);
            RaycastHit hit;
            return Physics.Linecast(ray.origin, 
                                    ray.origin + ray.direction * 10f, 
                                    out hit, 
                                    1 << GUI_LAYER);
        }
    }
    
    
    public void OnTrainingClick()
    {
        CaptainTrainingView.OnTrainingClicked(_model.currentLord);
    }

	/// <summary>
	/// Adds two responders to the learn-skill request. The first passes response.data to the
	/// caller's delegate (with a null request), if one was given. The second applies the skill
	/// locally through OnSkillLearnedController.
	/// </summary>
	public static void LearnSkillClick(SkillInfo skill, LordInfo lord, NetworkCommandsProcessor.SendToServerResponseDelegate onResponse)
	{
		HangarService.Instance.hangarLearnLordSkill(lord, skill).AddResponder(new Responder((Response response) => { if (null != onResponse) { onResponse(response.data, null); } })).AddResponder(new Responder((Response response) => { OnSkillLearnedController(skill, lord); }));
	}

	/// <summary>
	/// Applies the skill to the player's own record of the lord, looked up by Id, rather than to
	/// the passed instance. It refreshes the hangar, shows a waiting popup and asks the server to
	/// resync generals. The resync callback, UpdateCaptainInOldHangar, hides that popup again.
	/// </summary>
	private static void OnSkillLearnedController(SkillInfo savedSkill, LordInfo lord)
	{
        LordInfo savePrevLordInfo = PlayerModel.CurrPlayer.GetGeneralById(lord.Id);
        savePrevLordInfo.LearnSkill(savedSkill);
        UpdateCaptainInOldHangar(null, null);
        
        WaitingTimerPopup.Show();
        SyncCommand.SendUpdateGenerals(UpdateCaptainInOldHangar);
	}

	/// <summary>
	/// Its signature matches the network callback so it can be passed to SendUpdateGenerals. It
	/// also accepts nulls when called directly. The general is refreshed only while a hangar
	/// controller exists.
	/// </summary>
	public static void UpdateCaptainInOldHangar(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
	{
        WaitingTimerPopup.Hide();
        if (Instance != null)
		{
			HangarService.Instance.UpdateGeneral();
		}
	}
    
    private void onResponceResultSkillClick(SkillInfo savedSkill, LordInfo savePrevLordInfo)
    {
        HangarService.Instance.UpdateGeneral();
    }

    private void OnHangarResponce(Response response)
    {
    }

    /// <summary>
    /// The purchase request is sent in any case. The result handler that refreshes the general is
    /// attached only when a controller instance exists.
    /// </summary>
    public static void BuyPremiumShip(LordInfo lord)
    {
        AsyncToken token = HangarService.Instance.hangarBuyPremiumShip(lord);
        if (Instance != null)
        {
            token.AddResponder(new Responder(Instance.onResponceResult));
        }
    }

    /// <summary>
    /// Checks an apply or unset request before sending it. Improve cards cannot be unset. When
    /// applying to a captain, it refuses a full slot type or a duplicate card name. When applying
    /// to a starbase, only duplicates are checked here, because onShowSetEnhancementPopUpClick
    /// checks free slots. Officers with Duration &lt;= 0 are refused in both modes. The result is
    /// true only when a starbase request was sent. Every other path, including a sent captain
    /// request, returns false.
    /// </summary>
    public bool onSetEnhancementClick(EnhancementSlot enhancementSlot)
    {
        if ( ! enhancementSlot.isApply)
        {
            if (enhancementSlot.EnhancementCardType == EntityType.Improve)
            {
                AppFacade.PopUpController.showLocalizedMessage("HANGAR_MESSAGE_NO_UNSET_IMPROVE");
                return false;
            }
        }
        else
        {
            if ( ! _isStarBaseObserv)
            {
                if (this._model.currentLord.isFullSlotForCardType(enhancementSlot.enhancement.EnhancementCardType))
                {
                    // The message key takes the card type as its {0} argument.
                    PopUpController.Instance.showAlertWithMessageKey(
                        "HANGAR_MESSAGE_NO_EMPTY_SLOTS_FOR_{0}",
                        enhancementSlot.enhancement.EnhancementCardType);
                    return false;
                }

                if (this._model.currentLord.CardTypeNameAlreadyExists(enhancementSlot.enhancement.EnhancementCardType, enhancementSlot.enhancement.name))
                {
                    PopUpController.Instance.showAlertWithMessageKey(
                        "HANGAR_MESSAGE_DUPLICATE_{0}",
                        enhancementSlot.enhancement.EnhancementCardType.ToString());
                    return false;
                }    
            }
            else
            {
                if (this._model.CurrentStarBase.CardTypeNameAlreadyExists(enhancementSlot.enhancement.EnhancementCardType, enhancementSlot.enhancement.name))
                {
                    PopUpController.Instance.showAlertWithMessageKey(
                        "HANGAR_MESSAGE_DUPLICATE_{0}",
                        enhancementSlot.enhancement.EnhancementCardType.ToString());
                    return false;
                }
            }

            var officer = enhancementSlot.enhancement as OfficerModel;

            if (officer != null && officer.Duration <= 0)
            {
                PopUpController.Instance.showAlertWithMessageKey("OFFICER_NOT_READY");
                return false;
            }
        }

        PopUpController.Instance.closePopup();
        
        if( ! _isStarBaseObserv)
        {
            // The same call applies or removes, chosen by isApply. On success the general is
            // refreshed through onResponceResult; on failure the exception text is shown as a
            // message key.
            HangarService.Instance.ApplyCardOnCaptain(this._model.currentLord, enhancementSlot, enhancementSlot.isApply, null).AddResponder(new Responder(response => this.OnGeneralEnhancementChangedResponse(response, enhancementSlot), this.onChangeEnhancementFault));    
        }
        else
        {
            HangarService.Instance.StarbaseChangeCard(enhancementSlot, (responseData, requestData) => OnStarbaseChangeCard(responseData, requestData, enhancementSlot));
            return true;
        }

        return false;
    }
    
    private void OnGeneralEnhancementChangedResponse(Response response, EnhancementSlot changeEnhancementSlot)
    {
        this.onResponceResult(response);
    }
    
    private void onChangeEnhancementFault(ServiceException exception)
    {
        // The exception's string form is used directly as the localization key.
        string errorKey = exception.ToString();
        PopUpController.Instance.showAlertWithMessageKey(errorKey);
    }

    public void UnsetEnhancementOnTimeDrained()
    {
    }

    /// <summary>
    /// In starbase mode it stops early when no slot of the card's type is free. Captain slots are
    /// checked later, in onSetEnhancementClick. Officer cards get an OfficerSlot that also carries
    /// the store's contracts, which the officers popup needs.
    /// </summary>
    public void onShowSetEnhancementPopUpClick(AstroLords.Cards.CardModel enhancement)
    {
        if ( ! _isStarBaseObserv)
        {
        }
        else
        {
            if (this._model.CurrentStarBase.isFullSlotForCardType(enhancement.EnhancementCardType))
            {
                AppFacade.PopUpController.showFormatMessage(
                    "HANGAR_MESSAGE_NO_EMPTY_SLOTS_FOR_{0}",
                    enhancement.EnhancementCardType);
                return;
            }    
        }

        var slot = new EnhancementSlot(enhancement, isApply: true);
        if (enhancement.EnhancementCardType == EntityType.Officer)
        {
            slot = new OfficerSlot(enhancement, true, this._model.storeInfo.contracts);
        }
        showEnhancementPopUp(enhancement, slot);
    }

    private void showEnhancementPopUp(AstroLords.Cards.CardModel enhancement, EnhancementSlot slot)
    {
        // The handle returned by showPopUpWithData is passed on so the UI strategy can adjust the
        // hangar buttons for that popup.
        AppGlobalVariables.getUIStrategy.handleHangarButtons(PopUpController.Instance.showPopUpWithData(popUpNameByEnhancement(enhancement), slot));
    }

    public void onShowUnsetEnhancementPopUpClick(AstroLords.Cards.CardModel enhancement)
    {
        var slot = new EnhancementSlot(enhancement, isApply: false);
        if (enhancement.EnhancementCardType == EntityType.Officer)
        {
            slot = new OfficerSlot(enhancement, false, this._model.storeInfo.contracts);
        }

        showEnhancementPopUp(enhancement, slot);
    }

    public void onShowUnsetEnhancementPopUpClick( GameObject btnEnhancement )
    {
        // The card kind is inferred from the data bound to the scrolling list that owns the
        // pressed button.
        object data = btnEnhancement.GetComponent<UIDragPanelContents>().draggablePanel.GetComponent<DataListObserverBehaviour>().Data;
        EntityType commandType = EntityType.Artifact;
        
        // Each test can override the previous one. Data of none of these array types keeps the
        // Artifact default.
        commandType = data is OfficerModel[] ? EntityType.Officer : commandType;
        commandType = data is ArtefactModel[] ? EntityType.Artifact : commandType;
        commandType = data is ImproveModel[] ? EntityType.Improve : commandType;
        
        Debug.Log("unsetEnhancement "+commandType);
        // Casts the EntityType to int to index btnEnhancements, so that array must be ordered by
        // those enum values.
        btnEnhancement = this._view.btnEnhancements[(int)commandType];
        if (btnEnhancement.GetComponent<UIToggle>().isChecked)
        {
            return;
        }
        // Opens the matching tab through its own OnClick handler, unless it is already checked.
        btnEnhancement.SendMessage("OnClick");
    }

    /// <summary>
    /// Contracts cannot be applied while an alien base is shown.
    /// </summary>
    public void onApplyContractPopClick(ContractSlot contract)
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        ContractApplyPopupView.Show(contract);
    }

    /// <summary>
    /// The contract is stored statically before sending, so OnContractApplied can find it.
    /// </summary>
    public void onApplyContractClick(ContractSlot contract)
    {
        _appliedContract = contract;
        HangarService.Instance.applyContract(contract, OnContractApplied);
        WaitingTimerPopup.Show();
    }

    /// <summary>
    /// Looks for the contract's officer in order: the shown player's cards, the shown starbase's
    /// cards, then the current lord's. It refreshes the officers popup with the current contract
    /// list, clears the stored contract and reloads hangar and store. If none of the lookups finds
    /// the officer, the popup receives a null officer.
    /// </summary>
    private void OnContractApplied(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
    {
        WaitingTimerPopup.Hide();
        long officerId = _appliedContract.officerSlot.id;
        bool isApply = _appliedContract.officerSlot.isApply;
        OfficerModel contractOfficer = BaseView2.ShownPlayer.GetCard(officerId) as OfficerModel;
        if (contractOfficer == null)
        {
            contractOfficer = BaseView2.ShownBase.Starbase.CardsHolder.GetCard(officerId) as OfficerModel;
        }
        if (contractOfficer == null)
        {
            contractOfficer = HangarService.Instance.Model.currentLord.GetCard(officerId) as OfficerModel;
        }
        AppFacade.PopUpController.updatePopUpWithData("Hangar/PopupOfficers", new OfficerSlot(contractOfficer, isApply, _model.storeInfo.contracts));
        
        _appliedContract = null;
        
        HangarService.Instance.updateHangarAndStore();
    }
    
    /// <summary>
    /// Pushes the active popup's data through DataChanged again so it redraws. An OfficerSlot is
    /// rebuilt first so it picks up the store's current contracts; other data is resent unchanged.
    /// </summary>
    public void updateActivePopUp()
    {
        GameObject activePopUp = AppFacade.PopUpController.getActivePopUp();
        
        if (null == activePopUp)
        {
            return;
        }
        
        BaseObserverBehaviour observer = activePopUp.GetComponent<BaseObserverBehaviour>();
        if (null == observer)
        {
            return;
        }

        object data = observer.Data;
        if (data is OfficerSlot)
        {
            data = new OfficerSlot((data as OfficerSlot).enhancement, (data as OfficerSlot).isApply,
                _model.storeInfo.contracts);
        }
        observer.DataChanged(observer.Key, data);
    }

    public void UpdateShells()
    {
        // Re-assigns the value to itself and then refreshes any open popup.
        _model.storageStruct = _model.storageStruct;
        updateActivePopUp();
    }

    private void OnUpgrade(UpgradeStarbasePopUpInfo data)
    {
        HangarService.Instance.OnUpgradeStarbaseClick();
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Logs the exception and shows its text as a message key.
    /// </summary>
    private void onFail( ServiceException exception )
    {
        UnityEngine.Debug.LogException(exception);
        AppFacade.PopUpController.showAlertWithMessageKey(exception.ToString());
    }

	private void onResponceResult(Response response)
	{
        HangarService.Instance.UpdateGeneral();
    }

    /// <summary>
    /// Officer cards use the officers popup; every other card type uses the generic enhancement
    /// popup.
    /// </summary>
    private string popUpNameByEnhancement(AstroLords.Cards.CardModel enhancement)
    {
        return enhancement.EnhancementCardType == EntityType.Officer ? "Hangar/PopupOfficers" : "Hangar/PopupEnhancement";
    }

    private void ShowMinibotsStorageInfoPopup()
    {
    }

    public void onOneTimePremiumAcceptClick(OneTimePremiumPopUpData data)
    {
        // The base id is captured before the asynchronous call, so the response updates the base
        // that was shown at click time.
        long baseId = BaseView2.ShownBaseId;
        HangarService.Instance.OnHideClick(false, true, success => OnStarbaseSwitchStateResponse(success, baseId));
        PopUpController.Instance.closePopup();
    }
    
    public void onOneTimePremiumCancelClick(OneTimePremiumPopUpData data)
    {
        PopUpController.Instance.closePopup();
    }

    public void OnUpgradeClick()
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        Debug.LogError("Not implemented");
    }

    /// <summary>
    /// Asks for confirmation first; OnHideDecide sends the disable request only if the user
    /// accepts.
    /// </summary>
    public void OnHideClick()
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }
        
        ConfirmationPopup.Show(OnHideDecide, AstroLordsLocalization.getValue("DISABLE_STARBASE_DISCRIPTION"));
    }

    private void OnHideDecide(bool confirmed)
    {

        if ( ! confirmed)
        {
            return;
        }

        // Captured for the same reason as in onOneTimePremiumAcceptClick.
        long baseId = BaseView2.ShownBaseId;
        StarbaseController.SendStarbaseSwitchState(
            baseId,
            BaseView2.ShownPlayer.Id,
            false,
            success => OnStarbaseSwitchStateResponse(success, baseId));
    }
    
    public void OnAccelerateHideClick()
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        // The acceleration price is the summed quantity of the configured price and is shown in
        // deuterium.
        int price = ConfigController.Instance.getConfig<StarbaseConfig>().disablingAccelerationPrice.GetSumQuantity();

        SpendingConfirmationPopup.Show(OnAcceptAccelerate, AstroLordsLocalization.getValue("ACCELERATE_STARBASE_DISABLING"), price, CurrencyType.DEUTERIUM);
    }

    private void OnAcceptAccelerate(bool confirmed)
    {
        if (confirmed)
        {
            StarbaseController.SendStarbaseAccelerateSwitchingState(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, OnStarbaseAccelerateHideResponse);      
        }        
    }
    
    public void OnActivateClick()
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        // Activation is refused when every cannon is broken, i.e. zero cannons are working.
        if (BaseView2.ShownBase.Starbase.WorkingCannonsCount == 0)
        {
            PopUpController.Instance.showAlertWithMessageKey("ALL_STARBASE_CANNONS_ARE_BROKEN");
            return;
        }
        
        long baseId = BaseView2.ShownBaseId;
        StarbaseController.SendStarbaseSwitchState(
            baseId,
            BaseView2.ShownPlayer.Id,
            true,
            success => OnStarbaseSwitchStateResponse(success, baseId));
    }

    /// <summary>
    /// Radar and cannon repairs share one popup. StarbaseRepairPopUpInfo records which kind it
    /// holds, and RepairEquipment reads that back.
    /// </summary>
    public void OnRepairRadarClick(StarbaseRadarModel radar)
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        PopUpController.Instance.showPopUpWithData("Hangar/RadarCannonsRepairPopup", new StarbaseRepairPopUpInfo(radar));
    }
    
    public void OnRepairCannonClick(StarbaseCannonModel cannon)
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        PopUpController.Instance.showPopUpWithData("Hangar/RadarCannonsRepairPopup", new StarbaseRepairPopUpInfo(cannon));
    }

    public void OnFinishRadarRepairingClick(StarbaseRadarModel radar)
    {
        OnFinishRadarRepairing(radar, BaseView2.ShownBaseId);
    }

    public void OnFinishCannonRepairingClick(StarbaseCannonModel cannon)
    {
        OnFinishCannonRepairing(cannon, BaseView2.ShownBaseId);
    }

    /// <summary>
    /// Shows the instant-repair price for confirmation and stores the radar index for the
    /// confirmation handler. This method checks for an alien base; the cannon version instead
    /// checks FullControl.
    /// </summary>
    public static void OnFinishRadarRepairing(IReadonlyStarbaseRadarModel radar, long baseId)
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        int price = GetInstantRepairingEquipmentDeuterimPrice(false, radar.index, baseId);

        SpendingConfirmationPopup.Show(OnFinishRadarRepairingConfirmed,
                                        AstroLordsLocalization.getValue("HANGAR_FINISH_REPAIRING_RADAR_QUESTION"), price, CurrencyType.DEUTERIUM);
        _confirmingRepairingEquipmentInd = radar.index;
    }
    
    public static void OnFinishCannonRepairing(IReadonlyStarbaseCannonModel cannon, long baseId)
    {
        if ( ! BaseView2.ShownBase.FullControl)
        {
            return;    
        }
        
        int price = GetInstantRepairingEquipmentDeuterimPrice(true, cannon.index, baseId);

        SpendingConfirmationPopup.Show(OnFinishCannonRepairingConfirmed,
            AstroLordsLocalization.getValue("HANGAR_FINISH_REPAIRING_CANNON_QUESTION"), price, CurrencyType.DEUTERIUM);
        _confirmingRepairingEquipmentInd = cannon.index;
    }

    /// <summary>
    /// The price is recomputed at confirmation time from the current server tick, using the base
    /// shown at that moment. The amount sent can therefore differ from the one displayed.
    /// </summary>
    private static void OnFinishRadarRepairingConfirmed(bool confirmed)
    {
        if (!confirmed)
        {
            return;
        }
        int price = GetInstantRepairingEquipmentDeuterimPrice(false, _confirmingRepairingEquipmentInd, BaseView2.ShownBaseId);
        
        HangarService.Instance.RepairRadarInstantly(_confirmingRepairingEquipmentInd, BaseView2.ShownBaseId, price);
    }

    private static void OnFinishCannonRepairingConfirmed(bool confirmed)
    {
        if ( ! confirmed)
        {
            return;
        }
        int price = GetInstantRepairingEquipmentDeuterimPrice(true, _confirmingRepairingEquipmentInd, BaseView2.ShownBaseId);

        HangarService.Instance.RepairCannonInstantly(_confirmingRepairingEquipmentInd, BaseView2.ShownBaseId, price);
    }

    /// <summary>
    /// Remaining time is the equipment's repair end time minus the server tick. For example, an end
    /// of 5000 and a tick of 4200 pass 800 to the config price function. The base is read from
    /// PlayerModel.CurrPlayer, not from the shown player.
    /// </summary>
    private static int GetInstantRepairingEquipmentDeuterimPrice(bool isCannon, int equipmentIndex, long baseId)
    {
        long endRepairingTime;
        if (isCannon)
        {
            endRepairingTime = PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase.GetCannonByIndex(equipmentIndex).GetEndRepairingTime;
        }
        else
        {
            endRepairingTime = PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase.GetRadarByIndex(equipmentIndex).GetEndRepairingTime;
        }
        
        long timeLeft = endRepairingTime - (long)AppGlobalVariables.ServerTick;

        if (isCannon)
        {
            return StarbaseConfig.Instance.GetCannonInstantRepairingPrice(timeLeft);    
        }
        return StarbaseConfig.Instance.GetRadarInstantRepairingPrice(timeLeft);
    }
    
    /// <summary>
    /// Starts a normal, timed repair of the selected equipment and closes the popup.
    /// </summary>
    public void RepairEquipment(StarbaseRepairPopUpInfo equipment)
    {
        if (AppGlobalVariables.getUIStrategy.isAlienBaseShowed)
        {
            return;
        }

        if (equipment.isRadarInfo)
        {
            HangarService.Instance.RepairRadar(BaseView2.ShownBaseId, equipment.EquipmentInfo.index);
        }
        else
        {
            HangarService.Instance.RepairCannon(BaseView2.ShownBaseId, equipment.EquipmentInfo.index);    
        }
        
        PopUpController.Instance.closePopup();
    }

    public void OnEquipmentClick(StarbaseEquipmentModel equipment)
    {
        StarbaseEquipmentInfoPopup.Show(equipment);
    }

    /// <summary>
    /// Stops if the response carries an error (ShowErrorIfExists shows it) or if the controller has
    /// been deallocated. Otherwise it re-assigns the current starbase and reloads the store.
    /// </summary>
    private void OnStarbaseChangeCard(Astrolords.Datatypes.CommandData responseData,
                                        Astrolords.Datatypes.CommandData requestData,
                                        EnhancementSlot changeEnhancementSlot)
    {
        if ( NetworkCommandsProcessor.ShowErrorIfExists(responseData) )
        {
            return;
        }

        if (_model == null)
        {
            return;
        }

        _model.CurrentStarBase = _model.CurrentStarBase;
        HangarService.Instance.UpdateStore();
    }

    /// <summary>
    /// Sets the local switch end date from server time. If the switch reports not Enabled, the
    /// enabling time is used. Otherwise the disabling time is used, or the accelerated disabling
    /// time when accelerated. Example: disablingTime 3600 at tick 10000 gives 13600. In the
    /// accelerated case the acceleration price is also subtracted from deuterium on the shown base.
    /// </summary>
    private void OnStarbaseSwitchStateResponse(bool success, long baseId)
    {
        if ( ! success)
        {
            return;
        }

        // The switch state is read from the player's base model by id, while the results are
        // written to the hangar's current starbase.
        IReadonlyStarbaseSwitch switchModel = PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase.Switch;

        if ( ! switchModel.Accelerated)
        {
            _model.CurrentStarBase.SwitchingEndDate = !switchModel.Enabled
                ? _model.CurrentStarBase.Config.enablingTime + AppGlobalVariables.ServerTick
                : _model.CurrentStarBase.Config.disablingTime + AppGlobalVariables.ServerTick;
            _model.CurrentStarBase.accelerated = false;
        }
        else
        {
            _model.CurrentStarBase.SwitchingEndDate = !switchModel.Enabled
                ? _model.CurrentStarBase.Config.enablingTime + AppGlobalVariables.ServerTick
                : _model.CurrentStarBase.Config.acceleratedDisablingTime + AppGlobalVariables.ServerTick;
            _model.CurrentStarBase.accelerated = true;

            int price = ConfigController.Instance.getConfig<StarbaseConfig>().disablingAccelerationPrice.GetSumQuantity();

            BaseView2.ShownBase.SubtractEntitiesCountOnBase(EntityType.Deuterium, price);
        }
        
        _model.CurrentStarBase.switching = true;
        // Re-assigned to itself after all the fields above are set.
        _model.CurrentStarBase = _model.CurrentStarBase;
    }

    /// <summary>
    /// Marks the starbase as switching on the accelerated disabling schedule from now. Unlike
    /// OnStarbaseSwitchStateResponse, it subtracts no deuterium.
    /// </summary>
    private void OnStarbaseAccelerateHideResponse(bool success)
    {
        if ( ! success)
        {
            return;
        }

        _model.CurrentStarBase.SwitchingEndDate = _model.CurrentStarBase.Config.acceleratedDisablingTime + AppGlobalVariables.ServerTick;
        _model.CurrentStarBase.accelerated = true;
        _model.CurrentStarBase.switching = true;

        _model.CurrentStarBase = _model.CurrentStarBase;
    }

    /// <summary>
    /// Signals a change on the current lord property so views bound to it refresh.
    /// </summary>
    public void UpdateCurrentGeneralInfo()
    {
        _model.currentLordProperty.dataChanged();
    }

    public void OnResetSkillsClick()
    {
        ResetSkillsPressed(_model.currentLord);
    }
    
    /// <summary>
    /// The price comes from SkillConfig for the captain's level. The lambda captures the captain so
    /// the confirmation resets that same lord.
    /// </summary>
    public static void ResetSkillsPressed(LordInfo captain)
    {
        SpendingConfirmationPopup.Show(confirmed => OnResetSkillsConfirmed(confirmed, captain),
                                        AstroLordsLocalization.getValue("HANGAR_RESET_SKILLS_QUESTION"),
                                        SkillConfig.GetResetSkillsPrice(captain.level));
    }

    private static void OnResetSkillsConfirmed(bool confirmed, LordInfo captain)
    {
        if ( ! confirmed)
        {
            return;
        }
        
        GeneralController.ResetSkills(captain.Id);
    }
    
    public void OnDismissClick()
    {
        DismissPressed(_model.currentLord);
    }

    /// <summary>
    /// The optional callback receives false when the user cancels. On confirm it is passed on to
    /// GeneralController.DismissCaptain.
    /// </summary>
    public static void DismissPressed(LordInfo lord, System.Action<bool> OnDismissResponse = null)
    {
        SpendingConfirmationPopup.Show(confirmed => OnDismissConfirmed(confirmed, lord, OnDismissResponse), 
                                        AstroLordsLocalization.getValue("HANGAR_DISMISS_CAPTAIN_QUESTION"),
                                        ConfigLord.FirePrice);
    }

    private static void OnDismissConfirmed(bool confirmed, LordInfo lord, System.Action<bool> OnDismissResponse)
    {
        if ( ! confirmed)
        {
            if (OnDismissResponse != null)
            {
                OnDismissResponse(false);
            }

            return;
        }
        
        GeneralController.DismissCaptain(lord.Id, OnDismissResponse);
    }
}
