/*
 * Drives the in-battle HUD: a start countdown, world-positioned panels over other visible ships, a
 * panel for the controlled ship, an end-of-battle timer, auto-shooting and autopilot toggles, a
 * delayed spectate-or-leave panel and team stats. OnBattlePreAwaken subscribes the view to the
 * battle's ship manager, and from then on each notification from that manager rebuilds the ship
 * panels and the top view. Update advances three per-frame timers: the start countdown, the end
 * timer and the spectate panel delay. The toggle handlers share a static flag that makes them
 * ignore checkbox events raised while code is setting the checkboxes itself. Instance is set on
 * enable and cleared on disable, so the static refresh methods reach only a live view.
 */
using System;
using System.Collections.Generic;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Common;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Tutorial;
using UnityEngine;
using Battle;

public class BattleGUIView : MonoBehaviour, IObserver
{
    #region OnAwake

    /// <summary>
    /// Assigned in OnEnable and set to null in OnDisable; the static UpdateAutoShootingView and
    /// UpdateAutoPilotView skip the checkboxes while it is null.
    /// </summary>
    public static BattleGUIView Instance { get; private set; }

    #endregion

    #region PreAwake

    [SerializeField] private GameObject _battleCountdownGameObject;
    [SerializeField] private UILabel _battleWaitingLabel;
    /// <summary>
    /// Seconds left before the battle starts, counted down every frame; it starts at zero, so
    /// before OnBattlePreAwaken the first Update drives it negative and the countdown object gets
    /// hidden.
    /// </summary>
    private float _preAwakeRemainingTime;

    #endregion

    #region ShipGUI

    [SerializeField] private ShipGUI _otherShipGUIPrefab;
    [SerializeField] private ShipControllingGUI _currentShipGUICircle;
    [SerializeField] private ShipControllingGUI _currentShipGUILineInInterface;
    [SerializeField] private ShipControllingGUI _currentShipGUILineOnShip;
    public GameObject WorldPositionedParent;
    public DamageNotificationView DamageNotificationPrefab;
    public SurpriseNotificationView SurpriseNotificationPrefab;
    /// <summary>
    /// Pooled panels for ships other than the controlled one, sized with AppUtils.AdjustViewsCount
    /// and bound by index in UpdateShipsGUI.
    /// </summary>
    private readonly List<ShipGUI> _shownOtherShipGUIs = new List<ShipGUI>();
    [SerializeField] private UILabel _endBattleTimer;
    [SerializeField] private TweenAlpha _endBattleAlert;
    /// <summary>
    /// Format with one {0} slot for the remaining time; it stays null until InitEndBattleTime runs,
    /// and the end timer does nothing while it is null or empty.
    /// </summary>
    private string _timeoutLabelFormat;
    [SerializeField] private UISprite _controlledCapFace;
    [SerializeField] private GameObject _controlledCapIsDead;
    [SerializeField] private List<GameObject> _replayParent;
    [SerializeField] private GameObject _teamsExistParent;
    [SerializeField] private GameObject _teamsNotExistParent;

    #endregion

    #region Automation

    private bool _autoShootingCheckboxInited;
    [SerializeField] private List<UICheckbox> _autoShootingCheckboxes;
    [SerializeField] private GameObject _autoShootingParent;
    private bool _autoPilotCheckboxInited;
    [SerializeField] private List<UICheckbox> _autoPilotCheckboxes;
    [SerializeField] private GameObject _autoPilotParent;
    /// <summary>
    /// Static and shared: while true, both checkbox change handlers return at once, so isChecked
    /// assignments made by code do not send another toggle request.
    /// </summary>
    private static bool _programmaticalChangesEnabled;

    #endregion

    #region SpectateLoose

    [SerializeField] private GameObject _spectateLeaveParent;
    /// <summary>
    /// Seconds until the spectate-or-leave panel appears; any negative value means no countdown is
    /// running, and float.MaxValue keeps it from ever reaching zero in practice.
    /// </summary>
    private float _timeBeforeShowSpectateLeavePopup;

    #endregion

    #region Stats

    [SerializeField] private GameObject _statsParent;
    [SerializeField] private UITable _teamsTableParent;
    [SerializeField] private UITable _alphaTeamParent;
    [SerializeField] private UITable _betaTeamParent;
    private readonly List<UserRow> _shownAlphaUserViews = new List<UserRow>();
    private readonly List<UserRow> _shownBetaUserViews = new List<UserRow>();
    [SerializeField] private UserRow _userRowPrefab;
    /// <summary>
    /// Ship ids collected each time stats open; the row at index i shows the id at index i.
    /// </summary>
    private readonly List<long> _shownAlphaShipIds = new List<long>();
    private readonly List<long> _shownBetaShipIds = new List<long>();
    private bool _statsOpened;

