/*
 * Keeps a client-side cache of one player's missions, keyed by server mission id, and exposes
 * queries, counters and typed events over it. Mission creation and action requests go to the
 * server; a successful reply leads to loadMission, whose result addMission merges into the cache.
 * After each merge the statistics and the next mission due for a refresh are recomputed, and
 * listeners are notified. A once-a-second timer reloads that due mission when the server tick
 * reaches its nextUpdateDate, and _isLoadingMissions keeps it from issuing overlapping loads. Only
 * the model for the current player subscribes to server pushes, the timer, profile renames and the
 * sound controller, and Destroy undoes those subscriptions.
 */
namespace AstroLords.Services
{
    using AstroLords.Commands;
    using AstroLords.Commands.Mission;
    using AstroLords.Configs;
    using AstroLords.Domain;
    using AstroLords.Domain.Diplomacy;
    using AstroLords.Domain.Missions;
    using AstroLords.Notifications;
    using AstroLords.Observers;
    using AstroLords.Player;
    using Assets.Scripts.AstroLords.Config;
    using Assets.Scripts.AstroLords.Net;
    using Assets.Scripts.Utilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Serves as the incoming-attack sound source: registerNotifications hands this instance to
    /// SoundController, but only for the current player's model.
    /// </summary>
    public class MissionsModel : Observable, IIncomingAtackSoundSource
    {
        /// <summary>
        /// Raised from onIncomingMission when the pushed message is a CreatedIncomingAttackInfo,
        /// before that mission is reloaded.
        /// </summary>
        public event Action OnNewIncomingAtackReceived;

        /// <summary>
        /// Invoked by fireNotification with the changed mission, or with null after a full reload
        /// or a cache removal. NotifyObservers runs only when this delegate has at least one
        /// subscriber.
        /// </summary>
        public Action<MissionInfo> OnMissionsChange;
        /// <summary>
        /// The OnCreate* delegates fire from fireOutcomingMission when a reloaded mission is in
        /// progress and moving to its destination. Each fires only when the mission's exact runtime
        /// type equals its type argument.
        /// </summary>
        public Action<PirateMissionInfo> OnCreatePirateRaid;
        public Action<EspionageMissionInfo> OnCreateEspionage;
        public Action<RobberyMissionInfo> OnCreateRobbery;
        public Action<EvacuationSpiesMissionInfo> OnCreateEvacuation;
        public Action<ExplorationMissionInfo> OnCreateExploration;
        public Action<CounterEspionageOnAllyMissionInfo> OnCreateCounterEspionageUnion;

        /// <summary>
        /// The *Arrived delegates fire from fireCompletedMission for finished missions whose result
        /// is not CANCELED. Dispatch uses the same exact-type rule as the OnCreate* delegates.
        /// </summary>
        public Action<PirateMissionInfo> OnPirateRaidArrived;
        public Action<EspionageMissionInfo> OnEspionageArrived;
        public Action<ExplorationMissionInfo> OnExplorationArrived;
        public Action<CaptureEmptyAsteroidInfo> OnCaptureEmptyAsteroidArrived;
        public Action<CounterEspionageOnAllyMissionInfo> OnCounterEspionageUnionArrived;
        public Action<RobberyMissionInfo> OnRobberyArrived;
        public Action<EvacuationSpiesMissionInfo> OnEvacuationArrived;

        /// <summary>
        /// Raised for server-pushed result notifications; the robbery variant also causes the
        /// mission to be dropped from the cache and then reloaded.
        /// </summary>
        public Action<IncomingEspionageResultInfo> OnIncomingEspionageMissionResult;
        public Action<IncomingRobberyResultInfo> OnIncomingRobberyMissionResult;

        #region Fields

        /// <summary>
        /// Every known mission, keyed by id. It is set to null by Destroy, and onMissionGetAll then
        /// returns without doing anything.
        /// </summary>
        private Dictionary<string, MissionInfo> _missionsMap;
        
        /// <summary>
        /// The in-progress mission with the smallest usable nextUpdateDate, chosen by
        /// calculateStatisticsAndFindNextLoadMission. The timer method update polls only this
        /// mission.
        /// </summary>
        private MissionInfo _mission;

        /// <summary>
        /// Replaced by a new object on every recalculation, so a reference taken earlier from
        /// getStatistics keeps the old counts.
        /// </summary>
        private MissionsStatistics _statistics;

        /// <summary>
        /// Set by loadMission and loadMissions, and cleared by onMissionGetAll, onMissionGet and
        /// onMissionGetFault. While it is set, update does nothing and loadMissions refuses to send
        /// another request.
        /// </summary>
        private bool _isLoadingMissions;

        /// <summary>
        /// False until the first onMissionGetAll completes. Because of that, the first full load
        /// always applies lords directly instead of waiting for a generals sync.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// The join-battle selection lists accept duplicate ids, and nothing in this class removes
        /// entries from them.
        /// </summary>
        private List<string> _missionsWithJoinBattleSelectionManual = new List<string>();

        private List<string> _missionsWithJoinBattleSelectionAuto = new List<string>();

        /// <summary>
        /// Static and shared by every instance; StaticInit fills it once. Both CAPTURE and ROBBERY
        /// map to RobberyMissionInfo.
        /// </summary>
        private static Dictionary<MissionType, Type> _missionTypesMap;

        /// <summary>
        /// A subset index of _missionsMap holding the same objects: only RobberyMissionInfo
        /// missions whose accessory is INCOMING_ATTACK. Every removal path here removes ids from
        /// both maps together.
        /// </summary>
        private Dictionary<string, MissionInfo> _incomingAttacksMap = new Dictionary<string, MissionInfo>();

        #endregion Fields

        #region Others

        /// <summary>
        /// The player whose missions this model holds. It is compared against the current player's
        /// name and replaced when that player renames their own profile.
        /// </summary>
        private string _playerName;
        
        #endregion

        #region CreateOrDestroy

        /// <summary>
        /// Builds an empty cache and immediately runs the full-list parser on the given snapshot.
        /// When data is null the parser still runs: nothing is merged, but the model is marked
        /// initialized and listeners are notified.
        /// </summary>
        public MissionsModel(Astrolords.Datatypes.CommandData data, string playerName)
        {
            _playerName = playerName;
            // Must come after _playerName is assigned, because the IsCurrPlayer check inside
            // depends on it.
            registerNotifications();
            _mission = null;
            // Fills the shared type map before any parsing needs it.
            StaticInit();
            
            _missionsMap = new Dictionary<string, MissionInfo>();
            _initialized = false;
            _statistics = new MissionsStatistics();
            if (data != null) 
				onMissionGetAll(data, null);
			else
				onMissionGetAll(null, null);
        }

        /// <summary>
        /// Records the id in the manual or the auto list, depending on the flag. The same id can be
        /// added more than once.
        /// </summary>
        public void AddMissionJoinBattleSelection(string missionId, bool manual)
        {
            if(manual)
                _missionsWithJoinBattleSelectionManual.Add(missionId);
            else
                _missionsWithJoinBattleSelectionAuto.Add(missionId);
        }

        /// <summary>
        /// True when the id appears in either list.
        /// </summary>
        public bool MissionJoinBattleSelectionExists(string missionId)
        {
            return _missionsWithJoinBattleSelectionManual.Contains(missionId) || _missionsWithJoinBattleSelectionAuto.Contains(missionId);
        }

        public bool MissionJoinBattleManualSelectionExists(string missionId)
        {
            return _missionsWithJoinBattleSelectionManual.Contains(missionId) ;
        }

        /// <summary>
        /// Returns 1 when any bit of flag is set in the mission's filterType, otherwise 0. For
        /// example, flag Espionage against filterType Espionage|Current gives 1.
        /// </summary>
        public static int handleStatisticsValue(MissionInfo mission, FilterMissionFlags flag)
        {
            return ((mission.filterType & flag) != 0) ? 1 : 0;
        }

