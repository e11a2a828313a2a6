/*
 * Shows one captain (a LordInfo) in a Unity panel and keeps it current by registering as an
 * observer of that captain. SetObservedCaptain moves the observer registration to the new captain,
 * passes the captain and the drag and click callbacks to the ship views, sets up the disabled
 * alert, then fills the labels, sprites and slider. OnEnable and OnDisable add and remove the
 * registration, and Update refreshes the microchip consumption line every frame. A PlayerPrefs
 * flag chooses between the detailed and simple ship views, and a button handler toggles it.
 * Clicking the captain either asks to enter a captains' battle or opens a captain popup.
 */
#region Using Directives

using System;

using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Hangar;
using AstroLords.Observers;
using AstroLords.Player;

using UnityEngine;

#endregion

public class CaptainView : MonoBehaviour, IObserver
{
    #region Constants

    /// <summary>
    /// PlayerPrefs key that stores 1 when the detailed ship view is chosen and -1 for the simple
    /// one; -1 is also the default when the key is unset.
    /// </summary>
    private const String ShowDetailedShipPrefName = "ShowDetailedShip";

    #endregion

    #region Fields

    /// <summary>
    /// Captain being shown, or null until SetObservedCaptain receives one; UpdateMainInfo reads it
    /// without a null check, so it runs only after a captain is set.
    /// </summary>
    private LordInfo _observedLord;

    [SerializeField]
    private AvatarView _ownerView;

    [SerializeField]
    private UISprite _fullHeight;
    [SerializeField]
    private UISprite _ico;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _level;
    [SerializeField]
    private UISlider _exp;
    [SerializeField]
    private UILabel _expLabel;
    [SerializeField]
    private GameObject _expBonusParent;

    [SerializeField]
    private UISprite _asteroidIco;
    [SerializeField]
    private UILabel _asteroid;

    [SerializeField]
    private UILabel _consumptionPerHour;
    [SerializeField]
    private GameObject _noMicrochipParent;

    [SerializeField]
    private CaptainDisabledAlert _disabledAlert;

    [SerializeField]
    private GameObject _freeSkillpointsParent;
    [SerializeField]
    private UILabel _freeSkillpoints;

    /// <summary>
    /// The detailed and simple views are shown or hidden by the stored style, while _shipView
    /// receives the captain but is never shown or hidden here.
    /// </summary>
    [SerializeField]
    private ShipViewNotBattle _shipViewDetailed;
    [SerializeField]
    private ShipViewNotBattle _shipViewSimple;
    [SerializeField]
    private ShipViewNotBattle _shipView;
    [SerializeField]
    private UICheckbox _switchViewStyleButton;

    #endregion

    #region IObserver implementation

