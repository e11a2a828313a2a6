/*
 * Popup for a single captain with armory, cards, skills and statistics tabs. ShowPopup opens the
 * prefab through PopUpController, stores it in Instance and calls Init. Init binds the views, sets
 * the blockers, fills the armory tab and picks the starting tab from EquippingAllowed. In the
 * armory, dropping or clicking storage shells starts a load through WeaponTransactionView, and
 * dropping or clicking ship slots starts an unload; without equipping permission these show info
 * popups or do nothing. Update re-runs Init when permission is lost. The static ChangeCaptainName
 * chains a price check, a name input and a spending confirmation before asking GeneralController
 * to rename.
 */
using AstroLords.Domain;
using static AstroLords.Domain.ShipsConfig;
using AstroLords.Generals;
using AstroLords.Hangar;
using AstroLords.Player;
using AstroLords.Shop;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.UI;

public class CaptainPopup : MonoBehaviour
{
    private LordInfo _captain;
    public LordInfo Captain
    {
        get
        {
            return _captain;
        }
    }

    [SerializeField]
    private CaptainView _mainCaptainView;
    [SerializeField]
    private CaptainTrainingView _trainingView;
    /// <summary>
    /// EquippingAllowed as of the last Init; Update compares it with the live value to notice when
    /// permission is lost.
    /// </summary>
    private bool _shownEquippingAllowed;
    [SerializeField]
    private UITabControl _tabButtons;

    [SerializeField]
    private GameObject _shopButton;

    [SerializeField]
    private CaptainView _captainView;
    [SerializeField]
    private ShipViewNotBattle _shipViewArmoryTab;
    [SerializeField]
    private StorageView _storageViewArmoryTab;
    [SerializeField]
    private DragDropContainer _shipDropSurface;
    [SerializeField]
    private DragDropContainer _storageDropSurface;
    [SerializeField]
    private List<GameObject> _hideOnNotControlledCap;
    [SerializeField]
    private CardsDraggingView _cardsDragging;
    [SerializeField]
    private CaptainSkillsView _skillsView;
    [SerializeField]
    private StatisticsPanel _statisticsView;

    [SerializeField]
    private GameObject _alienTabBlocker;
    [SerializeField]
    private WaitingArrowWithBlackout _changingNameWaiting;

    public static CaptainPopup Instance { get; private set; }

    /// <summary>
    /// A null captain is rejected with a log, and Instance is replaced on every show.
    /// </summary>
    public static void ShowPopup(LordInfo captain)
    {
        if (captain == null)
        {
            Debug.Log("Cant show captain window for not existing captain");
            return;
        }
       
        Instance = PopUpController.Instance.showPopUp("Hangar/CaptainInfoPopup").GetComponent<CaptainPopup>();
        Instance.Init(captain);
    }

    /// <summary>
    /// Views are bound before a tab is chosen. A controllable captain opens on tab 0; otherwise tab
    /// 3 opens and statistics are filled directly.
    /// </summary>
    private void Init(LordInfo captain)
    {
        _captain = captain;

        if (_mainCaptainView != null)
        {
            _mainCaptainView.SetObservedCaptain(_captain);
        }

        _shownEquippingAllowed = captain.EquippingAllowed;

        UpdateBlockers();

        InitArmoryTab();

        if (captain.EquippingAllowed)
        {
            _tabButtons.SetActiveTab(0);
        }
        else
        {
            _tabButtons.SetActiveTab(3);
            OnStatisticsTabShown();
        }

        if (_trainingView != null)
        {
            // The training view appears for a controllable captain or for one that is already
            // training.
            bool showTrainingView = _captain.EquippingAllowed || _captain.Training != null;
            _trainingView.gameObject.SetActive(showTrainingView);

            if (showTrainingView)
            {
                _trainingView.Init(_captain);
            }
        }
    }