        /// <summary>
        /// ANDs across the arguments, while a single argument built with | matches on any of its
        /// bits. For example, (Current, MyAttacks|CaptureEmptyAsteroid) needs the Current bit and
        /// at least one of the other two. Called with no flags, it returns 1.
        /// </summary>
        public static int handleStatisticsValues(MissionInfo mission, params FilterMissionFlags[] flags)
        {
            foreach (FilterMissionFlags flag in flags)
            {
                if(handleStatisticsValue(mission, flag) == 0)
                    return 0;
            }

            return 1;
        }

        /// <summary>
        /// Evaluated on every call, so the result follows the current player's name at that moment.
        /// </summary>
        private bool IsCurrPlayer
        {
            get{
                return _playerName == PlayerModel.CurrPlayer.Name;
            }
        }
        
        /// <summary>
        /// Idempotent: once the map exists, later constructions return immediately.
        /// </summary>
        private static void StaticInit()
        {
            if(_missionTypesMap != null)
                return;

            _missionTypesMap = new Dictionary<MissionType, Type>();
            _missionTypesMap.Add(MissionType.ESPIONAGE, typeof(EspionageMissionInfo));
            _missionTypesMap.Add(MissionType.PIRATE_RAID, typeof(PirateMissionInfo));
            _missionTypesMap.Add(MissionType.ROBBERY, typeof(RobberyMissionInfo));
            _missionTypesMap.Add(MissionType.EXPLORATION, typeof(ExplorationMissionInfo));
            _missionTypesMap.Add(MissionType.CYBORGS_TRANSPORTATION, typeof(CyborgsTransportationInfo));
            _missionTypesMap.Add(MissionType.LORDS_RELOCATION, typeof(LordTransportationMissionInfo));
            _missionTypesMap.Add(MissionType.SPIES_EVACUATION, typeof(EvacuationSpiesMissionInfo));
            _missionTypesMap.Add(MissionType.ATTACK_ASSISTANCE, typeof(AssistMissionInfo));
            _missionTypesMap.Add(MissionType.SUPPORT, typeof(SupportMissionInfo));
            _missionTypesMap.Add(MissionType.CAPTURE, typeof(RobberyMissionInfo));
            _missionTypesMap.Add(MissionType.ESCAPE, typeof(EscapeMissionInfo));
            _missionTypesMap.Add(MissionType.CAPTURE_EMPTY_ASTEROID, typeof(CaptureEmptyAsteroidInfo));
            _missionTypesMap.Add(MissionType.COUNTER_ESPIONAGE_ON_ALLY, typeof(CounterEspionageOnAllyMissionInfo));
        }

        /// <summary>
        /// Clears the caches before unsubscribing. Of the readers shown, only getMissions,
        /// isSectorUnderExploration and onMissionGetAll check for the null map.
        /// </summary>
        public void Destroy()
        {
            _missionsMap = null;
            _incomingAttacksMap = null;
            _mission = null;
            unregisterNotifications();
        }
        #endregion

        #region Notifications

        /// <summary>
        /// Only the current player's model subscribes. Models built for other players get no
        /// pushes, no timer ticks and no rename events.
        /// </summary>
        private void registerNotifications()
        {
            if(!IsCurrPlayer)
                return;

            // All three handlers feed the one onIncomingMission method, which branches on the
            // runtime type of the message.
            CommandProcessor.Instance.RegisterHandler(Astrolords.Datatypes.ServerCommand.MissionNotificationExternalChange,
                    new CommandHandler<CreatedIncomingAttackInfo>(onIncomingMission));
            CommandProcessor.Instance.RegisterHandler(Astrolords.Datatypes.ServerCommand.MissionNotificationIncomingEspionageResults,
                   new CommandHandler<IncomingEspionageResultInfo>(onIncomingMission));
            CommandProcessor.Instance.RegisterHandler(Astrolords.Datatypes.ServerCommand.MissionNotificationIncomingRobberyResults,
                   new CommandHandler<IncomingRobberyResultInfo>(onIncomingMission));
            SingleTimer.Instance.OnceASecond += update;

            ProfileService.OnProfileChangeName += OnProfileChangeName;

            SoundController.Instance.SetIncomingAtackSoundSource(this);
        }

        /// <summary>
        /// Mirrors registerNotifications and uses the same IsCurrPlayer gate.
        /// </summary>
        private void unregisterNotifications()
        {
            if(!IsCurrPlayer)
                   return;

            CommandProcessor.Instance.UnregisterHandler(Astrolords.Datatypes.ServerCommand.MissionNotificationExternalChange);
            CommandProcessor.Instance.UnregisterHandler(Astrolords.Datatypes.ServerCommand.MissionNotificationIncomingEspionageResults);
            CommandProcessor.Instance.UnregisterHandler(Astrolords.Datatypes.ServerCommand.MissionNotificationIncomingRobberyResults);
            ProfileService.OnProfileChangeName -= OnProfileChangeName;
            
            SingleTimer.Instance.OnceASecond -= update;
            SoundController.Instance.RemoveIncomingAtackSoundSource(this);
        }

        #endregion
        
        #region Getters

        #region Missions

        /// <summary>
        /// Returns an empty list when the map has been cleared by Destroy.
        /// </summary>
        public List<MissionInfo> getMissions
        {
            get
            {
                if(_missionsMap == null)
                    return new List<MissionInfo>();

                return _missionsMap.convertToList();
            }
        }

        /// <summary>
        /// Filters by mission type and the isInProgress flag together.
        /// </summary>
        public List<MissionInfo> GetInProgressMissionsByType(MissionType type)
        {
            List<MissionInfo> missions = new List<MissionInfo>();
            foreach (var keyVal in _missionsMap)
            {
                if (keyVal.Value.type == type && keyVal.Value.isInProgress)
                    missions.Add(keyVal.Value);
            }

            return missions;
        }

        /// <summary>
        /// Collects in-progress espionage missions aimed at users who have already been targets of
        /// a completed pirate raid, whether it succeeded or faulted.
        /// </summary>
        public List<MissionInfo> GetAddSpiesToPirateRaidsMissions
        {
            get
            {
                var pirateRays = GetPirateRaidsUsers;
                List<MissionInfo> missions = new List<MissionInfo>();
                foreach (var missionInfo in _missionsMap.Values)
                {
                    MissionWithDestination mission = missionInfo as MissionWithDestination;
                    if (mission != null && mission.type == MissionType.ESPIONAGE && pirateRays.Contains(mission.destination.username) && mission.isInProgress)
                        missions.Add(mission);
                }

                return missions;
            }
        }
        /// <summary>
        /// Lists the target usernames of pirate raids that ended in RESULT_FAULT or RESULT_SUCCESS.
        /// A user hit by several raids appears once per raid.
        /// </summary>
        public List<string> GetPirateRaidsUsers
        {
            get
            {
                List<string> users = new List<string>();
                foreach (var keyVal in _missionsMap)
                {
                    if (keyVal.Value.type == MissionType.PIRATE_RAID)
                    {
                        if (keyVal.Value.resultStatus == MissionResultStatus.RESULT_FAULT || keyVal.Value.resultStatus == MissionResultStatus.RESULT_SUCCESS)
                            users.Add((keyVal.Value as MissionWithDestination).destination.username);
                    }
                }

                return users;
            }
        }

        public MissionsStatistics getStatistics 
        { 
            get { return _statistics; } 
        }

        /// <summary>
        /// This is the mission next due for a timer refresh, chosen by nextUpdateDate rather than
        /// by arrival time.
        /// </summary>
        public MissionInfo getNearestMission
        {
            get
            { return _mission; }
        }
        
        public List<MissionInfo> incomingAttacks
        {
            get { return _incomingAttacksMap.convertToList(); }
        }

