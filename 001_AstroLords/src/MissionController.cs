/*
 * Drives the missions screen for one shown player. It copies that player's missions into the
 * MissionModel, filters them by the model's flag set, tallies per-category counts into a
 * statistics object, sorts the filtered list and slices out the current page. Mission and buff
 * events are subscribed only when the shown player is the current player, so another player's list
 * is read once in mainRequest and then left as is. Static members add missions from server
 * notifications, keep a throttled queue of per-base storage syncs that advances whenever something
 * calls Update, and send battle-lobby requests. applyFilterMissions must run before
 * applyPageMissions, because paging reads filterMissions.
 */
using System.Collections.Generic;
using AstroLords;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;
using AstroLords.OortCloud;
using AstroLords.Services;
using AstroLords.Player;
using AstroLords.UI;
using AstroLords.UI.Missions;
using AstroLords.UI.Profile;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords;
using Astrolords.Datatypes;
using Battle;
using LitJson;
using UnityEngine;

[RequireComponent(typeof(MissionUIController))]
public class MissionController : BaseTypeSceneController<MissionModel, MissionView>
{
    /// <summary>
    /// An enqueued base waits until more than this many ServerTick units have passed before its
    /// storage sync is sent.
    /// </summary>
    private const long     SyncExplorersUpdateInterval = 3000L;

    /// <summary>
    /// The player whose missions are shown. It is taken from BaseView2.ShownPlayer and can differ
    /// from PlayerModel.CurrPlayer.
    /// </summary>
    private PlayerModel                _owner;

    protected override void Init()
    {
        // Every method below reads _owner, so it is set before anything else here runs.
        _owner = BaseView2.ShownPlayer;

        InitInternalController<MissionUIController>();

        base.Init();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }


    /// <summary>
    /// Does the same steps as onMissionsChange but without the current-player check, so a foreign
    /// player's list is still loaded once.
    /// </summary>
    public override void mainRequest()
    {
        _model.missions = _owner.Missions.getMissions;
        _view.NoAvailableMissionsBlock.SetActive(_model.missions.Count == 0);
        applyFilterMissions();
    }
    
    protected override void registerNotifications()
    {
        // No handlers are attached while another player is shown, so mission and buff changes do
        // not refresh that view.
        if (_owner != PlayerModel.CurrPlayer)
            return;

        _owner.Missions.OnMissionsChange += onMissionsChange;

        BuffsController.OnBuffsUpdated += OnBuffsUpdated;

        base.registerNotifications();
    }

    protected override void unRegisterNotifications()
    {
        // Mirrors the guard in registerNotifications, so each removal matches an earlier
        // subscription on the same _owner.
        if (_owner != PlayerModel.CurrPlayer)
            return;

        _owner.Missions.OnMissionsChange -= onMissionsChange;

        BuffsController.OnBuffsUpdated -= OnBuffsUpdated;

        base.unRegisterNotifications();
    }

    public void cancelMission(MissionInfo mission)
    {
        // Only the local player's missions can be cancelled from here. Calls for a shown foreign
        // player do nothing.
        if (_owner != PlayerModel.CurrPlayer)
            return;

        _owner.Missions.cancelMission(mission.id, null);
    }

    public void removeMission(MissionInfo mission)
    {
        RemoveMissions(mission.id);
    }

    /// <summary>
    /// Wraps a single id so that every removal goes through the list overload.
    /// </summary>
    public void RemoveMissions(string id)
    {
        List<string> list = new List<string>();
        list.Add(id);

        RemoveMissions(list);
    }

    /// <summary>
    /// Unlike cancelMission, this has no current-player check.
    /// </summary>
    public void RemoveMissions(List<string> list)
    {
        _owner.Missions.removeMission(list, null);
    }