    #endregion

    /// <summary>
    /// Hides every controlled-ship panel until UpdateShipsGUI picks one; the two line panels are
    /// optional and null-checked, while the circle panel and the ship prefab are dereferenced
    /// directly.
    /// </summary>
    void Awake()
    {
        if (_currentShipGUILineInInterface != null)
            _currentShipGUILineInInterface.gameObject.SetActive(false);
        if (_currentShipGUILineOnShip != null)
            _currentShipGUILineOnShip.gameObject.SetActive(false);
        _currentShipGUICircle.gameObject.SetActive(false);
        InitAutoShootingAutopilot();
        _otherShipGUIPrefab.gameObject.SetActive(false);
        _endBattleTimer.text = string.Empty;
        AutopilotController.Init();
    }

    /// <summary>
    /// Notification prefabs are kept inactive as templates, the spectate countdown is switched off
    /// and the stats panel is closed every time the view is enabled.
    /// </summary>
    void OnEnable()
    {
        DamageNotificationPrefab.gameObject.SetActive(false);
        SurpriseNotificationPrefab.gameObject.SetActive(false);
        Instance = this;
        _spectateLeaveParent.SetActive(false);
        _timeBeforeShowSpectateLeavePopup = -1f;
        SetStatsOpened(false);
    }

    void OnDisable()
    {
        Instance = null;
    }

    void Update()
    {
        UpdateBattleStartTimer();
        UpdateEndBattleTimer();
        UpdateSpectateLooseShowing();
    }

    #region Ships

    /// <summary>
    /// Reacts only when the notifier is the very ship manager of the current battle, compared by
    /// reference; other observables are ignored.
    /// </summary>
    public void UpdateData(IObservable data)
    {
        if (data == Battle.BattleInstance.Instance.shipManager)
        {
            UpdateShipsGUI();
            UpdateTopView();
        }
    }

    #region PreAwake

    /// <summary>
    /// ticksBeforeStart is multiplied by 0.001 to get seconds, so 5000 gives a 5-second countdown.
    /// This also subscribes to the ship manager and reads the battle preset, so
    /// BattleInstance.Instance must already hold both.
    /// </summary>
    public void OnBattlePreAwaken(long ticksBeforeStart)
    {
        if (BattleGUI.Instance != null)
            BattleGUI.Instance.currentShipGui.OnBattleAwaken();
        WaitForPlayersTip.Instance.Hide();
        _preAwakeRemainingTime = ticksBeforeStart*0.001f;
        _battleCountdownGameObject.gameObject.SetActive(true);
        InitShipsGUI();
        InitEndBattleTime();
        UpdateTopView();
        _spectateLeaveParent.SetActive(false);
        _timeBeforeShowSpectateLeavePopup = -1f;
    }

    private void UpdateBattleStartTimer()
    {
        if ((_battleWaitingLabel == null) || (_battleCountdownGameObject == null))
        {
            return;
        }
        // The label shows whole seconds truncated toward zero, so 4.7 seconds left displays "4";
        // once the value drops below zero the countdown object is hidden instead.
        _preAwakeRemainingTime -= Time.deltaTime;
        if (_preAwakeRemainingTime < 0f)
        {
            _battleCountdownGameObject.gameObject.SetActive(false);
            return;
        }
        _battleWaitingLabel.text = ((int) _preAwakeRemainingTime).ToString();
    }

    #endregion

    public void OnExitBattle()
    {
        HideShipsGUI();
    }

    /// <summary>
    /// Refreshes right after subscribing so the panels are correct before the first notification
    /// arrives.
    /// </summary>
    private void InitShipsGUI()
    {
        BattleInstance.Instance.shipManager.AddObserver(this);
        UpdateShipsGUI();
    }

    /// <summary>
    /// Only unsubscribes; the null checks let this run even when no battle or ship manager exists.
    /// </summary>
    private void HideShipsGUI()
    {
        if ((BattleInstance.Instance != null) && (BattleInstance.Instance.shipManager != null))
        {
            BattleInstance.Instance.shipManager.RemoveObserver(this);
        }
    }

    public void OnShipVisibleChanged()
    {
        UpdateShipsGUI();
    }