        /// <summary>
        /// Picks the earliest-arriving incoming robbery sent by username. Because the comparison is
        /// &lt;=, ties go to the one enumerated later: with two arrivals at 100, the second one
        /// wins.
        /// </summary>
        public MissionInfo getNearestIncomingAttackFromUser(string username)
        {
            MissionInfo result = null;
            foreach(var mission in _incomingAttacksMap.Values)
            {
                if((mission is RobberyMissionInfo) == false)
                    continue;
                if(mission.accessory != MissionAccessory.INCOMING_ATTACK)
                    continue;

                if(!mission.userName.Equals(username))
                    continue;

                if(result == null)
                    result = mission;
                else if(mission.arrivalDate <= result.arrivalDate)
                    result = mission;
            }

            return result;
        }

       /// <summary>
       /// Same selection as above, but keyed on the attacked base id instead of the sender.
       /// </summary>
       public MissionInfo getNearestIncomingAttackOnBase(int baseId)
        {
            MissionInfo result = null;
            foreach (var mission in _incomingAttacksMap.Values)
            {
                if ((mission is RobberyMissionInfo) == false)
                    continue;
                if (mission.accessory != MissionAccessory.INCOMING_ATTACK)
                    continue;
                RobberyMissionInfo robMission = mission as RobberyMissionInfo;
                if (robMission.destination.destinationBase.id != baseId)
                    continue;
             
                if (result == null)
                    result = mission;
                else if (mission.arrivalDate <= result.arrivalDate)
                    result = mission;
            }

            return result;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public MissionInfo getMissionById(string missionId)
        {
            if (_missionsMap.ContainsKey(missionId))
                return _missionsMap[missionId];

            return null;
        }

        /// <summary>
        /// Returns the first unfinished exploration whose destination id matches, in dictionary
        /// enumeration order, or null when none matches.
        /// </summary>
        public ExplorationMissionInfo GetActiveExplorationByTargetHex(long hexId)
        {
            foreach (var mission in _missionsMap.Values)
            {
                var explo = mission as ExplorationMissionInfo;
                if (explo == null)
                    continue;

                if(explo.IsFinished)
                    continue;

                if (explo.destination.id == hexId)
                    return explo;
            }

            return null;
        }

        /// <summary>
        /// Indexes the map directly and casts, so an unknown id throws KeyNotFoundException and a
        /// type mismatch throws InvalidCastException.
        /// </summary>
        public T getMissionById<T>(string missionId) where T : MissionInfo
        {
            return (T)_missionsMap[missionId];
        }

        /// <summary>
        /// True only for an in-progress exploration of this sector whose status is still
        /// MOVING_TO_DESTINATION.
        /// </summary>
        public bool isSectorUnderExploration(long sectorId)
        {
            if (_missionsMap == null)
                return false;

            foreach (var missionInfo in _missionsMap.Values)
            {
                if (!missionInfo.isInProgress)
                    continue;

                if (!(missionInfo is ExplorationMissionInfo))
                    continue;

                if ((missionInfo as ExplorationMissionInfo).destination.id == sectorId)
                    if((missionInfo as ExplorationMissionInfo).status == ExplorationMissionStatus.MOVING_TO_DESTINATION)
                        return true;
            }
            return false;
        }

        public void parseAlienMissions(Astrolords.Datatypes.CommandData data, string interactingUserName)
        {
            UnityEngine.Debug.LogError("should not be used");
        }

        #endregion

        /// <summary>
        /// Returns the first UNION support mission owned by ownerName that is already on the target
        /// base; it returns the mission itself, not its id.
        /// </summary>
        public SupportMissionInfo getSupportMissionIdByOwnerName(string ownerName)
        {
            foreach (var mission in _missionsMap.Values)
            {
                if (mission.type == MissionType.SUPPORT)
                {
                    SupportMissionInfo supportMission = mission as SupportMissionInfo;
                    if (supportMission.userName.Equals(ownerName) && 
                        supportMission.accessory == MissionAccessory.UNION && 
                        supportMission.isOnTargetBase)
                        return supportMission;
                }
            }

            return null;
        }

        #endregion
        
        #region Updates

        /// <summary>
        /// Driven by SingleTimer each second. It reloads the due mission once the server tick
        /// reaches its nextUpdateDate. loadMission sets the loading flag, so no repeat request goes
        /// out until the reply clears it.
        /// </summary>
        private void update()
        {
            if (_isLoadingMissions)
                return;

            if (_mission == null)
                return;

            // For example, with nextUpdateDate 5000 the method returns at tick 4999 and reloads at
            // tick 5000.
            if (AppGlobalVariables.ServerTick < _mission.nextUpdateDate)
                return;

            loadMission(_mission.id, _mission.accessory); 
        }

		#endregion
        
        #region Missions Actions

        /// <summary>
        /// The spy count is passed through SpoilingController.PreSpoil before sending. On success
        /// the new mission is reloaded, and the inner callback receives the cached object. The
        /// token is returned so callers can attach more responders.
        /// </summary>
        public AsyncToken createEspionage(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination, Action<MissionInfo> onResponse)
        {
            spies = SpoilingController.PreSpoil(spies, EntityType.Spy, baseId);
            AsyncToken token = Command.ExecuteWithUIResponder(new MissionCreateEspionage(baseId, spies, accelerated, destination), 
                exception => onFault(exception, onResponse));
            token.AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, mission =>
                    {
                        if (onResponse != null)
                            onResponse(mission);

                        // The acceleration price is deducted locally only once the server has
                        // accepted the mission and the reload returned it; a failed reload passes
                        // null and charges nothing.
                        if (mission != null && accelerated)
                        {
                            int price = ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[MissionType.ESPIONAGE];
                            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, price);
                        }
                    }),
                    exception => onFault(exception, onResponse)
                    );
            return token;
        }

        /// <summary>
        /// Once the reloaded mission comes back, this charges the configured tritium fee for
        /// sending outside radar range, plus the deuterium acceleration price when accelerated is
        /// set.
        /// </summary>
        public void createEspionageOutOfRadarRange(long baseId, int spies, bool accelerated, MissionDestinationBaseInfo destination, Action<MissionInfo> onResponse)
        {
               Command.ExecuteWithUIResponder(new MissionCreateEspionageOutOfRadarRange(baseId, spies, accelerated, destination),
                exception => onFault(exception, onResponse))
                .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, mission =>
                    {
                        if (onResponse != null)
                            onResponse(mission);

                        if (mission != null)
                        {
                            int price = ConfigController.Instance.getConfig<MissionConfig>().espionageMissionSendOutRadarRangePrice.Tritium;
                            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Tritium, price);

                            if (accelerated)
                            {
                                int accPrice = ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[MissionType.ESPIONAGE];
                                PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, accPrice);
                            }
                        }
                    }),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// Same flow as createEspionage: PreSpoil the spies, create, reload, then charge deuterium
        /// only for accelerated raids that were created.
        /// </summary>
        public void createPirateRaid(long baseId, int spies, bool accelerated, Action<MissionInfo> onResponse)
        {
            spies = SpoilingController.PreSpoil(spies, EntityType.Spy, baseId);
            Command.ExecuteWithUIResponder(new MissionCreatePirateRaid(baseId, spies, accelerated, Astrolords.Datatypes.ServerCommand.MissionCreatePirateRaid),
                exception => onFault(exception, onResponse))
                .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, mission =>
                    {
                        if (onResponse != null)
                            onResponse(mission);

                        if (mission != null && accelerated)
                        {
                            int price = ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[MissionType.PIRATE_RAID];
                            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, price);
                        }
                    }),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// The exception is not inspected; callers only receive null.
        /// </summary>
        private void onFault(ServiceException exception, Action<MissionInfo> onResponse)
        {
            if (onResponse != null)
                onResponse(null);
        }

        /// <summary>
        /// Passes onResponse straight through, so no resources are deducted locally.
        /// </summary>
        public void createFakePirateRaid(long baseId, int spies, bool accelerated, string userName, Action<MissionInfo> onResponse)
        {
            Command.ExecuteWithUIResponder(new MissionCreatePirateRaidFake(baseId, spies, accelerated, userName, Astrolords.Datatypes.ServerCommand.MissionCreatePirateRaidFake),
                 exception => onFault(exception, onResponse))
                 .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// The robbery response type is handed to onMissionCreateResponse, so it must be a
        /// MissionCreateResponse.
        /// </summary>
        public void createRobbery(long baseId, int retreatPercentage, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, int summConsumption, bool visibleForAllies, Action<MissionInfo> onResponse)
        {
            Command.ExecuteWithUIResponder(new MissionCreateRobberyCommand(baseId, retreatPercentage, accelerated, destianation, lordIds, summConsumption, visibleForAllies),
                exception => onFault(exception, onResponse))
                .AddResponder<MissionCreateRobberyResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// Mirrors createRobbery apart from the command and response types.
        /// </summary>
        public void createCapture(long baseId, int retreatPercentage, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, int summConsumption, bool visibleForAllies, Action<MissionInfo> onResponse)
        {
            Command.ExecuteWithUIResponder(new MissionCreateCaptureCommand(baseId, retreatPercentage, accelerated, destianation, lordIds, summConsumption, visibleForAllies),
                exception => onFault(exception, onResponse))
                .AddResponder<MissionCreateCaptureResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// Targets an asteroid by string id and takes no retreat percentage.
        /// </summary>
        public void createCaptureEmptyAsteroid(long baseId, bool accelerated, string asteroidId, IEnumerable<long> lordIds, int summConsumption, Action<MissionInfo> onResponse)
        {
            Command.ExecuteWithUIResponder(new MissionCreateCaptureEmptyAsteroidCommand(baseId, accelerated, asteroidId, lordIds, summConsumption),
                exception => onFault(exception, onResponse))
                .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// assistanceMissionId names the mission being assisted, which AssistMissionInfo later
        /// exposes as assistMissionId.
        /// </summary>
        public void createAssistance(long baseId, string assistanceMissionId, IEnumerable<long> lordIds, int retreatPercentage, int summConsumption, Action<MissionInfo> onResponse)
        {
            Command.ExecuteWithUIResponder(new MissionCreateAssistanceMissionCommand(baseId, assistanceMissionId, lordIds, retreatPercentage, summConsumption),
                exception => onFault(exception, onResponse))
                .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// The command constructor takes lordIds before accelerated, unlike the parameter order of
        /// this method.
        /// </summary>
        public void createLordsRelocation(long baseId, long destinationBaseId, bool accelerated, IEnumerable<long> lordIds, int summConsumption, Action<MissionInfo> onResponse)
        {
            Command.ExecuteWithUIResponder(new MissionCreateLordsRelocation(baseId, destinationBaseId, lordIds, accelerated, summConsumption),
                exception => onFault(exception, onResponse))
                .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// assistencetime is forwarded unchanged to MissionCreateHelpCommand.
        /// </summary>
        public void createHelpMission(long baseId, int retreatPercentage, bool accelerated, MissionDestinationBaseInfo destianation, IEnumerable<long> lordIds, long assistencetime, int summConsumption, Action<MissionInfo> onResponse)
        {
            Command.ExecuteWithUIResponder(new MissionCreateHelpCommand(baseId, retreatPercentage, accelerated, destianation, lordIds, assistencetime, summConsumption),
                exception => onFault(exception, onResponse))
                .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// Pilots go through PreSpoil. onMissionCreateResponse skips the advisor departure notice
        /// for this command only.
        /// </summary>
        public void createExploration(long baseId, int pilots, bool accelerated, long sectorId,Action<MissionInfo> onResponse)
        {
            pilots = SpoilingController.PreSpoil(pilots, EntityType.Pilot, baseId);
            Command.ExecuteWithUIResponder(new MissionCreateExploration(baseId, pilots, accelerated, sectorId),
                 exception => onFault(exception, onResponse))
                 .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, mission =>
                    {
                        if (onResponse != null)
                            onResponse(mission);

                        if (mission != null && accelerated)
                        {
                            int price = ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[MissionType.EXPLORATION];
                            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, price);
                        }
                        
                    }),
                    exception => onFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// Two responders are attached: onMissionActionCommand reloads the mission, and the bare
        /// responder reports the server's success flag to onResponse.
        /// </summary>
        public void cancelMission(string missionId, Action<bool> onResponse = null)
        {
            Command.ExecuteWithUIResponder(new MissionCancelCommand(missionId), null)
                .AddResponderWithCommand<BaseMissionActionCommand>(onMissionActionCommand)
                .AddResponder(new BareCommandDataResponder((responseData, requestData) => { if (onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData)); }));
        }

        /// <summary>
        /// With an empty list nothing is sent and onResponse is never called. On success every
        /// listed id is removed from the cache.
        /// </summary>
        public void removeMission(List<string> missionIds, Action<bool> onResponse = null)
        {
            if (missionIds.Count == 0)
                return;

            Command.ExecuteWithUIResponder(new MissionRemoveCommand(missionIds), null)
                .AddResponderWithCommand<MissionRemoveCommand>(onMissionRemoveCommand)
                 .AddResponder(new BareCommandDataResponder((responseData, requestData) => { if (onResponse != null) onResponse(NetworkCommandsProcessor.GetSuccess(responseData)); }));
        }

        /// <summary>
        /// Fire-and-forget; the mission is reloaded through onMissionActionCommand once the reply
        /// arrives.
        /// </summary>
        public void teleportMission(string missionId)
        {
            Command.ExecuteWithUIResponder(new MissionTeleportCommand(missionId), null)
                    .AddResponderWithCommand<BaseMissionActionCommand>(onMissionActionCommand);
        }

        /// <summary>
        /// A coroutine, so it must be driven by a MonoBehaviour. It iterates a copy of the values
        /// so that cache changes during the five-second waits cannot break enumeration. After each
        /// wait it also reloads the mission explicitly.
        /// </summary>
        public IEnumerator teleportAllMissions()
        {
            List<MissionInfo> missions = new List<MissionInfo>(_missionsMap.Values);
            foreach (var mission in missions)
            {
                if (mission.accessory != MissionAccessory.OWN || !mission.isInProgress)
                    continue;

                teleportMission(mission.id);
                yield return new WaitForSeconds(5);
                loadMission(mission.id, MissionAccessory.OWN);
            }
        }

        /// <summary>
        /// Takes every in-progress mission whose accessory is anything other than OWN, with the
        /// same five-second spacing but no explicit reload.
        /// </summary>
        public IEnumerator teleportAllIncomingMissions()
        {
            List<MissionInfo> missions = new List<MissionInfo>(_missionsMap.Values);
            foreach (var mission in missions)
            {
                if (mission.accessory == MissionAccessory.OWN || !mission.isInProgress)
                    continue;

                teleportMission(mission.id);
                yield return new WaitForSeconds(5);
            }
        }
        
        /// <summary>
        /// Uses Command.Execute instead of the UI responder variant, so errors come only through
        /// onEvacuateSpiesFault.
        /// </summary>
        public void MissionCreateSpiesEvacuation(string username, PlayerType playerType, long baseId, bool accelerated, Action<MissionInfo> onResponse)
        {           
            Command.Execute(new MissionCreateSpiesEvacuationCommand(username, playerType, baseId, accelerated))
                .AddResponder<MissionCreateSpiesEvacuationResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onEvacuateSpiesFault(exception, username, playerType, baseId, accelerated));
        }

        /// <summary>
        /// When the error text equals OTHER_USER_STARBASE_DISABLED, the player is asked whether to
        /// switch to the kill-evacuation variant.
        /// </summary>
        private void onEvacuateSpiesFault(ServiceException exception, string username, PlayerType playerType, long baseId, bool accelerated)
        {
            if (exception.ToString() == "OTHER_USER_STARBASE_DISABLED")
            {
                ConfirmationPopup.Show((confirmed) => OnKillSpiesConfirmed(confirmed, username, playerType, baseId, accelerated),
                    AstroLordsLocalization.getValue("MISSIONS_KILL_SPIES_QUESTION"));
            }
            onFault(exception, null);
        }

        /// <summary>
        /// Builds the request by hand: a nested "source" block naming the other player, base and
        /// player type, plus top-level accelerated and baseId fields.
        /// </summary>
        private void OnKillSpiesConfirmed(bool confirmed, string username, PlayerType playerType, long baseId, bool accelerated)
        {
            if (!confirmed)
                return;

            Astrolords.Datatypes.CommandData request = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.MissionCreateSpiesKillEvacuation);
            Astrolords.Datatypes.CommandData data = new Astrolords.Datatypes.CommandData();
            data.SetString("playerName", username);
            data.SetLong("baseId", baseId);
            data.SetInt("playerType", (int)playerType);

            request.SetCommandData("source", data);
            request.SetBool("accelerated", accelerated);
            request.SetLong("baseId", baseId);

            NetworkCommandsProcessor.SendToServer(request, onKillSpiesResponse);
        }

        /// <summary>
        /// On an error it shows an alert keyed by the error string. On success it refreshes
        /// diplomacy but does not reload missions.
        /// </summary>
        private void onKillSpiesResponse(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
        {
            string error = NetworkCommandsProcessor.GetError(responseData);
            if (!string.IsNullOrEmpty(error))
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                return;
            }

            BaseService<DiplomacyService>.instance.updateDiplomacy();
        }

        /// <summary>
        /// Overwrites each resource's quantity with its PreSpoil value, which mutates the objects
        /// in the caller's list before sending.
        /// </summary>
        public AsyncToken createCyborgsTranspotation(long sourceBaseId, long destinationBaseId, List<Domain.ResourceInfo> cyborgs, bool improved, Action<MissionInfo> onResponse)
        {
            foreach (var c in cyborgs)
                c.SetQuantity(SpoilingController.PreSpoil(c.quantity, c.type, sourceBaseId));
                
            AsyncToken result = Command.ExecuteWithUIResponder(new MissionCreateCyborgsTransportationCommand(sourceBaseId, destinationBaseId, cyborgs, improved),
                exception => onFault(exception, onResponse));

            result.AddResponder<MissionCreateResponse>(
                response => onMissionCreateResponse(response, onResponse),
                exception => onFault(exception, onResponse));

            return result;
        }

        /// <summary>
        /// Sends spies from baseId to the ally's base unionBaseId on behalf of unionName against
        /// banishingUserName.
        /// </summary>
        public void createUnionCounterEspionage(long baseId, int spies, bool accelerated, string banishingUserName, string unionName, long unionBaseId, Action<MissionInfo> onResponse)
        {
            Command.ExecuteWithUIResponder(new MissionCreateUnionCounterEspionageCommand(baseId, spies, accelerated, banishingUserName,unionName, unionBaseId),
                 exception => onFault(exception, onResponse))
                 .AddResponder<MissionCreateResponse>(
                    response => onMissionCreateResponse(response, onResponse),
                    exception => onFault(exception, onResponse)
                    );
        }

        public void JoinToBattleWithResponce(int lordId, string missionId)
        {
        }

        /// <summary>
        /// Has no effect while another load is in flight, because loadMissions returns early when
        /// _isLoadingMissions is set.
        /// </summary>
        public void forceUpdateMissions()
        {
            loadMissions();
        }
        #endregion

        #region Alien missions actions

        /// <summary>
        /// Reloads the created mission as OWN but reports it to nobody.
        /// </summary>
        public void MissionCreateRobberyFromAlien(string playerName)
        {
            Command.ExecuteWithUIResponder(new MissionCreateRobberyFromAlienCommand(playerName), null).AddResponder<MissionCreateResponse>(response => onMissionCreateResponse(response, null), null);
        }

        #endregion

        #region Commands
        
        /// <summary>
        /// Fire-and-forget: nothing reloads the mission when the reply arrives.
        /// </summary>
        public void banishSupportingLord(string missionId, long lordId)
        {
            Command.ExecuteWithUIResponder(new MissionBanishSupportingLord(missionId, lordId), null);
        }

	/// <summary>
	/// Fire-and-forget, like banishSupportingLord.
	/// </summary>
	public void RealeaseLord(long lordId, string userName)
        {
            Command.ExecuteWithUIResponder(new MissionReleaseLordCommand(lordId, userName), null);
        }

        /// <summary>
        /// Marks loading in progress. The reply goes to onMissionGet and a failure goes to
        /// onMissionGetFault; both clear the flag.
        /// </summary>
        private void loadMission(string missionId, MissionAccessory accessory, Action<MissionInfo> onResponse = null)
        {
            _isLoadingMissions = true;
            Command.Execute(new MissionGetCommand(missionId, accessory))
                .AddResponderWithCommand<MissionGetCommand>(
                    command => onMissionGet(command, onResponse),
                    exception => onMissionGetFault(exception, onResponse)
                    );
        }

        /// <summary>
        /// Refuses to start while any load is pending. The reply is handled by onMissionGetAll,
        /// which expects a full snapshot.
        /// </summary>
        private void loadMissions()
        {
			if(_isLoadingMissions)
			   return;
			
		   _isLoadingMissions = true;

            Astrolords.Datatypes.CommandData data = new Astrolords.Datatypes.CommandData(Astrolords.Datatypes.ServerCommand.MissionGetAll);
            NetworkCommandsProcessor.SendToServer(data, onMissionGetAll);
        }
        
        /// <summary>
        /// For a known id the existing object is updated in place, so held references stay valid,
        /// and OnMissionFinished runs only on the unfinished-to-finished transition. For a new id
        /// the concrete type comes from the integer "type" field, and an unmapped type throws from
        /// the dictionary lookup.
        /// </summary>
        public MissionInfo addMission(Astrolords.Datatypes.CommandData data, bool isNew = false)
        {
            string id = data.GetString("id");

            // Обновили имеющуюся
            if (_missionsMap.ContainsKey(id))
            {
                // For example, a mission that was in progress and is finished after
                // ApplyCommandData gets OnMissionFinished once; later updates of the finished
                // mission do not repeat it.
                bool wasFinished = _missionsMap[id].IsFinished;
                _missionsMap[id].ApplyCommandData(data);
                bool isFinished = _missionsMap[id].IsFinished;
                if (!wasFinished && isFinished)
                    _missionsMap[id].OnMissionFinished();
                return _missionsMap[id];
            }
            else // Заносим новую
            {
                MissionType missionType = EnumUtils.parse<MissionType>(data.GetInt("type"));
                // Each mapped type is constructed through a constructor that takes the CommandData
                // as its only argument.
                MissionInfo mission = (MissionInfo)ClassUtils.createInstance(_missionTypesMap[missionType], new object[1] { data });
                // onMissionGet passes true for every mission it reloads, while the full-list load
                // uses the default false.
                if (isNew)
                    mission.OnMissionCreated();
                _missionsMap.Add(id, mission);
                MissionInfo res = _missionsMap[id];
                handleAddIncomingAttck(res);
                MissionUtils.applyOwnUserName(res, _playerName);
                return res;
            }
        }

        /// <summary>
        /// Its sole caller runs it only after checking that the finished count exceeds the storage
        /// limit.
        /// </summary>
        private string GetOldestFinishedMissionId()
        {
            return BubbleSort(GetFinishedMissions())[0].id;
        }

        private List<MissionInfo> GetFinishedMissions()
        {
            List<MissionInfo> missions = new List<MissionInfo>();
            foreach (var mission in _missionsMap)
                if (mission.Value.IsFinished)
                    missions.Add(mission.Value);
            return missions;
        }

        /// <summary>
        /// Sorts in place in ascending nextUpdateDate order and returns the same list. For example,
        /// [30,10,20] becomes [10,30,20] after the first pass and [10,20,30] after the second.
        /// </summary>
        private List<MissionInfo> BubbleSort(List<MissionInfo> finishedMissions)
        {
            for (int i = 0; i < finishedMissions.Count; i++)
                for (int j = i + 1; j < finishedMissions.Count; j++)
                {
                    if (finishedMissions[j].nextUpdateDate < finishedMissions[i].nextUpdateDate)
                    {
                        MissionInfo tmp = finishedMissions[i];
                        finishedMissions[i] = finishedMissions[j];
                        finishedMissions[j] = tmp;
                    }
                }

            return finishedMissions;
        }

        /// <summary>
        /// Builds a mission without caching it. It relies on the static type map that only the
        /// constructor's StaticInit fills.
        /// </summary>
        public static MissionInfo DeserializeMission(Astrolords.Datatypes.CommandData missionData)
        {
            string id = missionData.GetString("id");
            MissionType missionType = EnumUtils.parse<MissionType>(missionData.GetInt("type"));
            return (MissionInfo)ClassUtils.createInstance(_missionTypesMap[missionType], new object[1] { missionData });
        }

        /// <summary>
        /// Creates an OWN placeholder through a constructor given a single null argument, then sets
        /// id, accessory and the shown username. An existing id returns the cached object.
        /// </summary>
        private MissionInfo addMission(string missionId, MissionType missionType)
        {
            if (_missionsMap.ContainsKey(missionId))
                return _missionsMap[missionId];

            MissionInfo missionInfo =  (MissionInfo)ClassUtils.createInstance(_missionTypesMap[missionType], new object[1]);
            missionInfo.id = missionId;
            missionInfo.accessory = MissionAccessory.OWN;
            missionInfo.userName = AppGlobalVariables.getUIStrategy.getShowedUserName;
            _missionsMap.Add(missionId, missionInfo);
            return missionInfo;
        }

       /// <summary>
       /// Removes the id from both maps, then recomputes everything and notifies with null. Each
       /// call pays for a full recalculation.
       /// </summary>
       private void removeMissionFromCache(string missionId)
        {   

            if (_incomingAttacksMap.ContainsKey(missionId))
                _incomingAttacksMap.Remove(missionId);
            if (_missionsMap.ContainsKey(missionId))
                _missionsMap.Remove(missionId);
            calculateStatisticsAndFindNextLoadMission();
            fireNotification();
        }

        private void SendSyncIfNeeded(string updatedMissionId)
        {
        }

        /// <summary>
        /// Exploration missions are excluded from the base sync that fireCompletedMission sends.
        /// </summary>
        private static bool MissionUpdatesByFullLoadBaseData(MissionInfo mission)
        {
            return !(mission is ExplorationMissionInfo);
        }

        private void onMissionJoinToBattle(Astrolords.Datatypes.CommandData response)
        {
        }
        #endregion

        #region Others

        /// <summary>
        /// Only reached for ids newly added to _missionsMap. Every removal clears both maps
        /// together, so the Add here does not collide.
        /// </summary>
        private void handleAddIncomingAttck(MissionInfo mission)
        {
            if (mission.accessory != MissionAccessory.INCOMING_ATTACK || !(mission is RobberyMissionInfo))
                return;

            _incomingAttacksMap.Add(mission.id, mission);
        }

        /// <summary>
        /// Without a mission only the general listeners run. With one, the typed events also fire
        /// based on progress and finish state.
        /// </summary>
        public void fireNotification(MissionInfo mission = null)
        {
            if (OnMissionsChange != null)
            {
                OnMissionsChange(mission);
                NotifyObservers();
            }

            if (mission == null)
                return;

            // An in-progress mission moving to its destination counts as a departure.
            if (mission.resultStatus == MissionResultStatus.IN_PROGRESS && mission.isMovingToDestination)
                fireOutcomingMission(mission);

            if (mission.IsFinished && mission.resultStatus != MissionResultStatus.CANCELED)
                fireCompletedMission(mission);
        }

       /// <summary>
       /// The six types are distinct and dispatch needs exact type equality, so at most one
       /// delegate fires per call.
       /// </summary>
       private void fireOutcomingMission(MissionInfo mission)
        {
            if (mission.canceled)
                return;
            handleFireNotificationAction(OnCreatePirateRaid, mission);
            handleFireNotificationAction(OnCreateEspionage, mission);
            handleFireNotificationAction(OnCreateRobbery, mission);
            handleFireNotificationAction(OnCreateEvacuation, mission);
            handleFireNotificationAction(OnCreateCounterEspionageUnion, mission);
            handleFireNotificationAction(OnCreateExploration, mission);
        }

        /// <summary>
        /// After the arrival events, the base is resynced unless the mission is an exploration or
        /// another player's base is on screen. A successful OWN capture always sends a sync.
        /// </summary>
        private void fireCompletedMission(MissionInfo mission)
        {
            if(mission.canceled)
                return;

            handleFireNotificationAction(OnCaptureEmptyAsteroidArrived, mission);
            handleFireNotificationAction(OnPirateRaidArrived, mission);
            handleFireNotificationAction(OnEspionageArrived, mission);
            handleFireNotificationAction(OnExplorationArrived, mission);
            handleFireNotificationAction(OnCounterEspionageUnionArrived, mission);

            handleFireNotificationAction(OnRobberyArrived, mission);
            handleFireNotificationAction(OnEvacuationArrived, mission);

            // True when the base scene is showing some player other than the current one.
            bool isRemoteBaseShown = Scene.CurrentSceneName == "base" && BaseView2.ShownPlayer.Id != PlayerModel.CurrPlayer.Id;

            if (MissionUpdatesByFullLoadBaseData(mission) && !isRemoteBaseShown)
                SyncCommand.SendOrQueue();

            // CAPTURE missions are RobberyMissionInfo objects, so they have already fired
            // OnRobberyArrived above.
            if (mission != null && mission.type == MissionType.CAPTURE && mission.accessory == MissionAccessory.OWN
                && mission.resultStatus == MissionResultStatus.RESULT_SUCCESS)
            {
                SyncCommand.SendOrQueue();
            }
        }

        /// <summary>
        /// Compares GetType() with typeof(T), so a subclass instance does not trigger a delegate
        /// declared for its base class.
        /// </summary>
        private void handleFireNotificationAction<T>(Action<T> action, MissionInfo value) where T : MissionInfo
        {
            if(action == null || value.GetType() != typeof(T))
                return;

            action(value as T);
        }
       
        /// <summary>
        /// Rebuilds the counters only, leaving _mission untouched.
        /// </summary>
        private void calculateStatistics()
        {
            _statistics = new MissionsStatistics();
            _statistics.all = _missionsMap.Count;

            foreach (var missionInfo in _missionsMap.Values)
            {
                calculateMissionStatistics(missionInfo);
            }
        }

        /// <summary>
        /// Missions with nextUpdateDate 0 or long.MaxValue are never chosen. Ties go to the later
        /// one enumerated: with dates 300, 200, 200 the last 200 is chosen.
        /// </summary>
        public void calculateStatisticsAndFindNextLoadMission()
        {
            _statistics = new MissionsStatistics();
            _statistics.all = _missionsMap.Count;
            _mission = null;

            foreach (var missionInfo in _missionsMap.Values)
            {
                calculateMissionStatistics(missionInfo);

                if (missionInfo.nextUpdateDate == 0 || !missionInfo.isInProgress || missionInfo.nextUpdateDate == long.MaxValue)
                    continue;

                if (_mission != null && _mission.nextUpdateDate < missionInfo.nextUpdateDate)
                    continue;

                _mission = missionInfo;
            }
        }

        /// <summary>
        /// Every counter here except assist is derived from the mission's filterType bits.
        /// </summary>
        private void calculateMissionStatistics(MissionInfo mission)
        {
            _statistics.current += handleStatisticsValue(mission, FilterMissionFlags.Current);
            _statistics.finished += handleStatisticsValue(mission, FilterMissionFlags.Finished);
            _statistics.allies += handleStatisticsValue(mission, FilterMissionFlags.Allies);
            _statistics.exploration += handleStatisticsValue(mission, FilterMissionFlags.Exploration);
            _statistics.incomingAttacks += handleStatisticsValue(mission, FilterMissionFlags.IncomingAttacks);
            
            // myAttacks counts either bit; myAttacksInprogress additionally requires the Current
            // bit.
            _statistics.myAttacks += handleStatisticsValues(mission, FilterMissionFlags.MyAttacks | FilterMissionFlags.CaptureEmptyAsteroid);
            _statistics.myAttacksInprogress += handleStatisticsValues(mission, FilterMissionFlags.Current, FilterMissionFlags.MyAttacks | FilterMissionFlags.CaptureEmptyAsteroid);
            
            _statistics.espionage += handleStatisticsValue(mission, FilterMissionFlags.Espionage);
            _statistics.pirateRaid += handleStatisticsValue(mission, FilterMissionFlags.PirateRaid);

            _statistics.currentEspionage += handleStatisticsValues(mission, FilterMissionFlags.Espionage, FilterMissionFlags.Current);
            _statistics.currentIncomingAttacks += handleStatisticsValues(mission, FilterMissionFlags.IncomingAttacks, FilterMissionFlags.Current);

            // Each of these sums counts a mission once if it carries any of the combined bits.
            _statistics.movements += handleStatisticsValues(mission, FilterMissionFlags.CyborgTransportation | FilterMissionFlags.SpyEvacuation | FilterMissionFlags.LordTransportation);
            _statistics.helps += handleStatisticsValues(mission, FilterMissionFlags.Helps | FilterMissionFlags.CounterEspionageOnAlly);

            // assist is counted by mission type, not by filter flags.
            if (mission.type == MissionType.ATTACK_ASSISTANCE) 
            {
                _statistics.assist++;
            }
        }
        #endregion
        
        #region Events Handlers

        /// <summary>
        /// Passes the caller's callback to loadMission, so it receives the cached object after the
        /// reload, or null if the reload fails.
        /// </summary>
        private void onMissionCreateResponse(MissionCreateResponse response, Action<MissionInfo> onResponse)
        {
            if (response.command.CurrCommand != Astrolords.Datatypes.ServerCommand.MissionCreateExploration)
                AdvisorNotificationController.Instance.OnMissionDepartured();

            loadMission(response.responseCommand.missionId, MissionAccessory.OWN, onResponse);
        }
                
        /// <summary>
        /// A remove command drops the mission; any other action reloads it as OWN.
        /// </summary>
        private void onMissionActionCommand(BaseMissionActionCommand command)
        {
            if (command is MissionRemoveCommand)
            {
                removeMissionFromCache(command.missionId);
                return;
            }

            loadMission(command.missionId, MissionAccessory.OWN);
        }

        /// <summary>
        /// Removes each listed id, recalculating and notifying once per id.
        /// </summary>
        private void onMissionRemoveCommand(MissionRemoveCommand command)
        {
            foreach (var missionId in command.listIds)
                removeMissionFromCache(missionId);
        }

        /// <summary>
        /// Every push first becomes a UI notification. Espionage results raise their event and stop
        /// there. Robbery results raise theirs, drop the mission, and then fall through to the
        /// reload.
        /// </summary>
        private void onIncomingMission(BaseIncomingMission mission)
        {
            NotificationManager.PushNotification(new Notification(mission.Data));
            if (mission is IncomingEspionageResultInfo)
            {
                if (OnIncomingEspionageMissionResult != null)
                        OnIncomingEspionageMissionResult(mission as IncomingEspionageResultInfo);
                return;
            }
            else if (mission is IncomingRobberyResultInfo)
            {
                if (OnIncomingRobberyMissionResult != null)
                    OnIncomingRobberyMissionResult(mission as IncomingRobberyResultInfo);

                removeMissionFromCache(mission.missionId);
            }

            // Only the created-attack type raises the incoming-attack event.
            if (mission is CreatedIncomingAttackInfo)
                OnNewIncomingAtackReceived();

            // For a robbery result the id was just removed, so this reload brings the mission back
            // only if the server still returns it; MISSION_NOT_FOUND removes it again.
            loadMission(mission.missionId, mission.accessory);
        }

        /// <summary>
        /// Merges a full snapshot of the player's missions. The list may arrive as a compressed
        /// string under "missions", as a raw array under "missions", or as a compressed string
        /// under "data".
        /// </summary>
        private void onMissionGetAll(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
        {
            if (_missionsMap == null)
                return;

            // Set for the duration of parsing and cleared on both exit branches below.
            CurrentlyParsedPlayerName = _playerName;

            string missionSerialized = null;
            ArrayList missionsData = null;

            //(failed login спутал) В событии missionNotificationExternalChange сервер передает несжатый список, а в missionGetAll сжатый, 
            //Ниже сделал проверку, есть ли у посланного события mission-ы, если нет, то пытаемся извлечь их из "data"
            if (responseData != null)
            {
                if (responseData.ContainsKey("missions"))
                {
                    var missions = responseData.GetRawValue("missions");
                    if (missions is string)
                        missionSerialized = responseData.GetString("missions");
                    else
                        missionsData = missions as ArrayList;
                }
                else
                {
                    missionSerialized = responseData.GetString("data");
                }

                if (missionSerialized != null)
                {
                    // Decompresses the string into CommandData and reads its "missions" array.
                    var data = missionSerialized.UnzipCompressedString();
                    if (AppGlobalVariables.LoggingNetworkEnabled)
                        UnityEngine.Debug.Log(data.ToJson());
                    missionsData = data.GetArray("missions");
                }
            }

			// Since all current missions are returned, remove old ones
            var idsBefore = new HashSet<string>(_missionsMap.Keys);
            // Set when any in-progress mission reports UpdatesGenerals, which triggers a generals
            // sync instead of an immediate lord refresh.
            bool updateGenerals = false;

            if (missionsData != null)
            {
                foreach (Astrolords.Datatypes.CommandData missionData in missionsData)
                {
                    MissionInfo mission = addMission(missionData);
                    if (mission.isInProgress && mission.UpdatesGenerals)
                        updateGenerals = true;

                    // Canceled incoming attacks and canceled UNION missions are dropped right
                    // after merging; each drop recalculates and notifies.
                    if (mission.accessory == MissionAccessory.INCOMING_ATTACK && mission.canceled)
                        removeMissionFromCache(mission.id);

                    if (mission.accessory == MissionAccessory.UNION && mission.canceled)
                        removeMissionFromCache(mission.id);

                    if (idsBefore.Contains(mission.id))
                        idsBefore.Remove(mission.id);
                }

                // Ids that were cached but are absent from the snapshot are removed from both maps
                // without a per-id notification. This happens only when a mission array was
                // present.
                foreach (var id in idsBefore)
                {
                    _missionsMap.Remove(id);
                    if (_incomingAttacksMap.ContainsKey(id))
                        _incomingAttacksMap.Remove(id);
                }
            }

            // Generals of other players are never synced from here.
            if (!IsCurrPlayer)
                updateGenerals = false;

            
            _isLoadingMissions = false;
            calculateStatisticsAndFindNextLoadMission();

            // After the first initialization, a generals update is requested and
            // OnGetHangarResponse later applies lords and notifies. Otherwise lords are applied,
            // the model is marked initialized and listeners are notified straight away.
            if (_initialized && updateGenerals)
            {
                SyncCommand.SendUpdateGenerals((response, request) => OnGetHangarResponse());
                CurrentlyParsedPlayerName = null;
            }
            else
            {
                ApplyLordsToMissions();
                _initialized = true;
                fireNotification();
                CurrentlyParsedPlayerName = null;
            }
        }


        /// <summary>
        /// Merges one reloaded mission. The generals sync is considered only when the mission was
        /// unknown before or still in progress.
        /// </summary>
        private void onMissionGet(MissionGetCommand command, Action<MissionInfo> onResponse = null)
        {
            CurrentlyParsedPlayerName = _playerName;
            string id = command.data.GetCommandData("data").GetString("id");

            SendSyncIfNeeded(id);

            MissionInfo missionBeforeUpdate = getMissionById(id);

            bool updateGenerals = missionBeforeUpdate == null || missionBeforeUpdate.isInProgress;


            MissionInfo mission = addMission(command.data.GetCommandData("data"), true);
            if (mission.accessory == MissionAccessory.INCOMING_ATTACK && mission.canceled)
                removeMissionFromCache(mission.id);




            // An assist mission also reloads the mission it assists, with UNION accessory.
            if(mission is AssistMissionInfo)
            {
                loadMission((mission as AssistMissionInfo).assistMissionId, MissionAccessory.UNION);
            }

            _isLoadingMissions = false;
            calculateStatisticsAndFindNextLoadMission();

            // When the reloaded mission is still the due one and its nextUpdateDate has already
            // passed, it is dropped. Otherwise update would reload it every second.
            if (_mission != null && _mission == mission)
            {
                if (AppGlobalVariables.ServerTick >= _mission.nextUpdateDate)
                {
                    removeMissionFromCache(_mission.id);
                }
            }

            // The caller's callback runs before the listeners are notified.
            if (onResponse != null)
                onResponse(mission);

            fireNotification(mission);

			// Returns early after requesting the generals sync, so the storage-limit pruning below
			// is skipped on this path.
			if(updateGenerals && mission.UpdatesGenerals)
			{
				SyncCommand.SendUpdateGenerals((responseData, requestData) => OnGetHangarResponse());
                CurrentlyParsedPlayerName = null;
                return;
			}

            // Removes at most one finished mission per reload. For example, with a limit of 20 and
            // 21 finished missions, the one with the smallest nextUpdateDate is removed.
            if (mission.IsFinished)
                if (GetFinishedMissions().Count > ConfigController.Instance.getConfig<MissionConfig>().missionStorageLimit)
                    removeMissionFromCache(GetOldestFinishedMissionId());

            CurrentlyParsedPlayerName = null;
        }

        /// <summary>
        /// Clears the loading flag and reports null. For MISSION_NOT_FOUND, the id from the failed
        /// command is removed from the cache; any other error is only logged.
        /// </summary>
        private void onMissionGetFault(ServiceException exception, Action<MissionInfo> onResponse = null)
        {
            _isLoadingMissions = false;
            if (onResponse != null)
                onResponse(null);

            if (exception.InnerException is CommandException && exception.InnerException.Message.Equals("MISSION_NOT_FOUND"))
            {
                removeMissionFromCache(((CommandException)exception.InnerException).getCommand<MissionGetCommand>().missionId);
                return;
            }

            Debug.LogException(exception);
        }

        /// <summary>
        /// Another player's rename triggers a full reload. The own player's rename only replaces
        /// _playerName and reapplies it to every cached mission.
        /// </summary>
        private void OnProfileChangeName(string oldName, string newName, bool isOwn)
        {
            if (!isOwn)
                loadMissions();
            else
            {
                _playerName = newName;
                foreach(var mission in _missionsMap.Values)
                {
                    MissionUtils.applyOwnUserName(mission, _playerName);
                }
            }
        }

        /// <summary>
        /// Rebuilds each mission's lord list from the player's generals. Lord transports skip
        /// unknown lords, while capture, support and assist lists add a null for them.
        /// </summary>
        private void ApplyLordsToMissions()
        {
            foreach (var mission in _missionsMap.Values)
            {
                if (mission is LordTransportationMissionInfo)
                {
                    var transportation = mission as LordTransportationMissionInfo;
                    transportation.getLords.Clear();
                    foreach (var lordId in transportation.lordIds)
                    {
                        ExtendedLordInfo lord = GetGeneral(lordId);
                        if (lord != null)
                            transportation.getLords.Add(lord);
                    }
                }
                if (mission is CaptureEmptyAsteroidInfo)
                {
                    var capture = mission as CaptureEmptyAsteroidInfo;
                    capture.getLords.Clear();
                    foreach (var lordId in capture.lordIds)
                    {
                        ExtendedLordInfo lord = GetGeneral(lordId);
                        capture.getLords.Add(lord);
                    }
                }
                if (mission is SupportMissionInfo)
                {
                    var support = mission as SupportMissionInfo;

                    // Non-OWN support missions keep their lord lists unchanged.
                    if (support.accessory != MissionAccessory.OWN)
                        continue;

                    if (support.getLords == null)
                        support.getLords = new List<ExtendedLordInfo>();

                    support.getLords.Clear();
                    foreach (var lordId in support.lordIds)
                    {
                        support.getLords.Add(GetGeneral(lordId));
                    }
                }
                if (mission is AssistMissionInfo)
                {
                    var assist = mission as AssistMissionInfo;

                    if (assist.getLords == null)
                        assist.getLords = new List<ExtendedLordInfo>();

                    assist.getLords.Clear();
                    foreach (var lordId in assist.lordIds)
                    {
                        assist.getLords.Add(GetGeneral(lordId));
                    }
                }
            }
        }
        
        /// <summary>
        /// Wraps the general found on this model's player as an ExtendedLordInfo with
        /// PlayerType.USER, or returns null when the id is unknown.
        /// </summary>
        private ExtendedLordInfo GetGeneral(long lordId)
        {
            PlayerModel player = PlayerModel.GetPlayer(_playerName);
            LordInfo lord = player.GetGeneralById(lordId);
            if (lord == null)
                return null;
            return new ExtendedLordInfo(lord, player.Name, player.Id, PlayerType.USER);
        }

        /// <summary>
        /// Runs after the generals sync answers, so lord lists reflect the updated hangar before
        /// listeners are told.
        /// </summary>
        private void OnGetHangarResponse()
        {
            ApplyLordsToMissions();
            fireNotification();
        }
        #endregion


        /// <summary>
        /// True when any cached assist mission points at this robbery's id.
        /// </summary>
        public bool MyAssistanceExists(RobberyMissionInfo robbery)
        {
            foreach (MissionInfo missionInfo in _missionsMap.Values)
            {
                AssistMissionInfo assist = missionInfo as AssistMissionInfo;
                if (assist == null)
                    continue;
                if (assist.assistMissionId == robbery.id)
                    return true;
            }

            return false;
        }

        
        /// <summary>
        /// Reloads using the mission's own accessory.
        /// </summary>
        public void ForceUpdateMission(MissionInfo mission)
        {
           loadMission(mission.id, mission.accessory);
        }

        /// <summary>
        /// Returns false if support is not joining a battle. Otherwise it finds the first OWN
        /// support mission, in enumeration order, that is joining a battle against the same user
        /// and base, and reports whether that mission is support itself. If none is found it
        /// returns true.
        /// </summary>
        public bool IsFirstPlayersSupportWaitingJoinBattleOnCertainAsteroid(SupportMissionInfo support)
        {
            int counter = -1;
            if(support.status != SupportStatus.JOINING_TO_BATTLE)
                return false;
            foreach (MissionInfo missionInfo in _missionsMap.Values)
            {
                counter++;
                SupportMissionInfo supMission = missionInfo as SupportMissionInfo;
                if (supMission == null)
                    continue;
                if (supMission.accessory != MissionAccessory.OWN)
                    continue;
                   
                if(supMission.status != SupportStatus.JOINING_TO_BATTLE)
                    continue;
                         
                if (supMission.destination.username != support.destination.username)
                    continue;

                if (supMission.destination.destinationBase.id != support.destination.destinationBase.id)
                    continue;

               // Returns at the first matching mission, so later matches are never considered.
               return support.id == supMission.id;

            }

            return true;
        }

        /// <summary>
        /// Static, so it is shared by all models. It holds a player name only while onMissionGetAll
        /// or onMissionGet is parsing, and is null otherwise.
        /// </summary>
        public static string CurrentlyParsedPlayerName { get; private set; }

        /// <summary>
        /// Triggers one reload, through the current player's model, as soon as any lord on the
        /// mission is marked IsUnknown.
        /// </summary>
        public static void UpdateMissionIfUnknownCaptainsExist(RobberyMissionInfo mission)
        {
            if (mission == null || mission.getLords == null)
                return;

            foreach( LordInfo lord in mission.getLords)
            {
                if(lord.IsUnknown)
                {
                     PlayerModel.CurrPlayer.Missions.ForceUpdateMission(mission);
                     return;
                }
            }
        }
    }
}