    /// <summary>
    /// Called by the observed captain when its data changes, and re-reads every displayed field.
    /// </summary>
    void IObserver.UpdateData(IObservable data)
    {
        this.UpdateView();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns -1 when no captain is set.
    /// </summary>
    public Int64 ShownCaptainId
    {
        get
        {
            return this._observedLord != null ? this._observedLord.Id : -1;
        }
    }

    #endregion

    #region Methods

    public void SetObservedCaptain(LordInfo shownLord)
    {
        this.SetObservedCaptain(shownLord, null, null);
    }

    /// <summary>
    /// Unregisters from the previous captain before registering with the new one, so only the
    /// current captain notifies this view. The ship views and the alert are set up even for null,
    /// but the text fields are refreshed only for a non-null captain, so they keep their old values
    /// when null is passed.
    /// </summary>
    public void SetObservedCaptain(LordInfo shownLord, Action<DragDropContainer, Int32> onDragItemDrop, Action<Int32> onShipShellsItemClicked)
    {
        if (this._observedLord != null)
        {
            this._observedLord.RemoveObserver(this);
        }

        this._observedLord = shownLord;

        if (this._observedLord != null)
        {
            this._observedLord.AddObserver(this);
        }

        this.InitShipView(shownLord, onDragItemDrop, onShipShellsItemClicked);
        this.InitMainInfo(shownLord);

        if (this._observedLord != null)
        {
            this.UpdateView();
        }
    }

    private void UpdateView()
    {
        this.UpdateMainInfo();
    }

    private void OnEnable()
    {
        if (this._switchViewStyleButton != null)
        {
            // Reads the same flag as UpdateShipSimpleDetailedSwitch; the checkbox starts checked
            // for the simple view and unchecked for the detailed one.
            var showDetailInd = PlayerPrefs.GetInt(ShowDetailedShipPrefName, -1);
            var isShowDetailed = showDetailInd == 1;
            this._switchViewStyleButton.startsChecked = !isShowDetailed;
        }
        
        // Refreshes before re-registering, because changes made while the panel was disabled
        // produced no notification here.
        if (this._observedLord != null) 
        {
            this.UpdateView();
            this._observedLord.AddObserver(this);
        }
    }

    private void OnDisable()
    {
        if (this._observedLord != null)
        {
            this._observedLord.RemoveObserver(this);
        }
    }

    /// <summary>
    /// The alert tracks the captain only when it belongs to the current player; for another
    /// player's captain or for null it receives -1.
    /// </summary>
    private void InitMainInfo(LordInfo captain)
    {
        if (_disabledAlert != null)
        {
            if(captain != null && captain.PlayerId == PlayerModel.CurrPlayer.Id)
            {
                _disabledAlert.SetObservedCaptain(captain.Id);
            }
            else
            {
                _disabledAlert.SetObservedCaptain(-1);
            }
        }
    }

    /// <summary>
    /// Each optional widget is skipped when it is not assigned in the inspector.
    /// </summary>
    private void UpdateMainInfo()
    {
        if (this._ownerView != null)
        {
            this._ownerView.SetUser(this._observedLord.Owner.Name, null);
        }

        if (this._fullHeight != null)
        {
            this._fullHeight.spriteName = AtlasManager.GetLordIconFullHeight(this._observedLord.type);
            this._fullHeight.MakePixelPerfect();
            // At resource quality index 0 the sprite's scale is doubled after MakePixelPerfect
            // sets its pixel size, so a 200x400 sprite is shown at 400x800.
            if (QualityResourcesController.GetCurrResourceQualityInd() == 0)
            {
                _fullHeight.transform.localScale *= 2;
            }
        }

        if (this._ico != null)
        {
            this._ico.spriteName = AtlasManager.GetLordIcon(this._observedLord.type);
        }

        if (this._name != null)
        {
            this._name.text = this._observedLord.name;
        }

        if (this._level != null)
        {
            this._level.text = this._observedLord.level.ToString();
        }

        if (this._exp != null)
        {
            this._exp.sliderValue = this._observedLord.LevelupProgress;
        }

        if (this._expLabel != null)
        {
            this._expLabel.text = this._observedLord.GetExperienceLabel;
        }

        if (_expBonusParent != null)
        {
            // The bonus marker is visible only while the captain has not yet won today.
            _expBonusParent.SetActive(!_observedLord.IsAlreadyWinToday);
        }

        // The base is found through the captain's owning player; if either the player or the base
        // is missing, the asteroid name and icon are hidden.
        PlayerModel playerModel = PlayerModel.GetPlayer(_observedLord.PlayerId);
        var baseModel = playerModel == null ? null : playerModel.GetBaseModel(_observedLord.position.BaseId);

        if (this._asteroid != null)
        {
            this._asteroid.gameObject.SetActive(baseModel != null);
            // The text is set even when the label is hidden.
            this._asteroid.text = this._observedLord.OwnBaseName;
        }

        if (this._asteroidIco != null)
        {
            this._asteroidIco.gameObject.SetActive(baseModel != null);
            
            if (baseModel != null)
            {
                this._asteroidIco.spriteName = AtlasManager.GetBaseIconPicName(baseModel.Type);
            }
        }

        this.UpdateMicrochipsConsumption();

        if (this._freeSkillpointsParent != null)
        {
            var freeSkillpointsCount = this._observedLord.freeSkillPoints;
            this._freeSkillpointsParent.SetActive(freeSkillpointsCount > 0);
            // The label is written without its own null check, so it must be assigned whenever its
            // parent is.
            this._freeSkillpoints.text = freeSkillpointsCount.ToString();
        }
    }

    /// <summary>
    /// Called each frame from Update and also from UpdateMainInfo, so the remaining time counts
    /// down without any observer notification; returns early while no captain is set.
    /// </summary>
    private void UpdateMicrochipsConsumption()
    {
        if (this._observedLord == null)
        {
            return;
        }

        if (this._consumptionPerHour != null)
        {
            // Builds "amount, localized per-hour word, (remaining time)", with 3 passed to
            // ToDayHourMinutesSecondsString.
            this._consumptionPerHour.text = String.Format(
                "{0} {1} ({2})", 
                this._observedLord.ConsumptionPerHour,
                AstroLordsLocalization.getValue("HANGAR_IN_HOUR"),
                this._observedLord.ConsumptionRemainingTime.ToDayHourMinutesSecondsString(3));

        }

        if (this._noMicrochipParent != null)
        {
            // The no-microchip marker follows the captain's IsHungry flag.
            this._noMicrochipParent.SetActive(this._observedLord.IsHungry);
        }
    }
    
    /// <summary>
    /// Applies the stored style first, then gives the same captain and callbacks to every assigned
    /// ship view, the hidden one included, so switching style needs no new setup.
    /// </summary>
    private void InitShipView(LordInfo lord, Action<DragDropContainer, Int32> onDragItemDrop, Action<Int32> onShipShellsItemClicked)
    {
        UpdateShipSimpleDetailedSwitch();

        if (this._shipViewDetailed != null)
        {
            this._shipViewDetailed.SetObservedCaptain(lord, onDragItemDrop, onShipShellsItemClicked);
        }

        if (this._shipViewSimple != null)
        {
            this._shipViewSimple.SetObservedCaptain(lord, onDragItemDrop, onShipShellsItemClicked);
        }

        if (this._shipView != null)
        {
            this._shipView.SetObservedCaptain(lord, onDragItemDrop, onShipShellsItemClicked);
        }
    }

    /// <summary>
    /// Flips the stored flag: unset or -1 becomes 1, and 1 becomes -1. Any stored value other than
    /// 1 counts as simple, then visibility is applied again.
    /// </summary>
    public void OnSwitchShipViewStylePressed()
    {
        var showDetailInd = PlayerPrefs.GetInt(ShowDetailedShipPrefName, -1);
        var isShowDetailed = showDetailInd == 1;

        isShowDetailed = !isShowDetailed;
        showDetailInd = isShowDetailed ? 1 : -1;
        PlayerPrefs.SetInt(ShowDetailedShipPrefName, showDetailInd);

        UpdateShipSimpleDetailedSwitch();
    }

    /// <summary>
    /// When both views are assigned, exactly one of them is active.
    /// </summary>
    private void UpdateShipSimpleDetailedSwitch()
    {
        var showDetailInd = PlayerPrefs.GetInt(ShowDetailedShipPrefName, -1);
        var isShowDetailed = showDetailInd == 1;

        if (this._shipViewDetailed != null)
        {
            this._shipViewDetailed.gameObject.SetActive(isShowDetailed);
        }

        if (this._shipViewSimple != null)
        {
            this._shipViewSimple.gameObject.SetActive(!isShowDetailed);
        }
    }
    private void Update()
    {
        this.UpdateMicrochipsConsumption();
    }

    /// <summary>
    /// Closes the popup before loading the hangar scene.
    /// </summary>
    public void OnGoToHangarClick()
    {
        PopUpController.Instance.closePopup();

        BaseNavigationPanel.OnLoadSceneClicked("hangar", null);
    }

    public void OnShopClick()
    {
        AstroLords.Shop.ShopView2.Show();
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnCaptainClick()
    {
        OnCaptainPressed(this._observedLord);
    }

    /// <summary>
    /// Static so callers can start the same flow for any captain. A captain that can enter a fight
    /// first gets a confirmation; otherwise its popup opens.
    /// </summary>
    public static void OnCaptainPressed(LordInfo cap)
    {
        if (cap.CanEnterFight)
        {
            ConfirmationPopup.Show(success => CaptainView.OnEnterGeneralsBattleConfirmed(success, cap), AstroLordsLocalization.getValue("GAME_ENTER_GENERALS_FIGHT"));
        }
        else
        {
            CaptainPopup.ShowPopup(cap);
        }
    }

    /// <summary>
    /// Does nothing on cancel; if the fight scene cannot load yet, an alert is shown and the battle
    /// is not entered.
    /// </summary>
    private static void OnEnterGeneralsBattleConfirmed(Boolean confirmed, LordInfo cap)
    {
        if (!confirmed)
        {
            return;
        }

        if (!DLC.IsSceneLoadingAvailable("fight"))
        {
            PopUpController.Instance.showAlertWithMessageKey("GAME_SCENE_IS_STILL_LOADING");
            return;
        }

        ArenaController.EnterCaptainsBattle(cap.Id);
    }

    public void HideOwner()
    {
        if (this._ownerView != null)
        {
            this._ownerView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Profile mode switches the alert to profile and hides the owner avatar.
    /// </summary>
    public void SetIsInProfile()
    {
        if (_disabledAlert != null)
        {
            _disabledAlert.SetIsInProfile();
        }
        HideOwner();
    }

    public void SetForMission()
    {
        if (_disabledAlert != null)
        {
            _disabledAlert.SetForMission();
        }
    }

    /// <summary>
    /// Same flow as OnCaptainClick for the current captain.
    /// </summary>
    public void OnClick()
    {
        OnCaptainPressed(this._observedLord);
    }

    #endregion
}