    private void UpdateShipsGUI()
    {
        // The controlled ship counts only outside a replay and while it exists and is not
        // destroyed; otherwise it stays null and every controlled-ship panel is hidden.
        ShipBase currentShip = null;
        if (!BattleRepeatController.ReplayIsPlaying)
            if (BattleInstance.CurrentShip != null)
                if (!BattleInstance.CurrentShip.IsDestroyed)
                    currentShip = BattleInstance.CurrentShip;

        // The pool is first grown to the number of alive ships as an upper bound, filled in order
        // while skipping the current and invisible ships, then trimmed to the filled count.
        // Example: 5 alive, one current and one invisible gives 5 panels, 3 filled, trimmed to 3.
        AppUtils.AdjustViewsCount(_shownOtherShipGUIs, WorldPositionedParent, _otherShipGUIPrefab, ShipManager.Instance.ShipsAlive.Count, false);
        var otherShipGuiInd = 0;
        for (var camShipInd = 0; camShipInd < ShipManager.Instance.ShipsAlive.Count; camShipInd++)
        {
            if (ShipManager.Instance.ShipsAlive[camShipInd].IsCurrent)
                continue;
            if (!ShipManager.Instance.ShipsAlive[camShipInd].IsVisible)
                continue;
            _shownOtherShipGUIs[otherShipGuiInd].SetShip(ShipManager.Instance.ShipsAlive[camShipInd]);
            otherShipGuiInd++;
        }
        AppUtils.AdjustViewsCount(_shownOtherShipGUIs, WorldPositionedParent, _otherShipGUIPrefab, otherShipGuiInd, false);

        // The AlternativeFightInterface setting chooses the two line panels over the circle panel;
        // the unchosen style is always hidden.
        if (SettingsController.GetSetting(SettingsController.SettingsEnum.AlternativeFightInterface))
        {
            if (_currentShipGUILineInInterface != null)
            {
                _currentShipGUILineInInterface.gameObject.SetActive(currentShip != null);
                _currentShipGUILineInInterface.SetShip(currentShip);
            }
            if (_currentShipGUILineOnShip != null)
            {
                _currentShipGUILineOnShip.gameObject.SetActive(currentShip != null);
                _currentShipGUILineOnShip.SetShip(currentShip);
            }
            _currentShipGUICircle.gameObject.SetActive(false);
        }
        else
        {
            _currentShipGUICircle.gameObject.SetActive(currentShip != null);
            _currentShipGUICircle.SetShip(currentShip);
            if (_currentShipGUILineInInterface != null)
                _currentShipGUILineInInterface.gameObject.SetActive(false);
            if (_currentShipGUILineOnShip != null)
                _currentShipGUILineOnShip.gameObject.SetActive(false);
        }

        // Starts a 6-second countdown to the spectate panel when the player has no live ship, no
        // replay or respawn is running and no countdown is already set (negative); the next check
        // cancels any countdown once a ship exists or a respawn begins.
        if (currentShip == null && !BattleRepeatController.ReplayIsPlaying && _timeBeforeShowSpectateLeavePopup < 0f && !RespawnWindow.RespawnInProcess)
            _timeBeforeShowSpectateLeavePopup = 6f;
        if (currentShip != null || RespawnWindow.RespawnInProcess)
            _timeBeforeShowSpectateLeavePopup = -1f;
    }

    /// <summary>
    /// Parks the countdown at float.MaxValue so the panel is not shown again; UpdateShipsGUI will
    /// not restart it because it is not negative, but resets it to -1 once a ship appears or a
    /// respawn starts.
    /// </summary>
    public void OnSpectatePressed()
    {
        _timeBeforeShowSpectateLeavePopup = float.MaxValue;
    }

    public void OnBattleConfigReceived()
    {
        MiniMapController.Init();
    }

    public Transform CurrentShipGUIPos { get { return null; } }

    #region EndBattle

    private void UpdateEndBattleTimer()
    {
        UpdateEndBattleTimer(_endBattleTimer, _endBattleAlert, _timeoutLabelFormat);
    }

