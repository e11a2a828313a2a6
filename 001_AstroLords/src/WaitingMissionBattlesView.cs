/*
 * Keeps a table of join-battle buttons in step with the current player's missions. Each frame,
 * Update first drops buttons whose mission is gone or no longer qualifies. Then, no more than once
 * per AddingInterval of server ticks, it scans the missions and adds a button for each qualifying
 * one not yet shown. Buttons are keyed by mission id in _items. Any change repositions the table
 * and recomputes the red alert, which is on while a shown mission is an incoming attack.
 * MissionShouldBeShown holds the rules for which robbery and support missions get a button.
 */
using System.Collections.Generic;
using AstroLords.Domain.Missions;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Player;
using AstroLords.Domain.Diplomacy;
using Battle;

public class WaitingMissionBattlesView : MonoBehaviour {
    /// <summary>
    /// Minimum gap, in AppGlobalVariables.ServerTick units, between two add scans.
    /// </summary>
    private const long AddingInterval = 2 * 1000;

    [SerializeField] private GameObject _redAlertParent;
    [SerializeField] private WaitingMissionBattleView _itemPrefab;
    [SerializeField] private UITable _table;

    private Dictionary<string, WaitingMissionBattleView> _items;
    /// <summary>
    /// ServerTick of the last add scan. It starts at 0, so the first scan runs at once.
    /// </summary>
    private long _prevAddingTime;

    public static WaitingMissionBattlesView Instance {
        get;
        private set;
    }

    public void OnEnable() {
        Instance = this;

        // The dictionary is kept across disable and re-enable, so buttons created earlier stay
        // tracked.
        if (_items == null) {
            _items = new Dictionary<string, WaitingMissionBattleView>();
        }
        _itemPrefab.gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        Instance = null;
    }

    private void Update() {
        RemoveItems();
        AddItems();
    }

    private void RemoveItems() {
        // Keys are gathered first and removed after the loop, because a Dictionary cannot be
        // changed while it is being enumerated.
        List<string> keysToRemove = null;
        foreach (KeyValuePair<string, WaitingMissionBattleView> kvp in _items) {
            string missionId = kvp.Key;

            MissionInfo mission = PlayerModel.CurrPlayer.Missions.getMissionById(missionId);

            if (mission == null || !MissionShouldBeShown(mission)) {
                if (keysToRemove == null) {
                    keysToRemove = new List<string>();
                }
                keysToRemove.Add(missionId);
            }
        }

        if (keysToRemove != null) {
            foreach (string missionId in keysToRemove) {
                Debug.Log("Removing join battle button for mission " + missionId);
                Debug.Log(MissionShouldBeShown(PlayerModel.CurrPlayer.Missions.getMissionById(missionId)));
                Destroy(_items[missionId].gameObject);
                _items.Remove(missionId);

                // If the player made a manual join-battle selection for this mission, the
                // battle-start waiting view is shown as its button goes away.
                if (PlayerModel.CurrPlayer.Missions.MissionJoinBattleManualSelectionExists(missionId))
                {
                    BattleStartWaitingView.Show();
                }
            }

            UpdateRedAlertVisibility();
            _table.repositionNow = true;
        }
    }

    private void AddItems() {
        // Throttle: with _prevAddingTime at 10000, ticks 10001 to 11999 return early and tick
        // 12000 runs a scan.
        if (_prevAddingTime + AddingInterval > AppGlobalVariables.ServerTick) {
            return;
        }
        _prevAddingTime = AppGlobalVariables.ServerTick;

        bool added = false;
        if (PlayerModel.CurrPlayer != null) {
            foreach (MissionInfo mission in PlayerModel.CurrPlayer.Missions.getMissions) {
                MissionWithResult missionWithResult = mission as MissionWithResult;

                // Only missions with results are considered, and ids already in _items are
                // skipped, so each mission gets at most one button.
                if (missionWithResult != null && !_items.ContainsKey(missionWithResult.id) && MissionShouldBeShown(missionWithResult)) {
                    AddButton(missionWithResult);
                    added = true;
                }
            }
        }

        if (added) {
            _table.repositionNow = true;
            UpdateRedAlertVisibility();
        }
    }

    private void UpdateRedAlertVisibility() {
        bool showAlert = false;
        foreach (KeyValuePair<string, WaitingMissionBattleView> kvp in _items) {
            string missionId = kvp.Key;

            MissionInfo mission = PlayerModel.CurrPlayer.Missions.getMissionById(missionId);
            MissionWithResult missionWithResult = mission as MissionWithResult;
            if (mission != null && AlertShouldBeShown(missionWithResult)) {
                showAlert = true;
                break;
            }
        }

        _redAlertParent.SetActive(showAlert);
    }


