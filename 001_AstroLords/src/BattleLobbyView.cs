/*
 * Runs the arena battle lobby popup. Before a battle exists, the player picks a tab (PvP, PvE or
 * training), a battle type, a bet and a captain, and then creates a battle. Once
 * ArenaModel.JoinedBattle is set, the same popup shows that battle's players, the ready and
 * unready buttons, the start-immediately controls and the search timer. ShowFromCreateBattle and
 * ShowFromPresetBattle open the popup and then call UpdateView, which redraws every panel. After
 * that, Update polls ArenaController.State and the player count each frame and redraws only what
 * changed, and the players-list observer triggers the same refresh. The chosen tab and each tab's
 * battle type are saved through SettingsController so the next opening restores them.
 */
using System;
using System.Collections.Generic;
using Arena;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.UI;
using AstroLords.Player;
using AstroLords.Tutorial;
using UnityEngine;

/// <summary>
/// Implements IObserver only to hear ArenaModel.PlayersListObservable, which it subscribes to in
/// OnEnable and unsubscribes from in OnDisable.
/// </summary>
public class BattleLobbyView : MonoBehaviour, IObserver
{
    /// <summary>
    /// Resource name passed to PopUpController.showPopUp; the popup prefab must carry this
    /// component, because Show reads it with GetComponent.
    /// </summary>
    private const string PopupName = "Arena/BattleLobbyPopup";

    private const string SelectedBattleModePvEPrefName = "BattleLobbySelectedBattleModePvE";
    private const string SelectedBattleModePvPPrefName = "BattleLobbySelectedBattleModePvP";

    /// <summary>
    /// Key checked with TutorialHideableButtonsModel.IsHideableUnblocked; until it is unblocked,
    /// InitBonusBattleType builds nothing and no bonus battle promo can appear.
    /// </summary>
    private const string TutorialHideableForPromoBattle = "PROMO_BATTLE_HIDEABLE";

    /// <summary>
    /// The integer values are stored in settings and passed to the tab buttons' SetSelected, so
    /// existing values must keep their numbers.
    /// </summary>
    public enum BattleTabs
    {
        Unknown = -1,
        PvP = 0,
        PvE = 1,
        Tranining = 2,
    }

    /// <summary>
    /// Assigned in OnEnable and cleared in OnDisable; the static helpers check it for null so they
    /// can run while the popup is closed.
    /// </summary>
    public static BattleLobbyView Instance {get; private set;}

    //testing restrictions variable (or can be used in future)
    bool _onlyTrainingAvailable;

    /// <summary>
    /// Last ArenaController.State this view rendered; OnEnable resets it to None so the next state
    /// seen after enabling triggers a full redraw.
    /// </summary>
    ArenaController.JoinedBattleState _prevState = ArenaController.JoinedBattleState.None;


    //CommonSettingsContent
    [SerializeField]
    WaitingArrowWithBlackout _closeWaiting;

    [SerializeField]
    UILabel _currStatusTitleLabel;

    [SerializeField]
    TabButtonsView _battleTypeSelection;

    [SerializeField]
    BattleLobbyBattleTypeDetails _battleDetails;

    [SerializeField]
    Transform _chatRepositionHelper;

    /// <summary>
    /// Tab used while no battle is joined; ShowTab and the Save methods read it, and
    /// InitBonusBattleType may override it.
    /// </summary>
    BattleTabs _shownTab;

    BattleType _shownType;

    /// <summary>
    /// Starts at -1, which never equals a real player count, so the first frame with a joined
    /// battle always refreshes the footer and the middle content.
    /// </summary>
    private int _prevPlayersCount = -1;

    [SerializeField]
    CaptainDisabledAlert _disabledAlertBig;


    //TopSettingsContent_WaitingForBattle
    [SerializeField]
    GameObject _waitingPanelParent;

    [SerializeField]
    GameObject _waitingParent;

    [SerializeField]
    UILabel _waitingTimerLabel;

    [SerializeField]
    WaitingArrowWithBlackout _levelRestrictionsWaiting;

    [SerializeField]
    CheckboxWith3States _removeRestrictionsCheckbox;


    //ChooseTypeContent
    [SerializeField]
    GameObject _battleSettingsParent;

    [SerializeField]
    UILabel _selectedBattleTypeLabel;

    [SerializeField]
    GameObject _selectingBattleTypeParent;


    [SerializeField]
    UILabel _playersInShownBattleCount;

    [SerializeField]
    GameObject _playersInShownBattleParent;

    [SerializeField]
    UILabel _respawnYes;

    [SerializeField]
    UILabel _respawnNo;

    
    [SerializeField]
    GameObject _selectingBetParent;
    
    [SerializeField]
    ProductInfoView _selectedBet;

    [SerializeField]
    GameObject _betParent;

    /// <summary>
    /// Bet currently displayed and sent to ArenaController.CreateBattle; ShowBet never leaves it
    /// null, because it substitutes an empty container.
    /// </summary>
    EntityContainer _shownBet;
    //end - ChooseTypeContent


    //MidContent
    //DetailedCaptainView
    [SerializeField]
    CaptainView _captain;
    
    [SerializeField]
    GameObject _selectCaptainParent;

    [SerializeField]
    List<UISprite> _backCaptains;
    

    //PlayersList
    [SerializeField]
    GameObject _playersListParent;
    
    [SerializeField]
    BattleLobbyPlayersView _playersViewDuel;

    [SerializeField]
    BattleLobbyPlayersView _playersViewShort;

    [SerializeField]
    BattleLobbyPlayersView _playersViewLong;
//    END- MidContent

    bool _longPlayersListShown;

    //start lower panel 
    [SerializeField]
    TwoButtonsOrOneInCenter _createSingleOrTeamButtonParent;

    [SerializeField]
    WaitingArrowWithBlackout _toBattleWaiting;
    
    [SerializeField]
    WaitingArrowWithBlackout _toTeamBattleWaiting;

    [SerializeField]
    GameObject _readyButtonParent;
    [SerializeField]
    WaitingArrowWithBlackout _readyWaiting;
    [SerializeField]
    WaitingArrowWithBlackout _playSingleWaiting;

    [SerializeField]
    GameObject _unreadyButtonParent;
    [SerializeField]
    WaitingArrowWithBlackout _unreadyWaiting;

    [SerializeField]
    GameObject _createDuelButtonParent;

    [SerializeField]
    WaitingArrowWithBlackout _toDuelWaiting;

    [SerializeField]
    GameObject _startImmediatelyButtonParent;

    [SerializeField]
    GameObject _startImmediatelyDisabledParent;

    [SerializeField]
    GameObject _startImmediatelyDisabledCountdownParent;
    [SerializeField]
    UILabel _startImmediatelyDisabledCountdownLabel;

    [SerializeField]
    GameObject _startImmediatelyDisabledMinTeamParent;
    [SerializeField]
    List<UILabel> _startImmediatelyDisabledMinTeamLabels;

    [SerializeField]
    GameObject _startImmediatelyDisabledNotOwnerParent;

    [SerializeField]
    WaitingArrowWithBlackout _startImmediatelyWaiting;

    [SerializeField]
    GameObject _closeButtonParent;

    [SerializeField]
    GameObject _minTeamSizeFooter;
    [SerializeField]
    GameObject _minTeamStartAlone;
    [SerializeField]
    UILabel _minteamSizeCount;
    [SerializeField]
    GameObject _minTeamNotEnough;

    [SerializeField]
    GameObject _maxPlayersInBattleParent;
    [SerializeField]
    UILabel _waitingReadyOfCountPlayers;
    //end - lower panel

    [SerializeField]
    BattleLobbyBonusBattleView _bonusPromoView;