    /// <summary>
    /// Uses only its arguments and global battle state. Remaining time is EndTime minus ServerTick,
    /// clamped at zero. Above 259,200,000 (three days in milliseconds) the label is hidden; below
    /// 60,000 (one minute) it turns red and the alert tween runs. Example: 45,000 left gives a red
    /// label with the alert, 120,000 a white one.
    /// </summary>
    public static void UpdateEndBattleTimer(UILabel endBattleLabel, TweenAlpha endBattleAlert, string timeoutLabelFormat)
    {
        if ((endBattleLabel == null) || (endBattleAlert == null) || (BattleInstance.Instance == null) || string.IsNullOrEmpty(timeoutLabelFormat))
        {
            return;
        }

        var remainingTicks = MathHlp.Max(0L, BattleInstance.Instance.EndTime - AppGlobalVariables.ServerTick);
        var greaterThanThreeDays = remainingTicks > 259200000L;
        if (greaterThanThreeDays)
        {
            endBattleLabel.gameObject.SetActive(false);
        }
        else
        {
            endBattleLabel.gameObject.SetActive(true);

            if (remainingTicks < 60000L)
            {
                endBattleLabel.color = Color.red;
                if (endBattleAlert != null)
                    endBattleAlert.enabled = true;
            }
            else
            {
                endBattleLabel.color = Color.white;
                if (endBattleAlert != null)
                    endBattleAlert.enabled = false;
            }
            var strTime = remainingTicks.ToDayHourMinutesSecondsString(3);
            if ((strTime != null) && (timeoutLabelFormat != null) && (endBattleLabel != null))
                endBattleLabel.text = string.Format(timeoutLabelFormat, strTime);
        }
    }

    /// <summary>
    /// Uses the first BattleAimTimeout among the preset's aims; the team it names picks the
    /// localized prefix, and " {0}" is appended for the time. With no preset or no timeout aim the
    /// label shows the time alone.
    /// </summary>
    public void InitEndBattleTime()
    {
        var battlePresetConfig = BattlePresetsConfig.GetConfig(BattleInstance.Instance.PresetName);
        if (battlePresetConfig == null)
        {
            _timeoutLabelFormat = "{0}";
            return;
        }
        BattleAimTimeout battleAimTimeout = null;
        foreach (var battleAim in battlePresetConfig.AimsList)
        {
            battleAimTimeout = battleAim as BattleAimTimeout;
            if (battleAimTimeout != null)
                break;
        }
        if (battleAimTimeout == null)
        {
            _timeoutLabelFormat = "{0}";
            return;
        }
        if (battleAimTimeout.Team == AppGlobalConstants.UserTeam.Alpha)
            _timeoutLabelFormat = AstroLordsLocalization.getValue("UNTIL_ALPHA_WINS");
        else if (battleAimTimeout.Team == AppGlobalConstants.UserTeam.Beta)
            _timeoutLabelFormat = AstroLordsLocalization.getValue("UNTIL_BETA_WINS");
        else
            _timeoutLabelFormat = AstroLordsLocalization.getValue("UNTIL_EVERYBODY_LOSES");
        _timeoutLabelFormat += " {0}";
    }

    #endregion

    #endregion

    #region TopView

    /// <summary>
    /// DeathMatch battles show the no-teams panel instead of the team panel. The face block runs
    /// only when a face sprite is assigned: in a replay it hides the face and the dead marker and
    /// shows the replay objects; otherwise it shows either the lord icon of the controlled ship's
    /// general or the dead marker.
    /// </summary>
    private void UpdateTopView()
    {
        _teamsExistParent.SetActive(BattleInstance.Instance.Type != BattleType.DeathMatch);
        _teamsNotExistParent.SetActive(BattleInstance.Instance.Type == BattleType.DeathMatch);

        if (_controlledCapFace != null)
        {
            if (BattleRepeatController.ReplayIsPlaying)
            {
                _controlledCapFace.gameObject.SetActive(false);
                _controlledCapIsDead.gameObject.SetActive(false);
                foreach (var repParent in _replayParent)
                    repParent.SetActive(true);
            }
            else
            {
                var userAlive = BattleInstance.CurrentShip != null && !BattleInstance.CurrentShip.IsDestroyed;
                _controlledCapFace.gameObject.SetActive(userAlive);
                _controlledCapIsDead.gameObject.SetActive(!userAlive);
                if (userAlive)
                {
                    var heroId = BattleInstance.CurrentShip.LordId;
                    var hero = PlayerModel.CurrPlayer.GetGeneralById(heroId, false);
                    _controlledCapFace.spriteName = AtlasManager.GetLordIcon(hero.type);
                }
                foreach (var repParent in _replayParent)
                    repParent.SetActive(false);
            }
        }
    }

    #endregion

    #region Automation

