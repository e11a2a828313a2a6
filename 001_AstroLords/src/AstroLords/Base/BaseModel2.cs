/*
 * One base (asteroid) of a player: its buildings, the construction line of its main building,
 * its movement and place in the cloud, the entities stored on it, and what the client computes
 * between server syncs: free energy and workers, storage capacities, mineral income and spoiling.
 * Generation, capacity, spoiling and income values are buffables bound to the base:
 * ENERGY_GENERATION, RESEARCH_POINTS_GENERATION (from the base type's config value), CAPACITY per
 * category, SPOIL_INTERVAL, SPOIL_COEFFICIENT and INCOME of minerals per hour.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Observers;
using AstroLords.OortCloud;
using AstroLords.Player;

namespace AstroLords.Base
{
    /// <summary>
    /// Observes each of its buildings and passes their changes on to its own observers through
    /// UpdateData.
    /// </summary>
    internal class BaseModel2 : Observable, IReadonlyBaseModel, IObserver
    {
        public const string MineralsIncomeKey = "INCOME";
        public const string MissionSpeedKey = "MISSION_SPEED";
        /// <summary>
        /// The spoil interval before buffs; ServerTick counts milliseconds (see
        /// UpdateMineralsIncomeProgress), so this is one hour.
        /// </summary>
        private const long DefaultSpoilInterval = 3600 * 1000L;

        private readonly long _id;
        private readonly long _playerId;
        private int _index;
        private string _name;
        private BasesConfig.BaseType _type;
        private long _expireAt;
        /// <summary>
        /// Keyed by building id.
        /// </summary>
        private readonly Dictionary<long, BuildingModel> _buildings;
        private readonly ConstructionLine _constructionLine;
        private readonly MovementModel _movement;
        private readonly OortLocationModel _location;
        private ObtainedAccessLevel _accessLevel;
        private long _inspectionTime;
        private long _nextUpdateInspectionTime;
        private EntityContainer _resources;
        private EntityContainer _robbedResources;
        private readonly bool _isDiplomacyBase;
        /// <summary>
        /// Per-category amounts read and written through Get/SetPreSpoiledAmount; a category with
        /// no entry reads as 0.
        /// </summary>
        private readonly Dictionary<EntityCategory, float> _preSpoiled;

        /// <summary>
        /// Notified only when buildings are added, removed or replaced, unlike the base's own
        /// observers, which hear every change.
        /// </summary>
        private readonly Observable _buildingsObservable = new Observable();
        /// <summary>
        /// Notified when the base's entity quantities change.
        /// </summary>
        private readonly Observable _resourceObservable = new Observable();

        public BaseModel2(long baseId, long playerId, int index, string name, BasesConfig.BaseType type, long expireAt,
            Dictionary<long, BuildingModel> buildings, ConstructionLine constructionLine, MovementModel movement,
            OortLocationModel location, ObtainedAccessLevel accessLevel, long inspectionTime, EntityContainer resources,
            EntityContainer robbedResources, bool isDiplomacyBase, Dictionary<EntityCategory, float> spoilResources, long lastSpoilUpdate)
        {
            _id = baseId;
            _playerId = playerId;
            _index = index;
            _name = name;
            _type = type;
            _expireAt = expireAt;
            // A new dictionary, so later changes to the caller's dictionary do not change this
            // base's set of buildings.
            _buildings = new Dictionary<long, BuildingModel>(buildings);
            _constructionLine = constructionLine;
            _movement = movement;
            _location = location;
            _accessLevel = accessLevel;
            _inspectionTime = inspectionTime;
            _resources = resources;
            _robbedResources = robbedResources;
            _isDiplomacyBase = isDiplomacyBase;
            _preSpoiled = spoilResources == null
                ? new Dictionary<EntityCategory, float>()
                : new Dictionary<EntityCategory, float>(spoilResources);
            // An inspected snapshot starts its spoil and income clocks at its inspection time;
            // otherwise both start at the current server tick when no earlier spoil time is given.
            long now = inspectionTime > 0 ? inspectionTime : AppGlobalVariables.ServerTick;
            LastSpoilTime = lastSpoilUpdate > 0 ? lastSpoilUpdate : now;
            PrevMineralsIncomeUpdate = now;
            foreach (BuildingModel building in _buildings.Values)
            {
                // Subscribing here is what routes each building's changes into UpdateData.
                building.AddObserver(this);
            }
        }

        #region Identity

        public long Id
        {
            get { return _id; }
        }

        public long PlayerId
        {
            get { return _playerId; }
        }

        public PlayerModel Owner
        {
            // Looked up by id on each access; other members check it for null before use.
            get { return PlayerModel.GetPlayer(_playerId); }
        }

        public int Index
        {
            get { return _index; }
        }

        public BasesConfig.BaseType Type
        {
            get { return _type; }
        }

        public string Name
        {
            get { return _name; }
        }

        public void ChangeName(string newName)
        {
            _name = newName;
            NotifyObservers();
        }

        public long ExpirationTime
        {
            get { return _expireAt; }
        }

        public void ChangeExpirationTime(long newExpirationTime)
        {
            _expireAt = newExpirationTime;
            NotifyObservers();
        }

        public ObtainedAccessLevel AccessLevel
        {
            get { return _accessLevel; }
        }

        public bool FullControl
        {
            get { return _accessLevel == ObtainedAccessLevel.FULL_CONTROLL; }
        }

        public long InspectionTime
        {
            get { return _inspectionTime; }
        }

        /// <summary>
        /// Any non-zero inspection time counts as inspected.
        /// </summary>
        public bool Inspected
        {
            get { return _inspectionTime > 0; }
        }

        public long NextUpdateInspectionTime
        {
            get { return _nextUpdateInspectionTime; }
        }

        #endregion

        #region Place and movement

        public IReadonlyOortLocationModel Location
        {
            get { return _location; }
        }

        public IReadonlyMovementModel Movement
        {
            get { return _movement; }
        }

        public OortAsteroidModel OortModel
        {
            get
            {
                PlayerModel owner = Owner;
                // A new object on each access, built from the owner's asteroid type and name and
                // this base's id; it needs Owner to be found.
                return new OortAsteroidModel(OortAsteroidModel.GetAsteroidType(owner), owner.Name, _id, string.Empty);
            }
        }

        public void UpdateLocation(IReadonlyOortLocationModel location)
        {
            // Coordinates are copied into the existing location object, so anyone holding Location
            // sees the new place.
            _location.SetLocation(location.Longitude, location.Latitude);
            NotifyObservers();
        }

        public void UpdateMovement(MovementModel movement)
        {
            _movement.UpdateFrom(movement);
            NotifyObservers();
        }

        #endregion

        #region Buildings

        public IEnumerable<IReadonlyBuildingModel> Buildings
        {
            // A copy of the values, so callers may remove buildings while iterating; the base tick
            // does this and re-checks ContainsBuilding for each one.
            get { return new List<IReadonlyBuildingModel>(_buildings.Values); }
        }

        public int BuildingsCount
        {
            get { return _buildings.Count; }
        }

        public IObservable BuildingsObservable
        {
            get { return _buildingsObservable; }
        }

        public bool ContainsBuilding(long buildingId)
        {
            return _buildings.ContainsKey(buildingId);
        }

        public IReadonlyBuildingModel GetBuildingById(long id)
        {
            BuildingModel building;
            return _buildings.TryGetValue(id, out building) ? building : null;
        }

        /// <summary>
        /// Returns the first match in dictionary order; use GetBuildingsByType when several
        /// buildings share a type.
        /// </summary>
        public IReadonlyBuildingModel GetBuildingByType(EntityType buildingType)
        {
            foreach (BuildingModel building in _buildings.Values)
            {
                if (building.BuildingType == buildingType)
                {
                    return building;
                }
            }
            return null;
        }

        public IEnumerable<IReadonlyBuildingModel> GetBuildingsByType(EntityType buildingType)
        {
            var result = new List<IReadonlyBuildingModel>();
            foreach (BuildingModel building in _buildings.Values)
            {
                if (building.BuildingType == buildingType)
                {
                    result.Add(building);
                }
            }
            return result;
        }

        public IReadonlyBuildingModel MainBuilding
        {
            get { return GetBuildingByType(EntityType.MainBuilding); }
        }

        public IReadonlyStarbaseModel Starbase
        {
            get
            {
                // The first building that implements the starbase interface, or null.
                foreach (BuildingModel building in _buildings.Values)
                {
                    IReadonlyStarbaseModel starbase = building as IReadonlyStarbaseModel;
                    if (starbase != null)
                    {
                        return starbase;
                    }
                }
                return null;
            }
        }

        public IReadonlyConstructionLine ConstructionLine
        {
            get { return _constructionLine; }
        }

        /// <summary>
        /// The same object as ConstructionLine, exposed with its mutable type.
        /// </summary>
        public ConstructionLine ConstructionLineModel
        {
            get { return _constructionLine; }
        }

        private void AddBuilding(BuildingModel building)
        {
            // An entry with the same id is overwritten without being destroyed, so StartBuilding
            // destroys the old building first.
            _buildings[building.Id] = building;
            building.AddObserver(this);
        }

        /// <summary>
        /// Adds the building the server started to build, with the process that builds it.
        /// </summary>
        public void StartBuilding(long buildingId, Astrolords.Datatypes.CommandData buildingData, ConveyorModel conveyor, long serverTime)
        {
            BuildingModel building = BuildingModelDeserializer.Create(_id, _index, _playerId, buildingData, conveyor, serverTime);
            BuildingModel old;
            if (_buildings.TryGetValue(buildingId, out old))
            {
                old.Destroy();
            }
            AddBuilding(building);
            _buildingsObservable.NotifyObservers();
            NotifyObservers();
        }

        /// <summary>
        /// An unknown id does nothing; otherwise the building is destroyed, removed from the
        /// construction line and reported to buffs before both observables fire.
        /// </summary>
        public void RemoveBuilding(long id)
        {
            BuildingModel building;
            if (!_buildings.TryGetValue(id, out building))
            {
                return;
            }
            _buildings.Remove(id);
            building.Destroy();
            _constructionLine.Remove(id);
            BuffsController.OnBuildingChanged(_playerId, id);
            _buildingsObservable.NotifyObservers();
            NotifyObservers();
        }

        #endregion

        #region Entities

        public EntityContainer BaseResources
        {
            get { return _resources; }
        }

        public EntityContainer ResourcesToBeRobbed
        {
            // A missing container reads as a new empty one on each access.
            get { return _robbedResources ?? new EntityContainer(new Dictionary<EntityType, int>()); }
        }

        public int EntitiesCountOnBase(EntityType type)
        {
            // Entities the user stores are counted on the owning player, not on the base; without
            // an owner the base container is used.
            if (Entity.IsUserStorable(type) && Owner != null)
            {
                return Owner.EntitiesCount(type);
            }
            return _resources.GetQuantityInEntityType(type);
        }

        /// <summary>
        /// Energy and workers return what is free after consumption, not the stock: 10 workers with
        /// 7 in use gives 3.
        /// </summary>
        public int FreeEntitiesCountOnBase(EntityType type)
        {
            switch (type)
            {
                case EntityType.Energy:
                    return FreeEnergy;
                case EntityType.Worker:
                    return FreeWorkers;
                default:
                    if (Entity.IsUserStorable(type) && Owner != null)
                    {
                        return Owner.EntitiesCount(type);
                    }
                    return EntitiesCountOnBase(type);
            }
        }

        public bool EnoughResources(EntityType resource, int amount)
        {
            return FreeEntitiesCountOnBase(resource) >= amount;
        }

        public bool EnoughResources(EntityContainer prices)
        {
            // An empty price list is always affordable; the check stops at the first entity that
            // is short.
            foreach (KeyValuePair<EntityType, int> price in prices.Quantities)
            {
                if (!EnoughResources(price.Key, price.Value))
                {
                    return false;
                }
            }
            return true;
        }

        public IEnumerable<EntityType> CountableEntitiesOnBase()
        {
            return new List<EntityType>(_resources.Quantities.Keys);
        }

        /// <summary>
        /// Sums only the base's own container, so entities held on the player are not counted.
        /// </summary>
        public int EntitiesCountByCategoryOnBase(EntityCategory type)
        {
            int count = 0;
            foreach (KeyValuePair<EntityType, int> pair in _resources.Quantities)
            {
                if (Entity.EntityTypeToCategory(pair.Key) == type)
                {
                    count += pair.Value;
                }
            }
            return count;
        }

        public int AddToEntitiesCountOnBase(EntityType type, int val)
        {
            // Reads the current count and sets the total; no bound is applied here.
            return ChangeEntitiesCountOnBase(type, EntitiesCountOnBase(type) + val);
        }

        public int SubtractEntitiesCountOnBase(EntityType type, int val)
        {
            return ChangeEntitiesCountOnBase(type, EntitiesCountOnBase(type) - val);
        }

        /// <summary>
        /// Sets an absolute value; user-storable types go to the owner and return its result, while
        /// base-held types notify resource observers here and return val.
        /// </summary>
        public int ChangeEntitiesCountOnBase(EntityType type, int val)
        {
            if (Entity.IsUserStorable(type) && Owner != null)
            {
                return Owner.ChangeEntitiesCount(type, val);
            }
            _resources.SetQuantityInEntityType(type, val);
            OnResourceChanged(type);
            return val;
        }

        public void ResetCountables()
        {
            // Empties the existing container in place, so references to BaseResources see it
            // emptied.
            _resources.Quantities.Clear();
            _resourceObservable.NotifyObservers();
            NotifyObservers();
        }

        private void OnResourceChanged(EntityType type)
        {
            _resourceObservable.NotifyObservers();
            PlayerModel owner = Owner;
            if (owner != null)
            {
                // The owner is told which type changed on which base.
                owner.OnResourceChangedOnBase(type, _id);
            }
        }

        public void AddResourceObserver(IObserver observer)
        {
            _resourceObservable.AddObserver(observer);
        }

        public void RemoveResourceObserver(IObserver observer)
        {
            _resourceObservable.RemoveObserver(observer);
        }

        /// <summary>
        /// Pairs with EndResourcesBatchChange on the resource observable.
        /// </summary>
        public void StartResourcesBatchChange()
        {
            _resourceObservable.StartBatchChange();
        }

        public void EndResourcesBatchChange()
        {
            _resourceObservable.EndBatchChange();
        }

        #endregion

        #region Energy, workers, science

        public int EnergyConsumption
        {
            get
            {
                // Movement energy, every building's consumption and each starbase item under
                // repair are summed.
                int consumption = _movement == null ? 0 : _movement.EnergyConsumption;
                foreach (BuildingModel building in _buildings.Values)
                {
                    consumption += building.EnergyConsumption;
                }
                foreach (var equipment in RepairingStarbaseEquipment())
                {
                    consumption += equipment.repairRequirementInfo.energy;
                }
                return consumption;
            }
        }

        public int WorkersConsumption
        {
            get
            {
                int consumption = 0;
                foreach (BuildingModel building in _buildings.Values)
                {
                    consumption += building.WorkerConsumption;
                }
                foreach (var equipment in RepairingStarbaseEquipment())
                {
                    consumption += equipment.repairRequirementInfo.workers;
                }
                return consumption;
            }
        }

        /// <summary>
        /// Lazily yields cannons, then radars, that are repairing and carry repair requirements; a
        /// base without a starbase yields nothing.
        /// </summary>
        private IEnumerable<AstroLords.Base.Buildings.Starbase.IReadonlyStarbaseEquipmentModel> RepairingStarbaseEquipment()
        {
            IReadonlyStarbaseModel starbase = Starbase;
            if (starbase == null)
            {
                yield break;
            }
            foreach (var cannon in starbase.Cannons)
            {
                if (cannon.repairing && cannon.repairRequirementInfo != null)
                {
                    yield return cannon;
                }
            }
            foreach (var radar in starbase.Radars)
            {
                if (radar.repairing && radar.repairRequirementInfo != null)
                {
                    yield return radar;
                }
            }
        }

        public int EnergyGeneration
        {
            get { return BuffedValue(EnergyGenerationBuffClone); }
        }

        public int FreeEnergy
        {
            // Can go negative: generating 50 while consuming 60 gives -10, which the auto-pausing
            // check reacts to.
            get { return EnergyGeneration - EnergyConsumption; }
        }

        public int FreeWorkers
        {
            // Worker stock on the base minus what buildings and repairs use.
            get { return EntitiesCountOnBase(EntityType.Worker) - WorkersConsumption; }
        }

        public int ScienceGeneration
        {
            get { return BuffedValue(ScienceGenerationBuffClone); }
        }

        /// <summary>
        /// Restricts buff lookups to this base's id.
        /// </summary>
        private PredicatesCollection BasePredicates
        {
            get { return new PredicatesCollection().AddBaseId((int)_id); }
        }

        /// <summary>
        /// Reads the value and then destroys the temporary buffable, so each read builds and
        /// releases a new one.
        /// </summary>
        private static int BuffedValue(BuffableInt buffable)
        {
            int value = buffable.Value;
            buffable.Destroy();
            return value;
        }

        public BuffableInt EnergyGenerationBuffClone
        {
            // The base value is 0, so all energy generation comes from buffs; each access creates
            // a new buffable that the caller owns.
            get { return new BuffableInt(0, PredicateContainerManager.EnergyGeneration, _playerId, BasePredicates); }
        }

        public BuffableInt ScienceGenerationBuffClone
        {
            get
            {
                int baseValue = 0;
                // Only main and secondary bases get the configured research points as a base
                // value; other types start at 0.
                if (BasesConfig.IsMainOrSecondary(_type))
                {
                    baseValue = (int)BasesConfig.Instance.GetBaseConfig(_type).ResearchPointsGeneration;
                }
                return new BuffableInt(baseValue, PredicateContainerManager.ResearchPointsGeneration, _playerId, BasePredicates);
            }
        }

        public float MissionSpeed
        {
            get
            {
                // Starts at 1 before buffs are applied.
                var buffable = new BuffableFloat(1f, MissionSpeedKey, _playerId, BasePredicates);
                float value = buffable.Value;
                buffable.Destroy();
                return value;
            }
        }

        #endregion

        #region Storage

        private static bool HasStorage(EntityCategory category)
        {
            // Only these five categories have storage limits.
            switch (category)
            {
                case EntityCategory.Resource:
                case EntityCategory.Microchip:
                case EntityCategory.Minibot:
                case EntityCategory.People:
                case EntityCategory.Shell:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// What the base stores of the category; -1 for a category without storage limit.
        /// </summary>
        public int GetStorageCapacity(EntityCategory category)
        {
            if (!HasStorage(category))
            {
                return -1;
            }
            // The base value is 0, so capacity comes wholly from CAPACITY buffs for the category.
            return BuffedValue(GetStorageCapacityBuffClone(category));
        }

        public BuffableInt GetStorageCapacityBuffClone(EntityCategory category)
        {
            return new BuffableInt(0, PredicateContainerManager.Capacity, _playerId, BasePredicates.AddCategory(category));
        }

        public bool IsOverlimit(EntityCategory entity)
        {
            int capacity = GetStorageCapacity(entity);
            // Strictly greater: a count equal to capacity is not over the limit, and a category
            // without storage never is.
            return capacity != -1 && EntitiesCountByCategoryOnBase(entity) > capacity;
        }

        #endregion

        #region Minerals income

        public long MineralsIncomePerHour
        {
            get
            {
                var buffable = new BuffableLong(0, MineralsIncomeKey, _playerId, BasePredicates.AddEntityType(EntityType.Minerals));
                long value = buffable.Value;
                buffable.Destroy();
                return value;
            }
        }

        public long MineralPontsPerOneMineral
        {
            get { return 1; }
        }

        /// <summary>
        /// The ServerTick at which income progress was last added.
        /// </summary>
        public long PrevMineralsIncomeUpdate { get; private set; }

        /// <summary>
        /// Minerals mined but not yet credited as whole units; OnMineralsMined takes credited
        /// amounts out.
        /// </summary>
        public float MineralsIncomeFractional { get; private set; }

        /// <summary>
        /// Adds the minerals mined at the rate since the last update.
        /// </summary>
        public void UpdateMineralsIncomeProgress(float incomePerSecond)
        {
            long now = AppGlobalVariables.ServerTick;
            // At 0.5 per second and 4000 ms elapsed, 2.0 is added; if the clock went back, nothing
            // is added but the reference time still moves to now.
            if (now > PrevMineralsIncomeUpdate)
            {
                MineralsIncomeFractional += incomePerSecond * (now - PrevMineralsIncomeUpdate) / 1000f;
            }
            PrevMineralsIncomeUpdate = now;
        }

        public void OnMineralsMined(int minerals)
        {
            // Moves whole minerals from the fraction to the base's stock.
            MineralsIncomeFractional -= minerals;
            AddToEntitiesCountOnBase(EntityType.Minerals, minerals);
        }

        #endregion

        #region Spoiling

        public long LastSpoilTime { get; set; }

        public long SpoilInterval
        {
            get
            {
                var buffable = new BuffableLong(DefaultSpoilInterval, PredicateContainerManager.SpoilInterval, _playerId, BasePredicates);
                long value = buffable.Value;
                buffable.Destroy();
                // Held at 1 or more, so no buff can bring the interval to zero or below.
                return Math.Max(1L, value);
            }
        }

        public float SpoilCoeficient
        {
            get
            {
                // The base value is 0, so without buffs nothing spoils by coefficient.
                var buffable = new BuffableFloat(0f, PredicateContainerManager.SpoilCoeficient, _playerId, BasePredicates);
                float value = buffable.Value;
                buffable.Destroy();
                return value;
            }
        }

        public float GetPreSpoiledAmount(EntityCategory category)
        {
            float amount;
            return _preSpoiled.TryGetValue(category, out amount) ? amount : 0f;
        }

        public void SetPreSpoiledAmount(EntityCategory category, float amount)
        {
            _preSpoiled[category] = amount;
        }

        #endregion

        #region Observing, copies

        /// <summary>
        /// Called by observed buildings; their change becomes a change of the base.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            NotifyObservers();
        }

        public BaseModel2 Clone()
        {
            var buildings = new Dictionary<long, BuildingModel>();
            foreach (BuildingModel building in _buildings.Values)
            {
                buildings.Add(building.Id, building.Clone());
            }
            // Buildings, construction line, movement, location and containers are cloned; the
            // pre-spoiled map is copied by the constructor.
            var clone = new BaseModel2(_id, _playerId, _index, _name, _type, _expireAt, buildings, _constructionLine.Clone(),
                _movement.Clone(), _location.Clone(), _accessLevel, _inspectionTime, _resources.Clone(),
                _robbedResources == null ? null : _robbedResources.Clone(), _isDiplomacyBase, _preSpoiled, LastSpoilTime);
            // Income and inspection timing are not constructor arguments, so they are copied
            // afterwards.
            clone.PrevMineralsIncomeUpdate = PrevMineralsIncomeUpdate;
            clone.MineralsIncomeFractional = MineralsIncomeFractional;
            clone._nextUpdateInspectionTime = _nextUpdateInspectionTime;
            return clone;
        }

        public void UpdateFrom(IReadonlyBaseModel baseModel)
        {
            UpdateFrom(baseModel, baseModel.Location);
        }

        /// <summary>
        /// Takes the other model's state, with the location given; buildings that stay keep their
        /// objects, so their observers stay attached.
        /// </summary>
        public void UpdateFrom(IReadonlyBaseModel baseModel, IReadonlyOortLocationModel location)
        {
            // The cast throws unless the source is a BaseModel2.
            BaseModel2 other = (BaseModel2)baseModel;
            StartBatchChange();
            _index = other._index;
            _name = other._name;
            _type = other._type;
            _expireAt = other._expireAt;
            _accessLevel = other._accessLevel;
            _inspectionTime = other._inspectionTime;
            _nextUpdateInspectionTime = other._nextUpdateInspectionTime;
            // Spoil state is taken only when the source is newer: with own 5000 and source 4000,
            // this base keeps its own values.
            if (other.LastSpoilTime > LastSpoilTime)
            {
                LastSpoilTime = other.LastSpoilTime;
                _preSpoiled.Clear();
                foreach (KeyValuePair<EntityCategory, float> pair in other._preSpoiled)
                {
                    _preSpoiled[pair.Key] = pair.Value;
                }
            }

            bool buildingsChanged = false;
            // Keys are copied because entries are removed during the loop.
            foreach (long id in new List<long>(_buildings.Keys))
            {
                if (!other._buildings.ContainsKey(id))
                {
                    BuildingModel removed = _buildings[id];
                    _buildings.Remove(id);
                    removed.Destroy();
                    buildingsChanged = true;
                }
            }
            foreach (BuildingModel building in other._buildings.Values)
            {
                BuildingModel own;
                // A building is reused only if its class and building type both match; otherwise a
                // clone of the source's building replaces it, so the source's objects are never
                // shared.
                if (_buildings.TryGetValue(building.Id, out own) && own.GetType() == building.GetType() && own.BuildingType == building.BuildingType)
                {
                    own.UpdateFrom(building);
                }
                else
                {
                    if (own != null)
                    {
                        own.Destroy();
                    }
                    AddBuilding(building.Clone());
                    buildingsChanged = true;
                }
            }

            _constructionLine.UpdateFrom(other._constructionLine);
            _movement.UpdateFrom(other._movement);
            // A null or empty location keeps the current place.
            if (location != null && !location.IsEmpty)
            {
                _location.SetLocation(location.Longitude, location.Latitude);
            }

            // A new container object, so references obtained earlier from BaseResources no longer
            // follow this base.
            _resources = other._resources.Clone();
            _robbedResources = other._robbedResources == null ? null : other._robbedResources.Clone();
            _resourceObservable.NotifyObservers();

            // Updating buildings in place does not notify the buildings observable.
            if (buildingsChanged)
            {
                _buildingsObservable.NotifyObservers();
            }
            NotifyObservers();
            EndBatchChange();
        }

        public void Destroy()
        {
            // Destroys owned buildings, the construction line and movement, then drops all
            // observers of all three observables.
            foreach (BuildingModel building in _buildings.Values)
            {
                building.Destroy();
            }
            _buildings.Clear();
            _constructionLine.Destroy();
            _movement.Destroy();
            _buildingsObservable.ClearObservers();
            _resourceObservable.ClearObservers();
            ClearObservers();
        }

        #endregion

        public override string ToString()
        {
            return string.Format("[BaseModel2: Id={0}, Index={1}, Name={2}, Type={3}, Buildings={4}, {5}]",
                _id, _index, _name, _type, _buildings.Count, _constructionLine);
        }
    }
}