    /// <summary>
    /// True when there is no bonus battle to advertise or the player closed the ad; while false,
    /// ShowTab forces the bonus type as the shown mode.
    /// </summary>
    bool _bonusAdClosed;
    /// <summary>
    /// Refuses to open without any captain. Otherwise it sets the default captain, opens the popup,
    /// restores the saved tab, lets InitBonusBattleType override the tab and type for a promo, and
    /// then renders. The tab is set before InitBonusBattleType so that the promo can replace it.
    /// </summary>
    public static void ShowFromCreateBattle()
    {
        if (PlayerModel.CurrPlayer.OwnLords.Count == 0)
        {
            PopUpController.Instance.showAlertWithMessageKey("CAPTAIN_REQUIRED");
            return;
        }

        SetFreeDefaultCaptain();

        var battleLobby = Show();
        var defaultTab = battleLobby.GetDefaultBattleTab();
        battleLobby._shownTab = defaultTab;
        Instance.InitBonusBattleType();
        battleLobby.UpdateView();
    }

    /// <summary>
    /// Casts the saved integer straight to a tab. When only training is accessible, the training
    /// tab is forced whatever was saved.
    /// </summary>
    private BattleTabs GetDefaultBattleTab()
    {
        var defaultTab = (BattleTabs) SettingsController.GetSettingInt(SettingsController.SettingsEnum.BattleLobbySelectedTab);

        if (_onlyTrainingAvailable)
            defaultTab = BattleTabs.Tranining;
        return defaultTab;
    }

    /// <summary>
    /// Training returns Training. The other tabs read their own saved mode, where -1 means nothing
    /// was saved. A saved mode is kept only if the creation configs for that side (vsAliens is true
    /// for PvE) still contain it; otherwise the configured default for that side is used.
    /// </summary>
    private static BattleType GetDefaultBattleModeForTab(BattleTabs tab)
    {
        if (tab == BattleTabs.Tranining)
            return BattleType.Training;

        var key = tab == BattleTabs.PvP ? SettingsController.SettingsEnum.BattleLobbySelectedBattleModePvP : SettingsController.SettingsEnum.BattleLobbySelectedBattleModePvE;

        if (SettingsController.GetSettingInt(key) != -1)
        {
            var type = (BattleType) SettingsController.GetSettingInt(key);
            if (ConfigAutoJoinBattle.GetBattleCreationConfigs(tab != BattleTabs.PvP).ContainsKey(type))
                return type;
        }

        return ConfigAutoJoinBattle.GetDefaultBattleType(tab != BattleTabs.PvP);
    }

    /// <summary>
    /// Opens the popup without touching the tab, for the case where a battle already exists;
    /// OnPlaySinglePressed uses it after re-creating a battle.
    /// </summary>
    public static void ShowFromPresetBattle()
    {
        var battleLobby = Show();
        battleLobby.UpdateView();
    }

    /// <summary>
    /// A shift of 0 keeps the current captain if it is at base. Otherwise the search walks
    /// backwards through the lords, and the result is -1 if none is found.
    /// </summary>
    public static long GetFreeDefaultCaptainId()
    {
        return GetCaptainIdAtShift(0);
    }

    private static void SetFreeDefaultCaptain()
    {
        ArenaModel.SetGeneralForBattle(GetFreeDefaultCaptainId());
    }

    /// <summary>
    /// Show reads Instance right after showPopUp, so it relies on OnEnable having already assigned
    /// Instance for the new popup. If the default-captain search gave no usable captain, a fallback
    /// selection runs.
    /// </summary>
    private static BattleLobbyView Show()
    {
        var popup = PopUpController.Instance.showPopUp(PopupName);
        var view = popup.GetComponent<BattleLobbyView>();

        SetFreeDefaultCaptain();

        Instance._onlyTrainingAvailable = ArenaController.GetOnlyTrainingAccessible();

        if (ArenaModel.CurrentGeneralForBattle == null)
            SelectFirstAccessibleCaptain();

        return view;
    }

    /// <summary>
    /// The chat is repositioned after a one-second delay rather than immediately. The players
    /// observer registered here is removed again in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        Instance = this;

        MonoBehaviourInstance.ExecuteAfterDelay(1f, ChatReposition);

        _longPlayersListShown = false;

        _prevState = ArenaController.JoinedBattleState.None;