    /// <summary>
    /// Ignored during programmatic changes, without a live controlled ship, or in autopilot-only
    /// battles, which show an alert instead. The request flips AutopilotController's current state
    /// rather than reading the checkbox. The flag stays true until the callback, so further
    /// checkbox clicks are dropped until the response arrives.
    /// </summary>
    public void OnAutoShootingCheckedChanged()
    {
        if (_programmaticalChangesEnabled)
            return;
        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null || BattleInstance.Instance.shipManager.CurrentShip == null || BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
            return;
        if (BattleInstance.Instance.OnlyAutopilot)
        {
            PopUpController.Instance.showAlertWithMessageKey("AUTOPILOT_ONLY_ALERT");
            return;
        }
        if (!_autoShootingCheckboxInited)
        {
            _autoShootingCheckboxInited = true;
        }
        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null || BattleInstance.Instance.shipManager.CurrentShip == null || BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
            return;
        _programmaticalChangesEnabled = true;
        var enableAutoShooting = !AutopilotController.AutoShootingOn;
        AutopilotController.SetAutoShootingEnabled(enableAutoShooting, (responseData, requestData) =>
                                                                       {
                                                                           OnAutoShootingChanged(responseData, requestData);
                                                                           _programmaticalChangesEnabled = false;
                                                                           // Turning auto shooting on also unchecks and hides
                                                                           // the autopilot controls, so the two modes never
                                                                           // both look active.
                                                                           if (enableAutoShooting)
                                                                           {
                                                                               foreach (var checkbox in _autoPilotCheckboxes)
                                                                                   checkbox.isChecked = false;
                                                                               if (_autoPilotParent != null)
                                                                                   _autoPilotParent.SetActive(false);
                                                                           }
                                                                       });
    }

    private void OnAutoShootingChanged(CommandData responseData, CommandData requestData)
    {
        // An empty error string marks success; only then is the "enabled" value from the request
        // applied.
        if (NetworkCommandsProcessor.GetError(responseData) == string.Empty)
        {
            AutopilotController.OnAutoShootingEnabledResponse(requestData.GetBool("enabled"));
        }
    }

    /// <summary>
    /// Raises the flag while writing isChecked so the change handler ignores these assignments,
    /// then lowers it again.
    /// </summary>
    public static void UpdateAutoShootingView()
    {
        _programmaticalChangesEnabled = true;
        if (Instance != null)
        {
            foreach (var checkbox in Instance._autoShootingCheckboxes)
                checkbox.isChecked = AutopilotController.AutoShootingOn;
            if (Instance._autoShootingParent != null)
                Instance._autoShootingParent.SetActive(AutopilotController.AutoShootingOn);
        }
        _programmaticalChangesEnabled = false;
    }

    /// <summary>
    /// Same flow as the auto-shooting toggle, but also refused during replays; turning autopilot on
    /// unchecks and hides the auto-shooting controls.
    /// </summary>
    public void OnAutoPilotCheckedChanged()
    {
        if (_programmaticalChangesEnabled)
            return;
        if (BattleRepeatController.ReplayIsPlaying)
            return;
        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null || BattleInstance.Instance.shipManager.CurrentShip == null || BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
            return;
        if (BattleInstance.Instance.OnlyAutopilot)
        {
            PopUpController.Instance.showAlertWithMessageKey("AUTOPILOT_ONLY_ALERT");
            return;
        }
        _programmaticalChangesEnabled = true;
        var enableAutoPilot = !AutopilotController.AutopilotOn;
        AutopilotController.SetAutopilotEnabled(enableAutoPilot, (responseData, requestData) =>
                                                                 {
                                                                     _programmaticalChangesEnabled = false;
                                                                     if (enableAutoPilot)
                                                                     {
                                                                         foreach (var checkbox in _autoShootingCheckboxes)
                                                                             checkbox.isChecked = false;
                                                                         if (_autoShootingParent != null)
                                                                             _autoShootingParent.SetActive(false);
                                                                     }
                                                                 });
    }

    public static void UpdateAutoPilotView()
    {
        _programmaticalChangesEnabled = true;
        if (Instance != null)
        {
            foreach (var checkbox in Instance._autoPilotCheckboxes)
                checkbox.isChecked = AutopilotController.AutopilotOn;
            if (Instance._autoPilotParent != null)
                Instance._autoPilotParent.SetActive(AutopilotController.AutopilotOn);
        }
        _programmaticalChangesEnabled = false;
    }