    public void onViewOortSectorClick(ExplorationMissionInfo mission)
    {
        // A sector index of -1 means the destination is not on the radar, so an alert is shown
        // instead of a camera move.
        if (mission.destination.GetSectorIndex() == -1)
        {
            PopUpController.Instance.showAlertWithMessageKey("HEX_OUT_OF_RADAR");
            return;
        }

        PopUpController.Instance.closeAllPopups();
        PopUpController.Instance.closePopup();


        // Outside the Oort cloud scene, the selection runs as the scene-load callback, so it
        // happens after the scene has loaded.
        if (Scene.CurrentSceneName != "oortCloud")
        {
            Scene.LoadScene("oortCloud", false, false, () => OnViewOortSectorClickInOortCloud(mission));                  
        }
        else
        {
            OnViewOortSectorClickInOortCloud(mission);
        }
     
    }

    private void OnViewOortSectorClickInOortCloud(ExplorationMissionInfo mission)
    {
        // When the mission started from a base other than the shown one, that source base is
        // selected first. If it has no view, the method logs the problem and stops without
        // selecting the destination.
        if (mission.source.id != BaseView2.ShownBaseId)
        {
            OortEntityView sourceBaseView = OortView2.Instance.GetView(PlayerModel.CurrPlayerName, mission.source.id);
            if (sourceBaseView == null)
            {
                UnityEngine.Debug.Log("OnViewOortSectorClickInOortCloud cant find sourceBaseView");
                return;
            }

            OortView2.Instance.SetSelectedObject(sourceBaseView, OortCameraController.DistanceState.Inspection);
        }

        // The destination hex is looked up only after the radar refresh answers. It is read from
        // BaseView2.ShownBase's radar by the destination's sector index.
        OortController2.SendUpdateRadarContents(mission.source.id, () =>
        {
            RadarModel.Hex destinationHex = BaseView2.ShownBase.Starbase.RadarContents.GetHexByInd(mission.destination.GetSectorIndex());
            OortExploredEntity oortEntity = destinationHex.GetExploredItem();
            OortEntityView destinationView = OortView2.Instance.GetView(oortEntity);
            OortView2.Instance.SetSelectedObject(destinationView, OortCameraController.DistanceState.Inspection);
            
        });
    }

    /// <summary>
    /// Only espionage and attack missions carry a destination base. For any other mission type,
    /// destination stays null and the assertion reports it.
    /// </summary>
    public void inspectAlienBase(MissionInfo mission)
    {
        MissionDestinationBaseInfo destination = null;
        if (mission is EspionageMissionInfo)
        {
            destination = (mission as EspionageMissionInfo).destination;
        }
        if (mission is AttackMissionInfo)
        {
            destination = (mission as AttackMissionInfo).destination;
        }
        AppUtils.AssertOnNull(destination, "Not found destination for mission " + mission);
        EspionagePopUpBehaviour.WatchPlayerBase(destination.username, destination.destinationBase.id);
    }