    private void AddButton(MissionWithResult mission) {
        Debug.Log("Adding join battle button for mission " + mission.id);
        WaitingMissionBattleView newItem = NGUITools.AddChild(_table.gameObject, _itemPrefab.gameObject).GetComponent<WaitingMissionBattleView>();
        // A mission counts as the player's own attack unless it is an incoming attack or a support
        // mission.
        bool myAttack =
            mission.accessory != MissionAccessory.INCOMING_ATTACK &&
            !(mission is SupportMissionInfo);

        // For incoming attacks the alien check reads the mission's own playerType; for every other
        // mission it reads the destination's.
        bool isAlien =
            ((mission.accessory == MissionAccessory.INCOMING_ATTACK && mission.playerType == PlayerType.ALIEN) ||
            (mission.accessory != MissionAccessory.INCOMING_ATTACK && mission.destination.playerType == PlayerType.ALIEN));

        // The enemy name follows the same split: the mission's original username for incoming
        // attacks, the destination's otherwise.
        string enemyUsername =
            mission.accessory == MissionAccessory.INCOMING_ATTACK
            ? mission.OriginalUsername
            : mission.destination.originalUserName;

        bool shownInQueue = GetShownInQueue(mission);

        newItem.Init(myAttack, isAlien, enemyUsername, shownInQueue, mission.id);

        _items.Add(mission.id, newItem);
        _table.repositionNow = true;

        Debug.Log("***************Playing add bubble");
        SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.incomingAtack);
    }

    /// <summary>
    /// True when a robbery or a support mission is waiting in the battle queue; any other mission
    /// type gives false.
    /// </summary>
    public static bool GetShownInQueue(MissionInfo mission)
    {
        RobberyMissionInfo robbery = mission as RobberyMissionInfo;
        SupportMissionInfo support = mission as SupportMissionInfo;         
        return 
            (robbery != null && robbery.status == RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE ||  
            support != null && support.status == SupportStatus.WAITING_IN_BATTLE_QUEUE); 
    }

    private bool MissionShouldBeShown(MissionInfo mission) {
        MissionWithResult missionWithResult = mission as MissionWithResult;

        // Missions without a result, assist missions, and missions whose nextUpdateDate is already
        // before the current server tick get no button.
        if (missionWithResult == null || missionWithResult is AssistMissionInfo || mission.nextUpdateDate < AppGlobalVariables.ServerTick) {
            return false;
        }

        RobberyMissionInfo robberyMission = missionWithResult as RobberyMissionInfo;
        if (robberyMission != null) {
            // A robbery qualifies only while it is waiting to join or queued. A union robbery also
            // needs the player's own assistance on it.
            if (robberyMission.status != RobberyMissionStatus.WAITING_TO_JOIN_BATTLE && robberyMission.status != RobberyMissionStatus.WAITING_IN_BATTLE_QUEUE) {
                return false;
            }

            if (robberyMission.accessory == MissionAccessory.UNION) {
                return  PlayerModel.CurrPlayer.Missions.MyAssistanceExists(robberyMission);
            }

            return true;
        }

        SupportMissionInfo supportMission = missionWithResult as SupportMissionInfo;
        if (supportMission != null) {
            // A support mission needs the union accessory, a joining or queued status, and must be
            // the first of the player's supports waiting to join battle on that asteroid.
            if (supportMission.accessory != MissionAccessory.UNION) {
                return false;
            }

            if (supportMission.status != SupportStatus.JOINING_TO_BATTLE && supportMission.status != SupportStatus.WAITING_IN_BATTLE_QUEUE) { 
                return false;
            }

            if (!PlayerModel.CurrPlayer.Missions.IsFirstPlayersSupportWaitingJoinBattleOnCertainAsteroid(supportMission))
            {
                return false;
            }
            
            return true; 
        }

        // Any other MissionWithResult subtype logs an error and gets no button.
        Debug.LogError("Error in MissionShouldBeShown");
        return false;
    }

    private bool AlertShouldBeShown (MissionWithResult missionWithJoinButton){
        // The red alert marks incoming attacks only.
        return missionWithJoinButton.accessory == MissionAccessory.INCOMING_ATTACK;
    }
}