    /// <summary>
    /// Both toggles start unchecked with their panels hidden, and the checkboxes' parent objects
    /// are hidden entirely during a replay.
    /// </summary>
    private void InitAutoShootingAutopilot()
    {
        _programmaticalChangesEnabled = false;
        foreach (var checkbox in _autoPilotCheckboxes)
        {
            checkbox.isChecked = false;
            checkbox.transform.parent.gameObject.SetActive(!BattleRepeatController.ReplayIsPlaying);
        }
        if (_autoPilotParent != null)
        {
            _autoPilotParent.SetActive(false);
        }
        foreach (var checkbox in _autoShootingCheckboxes)
        {
            checkbox.isChecked = false;
            checkbox.transform.parent.gameObject.SetActive(!BattleRepeatController.ReplayIsPlaying);
        }
        if (_autoShootingParent != null)
        {
            _autoShootingParent.SetActive(false);
        }
    }

    #endregion

    #region Leave

    /// <summary>
    /// In a live battle with no LeaveBattlePopup.Config nothing happens. Otherwise a live player
    /// with an intact ship gets the leave popup, a player whose ship is destroyed gets the
    /// spectate-or-leave panel at once, and a replay asks for confirmation before exiting.
    /// </summary>
    private void LeaveButtonPressed()
    {
        if (!BattleRepeatController.ReplayIsPlaying && LeaveBattlePopup.Config == null)
            return;

        if (!BattleRepeatController.ReplayIsPlaying)
        {
            if (!BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
                LeaveBattlePopup.Show();
            else
                _spectateLeaveParent.SetActive(true);
        }
        else
            ConfirmationPopup.Show(OnExitReplayConfirmed, AstroLordsLocalization.getValue("BATTLE_LEAVE_REPLAY_QUESTON"));
    }

    private void OnExitReplayConfirmed(bool confirmed)
    {
        if (!confirmed)
            return;
        BattleClient.ExitBattle();
    }

    #endregion

    #region SpectateLoose

    /// <summary>
    /// Counts down only while the value is non-negative and shows the panel on the frame it crosses
    /// zero; after that the value stays negative, so each countdown shows the panel once.
    /// </summary>
    private void UpdateSpectateLooseShowing()
    {
        if (_timeBeforeShowSpectateLeavePopup < 0f)
            return;
        _timeBeforeShowSpectateLeavePopup -= Time.deltaTime;
        if (_timeBeforeShowSpectateLeavePopup < 0f)
        {
            _spectateLeaveParent.SetActive(true);
        }
    }

    #endregion

    #region Stats

    public void OnStatsPressed()
    {
        SetStatsOpened(!_statsOpened);
    }

    /// <summary>
    /// Closing only hides the panel. Opening rebuilds both team tables from alive ships, skipping
    /// drones; any team other than Alpha lands in the Beta list. The tables are repositioned after
    /// a short delay, inner tables first.
    /// </summary>
    private void SetStatsOpened(bool opened)
    {
        _statsOpened = opened;
        _statsParent.SetActive(opened);
        if (!opened)
            return;
        _userRowPrefab.gameObject.SetActive(false);
        _shownAlphaShipIds.Clear();
        _shownBetaShipIds.Clear();
        foreach (var ship in BattleInstance.Instance.shipManager.ShipsAlive)
        {
            if (ShipBase.IsDrone(ship.Type))
                continue;
            if (ship.UserTeam == AppGlobalConstants.UserTeam.Alpha)
                _shownAlphaShipIds.Add(ship.Id);
            else
                _shownBetaShipIds.Add(ship.Id);
        }

        AppUtils.AdjustViewsCount(_shownAlphaUserViews, _alphaTeamParent.gameObject, _userRowPrefab, _shownAlphaShipIds.Count, true);
        for (var userInd = 0; userInd < _shownAlphaShipIds.Count; userInd++)
            _shownAlphaUserViews[userInd].Show(_shownAlphaShipIds[userInd]);

        AppUtils.AdjustViewsCount(_shownBetaUserViews, _betaTeamParent.gameObject, _userRowPrefab, _shownBetaShipIds.Count, true);
        for (var userInd = 0; userInd < _shownBetaShipIds.Count; userInd++)
            _shownBetaUserViews[userInd].Show(_shownBetaShipIds[userInd]);

        MonoBehaviourInstance.RepositionAfterSmallDelay(_alphaTeamParent);
        MonoBehaviourInstance.RepositionAfterSmallDelay(_betaTeamParent);
        MonoBehaviourInstance.RepositionAfterSmallDelay(_teamsTableParent);
    }

    #endregion

    public void OnOpenPresseed()
    {
        ChatView.Show();
    }
}