        ArenaModel.PlayersListObservable.AddObserver(this);
    }

    private void OnDisable()
    {
        // Moves the chat back to the zero position so it does not stay where this lobby placed it.
        ChatDraggingBehaviour.SetChatPosition(Vector3.zero, true);

        Instance = null;

        ArenaModel.PlayersListObservable.RemoveObserver(this);
    }

    public void OnClosePressed()
    {
        LeaveBattle();
    }

    /// <summary>
    /// While a rejoin is in progress nothing is redrawn. State changes are handled first, so that
    /// the per-frame timer and player-count refreshes work on an up-to-date layout.
    /// </summary>
    private void Update()
    {
        if (ArenaController.RejoiningBattle)
            return;

        UpdateViewOnStateChange();

        UpdateTopLowerPanelWaiting();

        UpdateOnPlayersChange();
    }

    /// <summary>
    /// Called from Update and from the observer. The footer and the middle content are rebuilt only
    /// when the player count changes, while the max-players hint is recomputed on every call.
    /// </summary>
    private void UpdateOnPlayersChange()
    {
        if (ArenaModel.JoinedBattle != null)
        {
            if (_prevPlayersCount != ArenaModel.PlayersCount)
            {
                UpdateFooter();

                UpdateMidContent();
            }

            _prevPlayersCount = ArenaModel.PlayersCount;
        }

        UpdateMaxPlayersInBattle();
    }

    void IObserver.UpdateData(IObservable data)
    {
        // Filters on the instance it subscribed to, because the same IObserver may hear other
        // observables.
        if (data == ArenaModel.PlayersListObservable)
        {
            UpdateOnPlayersChange();
        }
    }

    private void UpdateViewOnStateChange()
    {
        if (_prevState == ArenaController.State)
            return;

        // The battle was left or removed while the lobby was showing it, so the popups close.
        // _prevState is deliberately not updated on this path.
        if (_prevState != ArenaController.JoinedBattleState.None && ArenaModel.JoinedBattle == null && !ArenaController.RejoiningBattle)
        {
            PopUpController.Instance.closeAllPopups();
            return;
        }

        _prevState = ArenaController.State;
        UpdateView();
    }

    /// <summary>
    /// Chooses between the selection layout and the joined-battle layout, then refreshes the shared
    /// panels. UpdateFooter runs after the mid panel because both set the close button.
    /// </summary>
    private void UpdateView()
    {
        if (ArenaController.RejoiningBattle)
            return;

        if (ArenaModel.JoinedBattle == null)
        {
            ShowTab(_shownTab);
        }
        else
        {
            ShowBattleDetails();
        }

        UpdateTopLowerPanelBattleSettings();
        UpdateTopLowerPanelWaiting();
        UpdateBonusBattleTypeAd();
        UpdateMidContent();
        UpdateFooter();
    }

    private void UpdateMidContent()
    {
        UpdateStartImmediatelyAndClose();
        UpdateDetailedCaptainView();
        UpdatePlayersList();
    }

    /// <summary>
    /// With a joined battle, the popup closes only after the server confirms the leave, and a
    /// spinner is shown meanwhile; without one, it closes at once.
    /// </summary>
    private void LeaveBattle()
    {
        if (ArenaModel.JoinedBattle != null)
        {
            _closeWaiting.ShowWaiting();
            ArenaController.LeaveBattle(ArenaModel.JoinedBattle.ExistingId, OnLeaveResponse);
        }
        else
        {
            PopUpController.Instance.closePopup();
        }
    }

    /// <summary>
    /// On a failed leave the spinner goes away but the popup stays open, so the player is still in
    /// the battle lobby.
    /// </summary>
    private void OnLeaveResponse(bool success)
    {
        _closeWaiting.Hide();
        if (success)
        {
            PopUpController.Instance.closePopup();
        }
    }

    /// <summary>
    /// Returns true and shows an alert when PvP and PvE are locked, so the tab handlers can bail
    /// out early.
    /// </summary>
    bool ShowOnlyTrainingIfNeeded()
    {
        if (_onlyTrainingAvailable)
        {
            PopUpController.Instance.showAlertWithMessageKey("ARENA_ONLY_TRAINING");
            return true;
        }
        else return false;
    }

    public void OnPvPTabPressed()
    {
        if (ShowOnlyTrainingIfNeeded())
        {
            return;
        }

        // The type is saved before the tab changes because SaveShownBattleType keys on _shownTab;
        // reversing the order would store the old tab's type under the new tab.
        SaveShownBattleType();
        SetShownTab(BattleTabs.PvP);
        SaveShownTab();
        UpdateView();
    }

    public void OnPvETabPressed()
    {
        if (ShowOnlyTrainingIfNeeded())
        {
            return;
        }

        SaveShownBattleType();
        SetShownTab(BattleTabs.PvE);
        SaveShownTab();
        UpdateView();
    }

    /// <summary>
    /// There is no only-training check here, since this tab is always allowed. Saving while on the
    /// training tab stores nothing.
    /// </summary>
    public void OnTrainingTabPressed()
    {
        SaveShownBattleType();
        SetShownTab(BattleTabs.Tranining);
        SaveShownTab();
        UpdateView();
    }

    /// <summary>
    /// Only valid before a battle exists. The tab's default mode is used, unless an open bonus ad
    /// supplies its own battle type, and the tab selector replaces the battle-details panel.
    /// </summary>
    void ShowTab(BattleTabs tab)
    {
        AppUtils.Assert(
            ArenaModel.JoinedBattle == null,
            "Cant switch tabs after battle created");

        SetShownTab(tab);

        var defaultMode = GetDefaultBattleModeForTab(_shownTab);
        var bonusBattleType = GetBonusBattleType();
        if (!_bonusAdClosed && bonusBattleType != BattleType.None)
        {
            defaultMode = bonusBattleType;
        }
        SetShownBattleType(defaultMode);

        _battleTypeSelection.SetSelected((int)_shownTab);
        _battleDetails.gameObject.SetActive(false);

        _battleTypeSelection.gameObject.SetActive(true);

        _currStatusTitleLabel.text = AstroLordsLocalization.getValue("ARENA_CHOOSE_BATTLE_MODE");
    }

    private void SetShownTab(BattleTabs tab)
    {
        _shownTab = tab;
    }

    private void SaveShownTab()
    {
        SettingsController.SetSetting(SettingsController.SettingsEnum.BattleLobbySelectedTab, (int)_shownTab);
    }

    void ShowBattleDetails()
    {
        AppUtils.Assert(ArenaModel.JoinedBattle != null, "Battle should exist to show its details");

        _battleDetails.gameObject.SetActive(true);
        _battleDetails.UpdateView();
        _battleTypeSelection.gameObject.SetActive(false);

        _currStatusTitleLabel.text = AstroLordsLocalization.getValue("ARENA_BATTLE_MODE");
        ShowBet(ArenaModel.JoinedBattle.Bet);
    }

    /// <summary>
    /// Changing the type resets the bet to the highest one the captain may place for that type and
    /// refreshes the create buttons. The disabled alert, when present, switches to its training
    /// rules for Training.
    /// </summary>
    private void SetShownBattleType(BattleType shownType)
    {
        _shownType = shownType;
        ShowBet(GetHighestBet());
        UpdateFooter();
        if (_disabledAlertBig != null)
            _disabledAlertBig.SetForTraining(shownType == BattleType.Training);
    }

    /// <summary>
    /// The settings block is hidden only while searching for opponents; in that state
    /// UpdateTopLowerPanelWaiting shows the waiting panel instead.
    /// </summary>
    void UpdateTopLowerPanelBattleSettings()
    {
        //always except wait main page
        if (ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents)
        {
            _battleSettingsParent.SetActive(false);
        }
        else
        {
            _battleSettingsParent.SetActive(true);
            ShowSelectedBattleType();
        }

    }
    
    /// <summary>
    /// Shown only while searching. When no start-immediately delay is pending (a negative remaining
    /// time), the timer shows whole seconds. If StartImmediatelyDuration is not positive, it counts
    /// elapsed time since the search began; otherwise it shows
    /// ArenaController.RemainingTimeBeforeStartImmediately. For example, ServerTick 125400 minus
    /// StartSearching 120000 gives 5400 ms, which displays as 5.
    /// </summary>
    void UpdateTopLowerPanelWaiting()
    {
        if (ArenaController.State != ArenaController.JoinedBattleState.SearchingOpponents)
        {
            _waitingPanelParent.SetActive(false);
            return;
        }

        _battleSettingsParent.SetActive(false);
        _waitingPanelParent.SetActive(true);

        if (ArenaModel.StartImmediatelyDelayRemainingTime < 0)
        {
            long timeSpent;

            if (ArenaController.StartImmediatelyDuration <= 0)
            {
                timeSpent = AppGlobalVariables.ServerTick - ArenaModel.StartSearching;
            }
            else
            {
                timeSpent = ArenaController.RemainingTimeBeforeStartImmediately;
            }

            // Negative values are clamped to 0, and the int cast truncates, so 999 ms shows as 0.
            timeSpent = MathHlp.Max(0, timeSpent);
            var text = (int)(timeSpent * 0.001f);


            _waitingParent.SetActive(true);
            _waitingTimerLabel.text = text.ToString();
        }
        else
        {
            _waitingParent.SetActive(false);
        }

        var config = ConfigAutoJoinBattle.GetBattleCreationConfig(ArenaModel.JoinedBattle.VsAlien, ArenaModel.JoinedBattle.Type);
        // The restrictions checkbox appears only if a creation config exists for this battle and
        // has extra mode enabled. It is ticked when no search restrictions remain.
        bool cofenfigWithModesExists = config == null ? false : config.IsExtraModeEnabled;
        _removeRestrictionsCheckbox.gameObject.SetActive(cofenfigWithModesExists);
        _removeRestrictionsCheckbox.Checked = !ArenaModel.SearchRestrictionsExist;

        UpdateStartImmediatelyAndClose();
    }

    public void OnWaitingInfoPressed()
    {
    }

    /// <summary>
    /// Acts only while searching in a joined battle that still has restrictions. The callback hides
    /// the spinner and ticks the box only on success.
    /// </summary>
    public void OnDropLevelRestrictmentPressed()
    {
        if (ArenaModel.JoinedBattle == null)
            return;

        if (ArenaController.State != ArenaController.JoinedBattleState.SearchingOpponents)
            return;

        if (!ArenaModel.SearchRestrictionsExist)
            return;

        ArenaController.RemoveLevelRestrictions(delegate(bool success)
        {
            _levelRestrictionsWaiting.Hide();

            if(success)
                _removeRestrictionsCheckbox.Checked= true;
        });
    }


    public void OnBattleTypeInfoPressed()
    {
        var title = AstroLordsLocalization.getValue(GetBattleModeTitleKey(_shownType, _shownTab != BattleTabs.PvP));
        // The description key is assembled from the type's string form, so each battle type needs
        // a matching ARENA_BATTLE_RESULT_…_DESCRIPTION entry.
        var content = AstroLordsLocalization.getValue("ARENA_BATTLE_RESULT_" + Entity.BattleTypeToString(_shownType)+"_DESCRIPTION");
        AstroLords.UI.GeneralInfoPopup.Show(
            title,
            content,
            AtlasManager.BattleSymbolSpriteName);
    }

    public void OnRemoveRestrictionsInfoPressed()
    {
        PopUpController.Instance.showAlertWithMessageKey("GAME_DOWNLOADING_NEW_CONTENT_13");
    }

    public void OnNextBattleTypePressed()
    {
        ShiftBattleType(1);
    }

    public void OnPrevBattleTypePressed()
    {
        ShiftBattleType(-1);
    }

    /// <summary>
    /// Steps through the selectable types with wrap-around, and a type not in the list counts as
    /// index 0. With 3 types, (2 + 1 + 3) % 3 = 0 moves from the last type to the first, and (0 - 1
    /// + 3) % 3 = 2 moves from the first to the last.
    /// </summary>
    void ShiftBattleType(int shift)
    {
        var available = GetSelectableBattleTypes(_shownTab);
        int ind = available.IndexOf(_shownType);

        if (ind == -1)
            ind = 0;

        ind = (ind + shift + available.Count) % available.Count;
        SetShownBattleType(available[ind]);
        ShowSelectedBattleType();
    }

    /// <summary>
    /// A joined battle fixes the type to its own, and the training tab offers only Training. PvP
    /// and PvE offer their side's config keys, in dictionary order, with Training removed.
    /// </summary>
    List<BattleType> GetSelectableBattleTypes(BattleTabs shownTab)
    {
        if (ArenaModel.JoinedBattle != null)
            return new List<BattleType> { ArenaModel.JoinedBattle.Type };

        if (shownTab == BattleTabs.Tranining)
            return new List<BattleType> { BattleType.Training };

        var types = ConfigAutoJoinBattle.GetBattleCreationConfigs(shownTab != BattleTabs.PvP).Keys;
        var result = new List<BattleType>();

        foreach (var type in types)
        {
            if (type != BattleType.Training)
            {
                result.Add(type);
            }
        }

        return result;
    }

    /// <summary>
    /// Repairs an invalid shown type in two steps: first the tab's default, then the first
    /// selectable type if the default is not offered either. The arrows appear only when there is
    /// more than one choice, and the result is saved.
    /// </summary>
    void ShowSelectedBattleType()
    {
        var availableBattleTypes = GetSelectableBattleTypes(_shownTab);

        if(!availableBattleTypes.Contains(_shownType))
            SetShownBattleType(GetDefaultBattleModeForTab(_shownTab));

        if (!availableBattleTypes.Contains(_shownType))
            SetShownBattleType(availableBattleTypes[0]);

        _selectedBattleTypeLabel.text = AstroLordsLocalization.getValue(GetBattleModeTitleKey(_shownType, _shownTab != BattleTabs.PvP));

        _selectingBattleTypeParent.SetActive(availableBattleTypes.Count > 1);

        UpdateStatistics();
        ShowRespawn();
        SaveShownBattleType();
    }

    /// <summary>
    /// Before joining, shows how many players are in battles of the shown side, bet credits, type
    /// and respawn mode. After joining, the counter is hidden.
    /// </summary>
    private void UpdateStatistics()
    {

        if (ArenaModel.JoinedBattle != null)
        {
            _playersInShownBattleParent.SetActive(false);
        }
        else
        {
            _playersInShownBattleParent.SetActive(true);
            var respType = ConfigAutoJoinBattle.GetBattleCreationConfig(_shownTab != BattleTabs.PvP, _shownType).RespMode;
            _playersInShownBattleCount.text = BattleStatisticManager.ReturnQuantity(_shownTab != BattleTabs.PvP, _shownBet.Credits, _shownType, respType).ToString();
        }
    }

    /// <summary>
    /// Only PvP and PvE keep a remembered mode; the training tab always uses Training.
    /// </summary>
    private void SaveShownBattleType()
    {
        if (_shownTab == BattleTabs.PvP)
        {
            SettingsController.SetSetting(SettingsController.SettingsEnum.BattleLobbySelectedBattleModePvP, (int)_shownType);
        }
        else if (_shownTab == BattleTabs.PvE)
        {
            SettingsController.SetSetting(SettingsController.SettingsEnum.BattleLobbySelectedBattleModePvE, (int)_shownType);
        }
    }

    /// <summary>
    /// Maps a type and side to a localization key. Duel and TrainingTutorial use one key for both
    /// sides, and any type not listed falls back to ARENA_RANDOM.
    /// </summary>
    public static string GetBattleModeTitleKey(BattleType type, bool vsAliens)
    {
        switch (type)
        {
            case BattleType.BossFight:
                return "ARENA_BOSS_FIGHT";
            case BattleType.Training:
                if (!vsAliens)
                    return "ARENA_TRAINING";
                return "ARENA_TRAINING_VS_ALIENS";
            case BattleType.TeamDeathMatch:
                if (!vsAliens)
                    return "ARENA_TEAM_DEATH_MATCH";
                return "ARENA_TEAM_DEATH_MATCH_VS_ALIENS";
            case BattleType.DeathMatch:
                if (!vsAliens)
                    return "ARENA_DEATH_MATCH";
                return "ARENA_DEATH_MATCH_VS_ALIENS";
            case BattleType.TrainingTutorial:
                if (!vsAliens)
                    return "ARENA_TRAINING_TUTORIAL";
                return "ARENA_TRAINING_TUTORIAL";
            case BattleType.Duel:
                if (!vsAliens)
                    return "ARENA_DUEL";
                return "ARENA_DUEL";
            case BattleType.Quest:
                if (!vsAliens)
                    return "ARENA_QUEST";
                return "ARENA_QUEST_VS_ALIENS";
            case BattleType.SmartTeamDeathMatch:
                if (!vsAliens)
                    return "ARENA_SMART_TEAM_DEATH_MATCH";
                return "ARENA_SMART_TEAM_DEATH_MATCH_VS_ALIENS";
            default:
                return "ARENA_RANDOM";
        }
    }    

    /// <summary>
    /// Respawn comes from the creation config before joining and from the joined battle afterwards.
    /// For modes other than True and False, both labels stay hidden.
    /// </summary>
    void ShowRespawn()
    {
        RespawnableMode respType;
        if (ArenaModel.JoinedBattle == null)
        {
            respType = ConfigAutoJoinBattle.GetBattleCreationConfig(_shownTab != BattleTabs.PvP, _shownType).RespMode;
        }
        else
        {
            respType = ArenaModel.JoinedBattle.Respawnable;
        }

        _respawnYes.gameObject.SetActive(respType == RespawnableMode.True);
        _respawnNo.gameObject.SetActive(respType == RespawnableMode.False);
    }

    public void OnNextBetPressed()
    {
        ShiftBet(1);
    }

    public void OnPrevBetPressed()
    {
        ShiftBet(-1);
    }

    /// <summary>
    /// Bets are matched by the quantity of their single entity. The next index wraps the same way
    /// as ShiftBattleType, and both asserts require a bet to be shown and found among the available
    /// bets.
    /// </summary>
    void ShiftBet(int shift)
    {
        var availableBets = GetAvailableBets();
        AppUtils.Assert(_shownBet != null, "Can shift bets only if there is one selected");

        int ind = -1;

        for (int i = 0; i < availableBets.Count; i++)
        {
            if (availableBets[i].ReturnQuantityIfOneKey() == _shownBet.ReturnQuantityIfOneKey())
            {
                ind = i;
                break;
            }
        }

        AppUtils.Assert(ind != -1, "Can shift bets, selected ind not found");

        ind = (ind+shift+availableBets.Count)%availableBets.Count;

        var bet = availableBets[ind];

        ShowBet(bet);
    }

    /// <summary>
    /// A null bet becomes an empty container, which displays as 0 credits. The bet arrows appear
    /// only when more than one bet is available, and the player count is refreshed because it
    /// depends on the bet credits.
    /// </summary>
    void ShowBet(EntityContainer bet)
    {
        var availableBets = GetAvailableBets();
        if (bet == null)
            bet = new EntityContainer(false);
        _shownBet = bet;

        if (_betParent != null)
            _betParent.SetActive(true);

        if (bet == null || bet.IsEmpty)
        {
            _selectedBet.Init(EntityType.Credits, 0);
        }
        else
        {
            _selectedBet.Init(bet.ReturnQuantityTypeIfOneKey(), bet.ReturnQuantityIfOneKey());
        }

        _selectingBetParent.SetActive(availableBets != null && availableBets.Count>1);

        UpdateStatistics();
    }

    /// <summary>
    /// Returns the joined battle's bet, or the largest single-key quantity among the available
    /// bets, keeping the first on ties. Returns null when there is no captain or no bet qualifies,
    /// and ShowBet then shows 0 credits.
    /// </summary>
    EntityContainer GetHighestBet()
    {
        if (ArenaModel.JoinedBattle != null)
            return ArenaModel.JoinedBattle.Bet;

        var availableBets = GetAvailableBets();
        if (availableBets == null)
            return null;

        EntityContainer highest = null;
        foreach (var entityContainer in availableBets)
        {
            int bet = entityContainer.ReturnQuantityIfOneKey();
            if (highest == null || highest.ReturnQuantityIfOneKey() < bet)
            {
                highest = entityContainer;
            }
        }
        
        return highest;
    }

    /// <summary>
    /// Before joining, builds one credits bet for each configured bet whose MinLevel is at or below
    /// the captain's level. For example, a level-5 captain with MinLevels 1, 5 and 10 gets two
    /// bets. After joining, the battle's own bet is the only option.
    /// </summary>
    List<EntityContainer> GetAvailableBets()
    {
        if (ArenaModel.JoinedBattle == null)
        {
            var general = PlayerModel.CurrPlayer.GetGeneralById(ArenaModel.CurrentGeneralIdForBattle, false);

            if (general == null)
                return null;

            var config = ConfigAutoJoinBattle.GetBattleCreationConfig(_shownTab != BattleTabs.PvP, _shownType);

            var bets = new List<EntityContainer>();

            foreach (var bet in config.Bets)
            {
                if (general.level >= bet.MinLevel)
                    bets.Add(
                        new EntityContainer(
                            new Dictionary<EntityType, int>
                            {
                                {EntityType.Credits, bet.Amount}
                            }));
            }
            
            return bets;
        }
        return new List<EntityContainer> { ArenaModel.JoinedBattle.Bet };
    }

    /// <summary>
    /// The captain panel exists only before joining. SetObservedCaptain is called only when the
    /// selected id differs from the one shown, and the arrows need at least two lords.
    /// </summary>
    void UpdateDetailedCaptainView()
    {
        bool show = ShowDetailedCaptainView;
        _captain.gameObject.SetActive(show);

        if (!show)
            return;

        
        if (_captain.ShownCaptainId != ArenaModel.CurrentGeneralIdForBattle)
        {
            _captain.SetObservedCaptain(ArenaModel.CurrentGeneralForBattle);
        }

        _selectCaptainParent.SetActive(PlayerModel.CurrPlayer.OwnLords.Count > 1);

        UpdateBackGenerals();
    }

    public void OnNextCaptainPressed()
    {
        ShiftCaptain(1);
    }

    public void OnPrevCaptainPressed()
    {
        ShiftCaptain(-1);
    }

    /// <summary>
    /// Static so other screens can change the battle captain; the lobby, if open, is fully redrawn
    /// afterwards.
    /// </summary>
    public static void ShiftCaptain(int shift)
    {
        var newCaptain = GetCaptainIdAtShift(shift);

        ArenaController.SetGeneralForBattle(newCaptain);

        if (Instance != null)
            Instance.UpdateView();
    }

    /// <summary>
    /// Finds the current captain's index and offsets it with wrap-around. If that lord is missing
    /// or not at BASE, the search retries one step further in the same direction (a shift of 0
    /// continues towards -1). It gives up with -1 once a shift of magnitude 7 also fails. With 4
    /// lords, current index 1 and shift 1, index 2 is tried; if that lord is away, shift 2 tries
    /// index 3.
    /// </summary>
    static long GetCaptainIdAtShift(int shift)
    {
        var ind = PlayerModel.CurrPlayer.GetGeneralInd(ArenaModel.CurrentGeneralIdForBattle);

        ind = (ind + shift + PlayerModel.CurrPlayer.OwnLords.Count) % PlayerModel.CurrPlayer.OwnLords.Count;
        var lord = PlayerModel.CurrPlayer.GetGeneralByInd(ind);

        if (lord == null || lord.position.Type != AstroLords.Domain.BaseLordLocation.LordsPositionType.BASE)
        {
            if (Mathf.Abs(shift) > 6)
                return -1;

            return GetCaptainIdAtShift(shift > 0 ? shift + 1 : shift - 1);
        }

        return PlayerModel.CurrPlayer.GetGeneralByInd(ind).Id;
    }

    /// <summary>
    /// Fills the background portraits with the neighbours at shifts -2, -1, 1 and 2. Slots that
    /// repeat another neighbour or the current captain are set to -1 and hidden. The checks run in
    /// order on the list as it is being edited, so earlier clears affect the later counts.
    /// </summary>
    void UpdateBackGenerals()
    {
        if (_backCaptains == null)
            return;

        var indeces = new List<long>();

        indeces.Add(GetCaptainIdAtShift(-2));
        indeces.Add(GetCaptainIdAtShift(-1));
        indeces.Add(GetCaptainIdAtShift(1));
        indeces.Add(GetCaptainIdAtShift(2));


        // Example with lords A (current) and B: the shifts give [A, B, B, A]. Slot 0 is cleared as
        // the current captain, slot 2 is cleared because B appears twice, and slot 3 is cleared as
        // the current captain, which leaves only slot 1 showing B.
        if (indeces[0] == indeces[1] || ArenaModel.CurrentGeneralIdForBattle == indeces[0])
            indeces[0] = -1;

        if (ArenaModel.CurrentGeneralIdForBattle == indeces[1])
            indeces[1] = -1;

        if (AppUtils.ContainsCount(indeces, indeces[2]) > 1 || ArenaModel.CurrentGeneralIdForBattle == indeces[2])
            indeces[2] = -1;

        if (AppUtils.ContainsCount(indeces, indeces[3]) > 1 || ArenaModel.CurrentGeneralIdForBattle == indeces[3])
            indeces[3] = -1;

        // Indexes the four neighbour ids by sprite position, so at most four back sprites can be
        // assigned.
        for (int i = 0; i < _backCaptains.Count; i++)
        {
            if (indeces[i] != -1)
            {
                _backCaptains[i].spriteName = AtlasManager.GetLordIconFullHeight(PlayerModel.CurrPlayer.GetGeneralById(indeces[i], false).type);
                _backCaptains[i].gameObject.SetActive(true);
                _backCaptains[i].MakePixelPerfect();

                // At resource quality index 0, the sprite is doubled after MakePixelPerfect so it
                // covers the same area.
                if (QualityResourcesController.GetCurrResourceQualityInd() == 0)
                    _backCaptains[i].transform.localScale *= 2;

            }
            else
            {
                _backCaptains[i].gameObject.SetActive(false);
            }
        }

    }

    //testing 
    public static int ShortListMaxItemsCount = 6;

    /// <summary>
    /// Changing the threshold redraws the open lobby at once; setting the same value again does
    /// nothing.
    /// </summary>
    public static void DebugSetShortListMaxPlayers(int newVal)
    {
        if (ShortListMaxItemsCount == newVal)
            return;
        ShortListMaxItemsCount = newVal;

        if (Instance != null)
            Instance.UpdateMidContent();
    }

    /// <summary>
    /// Duels always use the duel view. Other battles use the short view while the count fits
    /// ShortListMaxItemsCount, and after that the long view, which then stays. Only the view left
    /// active is updated.
    /// </summary>
    void UpdatePlayersList()
    {
        bool show = ShowPlayersList;
        _playersListParent.SetActive(show);

        if (!show)
        {
            return;
        }

        BattleLobbyPlayersView view = null;
        if (ArenaModel.JoinedBattle.Type == BattleType.Duel)
        {
            view = _playersViewDuel;
        }
        else if (ArenaModel.PlayersCount <=ShortListMaxItemsCount && !_longPlayersListShown)
        {
            view = _playersViewShort;
        }
        else
        {//all others
            view = _playersViewLong;

            _longPlayersListShown = true;
        }

        _playersViewDuel.gameObject.SetActive(view == _playersViewDuel);
        if (_playersViewDuel.gameObject.activeSelf)
            _playersViewDuel.UpdateView();

        _playersViewShort.gameObject.SetActive(view == _playersViewShort);
        if (_playersViewShort.gameObject.activeSelf)
            _playersViewShort.UpdateView();

        _playersViewLong.gameObject.SetActive(view == _playersViewLong);
        if (_playersViewLong.gameObject.activeSelf)
            _playersViewLong.UpdateView();
    }

    bool IsSearchingPlayers
    {
        get { return ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents; }
    }

    bool ShowDetailedCaptainView
    {
        get
        {
            return ArenaModel.JoinedBattle == null;
        }
    }

    bool ShowPlayersList
    {
        get
        {
            return ArenaModel.JoinedBattle != null;
        }
    }

    /// <summary>
    /// Prefers the first lord that passes the availability check, then falls back to the first lord
    /// at all, and logs an error only when the player owns none.
    /// </summary>
    static void SelectFirstAccessibleCaptain()
    {
        foreach (var captain in PlayerModel.CurrPlayer.OwnLords)
        {
            if (!CaptainDisabledAlert.UpdateCaptainAvailableStatus(captain, null, null, null, false, false, false))
                continue;
            ArenaController.SetGeneralForBattle(captain.Id);
            return;
        }

        //if we failed just select some captain
        foreach (var captain in PlayerModel.CurrPlayer.OwnLords)
        {
            ArenaController.SetGeneralForBattle(captain.Id);
            return;
        }

        Debug.LogError("Cant select captain, no captains exist");
    }

    /// <summary>
    /// Before joining, Duel shows its own create button, and Training or training-only mode hides
    /// the team half of the create pair. After joining, ready needs: not already ready, not
    /// searching, a lobby that is not Single, at least MinTeamMembersForReady players, and two
    /// players for a duel. Unready needs ready and not searching.
    /// </summary>
    void UpdateFooter()
    {
        if (ArenaModel.JoinedBattle == null)
        {
            bool isDuel = _shownType == BattleType.Duel;
            _createDuelButtonParent.SetActive(isDuel);
            if (isDuel)
            {
                _createSingleOrTeamButtonParent.gameObject.SetActive(false);
            }
            else
            {
                _createSingleOrTeamButtonParent.gameObject.SetActive(true);
                if (_shownType == BattleType.Training || _onlyTrainingAvailable)
                {
                    _createSingleOrTeamButtonParent.SetVisible(true, false);
                }
                else
                {
                    _createSingleOrTeamButtonParent.SetVisible(true, true);
                }
            }


            _readyButtonParent.SetActive(false);
            _unreadyButtonParent.SetActive(false);
        }
        else
        {
            _createDuelButtonParent.SetActive(false);
            _createSingleOrTeamButtonParent.gameObject.SetActive(false);

            var playerStatus = ArenaModel.GetCurrPlayerInLobby();

            bool alreadyReady = (playerStatus != null && playerStatus.IsReady);

            bool searchingPlayers = ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents;

            bool canBecomeReady =
                !alreadyReady &&
                !searchingPlayers &&
                ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Single;

            if (ArenaModel.PlayersCount < ArenaModel.JoinedBattle.MinTeamMembersForReady)
                canBecomeReady = false;

			if (ArenaModel.JoinedBattle.Type == BattleType.Duel && ArenaModel.PlayersCount<2)
			{
				canBecomeReady = false;
			}
            

            _readyButtonParent.SetActive(canBecomeReady);
            _unreadyButtonParent.SetActive(alreadyReady && !searchingPlayers);
        }

        UpdateStartImmediatelyAndClose();
        UpdateMinTeamSize();
        UpdateMaxPlayersInBattle();

    }

    /// <summary>
    /// In search mode the start button is always present, and the disabled overlay explains why it
    /// cannot be used. The reasons have a priority: the countdown first, then the minimum team
    /// size, then not being the owner. continueCheck hides each later reason once an earlier one
    /// applies, and the overlay shows whenever any reason applies. The close button is allowed only
    /// when no start-immediately delay is pending.
    /// </summary>
    void UpdateStartImmediatelyAndClose()
    {
        bool closeButtonIsActive = true;
        bool startImmediatelyButtonActive = true;
        long startImmediatelyRemainingTime = -1;

        bool search = ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents && !ArenaModel.JoinedBattle.StartImmediatelySent;

        if (search)
        {

            bool willJoinAlone = true;
            string ownerName = string.Empty;

            if (ArenaModel.JoinedBattle != null)
            {
                startImmediatelyRemainingTime = ArenaModel.StartImmediatelyDelayRemainingTime;
                willJoinAlone = startImmediatelyRemainingTime < 0;
                ownerName = ArenaModel.JoinedBattle.OwnerName;
            }

            closeButtonIsActive = willJoinAlone;

            bool owner = ArenaModel.GetCurrPlayerInLobby() != null && ArenaModel.GetCurrPlayerInLobby().IsOwner;

            startImmediatelyButtonActive = ArenaController.EnoughPlayersToStartImmediately();


            bool continueCheck = true;

            _startImmediatelyButtonParent.SetActive(true);

            _startImmediatelyDisabledCountdownParent.SetActive(!willJoinAlone && continueCheck);
            // Converts milliseconds to rounded seconds; for example, 2600 ms shows as 3.
            _startImmediatelyDisabledCountdownLabel.text = Mathf.RoundToInt(startImmediatelyRemainingTime/1000f).ToString();

            if (!willJoinAlone)
                continueCheck = false;

            _startImmediatelyDisabledMinTeamParent.SetActive(!startImmediatelyButtonActive && continueCheck);
            if (!startImmediatelyButtonActive)
            {
                var config = ArenaModel.JoinedBattle.AutoJoinConfig;

                AppUtils.Assert(config != null,
                    "Autojoin battle config should exist if enoughPlayersToStartImmediately==false");

                // Takes the mode config for the unrestricted variant when search restrictions have
                // been removed, and its minimum team size goes into every min-team label.
                var modeConfig = ArenaModel.JoinedBattle.AutoJoinConfig.GetModeConfig(!ArenaModel.SearchRestrictionsExist);

                AppUtils.Assert(modeConfig != null,
                    "Autojoin battle modeConfig should exist if enoughPlayersToStartImmediately==false");

                foreach (var label in _startImmediatelyDisabledMinTeamLabels)
                {
                    label.text = modeConfig.MinTeamMembersForStart.ToString();
                }
                continueCheck = false;
            }

            _startImmediatelyDisabledNotOwnerParent.SetActive(!owner && continueCheck);

            if (!owner)
                continueCheck = false;



            _startImmediatelyDisabledParent.SetActive(!continueCheck);
        }
        else
        {
            _startImmediatelyButtonParent.SetActive(false);

            // Outside searching, a Single lobby offers no close button.
            if (ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Single)
                closeButtonIsActive = false;
        }

        // Until the joined battle's player list has arrived, closing is blocked in every state.
        if (!ArenaModel.JoinedBattlePlayersReceived && ArenaModel.JoinedBattle != null)
            closeButtonIsActive = false;

        _closeButtonParent.SetActive(closeButtonIsActive);
    }

    /// <summary>
    /// Static entry for other callers. It reports false after showing the alert when the captain
    /// cannot fight; otherwise it reports whatever the low-shells confirmation returns.
    /// </summary>
    public static void CheckCaptainReadyForBattle(Action<bool> onResponse, bool forTraining)
    {
        if (ShowCaptainCantGetReadyIfNeeded(ArenaModel.CurrentGeneralIdForBattle, forTraining))
        {
            if (onResponse != null)
                onResponse(false);
            return;
        }

        DoAfterShellsConfirmation(delegate(bool confirmed)
        {
            if (onResponse != null)
                onResponse(confirmed);
        });
    }

    /// <summary>
    /// Returns true when the captain is blocked, after showing the localized reason. The captain is
    /// looked up from BattleClient.CurrentGeneralIdForBattle.
    /// </summary>
    static bool ShowCaptainCantGetReadyIfNeeded(long currentGeneralIdForBattle, bool forTraining)
    {
        CaptainDisabledAlert.Cause cause;
        bool avail = CaptainDisabledAlert.GetCaptainAvailableForBattle(PlayerModel.CurrPlayer.GetGeneralById(BattleClient.CurrentGeneralIdForBattle, false), false, forTraining, false, out cause);

        if (!avail)
        {
            PopUpController.Instance.showAlertWithMessageKey(
                CaptainDisabledAlert.CauseToLocalizationKey(cause));
        }

        return !avail;
    }

    public void ToBattlePressed()
    {
        // Training rules apply when Training is selected or only training is accessible.
        if (ShowCaptainCantGetReadyIfNeeded(ArenaModel.CurrentGeneralIdForBattle, _shownType == BattleType.Training || _onlyTrainingAvailable))
            return;

        // Training-only mode creates the tutorial training directly, without the shells
        // confirmation. Otherwise a non-team battle is created with the shown type, bet and side
        // once the player confirms.
        if (_onlyTrainingAvailable)
        {
            _toBattleWaiting.ShowWaiting();
            ArenaController.CreateTutorialTraining(ArenaModel.CurrentGeneralIdForBattle,
                delegate(bool success) { _toBattleWaiting.Hide(); });
        }
        else
        {
            DoAfterShellsConfirmation(delegate(bool confirmed)
            {
                if (!confirmed)
                    return;


                _toBattleWaiting.ShowWaiting();
                ArenaController.CreateBattle(_shownType, _shownBet, _shownTab != BattleTabs.PvP, false,
                    delegate(bool success) { _toBattleWaiting.Hide(); });
            });
        }
    }

    /// <summary>
    /// Asks the player first when the captain's ship warns that its weapons are not loaded;
    /// otherwise the callback runs immediately with true.
    /// </summary>
    static void DoAfterShellsConfirmation(Action<bool> onResponse)
    {
        var general = PlayerModel.CurrPlayer.GetGeneralById(ArenaModel.CurrentGeneralIdForBattle, false);
        //ask for confirmation when the weapons are not loaded with enough shells
        if (general.ship.WeaponNotLoadedWarning)
        {
            ConfirmationPopup.Show(
                delegate(bool confirmed)
                {
                    onResponse(confirmed);
                },
                AstroLordsLocalization.getValue("BATTLE_LOBBY_FEW_SHELLS_CONFIRMATION"));
        }
        else
        {
            onResponse(true);
        }
    }

    /// <summary>
    /// Creates the battle with the team flag set and skips the shells confirmation that the
    /// single-player path asks for.
    /// </summary>
    public void ToTeamBattlePressed()
    {
        if (ShowCaptainCantGetReadyIfNeeded(ArenaModel.CurrentGeneralIdForBattle, _shownType == BattleType.Training || _onlyTrainingAvailable))
            return;


        _toTeamBattleWaiting.ShowWaiting();
        ArenaController.CreateBattle(_shownType, _shownBet, _shownTab != BattleTabs.PvP, true, delegate(bool success)
        {
            _toTeamBattleWaiting.Hide();
        });
    }

    public void OnReadyPressed()
    {
        // Both Training and TrainingTutorial battles are checked with the training rules.
        if (ShowCaptainCantGetReadyIfNeeded(ArenaModel.CurrentGeneralIdForBattle, ArenaModel.JoinedBattle.Type == BattleType.Training || ArenaModel.JoinedBattle.Type == BattleType.TrainingTutorial))
            return;

        DoAfterShellsConfirmation(delegate(bool confirmed)
        {
            if (!confirmed)
                return;


            _readyWaiting.ShowWaiting();
            ArenaController.SendGetReady(ArenaModel.CurrentGeneralIdForBattle, OnReadyResponse);
        });

    }

    /// <summary>
    /// Redraws everything, because becoming ready changes the footer, the close button and the
    /// players list.
    /// </summary>
    void OnReadyResponse()
    {
        _readyWaiting.Hide();
        UpdateView();
    }

    /// <summary>
    /// Leaves the current lobby and creates a battle with the same settings without the team flag.
    /// Bet, type and side are read before leaving, and the popup is reopened through
    /// ShowFromPresetBattle only if creation succeeds.
    /// </summary>
    public void OnPlaySinglePressed()
    {
        CheckCaptainReadyForBattle(delegate(bool confirmed)
        {
            if (!confirmed)
                return;

            _playSingleWaiting.ShowWaiting();

            var bet = ArenaModel.JoinedBattle.Bet;
            var type = ArenaModel.JoinedBattle.Type;
            bool withAliens = ArenaModel.JoinedBattle.VsAlien;

            ArenaController.LeaveBattle(ArenaModel.JoinedBattleId, delegate(bool left)
            {
                // A failed leave stops here, so the player stays in the original lobby.
                if (!left)
                {
                    _playSingleWaiting.Hide();
                    return;
                }


                ArenaController.CreateBattle(type, bet, withAliens, false, delegate(bool created)
                {
                    _playSingleWaiting.Hide();
                    if (created)
                        ShowFromPresetBattle();
                });
            });
        }, ArenaModel.JoinedBattle.Type == BattleType.Training);

    }

    public void OnUnreadyPressed()
    {
        _unreadyWaiting.ShowWaiting();
        ArenaController.GetUnready(OnUnreadyResponse);
    }

    /// <summary>
    /// If the battle is gone after unready, whatever the success flag says, the lobby closes and an
    /// alert explains that the player cannot rejoin.
    /// </summary>
    void OnUnreadyResponse(bool success)
    {
        if (ArenaModel.JoinedBattle == null)
        {
            PopUpController.Instance.closePopup();
            PopUpController.Instance.showAlertWithMessageKey("UNREADY_BATTLE_FAIL_CANT_REJOIN");
        }
        _unreadyWaiting.Hide();
        UpdateView();
    }

    /// <summary>
    /// Uses the same team flag as team battles. Only the shells confirmation runs here, with no
    /// captain availability check.
    /// </summary>
    public void ToDuelBattlePressed()
    {
        DoAfterShellsConfirmation(delegate(bool confirmed)
        {
            if (!confirmed)
                return;


            _toDuelWaiting.ShowWaiting();
            ArenaController.CreateBattle(_shownType, _shownBet, _shownTab != BattleTabs.PvP, true, delegate(bool success)
            {
                _toDuelWaiting.Hide();
            });
        });
    }

    public void StartImmediatelyPressed()
    {
        _startImmediatelyWaiting.ShowWaiting();
        ArenaController.StartImmediately(delegate(bool success)
        {
            _startImmediatelyWaiting.Hide();
        });
    }

    public void OnEquipPressed()
    {
        if (ArenaModel.CurrentGeneralForBattle != null)
            CaptainPopup.ShowPopup(ArenaModel.CurrentGeneralForBattle);
    }

    /// <summary>
    /// Does nothing unless the lobby is open. If it is, every popup closes before the alert is
    /// shown.
    /// </summary>
    public static void OnPlayerRemovedFromBattle()
    {
        if (Instance == null)
            return;

        PopUpController.Instance.closeAllPopups();
        PopUpController.Instance.showAlertWithMessageKey("ARENA_REMOVE_FROM_BATTLEFIELD");
    }

    /// <summary>
    /// The minimum-team footer is hidden without a battle, while searching, when the minimum is 1
    /// or less, or before the player list arrives. It flags a shortage below the minimum and offers
    /// starting alone only for auto-join battles that are not duels.
    /// </summary>
    private void UpdateMinTeamSize()
    {
        if (ArenaModel.JoinedBattle == null || ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents)
        {
            _minTeamSizeFooter.SetActive(false);
            return;
        }

        var minTeamSize = ArenaModel.JoinedBattle.MinTeamMembersForReady;

        
        if (minTeamSize <= 1 || !ArenaModel.JoinedBattlePlayersReceived)
        {
            _minTeamSizeFooter.SetActive(false);
            return;
        }
        _minTeamSizeFooter.SetActive(true);
        _minteamSizeCount.text = minTeamSize.ToString();

        _minTeamNotEnough.SetActive(ArenaModel.PlayersCount < minTeamSize);

        var startAlonePossible = ArenaModel.JoinedBattle.AutoJoinConfig != null && ArenaModel.JoinedBattle.Type != BattleType.Duel;

        _minTeamStartAlone.SetActive(startAlonePossible);
    }

    /// <summary>
    /// Shows how many idle players the next ready round can take. The hint applies only to Battle
    /// lobbies with several players, never Quest, and vanishes once anyone is in battle or dead.
    /// </summary>
    void UpdateMaxPlayersInBattle()
    {
        if (ArenaModel.JoinedBattle == null || ArenaModel.JoinedBattle.LobbyType != PresetBattleModel.LobbyTypeEnum.Battle ||
            ArenaModel.PlayersCount <= 1 || ArenaModel.JoinedBattle.Type == BattleType.Quest)
        {
            _maxPlayersInBattleParent.SetActive(false);
            return;
        }

        int playersIdle = 0;
        int playersReady = 0;

        foreach (var player in ArenaModel.Players)
        {
            if (
                player.Status == BattleLobbyPlayerModel.StatusInBattle.InBattle ||
                player.Status == BattleLobbyPlayerModel.StatusInBattle.Dead
            )
            {
                _maxPlayersInBattleParent.SetActive(false);
                return;
            }

            if (player.Status == BattleLobbyPlayerModel.StatusInBattle.Idle)
                playersIdle++;

            if (player.Status == BattleLobbyPlayerModel.StatusInBattle.Ready)
                playersReady++;
        }

        // With no idle players there is no one left to get ready, so the hint is hidden.
        if (playersIdle == 0)//if someone is in join process
        {
            _maxPlayersInBattleParent.SetActive(false);
            return;
        }



        var hasTrit = ArenaModel.JoinedBattle.Bet.Tritium > 0 || ArenaModel.JoinedBattle.Reward.Tritium > 0;

        // Capacity depends on whether the battle is a boss fight and whether tritium is in the bet
        // or the reward, and ready players are subtracted. With a capacity of 8, 3 ready and 6
        // idle, the hint shows min(5, 6) = 5; at zero or below it is hidden.
        var playersPerBattle = ConfigGeneralVisualization.Instance.GetMaxPlayersInBattle(ArenaModel.JoinedBattle.Type == BattleType.BossFight, hasTrit) - playersReady;

        var waitingReadyOfCountPlayers = Mathf.Min(playersPerBattle, playersIdle);
        _maxPlayersInBattleParent.SetActive(waitingReadyOfCountPlayers > 0);
        _waitingReadyOfCountPlayers.text = waitingReadyOfCountPlayers.ToString();
    }

    /// <summary>
    /// Moves the chat to the helper's world position, and does nothing when no helper is assigned.
    /// </summary>
    void ChatReposition()
    {
        if(_chatRepositionHelper == null)
        {
            return;
        }

        if (_chatRepositionHelper != null)
        {
            ChatDraggingBehaviour.SetChatPosition(_chatRepositionHelper.position, false);
        }
    }



    /// <summary>
    /// True only after InitBonusBattleType built the buff probes; until then no bonus type is
    /// reported.
    /// </summary>
    bool AllowedToShowBonusBattleType
    {
        get
        {
            return _rewardBuffables != null;
        }
    }

    /// <summary>
    /// Returns the probe for the type's reward or experience. It needs InitBonusBattleType to have
    /// built the dictionaries, and it returns null in training-only mode.
    /// </summary>
    public AstroLords.Buffs.BuffableInt GetBonusBattleBuffable(BattleType type, bool rewardOrExperiance)
    {
        if (_onlyTrainingAvailable)
            return null;

        if (rewardOrExperiance)
            return _rewardBuffables[type];
        else 
            return _experianceBuffables[type];
    }

    /// <summary>
    /// One BuffableInt per BattleType, with base value 1 and a predicate for that type;
    /// GetTimedBuffsFor uses them as probes for Buff.AppliesTo.
    /// </summary>
    Dictionary<BattleType, BuffableInt> _rewardBuffables;
    Dictionary<BattleType, BuffableInt> _experianceBuffables;

    void InitBonusBattleType()
    {
        // Skipped in training-only mode, before the promo is unlocked, or inside a joined Battle
        // lobby; the dictionaries and _bonusAdClosed then keep their previous state.
        if (_onlyTrainingAvailable || !TutorialHideableButtonsModel.IsHideableUnblocked(TutorialHideableForPromoBattle))
            return;

        if (ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
            return;

        _rewardBuffables = new Dictionary<BattleType, BuffableInt>();
        _experianceBuffables = new Dictionary<BattleType, BuffableInt>();

        foreach (BattleType battleType in Enum.GetValues(typeof(BattleType)))
        {
            _rewardBuffables.Add(battleType, new BuffableInt(
                1,
                "REWARD",
                PlayerModel.CurrPlayer.Id,
                new PredicatesCollection().AddBattleType(battleType)
            ));

            _experianceBuffables.Add(battleType, new BuffableInt(
                1,
                "EXPERIENCE",
                PlayerModel.CurrPlayer.Id,
                new PredicatesCollection().AddBattleType(battleType)
            ));
        }

        // When a bonus type exists, the ad reopens and the shown type becomes that type. The tab
        // is the first one that offers it, checking PvE first if the bonus is configured as vs
        // aliens and PvP first otherwise, with training as the fallback.
        var bonusBattleType = GetBonusBattleType();
        if (bonusBattleType != BattleType.None)
        {
            _bonusAdClosed = false;
            _shownType = bonusBattleType;

            if (ConfigGeneralVisualization.Instance.BonusBattleTypeIsWithAliens)
            {
                if (GetSelectableBattleTypes(BattleTabs.PvE).Contains(_shownType))
                    _shownTab = BattleTabs.PvE;
                else if (GetSelectableBattleTypes(BattleTabs.PvP).Contains(_shownType))
                    _shownTab = BattleTabs.PvP;
                else
                    _shownTab = BattleTabs.Tranining;
            }
            else
            {
                if (GetSelectableBattleTypes(BattleTabs.PvP).Contains(_shownType))
                    _shownTab = BattleTabs.PvP;
                else if (GetSelectableBattleTypes(BattleTabs.PvE).Contains(_shownType))
                    _shownTab = BattleTabs.PvE;
                else
                    _shownTab = BattleTabs.Tranining;
            }
        }
        else
        {
            _bonusAdClosed = true;
        }
    }

    /// <summary>
    /// Returns the first BattleType, in Enum.GetValues order, that has any timed buff active now.
    /// It returns None before initialization or inside a joined Battle lobby.
    /// </summary>
    BattleType GetBonusBattleType()
    {
        if (!AllowedToShowBonusBattleType)
            return BattleType.None;

        if (ArenaModel.JoinedBattle != null && ArenaModel.JoinedBattle.LobbyType == PresetBattleModel.LobbyTypeEnum.Battle)
            return BattleType.None;

        foreach (BattleType battleType in Enum.GetValues(typeof(BattleType)))
        {
            if (GetTimedBuffsFor(battleType) != null)
                return battleType;
        }

        return BattleType.None;
    }

    /// <summary>
    /// Collects the timed buffs active at the current server tick that apply to the type's reward
    /// or experience probe. It returns null, never an empty list, when none match or only training
    /// is accessible.
    /// </summary>
    public IEnumerable<Buff> GetTimedBuffsFor(BattleType type)
    {
        List<Buff> buffs = null;

        if (_onlyTrainingAvailable)
            return buffs;

        var buffsForTime = ConfigTimedBuffs.GetBuffsForTime(AppGlobalVariables.ServerTick);

        foreach (var buff in buffsForTime)
        {
            if (buff.AppliesTo(_rewardBuffables[type]) || buff.AppliesTo(_experianceBuffables[type]))
            {
                if (buffs == null)
                    buffs = new List<Buff>();
                buffs.Add(buff);
            }
        }
        return buffs;
    }

    /// <summary>
    /// Closing the ad restores the saved tab. UpdateView then calls ShowTab, which falls back to
    /// the tab's saved mode because the ad is now closed.
    /// </summary>
    public void OnCloseBonusAdPressed()
    {
        _bonusAdClosed = true;
        _shownTab = GetDefaultBattleTab();
        UpdateView();
    }

    /// <summary>
    /// The promo appears only while the ad is open, the shown type is still the current bonus type,
    /// and no opponent search is running.
    /// </summary>
    void UpdateBonusBattleTypeAd()
    {
        if (_bonusAdClosed || _shownType != GetBonusBattleType() || ArenaController.State == ArenaController.JoinedBattleState.SearchingOpponents)
        {
            _bonusPromoView.gameObject.SetActive(false);
        }
        else
        {
            _bonusPromoView.gameObject.SetActive(true);
            _bonusPromoView.Show(_shownType);
        }
    }
}
