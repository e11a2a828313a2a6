/*
 * Runs the in-battle HUD: per-team player rows, the clock or end-of-battle countdown, the
 * pre-start countdown, the win/lose panel, the leave button and the hotkey checkboxes.
 * InitBeforeBattleLoaded must run first, since it creates the static row list and hooks the leave
 * button. OnBattleInited then picks the team header and the timeout text, and UserListCreate fills
 * the tables. A static Instance is kept while the component is enabled, and Update refreshes both
 * timers every frame.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Battle;
using Assets.Scripts.Common;
using System.Collections;

public class BattleGUI : MonoBehaviour
{
    [SerializeField] private CurrentShipGui _currentShipGui;
    [SerializeField] private Camera _guiCamera;

    [SerializeField] private int _field;

    //UserListInteraction
    public static List<UserRow> _userRow;
    [SerializeField] private GameObject _userRowPrefab;

    [SerializeField] private Transform _redTable;
    [SerializeField] private Transform _blueTable;

    [SerializeField] private UILabel clocklabel;
    [SerializeField] private TweenAlpha _clockLabelAlarmAnim;
    [SerializeField] private UILabel _timeoutWinLabel;

    [SerializeField] private GameObject _DMUserListHeader;
    [SerializeField] private GameObject _TDMUserListHeader;

    public static BattleGUI Instance;
    void OnEnable()
    {
        Instance = this;
        _playerWinOrLoose = false;
    }

    void OnDisable()
    {
        Instance = null;
        // Unity defers Destroy to the end of the frame, so childCount stays the same and indexing
        // through the children reaches each one.
        for (var i = 0; i < _redTable.childCount; i++)
        {
            Destroy(_redTable.GetChild(i).gameObject);
        }
        for (var i = 0; i < _blueTable.childCount; i++)
        {
            Destroy(_blueTable.GetChild(i).gameObject);
        }
    }

    public void InitBeforeBattleLoaded()
    {
        _battleOverGUIParent.SetActive(false);
        _userRow = new List<UserRow>();

        _leaveButton.onClick += LeaveButton_Clicked;

        _TDMUserListHeader.SetActive(false);
        _DMUserListHeader.SetActive(false);
    }

    [SerializeField] private List<CheckboxWith3States> _hotkeysCheckboxes;

    /// <summary>
    /// During a replay the hotkey checkboxes are hidden, but their state is still synced.
    /// </summary>
    public void Init()
    {
        foreach (var checkBox in _hotkeysCheckboxes)
        {
            checkBox.gameObject.SetActive(!BattleRepeatController.ReplayIsPlaying);
        }
        InitHotkeysCheckbox();
    }

    public CurrentShipGui currentShipGui
    {
        get { return _currentShipGui; }
    }

    public Camera camera
    {
        get { return _guiCamera; }
    }

    private string _timeoutLabelText;
    private BattleAimTimeout _timeoutAim;
    public void OnBattleInited()
    {
        // Deathmatch shows its own header; every other battle type shows the team header.
        _TDMUserListHeader.SetActive(BattleInstance.Instance.Type != BattleType.DeathMatch);
        _DMUserListHeader.SetActive(BattleInstance.Instance.Type == BattleType.DeathMatch);
        var battlePreset = BattlePresetsConfig.GetConfig(BattleInstance.Instance.PresetName);
        if (battlePreset == null)
        {
            _timeoutLabelText = "{0}";
            return;
        }
        _timeoutAim = null;
        // Only the first timeout aim in the preset is used.
        foreach (var aim in battlePreset.AimsList)
        {
            _timeoutAim = aim as BattleAimTimeout;
            if (_timeoutAim != null)
            {
                break;
            }
        }
        if (_timeoutAim == null)
        {
            _timeoutLabelText = "{0}";
        }
        else
        {
            if (_timeoutAim.Team == AppGlobalConstants.UserTeam.Alpha)
            {
                _timeoutLabelText = AstroLordsLocalization.getValue("UNTIL_ALPHA_WINS");
            }
            else if (_timeoutAim.Team == AppGlobalConstants.UserTeam.Beta)
            {
                _timeoutLabelText = AstroLordsLocalization.getValue("UNTIL_BETA_WINS");
            }
            else
            {
                _timeoutLabelText = AstroLordsLocalization.getValue("UNTIL_EVERYBODY_LOSES");
            }
            // The text keeps a {0} placeholder on its own line and is handed to
            // BattleGUIView.UpdateEndBattleTimer; if there is no preset or no timeout aim, only
            // the placeholder is used.
            _timeoutLabelText += "\n{0}";    
        }
    }

    void Update()
    {
        if (clocklabel != null && BattleInstance.Instance != null)
        {
            // EndTime 0 shows the current time as HH:mm instead of a countdown.
            if (BattleInstance.Instance.EndTime == 0)
            {
                clocklabel.text = AppGlobalVariables.ShownTime.ToString("HH:mm");
            }
            else
            {
                BattleGUIView.UpdateEndBattleTimer(clocklabel, _clockLabelAlarmAnim, _timeoutLabelText);
            }
        }
        UpdateBattleStartTimer();
    }

    public void AddShipInfo(ShipView ship)
    {

    }

    private bool _playerWinOrLoose;

    [SerializeField] private GameObject _battleOverGUIParent;

    public void OnPlayerWin()
    {
        Debug.Log("OnPlayerWin");
        // Only the first win or loss of a battle counts; the flag is reset in OnEnable. Replays
        // never show the panel.
        if (_playerWinOrLoose)
        {
            return;
        }
        _playerWinOrLoose = true;
        if (!BattleRepeatController.ReplayIsPlaying)
        {
            StartCoroutine(WaitAndShowWinLoosePopup(true));
        }
    }


    public void OnPlayerLoose()
    {
        if (_playerWinOrLoose)
        {
            return;
        }
        _playerWinOrLoose = true;

        if (!BattleRepeatController.ReplayIsPlaying)
        {
            StartCoroutine(WaitAndShowWinLoosePopup(false));
        }
    }

    private IEnumerator WaitAndShowWinLoosePopup(bool win)
    {
        // After six seconds the panel opens only if there is no result controller or the result
        // window is not already open.
        yield return new WaitForSeconds(6f);
        if (BattleResultController.Instance == null || !BattleResultWindow.IsOpened)
        {
            ShowWinLoosePopUp(win);
        }
    }

    /// <summary>
    /// Win and loss take the same path: the ship GUI's game-over step, then the panel is shown.
    /// </summary>
    private void ShowWinLoosePopUp(bool win)
    {
        currentShipGui.Battle_GameOver();
        _battleOverGUIParent.SetActive(true);
    }

    [SerializeField] private GameObject _leaveBlocker;

    public void UserListCreate(Astrolords.Datatypes.CommandData data)
    {
        // Unity's implicit bool check, so a destroyed client also skips adding rows. Dead ships
        // get rows too.
        if (BattleClient.Instance)
        {
            var ships = BattleInstance.Instance.shipManager.ShipsDeadAndAlive;
            foreach (var ship in ships)
            {
                AddOneRow(ship);
            }
        }
        // Only flags the tables for repositioning, whereas AddUserRow repositions them at once.
        _blueTable.GetComponent<UITable>().repositionNow = true;
        _redTable.GetComponent<UITable>().repositionNow = true;
    }

    private void AddOneRow(ShipBase ship)
    {
        var row = ClassUtils.Instantiate(_userRowPrefab, false) as GameObject;
        _userRow.Add(row.GetComponent<UserRow>());
        // Alpha ships go in the blue table and every other team in the red one.
        if (ship.UserTeam == AppGlobalConstants.UserTeam.Alpha)
        {
            row.transform.parent = _blueTable;
        }
        else
        {
            row.transform.parent = _redTable;
        }
        // Reset after reparenting, because setting the parent keeps the world transform, which
        // would leave the row misplaced in the table.
        row.transform.localPosition = Vector3.zero;
        row.transform.localScale = Vector3.one;
        row.GetComponent<UserRow>().Show(ship.Id);
        row.SetActive(true);
    }

    public void AddUserRow(ShipBase ship)
    {
        AddOneRow(ship);
        _blueTable.GetComponent<UITable>().Reposition();
        _redTable.GetComponent<UITable>().Reposition();
    }

    public void SetLeaveBlockerEnabled(bool enabled)
    {
        _leaveBlocker.SetActive(enabled);
    }

    private long BattleStartClientTime;

    [SerializeField] private GameObject _battleCountdownGameObject;
    [SerializeField] private UILabel _battleWaitingLabel;

    public void StartBattleStartTimer(long ticksBeforeStart)
    {
        // The start is stored as an absolute client tick, so the countdown stays correct however
        // often Update runs.
        BattleStartClientTime = AppGlobalVariables.ClientTick + ticksBeforeStart;
        _battleCountdownGameObject.gameObject.SetActive(true);
    }

    private void UpdateBattleStartTimer()
    {
        if (_battleWaitingLabel == null || _battleCountdownGameObject == null)
        {
            return;
        }
        // Nothing is updated while the label itself is inactive.
        if (!_battleWaitingLabel.gameObject.activeSelf)
        {
            return;
        }
        // Ticks become seconds at 0.001. Example: 2500 ticks left gives 2.5, shown as "2";
        // anything under one second shows "0"; a negative value hides the countdown.
        var secondsBeforeStart = (BattleStartClientTime - AppGlobalVariables.ClientTick) * 0.001f;
        if (secondsBeforeStart < 0)
        {
            _battleCountdownGameObject.gameObject.SetActive(false);
            return;
        }
        var secondsBeforeStartInt = (int)secondsBeforeStart;
        _battleWaitingLabel.text = secondsBeforeStartInt.ToString();

    }
  

    [SerializeField]
    private UIEventListener _leaveButton;

    private void LeaveButton_Clicked(GameObject go)
    {
        // Outside a replay, clicks do nothing unless the leave popup has a config.
        if (!BattleRepeatController.ReplayIsPlaying && LeaveBattlePopup.Config == null)
        {
            return;
        }

        if (!BattleRepeatController.ReplayIsPlaying)
        {
            // A live ship gets the leave confirmation; if the ship is destroyed, the game-over
            // panel opens directly.
            if (!BattleInstance.Instance.shipManager.CurrentShip.IsDestroyed)
            {
                LeaveBattlePopup.Show();
            }
            else
            {
                ShowWinLoosePopUp(false);
            }
        }
        else
        {
            ConfirmationPopup.Show(OnExitReplayConfirmed, AstroLordsLocalization.getValue("BATTLE_LEAVE_REPLAY_QUESTON"));
        }
    }

    private void OnExitReplayConfirmed(bool confirmed)
    {
        if (!confirmed)
        {
            return;
        }
        BattleClient.ExitBattle();
    }

    public void OnHotKeysEnabledChanged()
    {
        // Flips the stored setting rather than reading the checkbox, so the setting and the
        // checkbox only stay matched if each click toggles once.
        GraphicsSettingBehaviour.HotkeysShown = !GraphicsSettingBehaviour.HotkeysShown;
        if (currentShipGui != null)
        {
            currentShipGui.UpdateHotkeys();
        }
    }

    private void InitHotkeysCheckbox()
    {
        foreach (var hotkeyCheckbox in _hotkeysCheckboxes)
        {
            hotkeyCheckbox.SetState(GraphicsSettingBehaviour.HotkeysShown ? CheckboxWith3States.States.Checked : CheckboxWith3States.States.Unchecked);
        }
        if (currentShipGui != null)
        {
            currentShipGui.UpdateHotkeys();
        }
    }

}