    public void OnMissionClose()
    {    
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// The changed mission is ignored. The whole list is reloaded, and filtering, statistics and
    /// paging are redone.
    /// </summary>
    private void onMissionsChange(MissionInfo mission)
    {
        if (_owner != PlayerModel.CurrPlayer)
            return;

        _model.missions = _owner.Missions.getMissions;
        _view.NoAvailableMissionsBlock.SetActive(_model.missions.Count == 0);
        applyFilterMissions();
    }

    /// <summary>
    /// Buff changes can only move the mission limit, so only that field is recomputed before the
    /// statistics are reassigned to the model.
    /// </summary>
    private void OnBuffsUpdated()
    {
        MissionsStatistics statistics = _owner.Missions.getStatistics;
        statistics.missionLimit = CalcMissionsLimit(BaseView2.ShownPlayer.Id);
        model.statistics = statistics;
    }

    /// <summary>
    /// Builds a temporary BuffableInt from the configured base slot count, the "MISSION/SLOT_LIMIT"
    /// key and the player id. It reads the buffed Value and destroys the object before returning.
    /// </summary>
    public static int CalcMissionsLimit(long playerId)
    {   
        BuffableInt missionslimit = new BuffableInt(
                                           ConfigController.Instance.getConfig<MissionConfig>().missionSlotsLimit,
                                           "MISSION/SLOT_LIMIT",
                                           playerId,
                                           new PredicatesCollection());
        int limit = missionslimit.Value;
        missionslimit.Destroy();
        return limit;
    }

    public void applyFilterMissions()
    {
        MissionsStatistics statistics = _owner.Missions.getStatistics;
        FilterMissionFlags filterStatus = model.filterMissionFlag;
        List<MissionInfo> filterMissions = new List<MissionInfo>();
        // All counters are zeroed here and rebuilt from model.missions below.
        statistics.all = 0;
        statistics.filterCurrent = 0;
        statistics.filterFinished = 0;
        statistics.exploration = 0;
        statistics.espionage = 0;
        statistics.allies = 0;
        statistics.incomingAttacks = 0;
        statistics.myAttacks = 0;
        statistics.pirateRaid = 0;
        statistics.movements = 0;
        statistics.helps = 0;

        foreach (MissionInfo mission in model.missions)
        {
            // A mission is listed only when every bit of its filterType is in the filter. For
            // example, a mission typed Current|Espionage passes the filter
            // Current|Espionage|Exploration, but fails once Espionage is cleared. The All filter
            // lists everything.
            if ((mission.filterType & filterStatus) == mission.filterType ||
                filterStatus == FilterMissionFlags.All)
            {
                statistics.filterCurrent += MissionsModel.handleStatisticsValue(mission, FilterMissionFlags.Current);
                statistics.filterFinished += MissionsModel.handleStatisticsValue(mission, FilterMissionFlags.Finished);
                filterMissions.Add(mission);
            }
            // Category counts ignore the type flags and check only the Current/Finished bits that
            // the mission and the filter share. This keeps the counts for types that are filtered
            // out, so they can be shown on their tabs.
            if (((mission.filterType & FilterMissionFlags.Current) == FilterMissionFlags.Current && 
                 ((filterStatus & FilterMissionFlags.Current) == FilterMissionFlags.Current)) ||
                ((mission.filterType & FilterMissionFlags.Finished) == FilterMissionFlags.Finished && 
                 ((filterStatus & FilterMissionFlags.Finished) == FilterMissionFlags.Finished)) ||
                filterStatus == FilterMissionFlags.All)
            {
                statistics.all++;
                statistics.allies += MissionsModel.handleStatisticsValue(mission, FilterMissionFlags.Allies);
                statistics.exploration += MissionsModel.handleStatisticsValue(mission, FilterMissionFlags.Exploration);
                statistics.incomingAttacks += MissionsModel.handleStatisticsValue(mission, FilterMissionFlags.IncomingAttacks);
                // Combined flag sets fold several mission kinds into one counter. For example,
                // captures of empty asteroids count toward myAttacks.
                statistics.myAttacks += MissionsModel.handleStatisticsValues(mission, FilterMissionFlags.MyAttacks | FilterMissionFlags.CaptureEmptyAsteroid);
                statistics.espionage += MissionsModel.handleStatisticsValue(mission, FilterMissionFlags.Espionage);
                statistics.pirateRaid += MissionsModel.handleStatisticsValue(mission, FilterMissionFlags.PirateRaid);
                statistics.movements += MissionsModel.handleStatisticsValues(mission, FilterMissionFlags.CyborgTransportation | FilterMissionFlags.SpyEvacuation | FilterMissionFlags.LordTransportation);
                statistics.helps += MissionsModel.handleStatisticsValues(mission, FilterMissionFlags.Helps | FilterMissionFlags.CounterEspionageOnAlly);
            }

            
        }
        // Uses BaseView2.ShownPlayer rather than _owner for the limit.
        statistics.missionLimit = CalcMissionsLimit(BaseView2.ShownPlayer.Id);
        model.filterMissions = filterMissions;
        model.statistics = statistics;
        // Re-running the page setter after filterMissions is set recomputes maxPages and clamps
        // the page. For example, with 23 missions at 10 per page, page 5 becomes 3.
        model.page = model.page;
        // The getter raises a stored 0 to 1, so with an empty filtered list this line stores 1.
        model.maxPages = model.maxPages;
        applyPageMissions();
    }

    /// <summary>
    /// Sorts filterMissions in place, then copies the indices from (page-1)*n up to but not
    /// including page*n. For example, page 2 with n=10 and 13 missions takes indices 10 to 12.
    /// </summary>
    public void applyPageMissions()
    {
        SortMissions(_view.sortBehaviour.SortType, _view.sortBehaviour.Forward);
        int countRows = ConfigController.Instance.getConfig<MissionConfig>().maxItemsInPage;
        List<MissionInfo> pageMissions = new List<MissionInfo>();
        for (int i = (model.page - 1) * countRows; i < model.page * countRows; ++i)
        {
            // Indices that fall past the end of the list, or below zero when page is 0, are
            // skipped instead of throwing.
            if (i >= model.filterMissions.Count || i < 0)
                continue;
            pageMissions.Add((model.filterMissions[i]));
        }
        model.pageMissions = pageMissions;
    }

    /// <summary>
    /// List.Sort is not stable, so missions that compare equal may change order between refreshes.
    /// </summary>
    private void SortMissions(MissionSortType sortType, bool forward)
    {
        MissionComparer comparer = new MissionComparer(sortType, forward);
        model.filterMissions.Sort(comparer);
    }

    public static void OnAutoEspionagePerformedNotification(CommandData data)
    {
        OnMissionsAddedNotification(data);
    }

    public static void OnAutoExplorationPerformedNotification(CommandData data)
    {
        OnMissionsAddedNotification(data);
    }

    /// <summary>
    /// Static handler that always writes to PlayerModel.CurrPlayer. If the response carries an
    /// error, it stops before adding anything.
    /// </summary>
    private static void OnMissionsAddedNotification(CommandData data)
    {
        if (NetworkCommandsProcessor.ShowErrorIfExists(data))
        {
            return;
        }

        var missions = data.GetArray("missions");
        foreach (CommandData missionData in missions)
        {
            PlayerModel.CurrPlayer.Missions.addMission(missionData, true);
        }

        // Statistics are recalculated and listeners notified once per batch, and only when at
        // least one mission was added.
        if (missions.Count > 0)
        {
            PlayerModel.CurrPlayer.Missions.calculateStatisticsAndFindNextLoadMission();
            PlayerModel.CurrPlayer.Missions.fireNotification(null);
        }
    }

    /// <summary>
    /// Maps a base id to the ServerTick at which its sync was first queued.
    /// </summary>
    private static Dictionary<long, long> _enqueuedSyncPilotTimesByBaseIds = new Dictionary<long, long>();

    public static void Update()
    {
        UpdateSyncExplorers();
    }

    public static void EnqueueSyncExplorers(long baseId)
    {
        // Re-queuing a base that is already waiting does not restart its timer.
        if (!_enqueuedSyncPilotTimesByBaseIds.ContainsKey(baseId))
        {
            _enqueuedSyncPilotTimesByBaseIds.Add(baseId, AppGlobalVariables.ServerTick);
        }
    }
    
    /// <summary>
    /// Sends at most one sync per call. If several bases are overdue, the last one met in the
    /// dictionary wins, and the others wait for later calls. For example, a base queued at tick
    /// 10000 is sent on the first call after ServerTick passes 13000.
    /// </summary>
    private static void UpdateSyncExplorers()
    {
        long baseId = -1;

        foreach (var baseOnFireEntry in _enqueuedSyncPilotTimesByBaseIds)
        {
            if (baseOnFireEntry.Value < AppGlobalVariables.ServerTick - SyncExplorersUpdateInterval)
            {
                baseId = baseOnFireEntry.Key;
            }
        }

        if (baseId == -1) return;

        // The removal happens after the loop, because changing a Dictionary while enumerating it
        // throws.
        _enqueuedSyncPilotTimesByBaseIds.Remove(baseId);
        SyncCommand.SendUpdateBaseStorage(baseId, null);
    }


    /// <summary>
    /// On failure, the callback gets false and two null lists. On success, it gets the attackers
    /// and defenders built from the response.
    /// </summary>
    public static void SendGetCaptainsInMissionBattleLobby(string id, System.Action<bool, List<LordInfo>, List<LordInfo>> onResponse)
    {
        var request = new CommandData(ServerCommand.MissionGetLordsInvolvedToBattle);
        request.SetString("missionId", id);
        NetworkCommandsProcessor.SendToServer(request, (responseData, requestData) =>
        {
            bool success = NetworkCommandsProcessor.GetSuccess(responseData);
            if (!success)
            {
                if (onResponse != null)
                {
                    onResponse(false, null, null);
                }
                return;
            }

            List<LordInfo> actualAttackers = new List<LordInfo>();
            List<LordInfo> actualDefenders = new List<LordInfo>();

            CommandData data = responseData.GetCommandData("data");
            
            var arrayAttack = data.GetArray("attackers");
            foreach (CommandData userGeneralData in arrayAttack)
            {
                LordInfo lord = new LordInfo(userGeneralData);
                // The player's own lords are replaced by CurrPlayer's instances. Other lords use
                // only their captain-calculated buffs.
                if (lord.IsOwn)
                {
                    lord = PlayerModel.CurrPlayer.GetGeneralById(lord.Id, false);
                }
                else 
                {
                    lord.SetUseOnlyCaptainCalculatedBuffs();
                }
                actualAttackers.Add(lord);
            }

            var arrayDefend = data.GetArray("defenders");
            foreach (CommandData userGeneralData in arrayDefend)
            {
                LordInfo lord = new LordInfo(userGeneralData);
                if (lord.IsOwn)
                {
                    lord = PlayerModel.CurrPlayer.GetGeneralById(lord.Id, false);
                }
                else
                {
                    lord.SetUseOnlyCaptainCalculatedBuffs();
                }
                actualDefenders.Add(lord);
            }

            if (onResponse != null)
            {
                onResponse(true, actualAttackers, actualDefenders);
            }

        });
    }

    public static void SendJoinMissionBattle(long captainId, string missionId, System.Action<bool> onResponse)
    {
        // Read before leaving any battle, so the alert below can tell whether a battle was left.
        bool wasInBattle = BattleClient.BattleEntered;
        ExitBattleAndExecute(() =>
        {
            // A captainId of -1 means joining without a lord. In that case the selection is
            // recorded as false and no lordId is sent.
            PlayerModel.CurrPlayer.Missions.AddMissionJoinBattleSelection(missionId, captainId != -1);

            var request = new CommandData(ServerCommand.MissionJoinBattle);
            if (captainId != -1)
            {
                request.SetLong("lordId", captainId);
            }

            request.SetString("missionId", missionId);
            NetworkCommandsProcessor.SendToServer(request, (responseData, requestData) =>
            {
                if (onResponse != null)
                {
                    onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                }

            });

            // This alert is raised right after the request is sent, without waiting for the
            // server's reply.
            if (wasInBattle)
            {
                AdvisorNotificationController.Instance.OnAlertShown("EXIT_BATTLE_TOENTER_OTHER_BATTLE");
            }
        });
    }

    /// <summary>
    /// Runs the action at once when no battle is entered. Otherwise it hands the action to
    /// BattleClient.ActivateAndLeave as the callback to run after leaving.
    /// </summary>
    private static void ExitBattleAndExecute(System.Action onBattleLeft)
    {
        if (!BattleClient.BattleEntered)
        {
            if (onBattleLeft != null)
            {
                onBattleLeft();
            }
            return;
        }

        BattleClient.ActivateAndLeave(onBattleLeft);
    }

}