    /// <summary>
    /// A controllable captain's ship view gets drop and click callbacks; otherwise it is read-only.
    /// This also runs each time the armory tab is shown.
    /// </summary>
    private void InitArmoryTab()
    {
        if (_captain.EquippingAllowed)
        {
            _captainView.SetObservedCaptain(_captain, OnShipShellsItemDropped, OnShipShellsItemClicked);
        }
        else
        {
            _captainView.SetObservedCaptain(_captain);
        }

        if (_storageViewArmoryTab != null)
        {
            long captainPosBaseId = -1;
            long captainPosPlayerId = -1;

            if (_captain != null)
            {
                captainPosBaseId = _captain.position.BaseId;
                captainPosPlayerId = _captain.PlayerId;
            }

            // True only for the current player's captain when that captain is the lobby's chosen
            // lord and marked ready; the storage view receives this flag.
            bool captainIsInLobby = _captain.PlayerId == PlayerModel.CurrPlayer.Id && ArenaModel.GetCurrPlayerInLobby() != null 
                                    && ArenaModel.GetCurrPlayerInLobby().LordId == _captain.Id && ArenaModel.GetCurrPlayerInLobby().IsReady;
            _storageViewArmoryTab.Show(null, null, false, false, WeaponCategory.NONE, ProductCategory.ALL_SHELLS, 
                captainPosBaseId, captainPosPlayerId, 
                null, _captain.EquippingAllowed, captainIsInLobby, OnStorageShellsItemDropped, true, 
                OnStorageShellsItemClicked, false);
        }

        if (_shopButton != null)
        {
            // The shop button is shown only for the current player's own captain.
            _shopButton.SetActive(_captain.Owner.Id == PlayerModel.CurrPlayer.Id);
        }
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnShopClick()
    {
        AstroLords.Shop.ShopView2.Show(ProductCategory.BASIC, _captain.position.BaseId);
    }

    /// <summary>
    /// Both views refresh first, so a rejected drag item goes back to its place. Only drops onto
    /// the ship surface start a load.
    /// </summary>
    private void OnStorageShellsItemDropped(DragDropContainer dragTarget, ShopLot draggedItem)
    {
        _storageViewArmoryTab.UpdateData(null);
        _shipViewArmoryTab.UpdateData(null);

        if (!_captain.EquippingAllowed)
        {
            return;
        }

        if (dragTarget != _shipDropSurface)
        {
            return;
        }

        ShowLoadPopup(draggedItem as ShopCountableLot);
    }

    /// <summary>
    /// For a captain that cannot be equipped, clicking shows an info popup with the storage count;
    /// otherwise it opens the load popup.
    /// </summary>
    private void OnStorageShellsItemClicked(ShopLot lot)
    {
        if (!_captain.EquippingAllowed)
        {
            var shellLot = lot as ShopCountableLot;

            WeaponInfoPopup.Show(lot.Type, shellLot.Count, _captain.position.BaseId, _captain.Id, false, BaseView2.ShownPlayer.Id);
        }
        else
        {
            ShowLoadPopup(lot as ShopCountableLot);
        }
    }

    /// <summary>
    /// For minibots, the load is the smaller of free room above the current count and the lot size.
    /// For example, overlimit 50, current 45 and lot 20 give 5. When nothing fits, an empty lot
    /// shows the not-enough alert and otherwise the full alert. Slot -1 marks the minibot bay.
    /// </summary>
    private void ShowLoadPopup(ShopCountableLot lot)
    {
        if (lot.Type == EntityType.Minibot)
        {
            var oldMinibot = new ShipSlot(new ShipWeaponInfo(EntityType.Minibot, -1, lot.Count));

            var count = Mathf.Min(_captain.ship.minibotOverlimit - _captain.ship.minibotCurrent, oldMinibot.quantity);

            if (count <= 0)
            {
                if (lot.Count == 0)
                {
                    PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_MINIBOTS");
                }
                else
                {
                    PopUpController.Instance.showAlertWithMessageKey("HANGAR_MESSAGE_MINIBOTS_FULL");
                }

                return;
            }


            var mininbotInfo = new WeaponTransactionView.WeaponTransaction(-1, EntityType.Minibot, count, oldMinibot,
                _captain);
            WeaponTransactionView.Show(mininbotInfo, _captain);

        }
        else
        {
            int slotInd = GetSlotToLoadShells(lot.Type);

            // -1 from GetSlotToLoadShells means no slot of the weapon's sector can take this type.
            if (slotInd == -1)
            {
                PopUpController.Instance.showAlertWithMessageKey("HANGAR_MESSAGE_NO_EMPTY_SLOTS");
                return;
            }

            var count = lot.Count;

            // The count is capped by remaining weapon capacity. For example, limit 100, current 90
            // and lot 30 give 10. Premium ships get a different alert when it reaches zero.
            count = Mathf.Min(count, _captain.ship.weaponLimit - _captain.ship.getCurrentWeaponsCount);

            if (count <= 0)
            {
                if (ShipConfig.IsShipPremium(_captain.ship.shipType))
                {
                    PopUpController.Instance.showAlertWithMessageKey("NO_EMPTY_SHELLS_CAPACITY");
                }
                else
                {
                    PopUpController.Instance.showFormatMessage("HANGAR_MESSAGE_NO_EMPTY_WEAPON_LIMIT");
                }
                return;
            }

            // The old-slot record carries the whole lot count; the transaction's positive count
            // means a load.
            var oldShellsInfo = new ShipSlot(new ShipWeaponInfo(lot.Type, slotInd, lot.Count));
            var shellInfo = new WeaponTransactionView.WeaponTransaction(slotInd, lot.Type, count, oldShellsInfo, _captain);
            WeaponTransactionView.Show(shellInfo, _captain);
        }
    }

    /// <summary>
    /// Mirror of the storage drop: only drops from a ship slot onto the storage surface start an
    /// unload, after both views refresh.
    /// </summary>
    private void OnShipShellsItemDropped(DragDropContainer dragTarget, int slotInd)
    {
        _storageViewArmoryTab.UpdateData(null);
        _shipViewArmoryTab.UpdateData(null);

        if (!_captain.EquippingAllowed)
        {
            return;
        }

        if (dragTarget != _storageDropSurface)
        {
            return;
        }

        ShowUnloadPopup(slotInd);
    }

    /// <summary>
    /// A numbered slot with quantity 0 shows that slot's description. A basic-sector weapon shows
    /// its info popup, and anything else opens the unload popup.
    /// </summary>
    private void OnShipShellsItemClicked(int slotInd)
    {
        if (!_captain.EquippingAllowed)
        {
            return;
        }

        if (slotInd != -1 && _captain.ship.GetWeapon(slotInd).quantity == 0)
        {
            GeneralInfoPopup.Show(
                AstroLordsLocalization.getFormat("SHIP_SLOT_{0}_TITLE", slotInd),
                AstroLordsLocalization.getFormat("SHIP_SLOT_{0}_DESCRIPTION", slotInd),
                AtlasManager.GetWeaponBubblePicName(slotInd));
        }
        else
        {
            if (GetWeaponSector(slotInd) == WeaponSector.Basic && _captain.EquippingAllowed)
            {
                var weapon = _captain.ship.GetWeapon(slotInd);
                WeaponInfoPopup.Show(weapon.type, weapon.quantity, _captain.position.BaseId, _captain.Id, false, BaseView2.ShownPlayer.Id);
            }
            else
            {
                ShowUnloadPopup(slotInd);
            }
        }
    }

    /// <summary>
    /// The sector comes from the weapon's config and is cast to WeaponSector; with no config it is
    /// Undefined.
    /// </summary>
    private WeaponSector GetWeaponSector(int slotInd)
    {
        var weapon = _captain.ship.GetWeapon(slotInd);
        EntityCategory category = Entity.EntityTypeToCategory(weapon.type);
        
        if (weapon.config == null)
        {
            return WeaponSector.Undefined;
        }
        
        return (WeaponSector) weapon.config.sector;
    }

    /// <summary>
    /// Slot -1 unloads only the minibots above the limit. For example, current 60 and limit 50 give
    /// a -10 transaction, and at or below the limit nothing opens. A shell slot unloads its whole
    /// quantity as a negative count.
    /// </summary>
    private void ShowUnloadPopup(int slotInd)
    {
        if (slotInd == -1)
        {
            var minibotCountEntity = new ShipSlot(new ShipWeaponInfo(EntityType.Minibot, -1,
            _captain.ship.minibotCurrent
            ));
            var count = Mathf.Max(_captain.ship.minibotCurrent - _captain.ship.getMinibotLimit, 0);

            if (count == 0)
            {
                return;
            }

            var minibotInfo = new WeaponTransactionView.WeaponTransaction(-1, EntityType.Minibot, -count,
            minibotCountEntity, _captain);
            WeaponTransactionView.Show(minibotInfo, _captain);
        }
        else
        {
            var weapon = _captain.ship.GetWeapon(slotInd);
            var oldShellInfo = new ShipSlot(new ShipWeaponInfo(
                weapon.type, weapon.slotIndex, weapon.quantity
                ));
            var shellInfo = new WeaponTransactionView.WeaponTransaction(slotInd, weapon.type, -weapon.quantity, oldShellInfo, _captain);
            WeaponTransactionView.Show(shellInfo, _captain);
        }
    }

    /// <summary>
    /// Only slots in the type's sector are considered. A slot already holding this type with a
    /// positive quantity wins, the last such index if several. Otherwise the empty slot nearest the
    /// mouse on screen is chosen, and -1 is returned if there is none. A slot with quantity 0
    /// counts as empty whatever its type.
    /// </summary>
    private int GetSlotToLoadShells(EntityType type)
    {
        var emptySlots = new List<int>();
        int filledSlot = -1;

        var typeSector = (WeaponSector)WeaponConfigInfo.GetWeaponConfig(type).sector;

        for (int i = 0; i < HangarConstants.kShipWeaponSlotsCount; i++)
        {
            var slotSector = WeaponConfigInfo.SlotIndToSector(i);
            if (typeSector != slotSector)
            {
                continue;
            }

            var oldWeaponInfo = _captain.ship.GetWeapon(i);

            if (oldWeaponInfo.quantity == 0)
            {
                emptySlots.Add(i);
            }

            if (oldWeaponInfo.type == type && oldWeaponInfo.quantity > 0)
            {
                filledSlot = i;
            }
        }

        if (filledSlot != -1)
        {
            return filledSlot;
        }

        int closestEmptySlot = -1;
        float closestSqrDist = float.PositiveInfinity;

        for(int i = 0; i < emptySlots.Count; ++i)
        {
            var slotPos = _shipViewArmoryTab.GetSlotScreenPos(emptySlots[i]);

            // Squared distance is enough for choosing the nearest slot and avoids a square root.
            float sqrDist = Vector2.SqrMagnitude(slotPos - (Vector2)AstroInput.mousePosition);

            if (sqrDist < closestSqrDist)
            {
                closestEmptySlot = emptySlots[i];
                closestSqrDist = sqrDist;
            }
        }

        return closestEmptySlot;
    }
  
    public void OnArmoryTabShown()
    {
        InitArmoryTab();
    }
    
    public void OnCardsTabShown()
    {
        if (_cardsDragging != null)
        {
            _cardsDragging.InitCaptain(_captain);
        }
    }

    public void OnSkillsTabShown()
    {
        if (_skillsView != null)
        {
            _skillsView.SetObservedCaptain(_captain);
        }
    }

    public void OnStatisticsTabShown()
    {
        _captainView.SetObservedCaptain(_captain);

        if (_statisticsView != null)
        {
            _statisticsView.Show(_captain);
        }
    }

    /// <summary>
    /// The alien blocker shows when the owner is alien, and the listed objects show only while
    /// equipping is allowed.
    /// </summary>
    private void UpdateBlockers()
    {
        if (_alienTabBlocker != null)
        {
            _alienTabBlocker.SetActive(_captain.Owner != null && _captain.Owner.IsAlien);
        }

        foreach (var go in _hideOnNotControlledCap)
        {
            go.SetActive(_captain.EquippingAllowed);
        }
    }

    private void Update()
    {
        // Init stores the new value, so this fires once when permission turns off; permission
        // coming back is not detected here.
        if (_shownEquippingAllowed && !_captain.EquippingAllowed)
        {
            Init(_captain);
        }
    }

    public void OnResetSkillsClicked()
    {
        HangarUiController.ResetSkillsPressed(_captain);
    }

    public void OnFireCaptainClicked()
    {
        HangarUiController.DismissPressed(_captain, OnDismissResponse);
    }

    private void OnDismissResponse(bool dismissed)
    {
        if (dismissed)
        {
            PopUpController.Instance.closePopup();
        }
    }

    public void OnEditNamePressed()
    {
        // The waiting overlay hides on any response, success or not.
        _changingNameWaiting.ShowWaiting();
        ChangeCaptainName(_captain.Id,
            (success) =>
            {
                _changingNameWaiting.Hide();
            });
    }

    /// <summary>
    /// The price is checked against the shown base and the current player; the failure alert names
    /// deuterium when the price includes any. Every early exit, including an empty name or a
    /// declined confirmation, reports false. Otherwise onResponse goes to
    /// GeneralController.ChangeName. The input starts with the captain's current name, taken from
    /// the current player.
    /// </summary>
    public static void ChangeCaptainName(long capId, System.Action<bool> onResponse)
    {
        var price = GeneralController.GetChangeGeneralNamePrice();

        if (!price.PlayerHasEnough(BaseView2.ShownBase.Id, PlayerModel.CurrPlayer.Id))
        {
            if (price.Deuterium > 0)
            {
                PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NotEnoughResources);
            }

            if (onResponse != null)
            {
                onResponse.Invoke(false);
            }

            return;
        }

        InputStringPopup.Show((newName) =>
        {
            if (string.IsNullOrEmpty(newName))
            {
                if (onResponse != null)
                {
                    onResponse.Invoke(false);
                }

                return;
            }

            SpendingConfirmationPopup.Show(confirmed =>
            {
                if (!confirmed)
                {
                    if (onResponse != null)
                    {
                        onResponse.Invoke(false);
                    }

                    return;
                }

                GeneralController.ChangeName(capId, newName, onResponse);
            }
            , AstroLordsLocalization.getValue("GAME_CHANGE_GENERAL_NAME_CONFIRMATION_QUESTION"),
            price);

        },
        AstroLordsLocalization.getValue("GENERAL_NAME_INPUT_TITLE"),
        PlayerModel.CurrPlayer.GetGeneralById(capId).name);
    }
}
