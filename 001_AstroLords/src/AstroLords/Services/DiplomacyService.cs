/*
 * Keeps a client-side cache of the player's diplomacy and rebuilds all of it from each
 * GetDiplomacyCommand response. UpdateDiplomacy clears and refills a relation map keyed by
 * upper-cased user names and a map of per-base espionage storages. It also records the
 * earliest-expiring relation, so the once-a-second update can ask for a new snapshot when that
 * relation lapses. Mission events, server notifications and the result of every diplomacy command
 * all lead into updateDiplomacy, whose _isUpdatingDiplomacy flag allows only one fetch at a time.
 * Lookups upper-case names before reading the map, and static helpers build display titles and
 * slot capacities from config and buffs.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Commands;
using AstroLords.Commands.Diplomacy;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Espionage;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Notifications;
using AstroLords.OortCloud;
using AstroLords.Player;
using static AstroLords.Player.BaseView2;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Buildings;

namespace AstroLords.Services
{
    /// <summary>
    /// Reached as a singleton through instance. Mission and server subscriptions are set up one
    /// frame after registerNotifications, so unregisterNotifications can only run safely after that
    /// frame has passed.
    /// </summary>
    public class DiplomacyService : BaseService<DiplomacyService>
    {
        /// <summary>
        /// Raised after every full rebuild, after a union offer is added locally, and when a
        /// mission that affects diplomacy changes.
        /// </summary>
        public static Action OnDiplomacyChange;
        /// <summary>
        /// Raised only at the end of UpdateDiplomacy, always after OnDiplomacyChange.
        /// </summary>
        public static Action OnGetDiplomacyResponse;
        /// <summary>
        /// Keyed by upper-cased user name and holds one relation per name; during a rebuild the
        /// first relation placed under a name wins.
        /// </summary>
        private Dictionary<string, DiplomacyRelationInfo> _diplomacyRelationsMap;
        /// <summary>
        /// Keyed by own base id, taken from the "bases" array of the last response.
        /// </summary>
        private Dictionary<long, EspionageActivityStorage> _espionageActivityStorages;
        /// <summary>
        /// This list and the four below stay null until the first UpdateDiplomacy, so methods that
        /// enumerate them need a snapshot to have arrived.
        /// </summary>
        private List<AgressionInfo> _agressions;
        private List<WarInfo> _wars;
        private List<UnionInfo> _unions;
        private List<UnionOfferInfo> _unionOffers;
        private List<WarInfo> _conflicts;
        /// <summary>
        /// The relation with the smallest future expireAt found during the last rebuild, or null if
        /// no relation expires; update() polls it.
        /// </summary>
        private DiplomacyRelationInfo _relation;
        /// <summary>
        /// True from the moment a GetDiplomacyCommand is sent until UpdateDiplomacy finishes.
        /// Further refresh requests in that window are dropped.
        /// </summary>
        private bool _isUpdatingDiplomacy;
        /// <summary>
        /// Carried over between snapshots when the response has no "extraWarSlots" key;
        /// CalcEspionagesCapacity adds it to the configured war slots.
        /// </summary>
        private int _extraWarSlots;
        /// <summary>
        /// Built at login from the player's own bases; getRelation returns it when asked for the
        /// current player's name.
        /// </summary>
        private static DiplomacyRelationInfo _ownRelation;
        /// <summary>
        /// Keeps the player whose Missions events were subscribed, so unsubscribing targets that
        /// same object even if CurrPlayer has changed since.
        /// </summary>
        private PlayerModel _observedPlayer;
        /// <summary>
        /// Holds one pending callback. It runs once when the next diplomacy fetch succeeds and is
        /// then cleared; a second union call made before that replaces it.
        /// </summary>
        private Action _onRespondToUnionOfferResponse;

        public DiplomacyService()
        {
            _diplomacyRelationsMap = new Dictionary<string, DiplomacyRelationInfo>();
            _espionageActivityStorages = new Dictionary<long, EspionageActivityStorage>();
            _extraWarSlots = 0;
        }

        /// <summary>
        /// For USER the format uses only {1}, so the name comes back unchanged. Any other type gets
        /// the localized ALIEN_ASTEROID text in front, e.g. ALIEN with "17" gives "&lt;text&gt;
        /// 17".
        /// </summary>
        public static string GetLocalizedUsername(string userName, PlayerType playerType = PlayerType.USER)
        {
            string format = playerType == PlayerType.USER ? "{1}" : "{0} {1}";
            return string.Format(format, AstroLordsLocalization.getValue(EnumUtils.getName(OortEntityType.ALIEN_ASTEROID)), userName);
        }

        /// <summary>
        /// Same format rule as GetLocalizedUsername, but non-users get AlienBaseTitle as the
        /// prefix.
        /// </summary>
        public static string getBaseName(string name, PlayerType playerType = PlayerType.USER)
        {
            string format = playerType == PlayerType.USER ? "{1}" : "{0} {1}";
            return string.Format(format, AlienBaseTitle, name);
        }

        /// <summary>
        /// Infers the player type from the name alone, using the digit rule in
        /// GetPlayerTypeFromName.
        /// </summary>
        public static string GetBaseTitle(string userName)
        {
            return GetBaseTitle(userName, GetPlayerTypeFromName(userName));
        }

        /// <summary>
        /// Every alien base gets the same title whatever its name; a user base gets the localized
        /// "BASE_OF_USER" text followed by the name.
        /// </summary>
        public static string GetBaseTitle(string userName, PlayerType playerType)
        {
            if (playerType == PlayerType.ALIEN)
            {
                return AlienBaseTitle;
            }
            else
            {
                return AstroLordsLocalization.getValue("BASE_OF_USER") + " " + userName;
            }
        }

        public static string AlienBaseTitle
        {
            get { return AstroLordsLocalization.getValue("ALIEN_BASE"); }
        }

        /// <summary>
        /// Compares userName exactly, with case, unlike the map lookups that upper-case names. It
        /// throws if no snapshot has filled _agressions yet.
        /// </summary>
        public bool IsInAgression(string name)
        {
            foreach (AgressionInfo agression in _agressions)
            {
                if (agression.userName == name)
                    return true;
            }

            return false;
        }

	    public override void OnLogin ()
	    {
	        base.OnLogin();
	    }

        /// <summary>
        /// Must run after PlayerModel.CurrPlayer exists. Until it has run, getRelation for the
        /// player's own name returns null.
        /// </summary>
        public static void OnLoginAfterPlayerCreated()
        {
            // creating own relation with owns bases
            _ownRelation = new DiplomacyRelationInfo(PlayerModel.CurrPlayer.Name, PlayerType.USER, DiplomacyRelationship.OWN);
            // Registers each own base id on the own relation so baseById can find own bases.
            foreach (IReadonlyBaseModel baseModel in PlayerModel.CurrPlayer.Bases)
            {
                _ownRelation.ApplyBase(new DiplomacyOwnBaseInfo(baseModel.Id));
            }
        }

        protected override void registerNotifications()
        {
            base.registerNotifications();
            // Subscriptions wait one frame and read PlayerModel.CurrPlayer at that moment, not at
            // registration time.
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                ProfileService.OnProfileChangeName += OnProfileChangeName;
                _observedPlayer = PlayerModel.CurrPlayer;
                _observedPlayer.Missions.OnIncomingEspionageMissionResult += OnIncomingEspionageMissionResult;
                _observedPlayer.Missions.OnIncomingRobberyMissionResult += OnIncomingRobberyMissionResult;
                _observedPlayer.Missions.OnPirateRaidArrived += OnPirateRaidArrived;
                _observedPlayer.Missions.OnCreateEspionage += OnCreateEspionage;
                _observedPlayer.Missions.OnCreateEvacuation += OnCreateEvacuation;
                _observedPlayer.Missions.OnEvacuationArrived += OnEvacuationArrived;
                _observedPlayer.Missions.OnCreateCounterEspionageUnion += OnCreateCounterEspionageUnion;
                _observedPlayer.Missions.OnCreateRobbery += OnCreateRobbery;
                _observedPlayer.Missions.OnMissionsChange += OnMissionsChange;
                SingleTimer.Instance.OnceASecond += update;

                _observedPlayer.Missions.OnEspionageArrived += OnEspionageArrived;
                _observedPlayer.Missions.OnCounterEspionageUnionArrived += OnCounterEspionageUnionArrived;
                _observedPlayer.Missions.OnRobberyArrived += OnRobberyArrived;

                // Each of these server notifications ignores its payload and only asks for a full
                // refresh, so the new state always comes from GetDiplomacyCommand.
                CommandProcessor.Instance.RegisterHandler(ServerCommand.EspionageNotificationOwnSpiesEvacuation, new GeneralEventNotificationHandler(() => { onDiplomacyChanged(null); }, true));
                CommandProcessor.Instance.RegisterHandler(ServerCommand.EspionageNotificationEnemySpiesEvacuation, new GeneralEventNotificationHandler(() => { onDiplomacyChanged(null); }, false));
                CommandProcessor.Instance.RegisterHandler(ServerCommand.EspionageNotificationStartSabotage, new GeneralEventNotificationHandler(() => { onDiplomacyChanged(null); }, true));
                CommandProcessor.Instance.RegisterHandler(ServerCommand.EspionageNotificationBanish, new GeneralEventNotificationHandler(() => { onDiplomacyChanged(null); }, true));
                CommandProcessor.Instance.RegisterHandler(ServerCommand.UnionNotificationAcceptOffer, new GeneralEventNotificationHandler(() => { onDiplomacyChanged(null); }, true));
                CommandProcessor.Instance.RegisterHandler(ServerCommand.UnionNotificationBreaking, new GeneralEventNotificationHandler(() => { onDiplomacyChanged(null); }, true));
                CommandProcessor.Instance.RegisterHandler(ServerCommand.DiplomacyNotificationChange, new GeneralEventNotificationHandler(() => { onDiplomacyChanged(null); }, false));
            });
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
            ProfileService.OnProfileChangeName -= OnProfileChangeName;
            // Dereferences _observedPlayer, which is only set once the deferred registration has
            // run.
            _observedPlayer.Missions.OnIncomingEspionageMissionResult -= OnIncomingEspionageMissionResult;
            _observedPlayer.Missions.OnIncomingRobberyMissionResult -= OnIncomingRobberyMissionResult;
            _observedPlayer.Missions.OnPirateRaidArrived -= OnPirateRaidArrived;
            _observedPlayer.Missions.OnCreateEspionage -= OnCreateEspionage;
            _observedPlayer.Missions.OnCreateEvacuation -= OnCreateEvacuation;
            _observedPlayer.Missions.OnEvacuationArrived -= OnEvacuationArrived;
            _observedPlayer.Missions.OnCreateCounterEspionageUnion -= OnCreateCounterEspionageUnion;
            _observedPlayer.Missions.OnCreateRobbery -= OnCreateRobbery;
            _observedPlayer.Missions.OnMissionsChange -= OnMissionsChange;
            SingleTimer.Instance.OnceASecond -= update;

            _observedPlayer.Missions.OnEspionageArrived -= OnEspionageArrived;
            _observedPlayer.Missions.OnCounterEspionageUnionArrived -= OnCounterEspionageUnionArrived;
            _observedPlayer.Missions.OnRobberyArrived -= OnRobberyArrived;
            // Cleared after detaching so that later events from that player object are no longer
            // handled.
            _observedPlayer = null;

            CommandProcessor.Instance.UnregisterHandler(ServerCommand.EspionageNotificationOwnSpiesEvacuation);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.EspionageNotificationEnemySpiesEvacuation);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.EspionageNotificationStartSabotage);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.EspionageNotificationBanish);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.UnionNotificationAcceptOffer);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.UnionNotificationBreaking);
            CommandProcessor.Instance.UnregisterHandler(ServerCommand.DiplomacyNotificationChange);
        }

        public int extraWarSlots
        {
            get { return _extraWarSlots; }
        }

        /// <summary>
        /// Sums the spies field over all of the player's bases in BasesService; it does not read
        /// the diplomacy snapshot.
        /// </summary>
        public int spies
        {
            get
            {
                int spies = 0;
                foreach (ExtendedBaseInfo baseModel in BaseService<BasesService>.instance.Bases.Values)
                {
                    spies += baseModel.spies;
                }
                return spies;
            }
        }

        /// <summary>
        /// Recomputes each relation's daily attack allowance as basesCount ×
        /// attacksLimitAtSameAsteroidPerDay, e.g. 3 bases with a limit of 2 gives 6.
        /// currentAttackCount is left as it is.
        /// </summary>
        public void updateDiplomacyStatistics()
        {
            foreach (DiplomacyRelationInfo relationBase in _diplomacyRelationsMap.Values)
            {
                relationBase.availableAttackLimit = relationBase.basesCount * ConfigController.Instance.getConfig<DiplomacyConfig>().attacksLimitAtSameAsteroidPerDay;
            }
        }

        // espionage
        public int getMyTotalSpiesFromBase(long sourceBaseId)
        {
            if (_espionageActivityStorages.ContainsKey(sourceBaseId))
            {
                return _espionageActivityStorages[sourceBaseId].totalSpies;
            }
            return 0;
        }

        /// <summary>
        /// Same lookup as above, but reads the count of enemy spies held in that base's storage.
        /// </summary>
        public int getTotalEnemySpiesOnBase(long sourceBaseId)
        {
            if (_espionageActivityStorages.ContainsKey(sourceBaseId))
            {
                return _espionageActivityStorages[sourceBaseId].totalEnemySpies;
            }
            return 0;
        }

        /// <summary>
        /// Only WarInfo relations can hold spies here, which covers wars and conflicts, since both
        /// are parsed as WarInfo. Other relation kinds and unknown base ids give 0.
        /// </summary>
        public int mySpiesOnEnemyBase(long enemyBaseId, string userName)
        {
            userName = userName.ToUpper();
            if (_diplomacyRelationsMap.ContainsKey(userName) && _diplomacyRelationsMap[userName] is WarInfo)
            {
                WarBaseInfo enemyBase = _diplomacyRelationsMap[userName].baseById(enemyBaseId) as WarBaseInfo;
                return enemyBase != null ? enemyBase.spies : 0;
            }
            return 0;
        }

        /// <summary>
        /// True only when the enemy base with that id lists sourceBaseId as a key in its
        /// sourceBaseIdToSpies map.
        /// </summary>
        public bool isEnemyBaseContainsSpiesFromBase(long sourceBaseId, string userName, long enemyBaseId)
        {
            userName = userName.ToUpper();
            if (_diplomacyRelationsMap.ContainsKey(userName) && _diplomacyRelationsMap[userName] is WarInfo)
            {
                WarInfo warInfo = _diplomacyRelationsMap[userName] as WarInfo;
                if (warInfo == null)
                    return false;
                List<WarBaseInfo> bases = warInfo.warBases;
                foreach (WarBaseInfo enemyBase in bases)
                {
                    if (enemyBase.id == enemyBaseId && enemyBase.sourceBaseIdToSpies != null
                        && enemyBase.sourceBaseIdToSpies.ContainsKey(sourceBaseId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //relation
        public bool isExistRelation(string userName)
        {
            userName = userName.ToUpper();
            return _diplomacyRelationsMap.ContainsKey(userName);
        }

        public bool isAlienRelation(string userName)
        {
            // Returns false for an empty name, when there is no map, and for names that are not in
            // the map.
            if (_diplomacyRelationsMap == null || string.IsNullOrEmpty(userName))
            {
                return false;
            }
            userName = userName.ToUpper();
            if (_diplomacyRelationsMap.ContainsKey(userName))
            {
                return _diplomacyRelationsMap[userName].playerType == PlayerType.ALIEN;
            }

            if (_diplomacyRelationsMap.ContainsKey(userName))
            {
                return _diplomacyRelationsMap[userName].playerType == PlayerType.ALIEN;
            }

            return false;
        }

        /// <summary>
        /// Asks for destination bases as USER first and then as ALIEN. It returns NONE when neither
        /// call finds any, which covers unions, unknown names and wars whose bases have all
        /// expired.
        /// </summary>
        public PlayerType GetPlayerTypeFromDiplomacy(string userName)
        {
            List<BaseInfo> res = getAvailableDestinationBases(userName, PlayerType.USER);
            if (res == null || res.Count == 0)
            {
                res = getAvailableDestinationBases(userName, PlayerType.ALIEN);
                if (res == null || res.Count == 0)
                {
                    return PlayerType.NONE;
                }
                return PlayerType.ALIEN;
            }
            return PlayerType.USER;
        }

        /// <summary>
        /// Only all-digit names can be ALIEN. "42" gives ALIEN, while "007", a number above the
        /// threshold, or any name with letters gives USER.
        /// </summary>
        public static PlayerType GetPlayerTypeFromName(string userName)
        {
            int alienBaseId;
            if (int.TryParse(userName, out alienBaseId))
            {
                if (userName.StartsWith("0") || alienBaseId > 1000000)
                {
                    return PlayerType.USER;
                }
                return PlayerType.ALIEN;
            }
            return PlayerType.USER;
        }

        public List<BaseInfo> getAvailableDestinationBases(string userName, PlayerType playerType)
        {
            // ANY is resolved first. GetPlayerTypeFromDiplomacy calls back with a concrete type,
            // so this cannot loop.
            if (playerType == PlayerType.ANY)
            {
                playerType = GetPlayerTypeFromDiplomacy(userName);
            }
            userName = userName.ToUpper();
            if (!_diplomacyRelationsMap.ContainsKey(userName))
            {
                return null;
            }

            // Allied bases are never destinations, so a union returns null, the same as an unknown
            // name.
            if (_diplomacyRelationsMap[userName] is UnionInfo)
            {
                return null;
            }

            if (_diplomacyRelationsMap[userName] is WarInfo)
            {
                WarInfo warInfo = (WarInfo)_diplomacyRelationsMap[userName];
                List<BaseInfo> filteredBases = new List<BaseInfo>();
                // A war base whose expireAt is non-zero and at or before the current server tick
                // is left out; 0 means it never expires. For example, expireAt 500 at tick 600 is
                // dropped.
                long time = AppUtils.serverTick;
                foreach (WarBaseInfo baseInfo in warInfo.bases)
                {
                    if (baseInfo.expireAt != 0 && baseInfo.expireAt <= time)
                        continue;

                    filteredBases.Add(baseInfo);

                }
                return filteredBases;
            }
            // Relations that are neither wars nor unions return all their bases, converted to
            // BaseInfo.
            return ListUtils.convertListTo<BaseInfo>(_diplomacyRelationsMap[userName].bases);
        }

        /// <summary>
        /// For a non-empty name this returns null only when the own relation is not built yet. The
        /// fallback relations created below are fresh objects that are not stored, so changes made
        /// to them are lost.
        /// </summary>
        public DiplomacyRelationInfo getRelation(string userName, PlayerType playerType = PlayerType.USER)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return new DiplomacyRelationInfo(string.Empty, PlayerType.USER, DiplomacyRelationship.NEUTRAL);
            }

            // The type is taken from the digit rule applied to the name.
            playerType = GetPlayerTypeFromName(userName);

            userName = userName.ToUpper();
            if (PlayerModel.CurrPlayerName == userName)
            {
                return _ownRelation;
            }
            if (_diplomacyRelationsMap.ContainsKey(userName))
            {
                return _diplomacyRelationsMap[userName];
            }
            if (userName == PlayerModel.CurrPlayer.Name)
            {
                return new DiplomacyRelationInfo(PlayerModel.CurrPlayer.Name, PlayerType.USER, DiplomacyRelationship.OWN);
            }
            else
            {
                if (playerType == PlayerType.ALIEN)
                {
                    return new DiplomacyRelationInfo(userName, PlayerType.ALIEN, DiplomacyRelationship.AI);
                }
                else
                {
                    return new DiplomacyRelationInfo(userName, PlayerType.USER, DiplomacyRelationship.NEUTRAL);
                }
            }
        }

        /// <summary>
        /// Unlike getRelation, this returns null for any name not in the last snapshot, including
        /// the player's own name.
        /// </summary>
        public DiplomacyRelationInfo getDiplomacyRelation(string userName, PlayerType playerType = PlayerType.USER)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return null;
            }
            playerType = GetPlayerTypeFromName(userName);
            userName = userName.ToUpper();
            if (_diplomacyRelationsMap.ContainsKey(userName))
            {
                return _diplomacyRelationsMap[userName];
            }

            return null;
        }

        /// <summary>
        /// A live view of the map. Enumerating it while UpdateDiplomacy clears and refills the map
        /// makes Dictionary throw.
        /// </summary>
        public IEnumerable<DiplomacyRelationInfo> getAllRelations
        {
            get { return _diplomacyRelationsMap.Values; }
        }

        /// <summary>
        /// Returns the relation for both wars and conflicts, since both are stored as WarInfo; any
        /// other kind gives null.
        /// </summary>
        public WarInfo getWarRelation(string userName)
        {
            userName = userName.ToUpper();
            if (!string.IsNullOrEmpty(userName))
            {
                if (_diplomacyRelationsMap.ContainsKey(userName) && _diplomacyRelationsMap[userName] is WarInfo)
                {
                    return _diplomacyRelationsMap[userName] as WarInfo;
                }
            }
            return null;
        }

        public BaseInfo getRelationBase(string userName, PlayerType playerType, long baseId)
        {
            // Goes through getRelation, so names that are not in the map still resolve to an own,
            // alien or neutral relation.
            DiplomacyRelationInfo relation = getRelation(userName, playerType);
            if (relation == null)
            {
                return null;
            }
            return relation.baseById(baseId);
        }

        public T getRelationBase<T>(string userName, long baseId) where T : DiplomacyBaseInfo
        {
            DiplomacyRelationInfo relation = getRelation(userName);
            if (relation == null)
            {
                return null;
            }
            // The cast throws if the base found is not a T, so the caller must ask for the
            // concrete base type that the relation holds.
            return (T)relation.baseById(baseId);
        }

        public DiplomacyBaseInfo GetBase(string userName, long baseId)
        {
            DiplomacyRelationInfo relation = getRelation(userName);
            if (relation != null)
            {
                return relation.baseById(baseId);
            }
            else
                return null;
        }

        /// <summary>
        /// These getters return the live lists from the last snapshot, not copies, and each is null
        /// before the first UpdateDiplomacy.
        /// </summary>
        public List<AgressionInfo> agressions
        {
            get { return _agressions; }
        }

        public List<WarInfo> wars
        {
            get { return _wars; }
        }

        public List<UnionInfo> unions
        {
            get { return _unions; }
        }

        public List<UnionOfferInfo> unionOffers
        {
            get { return _unionOffers; }
        }

        public List<WarInfo> conflicts
        {
            get { return _conflicts; }
        }

        /// <summary>
        /// Walks conflicts, then aggressions, then wars, then unions. A base that appears in more
        /// than one list keeps the entry, and so the asteroid type, of the first list that contains
        /// it.
        /// </summary>
        public List<OortAsteroidModel> GetDiplomacyAsteroids()
        {
            List<OortAsteroidModel> asteroids = new List<OortAsteroidModel>();
            foreach (DiplomacyRelationInfo relationship in conflicts)
            {
                foreach (DiplomacyBaseInfo baseInfo in relationship.bases)
                {
                    AddAsteroidIfNotExists(asteroids, new OortAsteroidModel(GetEnemyOrAlienType(relationship), relationship.userName, baseInfo.id, baseInfo.StringId));
                }
            }
            foreach (DiplomacyRelationInfo relationship in instance.agressions)
            {
                foreach (DiplomacyBaseInfo baseInfo in relationship.bases)
                {
                    AddAsteroidIfNotExists(asteroids, new OortAsteroidModel(GetEnemyOrAlienType(relationship), relationship.name, baseInfo.id, baseInfo.StringId));
                }
            }
            foreach (DiplomacyRelationInfo relationship in instance.wars)
            {
                foreach (DiplomacyBaseInfo baseInfo in relationship.bases)
                {
                    AddAsteroidIfNotExists(asteroids, new OortAsteroidModel(GetEnemyOrAlienType(relationship), relationship.userName, baseInfo.id, baseInfo.StringId));
                }
            }
            foreach (DiplomacyRelationInfo relationship in instance.unions)
            {
                foreach (DiplomacyBaseInfo baseInfo in relationship.bases)
                {
                    // Allied bases are always tagged ALLY_ASTEROID, whatever the player type.
                    AddAsteroidIfNotExists(asteroids, new OortAsteroidModel(OortEntityType.ALLY_ASTEROID, relationship.userName, baseInfo.id, baseInfo.StringId));
                }
            }

            return asteroids;
        }

        /// <summary>
        /// Linear scan using OortAsteroidModel.Equals, so building the whole list costs quadratic
        /// time in the number of bases.
        /// </summary>
        private void AddAsteroidIfNotExists(List<OortAsteroidModel> asteroids, OortAsteroidModel newAster)
        {
            foreach (OortAsteroidModel oldAsteroid in asteroids)
            {
                if (oldAsteroid.Equals(newAster))
                {
                    return;
                }
            }
            asteroids.Add(newAster);
        }

        OortEntityType GetEnemyOrAlienType(DiplomacyRelationInfo relationship)
        {
            // Any non-alien relation, conflicts included, maps to ENEMY_ASTEROID.
            return relationship.playerType == PlayerType.ALIEN ? OortEntityType.ALIEN_ASTEROID : OortEntityType.ENEMY_ASTEROID;
        }

        /// <summary>
        /// Returns an empty list unless the source is an own base with spies. It then checks only
        /// CONFLICT and AI relations, and a base is kept only if isEnemyBaseContainsSpiesFromBase
        /// finds the source in it, which needs a WarInfo relation.
        /// </summary>
        public List<DiplomacyBaseInfo> getAllBasesWithMySpiesFromBase(DiplomacyBaseInfo sourceBaseInfo)
        {
            List<DiplomacyBaseInfo> basesWithActivity = new List<DiplomacyBaseInfo>();
            if (sourceBaseInfo == null || sourceBaseInfo.relationship.relationship != DiplomacyRelationship.OWN)
            {
                return basesWithActivity;
            }
            if (sourceBaseInfo.totalSpies == 0)
            {
                return basesWithActivity;
            }
            foreach (DiplomacyRelationInfo relationship in _diplomacyRelationsMap.Values)
            {
                if (relationship.relationship != DiplomacyRelationship.CONFLICT && relationship.relationship != DiplomacyRelationship.AI)
                {
                    continue;
                }
                foreach (DiplomacyBaseInfo baseInfo in relationship.diplomacyBases)
                {
                    if (!isEnemyBaseContainsSpiesFromBase(sourceBaseInfo.id, relationship.userName, baseInfo.id))
                    {
                        continue;
                    }
                    basesWithActivity.Add(baseInfo);
                }
            }
            return basesWithActivity;
        }

        /// <summary>
        /// Returns the first non-empty name found in the order Dictionary enumerates its values,
        /// which the library does not define. Returns null when no storage has activity.
        /// </summary>
        public string getFirstUserNameWithActivity
        {
            get
            {
                if (_espionageActivityStorages.Count == 0)
                {
                    return null;
                }
                foreach (EspionageActivityStorage storage in _espionageActivityStorages.Values)
                {
                    if (string.IsNullOrEmpty(storage.getFirstActivityUserName))
                    {
                        continue;
                    }
                    return storage.getFirstActivityUserName;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the live storage map, not a copy.
        /// </summary>
        public Dictionary<long, EspionageActivityStorage> getAllStoragesWithActivity
        {
            get { return _espionageActivityStorages; }
        }

        public bool TargetedCounterEspionageAvailable(string userName)
        {
            return getBasesWithActivityByUserName(userName).Count > 0;
        }

        /// <summary>
        /// Only bases known to BasesService are considered. Their int keys widen to the long keys
        /// of the storage map, and a base without a storage is skipped.
        /// </summary>
        public List<ExtendedBaseInfo> getBasesWithActivityByUserName(string userName)
        {
            List<ExtendedBaseInfo> basesWithActivity = new List<ExtendedBaseInfo>();
            if (string.IsNullOrEmpty(userName))
            {
                return basesWithActivity;
            }

            foreach (int baseId in BaseService<BasesService>.instance.Bases.Keys)
            {
                if (!_espionageActivityStorages.ContainsKey(baseId) || _espionageActivityStorages[baseId].GetActivityByName(userName) == null)
                {
                    continue;
                }
                basesWithActivity.Add(BaseService<BasesService>.instance.Bases[baseId]);
            }
            return basesWithActivity;
        }

        /// <summary>
        /// Same scope as getBasesWithActivityByUserName, but stops at the first base that has
        /// activity by that name.
        /// </summary>
        public bool isExistActivitiesByUserName(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }
            foreach (int baseId in BaseService<BasesService>.instance.Bases.Keys)
            {
                if (_espionageActivityStorages.ContainsKey(baseId) && _espionageActivityStorages[baseId].IsExistActivityByName(userName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Remaining attacks equal availableAttackLimit minus currentAttackCount, e.g. limit 6 and
        /// count 6 gives 0, so false. Unknown names also give false.
        /// </summary>
        public bool isEnableAttackOnUserName(string userName)
        {
            userName = userName.ToUpper();
            if (_diplomacyRelationsMap.ContainsKey(userName) && _diplomacyRelationsMap[userName].availableAttackLimit - _diplomacyRelationsMap[userName].currentAttackCount > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the two methods above, this scans every storage from the snapshot, not only bases
        /// listed in BasesService.
        /// </summary>
        public Dictionary<long, EspionageActivityStorage> getStoragesWithActivityByUserName(string userName)
        {
            Dictionary<long, EspionageActivityStorage> storagesWithActivity = new Dictionary<long, EspionageActivityStorage>();
            foreach (long baseId in _espionageActivityStorages.Keys)
            {
                if (_espionageActivityStorages[baseId].GetActivityByName(userName) == null)
                {
                    continue;
                }
                storagesWithActivity.Add(baseId, _espionageActivityStorages[baseId]);
            }
            return storagesWithActivity;
        }

        //services
        public void updateLastEspionageTime(MissionDestinationBaseInfo destination)
        {
            WarInfo warInfo = instance.getWarRelation(destination.username);
            if (warInfo == null || !warInfo.isExistBase(destination.destinationBase.id))
            {
                return;
            }
            WarBaseInfo warBase = warInfo.baseById(destination.destinationBase.id) as WarBaseInfo;
            if (warBase != null)
            {
                warBase.lastEspionageDate = AppUtils.serverTick;
            }
        }

        public void updateDiplomacy()
	    {
	        // Drops requests while a fetch is pending; UpdateDiplomacy resets the flag once the
	        // response has been applied.
	        if (_isUpdatingDiplomacy)
	        {
	            return;
	        }
	        _isUpdatingDiplomacy = true;
			Command.ExecuteWithUIResponder(new GetDiplomacyCommand()).AddResponder(
				onGetDiplomacy,
				(ServiceException e) => { _isUpdatingDiplomacy = false; _relation = null; }
			);
	    }

        /// <summary>
        /// Adapts updateDiplomacy to the Response responder signature.
        /// </summary>
        private void updateDiplomacyWithResponse(Response response)
        {
            updateDiplomacy();
        }

        public void UnionCreateOffer(string interactingUserName, Action<bool> onResponse)
        {
            // onResponse receives the success result, and a full refresh follows through
            // onUpdateDiplomacy.
            UnionCreateOfferWithErrors(interactingUserName).AddSuccessResponder(onResponse);

        }

        /// <summary>
        /// Returns the token so callers can attach their own error handling.
        /// </summary>
        public AsyncToken UnionCreateOfferWithErrors(string interactingUserName)
        {
            return Command.ExecuteWithUIResponder(new UnionOfferCommand(interactingUserName)).AddResponder(onUpdateDiplomacy);
        }

        public AsyncToken UnionCancelOffer(string interactingUserName, Action onResponse)
        {
            // onResponse is kept until the refresh that follows this command delivers a snapshot.
            _onRespondToUnionOfferResponse = onResponse;
            return Command.ExecuteWithUIResponder(new UnionCancelOfferCommand(interactingUserName)).AddResponder(onUpdateDiplomacy);
        }

        public AsyncToken UnionRespondToOffer(string interactingUserName, bool accepted, Action onResponse)
        {
            _onRespondToUnionOfferResponse = onResponse;
            // The refresh runs on success and on error alike, so the stored callback also fires
            // after a rejected reply, once the next snapshot arrives.
            return Command.ExecuteWithUIResponder(new UnionRespondToOfferCommand(interactingUserName, accepted)).AddResponder(
                onUpdateDiplomacy,
                (ServiceException e) => updateDiplomacy()
            );
        }

        public bool HasUnionOfferFrom(string username)
        {
            // Compares names without case. Throws if no snapshot has filled _unionOffers yet.
            foreach (UnionOfferInfo offer in _unionOffers)
            {
                if (offer.OfferToMe && offer.Username.ToUpper() == username.ToUpper())
                    return true;
            }
            return false;
        }
        public bool HasUnionOfferTo(string username)
        {
            foreach (UnionOfferInfo offer in _unionOffers)
            {
                if (!offer.OfferToMe && offer.Username.ToUpper() == username.ToUpper())
                    return true;
            }
            return false;
        }

        public bool HasUnionWithUser(string username)
        {
            foreach (UnionInfo union in _unions)
            {
                if (union.userName.ToUpper() == username.ToUpper())
                    return true;
            }
            return false;
        }

        public AsyncToken UnionBreak(string interactingUserName, Action<bool> onResponse)
        {
            // The success callback is attached before the refresh responder.
            AsyncToken token = Command.ExecuteWithUIResponder(new UnionBreakCommand(interactingUserName));
            token.AddSuccessResponder(onResponse);
            token.AddResponder(onUpdateDiplomacy);
            return token;
        }

        public AsyncToken ClanCreate(string interactingUserName)
        {
            // Unlike the union commands, no refresh is requested here.
            return Command.ExecuteWithUIResponder(new ClanCreateCommand(interactingUserName));
        }

        public void CreateCounterEspionage(long baseId, int spies, string interactingUserName, Action<bool> onResponse)
        {
            // The refresh, the spy-loss handler (which captures baseId) and the success callback
            // are chained in that order on the same token.
            Command.ExecuteWithUIResponder(new CounterEspionageCommand(baseId, spies, interactingUserName)).AddResponder(onUpdateDiplomacy).AddResponder(new BareCommandDataResponder((responseData, requestData) => { OnCounterEspionageResponse(responseData, baseId); })).AddSuccessResponder(onResponse);
        }

        private void OnCounterEspionageResponse(CommandData responseData, long baseId)
        {
            CommandData data = responseData.GetCommandData("data");
            // The two counts come from the nested "data" object: spies this player lost and spies
            // the enemy lost.
            int lostedSpies = data.GetInt("lostedSpies");
            int enemyLostedSpies = data.GetInt("enemyLostedSpies");
            // Lost spies are taken off the base model right away, before the refreshed snapshot
            // arrives.
            PlayerModel.CurrPlayer.GetBaseModel(baseId).SubtractEntitiesCountOnBase(EntityType.Spy, lostedSpies);
            // The enemy's losses are passed first and the player's own losses second, e.g. the
            // alert gets (4, 2) when the enemy lost 4 and the player lost 2.
            PopUpController.Instance.showAlertWithMessageKey("COUNTER_ESPIONAGE_ALERT", enemyLostedSpies, lostedSpies);
        }

        public void CreateSabotage(string userName, long baseId, SabotageType type)
        {
            Command.ExecuteWithUIResponder(new CreateSabotageCommand(userName, baseId, type)).AddResponder(onUpdateDiplomacy);
        }

        public AsyncToken GetUnionCounterEspionageTarget(string userName, long baseId)
        {
            return Command.ExecuteWithUIResponder(new GetUnionCounterEspionageTargetCommand(userName, baseId));
        }

        /// <summary>
        /// Reports -1 on failure so callers can tell it apart from 0 spies. A reply with no
        /// targetActivity yields 0 and an empty name.
        /// </summary>
        public void SendGetSpiesOnAllyBase(string allyName, long allyBaseId, Action<int, string> onResponse)
        {
            GetUnionCounterEspionageTarget(allyName, allyBaseId)
                .AddResponderWithCommand<GetUnionCounterEspionageTargetCommand>(
                    delegate(GetUnionCounterEspionageTargetCommand response)
                    {
                        if (onResponse != null)
                        {
                            int spies = response.targetActivity != null ? response.targetActivity.spies : 0;
                            string name = response.targetActivity != null ? response.targetActivity.username : string.Empty;

                            onResponse(spies, name);
                        }
                    },
                    delegate(ServiceException exception)
                    {
                        if (onResponse != null)
                        {
                            onResponse(-1, string.Empty);
                        }
                    });
        }

        public void breakLinkWithEnemyCommand(string userName, PlayerType playerType)
        {
            // Refreshes through updateDiplomacyWithResponse once the command completes.
            Command.ExecuteWithUIResponder(new EspionageBreakLinkWithEnemyCommand(userName, playerType)).AddResponder(updateDiplomacyWithResponse);
        }

        /// <summary>
        /// Rebuilds all state from one snapshot. Relations are placed in the order aggressions,
        /// wars, unions, conflicts, so a name that appears twice keeps its earliest kind. A
        /// repeated base id in "bases" makes Dictionary.Add throw.
        /// </summary>
        public void UpdateDiplomacy(CommandData diplomacyData)
        {
            _diplomacyRelationsMap.Clear();
            _espionageActivityStorages.Clear();
            _extraWarSlots = diplomacyData.ContainsKey("extraWarSlots") ? diplomacyData.GetInt("extraWarSlots") : _extraWarSlots;
            foreach (string relationsKey in new[] { "aggressions", "wars", "unions", "conflicts" })
            {
                foreach (CommandData relationData in diplomacyData.GetArray(relationsKey, new System.Collections.ArrayList()))
                {
                    PlayerModelDeserializer.CreateOrUpdatePlayerFromDiplomacyRelations(relationData, relationsKey == "unions" ? AstroLords.Domain.Missions.Result.ObtainedAccessLevel.SECONDARY_ASTEROIDS : AstroLords.Domain.Missions.Result.ObtainedAccessLevel.NONE);
                }
            }

            _agressions = CommandDataUtils.convertArrayToList<AgressionInfo>(diplomacyData, "aggressions");
            _wars = CommandDataUtils.convertArrayToList<WarInfo>(diplomacyData, "wars");
            _unions = CommandDataUtils.convertArrayToList<UnionInfo>(diplomacyData, "unions");
            _unionOffers = CommandDataUtils.convertArrayToList<UnionOfferInfo>(diplomacyData, "unionOffers");
            _conflicts = CommandDataUtils.convertArrayToList<WarInfo>(diplomacyData, "conflicts");

            // Cleared so that placeRelation chooses the earliest expiry from this snapshot only.
            _relation = null;
            foreach (AgressionInfo agressionInfo in _agressions)
            {
                placeRelation(agressionInfo);
            }
            foreach (WarInfo warInfo in _wars)
            {
                placeRelation(warInfo);
            }
            foreach (UnionInfo unionInfo in _unions)
            {
                placeRelation(unionInfo);
            }
            foreach (WarInfo warInfo in _conflicts)
            {
                placeRelation(warInfo);
            }
            foreach (CommandData commandData in diplomacyData.GetArray("bases"))
            {
                _espionageActivityStorages.Add((long)commandData.GetInt("id"), new EspionageActivityStorage(commandData));
            }
            // Reset before the events are raised, so handlers of those events can start another
            // fetch.
            _isUpdatingDiplomacy = false;
            if (OnDiplomacyChange != null)
            {
                OnDiplomacyChange();
            }
            if (OnGetDiplomacyResponse != null)
            {
                OnGetDiplomacyResponse();
            }
        }

        private void onGetDiplomacy(Response response)
        {
            // The stored union callback runs before the rebuild, so it still sees the previous
            // snapshot.
            if (_onRespondToUnionOfferResponse != null)
            {
                _onRespondToUnionOfferResponse();
                _onRespondToUnionOfferResponse = null;
            }
            UpdateDiplomacy(response.data);
        }

        private void placeRelation(DiplomacyRelationInfo relation)
        {
            // Daily attack allowance = basesCount × configured per-asteroid limit; every placed
            // relation starts from this value.
            relation.availableAttackLimit = relation.basesCount * ConfigController.Instance.getConfig<DiplomacyConfig>().attacksLimitAtSameAsteroidPerDay;
            string userName = relation.userName.ToUpper();
            // A duplicate name is logged and skipped, keeping the relation placed first.
            if (_diplomacyRelationsMap.ContainsKey(userName))
            {
                Debug.LogWarning(string.Format("{0} is already exist in diplomacy", relation.userName, _diplomacyRelationsMap[userName]));
                return;
            }
            _diplomacyRelationsMap.Add(userName, relation);
            // Relations with no expiry, or whose expiry has already passed, never become the
            // refresh trigger.
            if (relation.expireAt == 0 || AppGlobalVariables.ServerTick > relation.expireAt)
            {
                return;
            }
            // Keeps the smallest expireAt, e.g. relations expiring at 900 and 700 leave _relation
            // on the one at 700.
            if (_relation == null || relation.expireAt < _relation.expireAt)
            {
                _relation = relation;
            }
        }

        /// <summary>
        /// Runs once a second. When the server tick reaches the earliest relation expiry it fetches
        /// a new snapshot, and the rebuild then picks the next expiry.
        /// </summary>
        private void update()
        {
            if (_isUpdatingDiplomacy || _relation == null || AppGlobalVariables.ServerTick < _relation.expireAt)
            {
                return;
            }
            updateDiplomacy();
        }

        private void onDiplomacyIncreaseWarSlotsLimit(Response response)
        {
            // Local increment only; the next snapshot that carries "extraWarSlots" replaces the
            // value.
            _extraWarSlots++;
        }

        private void onUpdateDiplomacy(Response response)
        {
            updateDiplomacy();
        }

        /// <summary>
        /// This handler and the mission handlers below ignore their argument and only ask for a
        /// refresh; the pending flag merges a burst of events into one fetch.
        /// </summary>
        private void OnIncomingEspionageMissionResult(IncomingEspionageResultInfo mission)
        {
            updateDiplomacy();
        }

        private void OnIncomingRobberyMissionResult(IncomingRobberyResultInfo mission)
        {
            updateDiplomacy();
        }

        private void OnPirateRaidArrived(PirateMissionInfo mission)
        {
            updateDiplomacy();
        }
        
        private void OnCreateEspionage(EspionageMissionInfo mission)
        {
            updateDiplomacy();
        }

        private void OnEspionageArrived(EspionageMissionInfo mission)
        {
            updateDiplomacy();
        }

        private void OnCreateEvacuation(EvacuationSpiesMissionInfo mission)
        {
            updateDiplomacy();
        }

        private void OnEvacuationArrived(EvacuationSpiesMissionInfo mission)
        {
            updateDiplomacy();
        }

        private void OnCreateRobbery(RobberyMissionInfo mission)
        {
            updateDiplomacy();
        }

        private void onDiplomacyChanged(EmptyNotification notification)
        {
            updateDiplomacy();
        }

        private void OnCreateCounterEspionageUnion(CounterEspionageOnAllyMissionInfo mission)
        {
            updateDiplomacy();
        }

        private void OnCounterEspionageUnionArrived(CounterEspionageOnAllyMissionInfo mission)
        {
            updateDiplomacy();
        }

        private void OnRobberyArrived(RobberyMissionInfo mission)
        {
            updateDiplomacy();
        }

        private void OnProfileChangeName(string oldName, string newName, bool isOwn)
        {
            // A change of the player's own name only triggers a refresh, because the map holds no
            // entry for the player.
            if (isOwn)
            {
                updateDiplomacy();
                return;
            }
            oldName = oldName.ToUpper();
            newName = newName.ToUpper();
            if (!_diplomacyRelationsMap.ContainsKey(oldName))
            {
                return;
            }
            DiplomacyRelationInfo relationBase = _diplomacyRelationsMap[oldName];
            // The snapshot lists hold the same relation object, so the new name also shows through
            // them.
            relationBase.userName = newName.ToUpper();
            _diplomacyRelationsMap.Remove(oldName);
            // The entry is moved under the new upper-cased key so lookups work before the refresh
            // arrives. Add throws if a relation is already stored under that name.
            _diplomacyRelationsMap.Add(newName, relationBase);
            updateDiplomacy();
        }

        /// <summary>
        /// Adds an incoming offer locally without a server call and only if none from that user
        /// exists; the next snapshot replaces the list.
        /// </summary>
        public void CreateUnionOfferToMe(string offerMakerUsername)
        {
            if (!HasUnionOfferFrom(offerMakerUsername))
            {
                _unionOffers.Add(new UnionOfferInfo(offerMakerUsername, true));

                if (OnDiplomacyChange != null)
                {
                    OnDiplomacyChange();
                }
            }
        }

        public static void CacheDiplomacyPlayersInfo()
        {
            // Requests short player info for every name in the map; the keys are upper-cased
            // names.
            foreach (string username in DiplomacyService.instance._diplomacyRelationsMap.Keys)
            {
                PlayerShortInfoManager.Get(username, null);
            }
        }

        private void OnMissionsChange(MissionInfo changedMission)
        {
            // A null mission counts as one that affects diplomacy. Only attack limits are
            // recomputed here, with no server fetch.
            if (changedMission != null && !changedMission.UpdatesDiplomacy)
                return;
            updateDiplomacyStatistics();
            if (OnDiplomacyChange == null)
                return;
            OnDiplomacyChange();
        }


        public override void Init()
        {
            base.Init();
        }

        public static int CalcUnionsCapacity()
        {
            // Starts from the configured union limit and applies the player's buffs under this
            // key. The temporary value is read once and destroyed before returning.
            BuffableInt unionSlots = new BuffableInt(
                DiplomacyConfig.Instance.unionsNumLimit, "DIPLOMACY/UNION_SLOT_LIMIT", ShownPlayer.Id, new PredicatesCollection());

            int result = unionSlots.Value;

            unionSlots.Destroy();

            return result;
        }

        public static int CalcPirateRaidsCapacity()
        {
            // Same pattern as CalcUnionsCapacity, using the pirate raid slot limit and its buff
            // key.
            BuffableInt pirateSlots = new BuffableInt(
                DiplomacyConfig.Instance.raidSlotsLimit, "DIPLOMACY/PIRATE_RAID_SLOT_LIMIT", ShownPlayer.Id, new PredicatesCollection());
            int result = pirateSlots.Value;

            pirateSlots.Destroy();

            return result;
        }

        public static int CalcEspionagesCapacity()
        {
            // Extra war slots are added before buffs apply, e.g. a configured limit of 3 plus 1
            // extra slot gives a base of 4 for the buff calculation.
            BuffableInt warSlots = new BuffableInt(
                DiplomacyConfig.Instance.warSlotsLimit + instance.extraWarSlots, "DIPLOMACY/WAR_SLOT_LIMIT", ShownPlayer.Id, new PredicatesCollection());
            int result = warSlots.Value;

            warSlots.Destroy();

            return result;
        }
    }
}
