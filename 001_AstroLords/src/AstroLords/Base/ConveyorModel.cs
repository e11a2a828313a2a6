/*
 * One process slot of a base: the construction, upgrade, branch change or salvage of a building
 * (slots of the main building) or the production of one entity type by a factory. It gathers work
 * points at its performance (points per millisecond of server time) while it is assigned, not
 * paused and not waiting in the construction queue, and is completed once it holds the points of
 * its whole order: the product's points times the ordered count. Consumption, performance and the
 * order limit are buffables bound to the base, the building and the product.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Datatypes;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using BaseLogic;

namespace AstroLords.Base
{
    /// <summary>
    /// Owns four buffables, made in the constructor and remade by UpdateFrom when what they depend
    /// on changes. Destroy releases them, and each Clone makes its own set, which also needs a
    /// Destroy.
    /// </summary>
    public class ConveyorModel : Observable, IReadonlyConveyorModel, IAutoPausable
    {
        /// <summary>
        /// Without buffs, a process gathers one point per millisecond and takes one product per
        /// order.
        /// </summary>
        private const long BasePerformance = 1;
        private const int BaseMaxOrderCount = 1;

        private long _id;
        private readonly long _baseId;
        private readonly int _baseIndex;
        private readonly long _playerId;
        private readonly long _buildingId;
        private EntityType _buildingType;
        private int _buildingLevel;
        private ProcessType _processType;
        private EntityType _resultType;
        private ProductConfig _config;
        private ConveyorSlotConfig _slotConfig;
        private int _orderedCount;
        /// <summary>
        /// Kept as a double; CompletedPoints truncates it to a whole number.
        /// </summary>
        private double _completedPoints;
        /// <summary>
        /// The server time up to which _completedPoints has been counted. UpdatePoints advances it
        /// even while not working, so idle time is never counted later.
        /// </summary>
        private long _lastUpdateTime;
        private bool _manualPaused;
        private bool _autoPaused;
        private bool _inQueue;

        private BuffableLong _performance;
        private BuffableInt _workersConsumption;
        private BuffableInt _energyConsumption;
        private BuffableInt _maxOrderCount;

        public ConveyorModel(long id, long baseId, int baseIndex, long playerId, long buildingId, EntityType buildingType,
            int buildingLevel, ProcessType processType, EntityType resultType, ProductConfig config,
            ConveyorSlotConfig slotConfig, int orderedCount, double completedPoints, long lastUpdateTime,
            bool manualPaused, bool autoPaused, bool inQueue)
        {
            _id = id;
            _baseId = baseId;
            _baseIndex = baseIndex;
            _playerId = playerId;
            _buildingId = buildingId;
            _buildingType = buildingType;
            _buildingLevel = buildingLevel;
            _processType = processType;
            _resultType = resultType;
            _config = config;
            _slotConfig = slotConfig;
            _orderedCount = orderedCount;
            _completedPoints = completedPoints;
            _lastUpdateTime = lastUpdateTime;
            _manualPaused = manualPaused;
            _autoPaused = autoPaused;
            _inQueue = inQueue;
            CreateBuffables();
        }

        #region Buffables

        /// <summary>
        /// The points per millisecond that the main building puts into a construction, upgrade,
        /// branch change or salvage of a building of the product type. The caller destroys it.
        /// </summary>
        public static BuffableLong GetConstractionPerformanceBuffable(long playerId, long baseId, long buildingId,
            EntityType processingBuildingType, int level, EntityType productType)
        {
            // Starts from BasePerformance, with buffs matched on the base id and the product type.
            return new BuffableLong(BasePerformance, PredicateContainerManager.Perfomance, playerId, Predicates(baseId, productType));
        }

        /// <summary>
        /// The workers and energy that a running process holds, from the product's config values.
        /// The caller destroys both.
        /// </summary>
        public static void GetConsumptionBuffables(int workers, int energy, long playerId, long baseId, long buildingId,
            EntityType buildingType, EntityType productType, ProcessType process, out BuffableInt workersBuffable, out BuffableInt energyBuffable)
        {
            // The base values are the config's workers and energy, raised or lowered by buffs on
            // the same base and product predicates.
            workersBuffable = new BuffableInt(workers, PredicateContainerManager.WorkersConsumption, playerId, Predicates(baseId, productType));
            energyBuffable = new BuffableInt(energy, PredicateContainerManager.EnergyConsumption, playerId, Predicates(baseId, productType));
        }

        private static PredicatesCollection Predicates(long baseId, EntityType productType)
        {
            return new PredicatesCollection().AddBaseId((int)baseId).AddEntityType(productType);
        }

        private bool IsBuildingModification
        {
            // Any process other than NORMAL is a building construction, upgrade, branch change or
            // salvage run by the main building.
            get { return _processType != ProcessType.NORMAL; }
        }

        private void CreateBuffables()
        {
            // Without a config, both consumptions start from 0.
            int workers = _config != null ? _config.WorkersConsumption : 0;
            int energy = _config != null ? _config.EnergyConsumption : 0;
            if (IsBuildingModification)
            {
                _performance = GetConstractionPerformanceBuffable(_playerId, _baseId, _buildingId, EntityType.MainBuilding, _buildingLevel, _resultType);
            }
            else
            {
                _performance = new BuffableLong(BasePerformance, PredicateContainerManager.Perfomance, _playerId, Predicates(_baseId, _resultType));
            }
            GetConsumptionBuffables(workers, energy, _playerId, _baseId, _buildingId, _buildingType, _resultType, _processType,
                out _workersConsumption, out _energyConsumption);
            // The key joins ConstructionSlot and MaxOrderCount with "/", with 1 as the base value.
            _maxOrderCount = new BuffableInt(BaseMaxOrderCount, PredicateContainerManager.ConstructionSlot + "/" + PredicateContainerManager.MaxOrderCount, _playerId, Predicates(_baseId, _resultType));
        }

        private void DestroyBuffables()
        {
            // Each buffable is set to null after Destroy, so a second call does nothing, and the
            // readers fall back to 0 or BasePerformance.
            if (_performance != null)
            {
                _performance.Destroy();
                _performance = null;
            }
            if (_workersConsumption != null)
            {
                _workersConsumption.Destroy();
                _workersConsumption = null;
            }
            if (_energyConsumption != null)
            {
                _energyConsumption.Destroy();
                _energyConsumption = null;
            }
            if (_maxOrderCount != null)
            {
                _maxOrderCount.Destroy();
                _maxOrderCount = null;
            }
        }

        private static int ValueOf(BuffableInt buffable)
        {
            // A missing buffable reads as 0, so after Destroy the consumptions and MaxOrderCount
            // are 0.
            return buffable == null ? 0 : buffable.Value;
        }

        #endregion

        public long Id
        {
            get { return _id; }
        }

        public long BaseId
        {
            get { return _baseId; }
        }

        public int BaseIndex
        {
            get { return _baseIndex; }
        }

        public long PlayerId
        {
            get { return _playerId; }
        }

        public long BuildingId
        {
            get { return _buildingId; }
        }

        public ProcessType ProcessType
        {
            get { return _processType; }
        }

        public ProductConfig Config
        {
            get { return _config; }
        }

        public ConveyorSlotConfig SlotConfig
        {
            get { return _slotConfig; }
        }

        public EntityType ResultType
        {
            get { return _resultType; }
        }

        public int OrderedCount
        {
            get { return _orderedCount; }
        }

        public long LastUpdateTime
        {
            get { return _lastUpdateTime; }
        }

        public bool IsAssigned
        {
            // An order count of 0 marks an empty factory slot, as Unassign leaves it.
            get { return _orderedCount > 0; }
        }

        public bool IsInQueue
        {
            get { return _inQueue; }
        }

        public bool ManualPaused
        {
            get { return _manualPaused; }
        }

        public bool AutoPaused
        {
            get { return _autoPaused; }
            set
            {
                // The same value returns with no notification. Otherwise points are settled under
                // the old pause state first, so time before the change is counted or skipped
                // correctly.
                if (_autoPaused == value)
                {
                    return;
                }
                UpdatePoints();
                _autoPaused = value;
                NotifyObservers();
            }
        }

        public bool IsPaused
        {
            get { return _manualPaused || _autoPaused; }
        }

        /// <summary>
        /// Whether it gathers points now, and so holds its workers and energy.
        /// </summary>
        private bool IsWorking
        {
            // A process waiting in the queue, paused, completed or with no order gathers nothing
            // and reports zero consumption.
            get { return IsAssigned && !_inQueue && !IsPaused && !IsCompleted; }
        }

        private IReadonlyBaseModel BaseModel
        {
            get
            {
                PlayerModel player = PlayerModel.GetPlayer(_playerId);
                return player == null ? null : player.GetBaseModel(_baseId);
            }
        }

        public IReadonlyBuildingModel ParentBuilding
        {
            get
            {
                IReadonlyBaseModel baseModel = BaseModel;
                return baseModel == null ? null : baseModel.GetBuildingById(_buildingId);
            }
        }

        public IReadonlyBuildingModel ObsoleteParentBuilding
        {
            get
            {
                IReadonlyBaseModel shownBase = BaseView2.ShownBase;
                // Looks the building up on the base currently shown, which may be a different base
                // than _baseId; it is null when no base is shown.
                return shownBase == null ? null : shownBase.GetBuildingById(_buildingId);
            }
        }

        #region Consumption

        public int WorkerConsumption
        {
            // Zero whenever the process is not working, so a base's used totals count only running
            // processes.
            get { return IsWorking ? ValueOf(_workersConsumption) : 0; }
        }

        public int EnergyConsumption
        {
            get { return IsWorking ? ValueOf(_energyConsumption) : 0; }
        }

        public int AutoPausableWorkersConsumption
        {
            // The full buffed amount whatever the state, that is, what the process needs when it
            // runs.
            get { return ValueOf(_workersConsumption); }
        }

        public int AutoPausableEnergyConsumption
        {
            get { return ValueOf(_energyConsumption); }
        }

        public bool EnoughEnergyWhenActive()
        {
            IReadonlyBaseModel baseModel = BaseModel;
            // Adds back what this process already holds, so a running process is not counted
            // twice. For example, it needs 10 and holds 10 with 0 free, which gives true; paused,
            // it holds 0 with 5 free, which gives false. With no base the answer is true.
            return baseModel == null || EnergyConsumption + baseModel.FreeEnergy >= ValueOf(_energyConsumption);
        }

        public bool EnoughWorkersWhenActive()
        {
            IReadonlyBaseModel baseModel = BaseModel;
            return baseModel == null || WorkerConsumption + baseModel.FreeWorkers >= ValueOf(_workersConsumption);
        }

        #endregion

        #region Points and time

        public long Performance
        {
            // Kept at least 1 so the divisions below never divide by zero and a working process
            // always advances.
            get { return _performance == null ? BasePerformance : Math.Max(1L, _performance.Value); }
        }

        public long RequiredPoints
        {
            // An order count of 0 counts as 1; for example, 500 points with 3 ordered need 1500.
            get { return _config == null ? 0 : _config.Points * Math.Max(1, _orderedCount); }
        }

        public long CompletedPoints
        {
            get { return (long)_completedPoints; }
        }

        public bool IsCompleted
        {
            // An unassigned slot is never completed, whatever its points.
            get { return IsAssigned && _completedPoints >= RequiredPoints; }
        }

        public long RemainingTime
        {
            get
            {
                // For example, 1500 required, 1000 completed and performance 3 leave 500 / 3 =
                // 166.67, which is rounded up to 167 ms so the last partial millisecond counts.
                double left = RequiredPoints - _completedPoints;
                if (left <= 0)
                {
                    return 0;
                }
                return (long)Math.Ceiling(left / Performance);
            }
        }

        public long EstimatedCompletionTime
        {
            // Counted from the last update, not from now, and it assumes the process keeps working
            // with no pause.
            get { return _lastUpdateTime + RemainingTime; }
        }

        public long DurationPerOneProduct
        {
            // Integer division truncates, so 500 points at performance 3 give 166, while
            // RemainingTime rounds up. The initial value uses performance 1 and so equals Points.
            get { return _config == null ? 0 : _config.Points / Performance; }
        }

        public long InitialDurationPerOneProduct
        {
            get { return _config == null ? 0 : _config.Points / BasePerformance; }
        }

        /// <summary>
        /// Products made per second while working.
        /// </summary>
        public float ProductsPerSecond
        {
            get
            {
                if (_config == null || _config.Points <= 0)
                {
                    return 0f;
                }
                // There are 1000 ms in a second; for example, performance 2 and 500 points give 4
                // products per second.
                return 1000f * Performance / _config.Points;
            }
        }

        public float Progress
        {
            get
            {
                long required = RequiredPoints;
                if (required <= 0)
                {
                    // When no points are required, an assigned process reads as done and an empty
                    // slot as 0.
                    return IsAssigned ? 1f : 0f;
                }
                return (float)Math.Min(1.0, _completedPoints / required);
            }
        }

        public string TimeLeft
        {
            get { return RemainingTime.ToDayHourMinutesSecondsString(); }
        }

        /// <summary>
        /// Adds the points gathered since the last update, up to the server time.
        /// </summary>
        public void UpdatePoints()
        {
            UpdatePoints(AppGlobalVariables.ServerTick);
        }

        private void UpdatePoints(long time)
        {
            // A time not after the last update changes nothing, so earlier or repeated times never
            // take points away.
            if (time <= _lastUpdateTime)
            {
                return;
            }
            // The working state is read once before adding, since adding can make IsCompleted
            // true.
            bool working = IsWorking;
            if (working)
            {
                // For example, last update 1000, time 1500 and performance 2 add 1000 points,
                // capped at RequiredPoints so any surplus is lost.
                _completedPoints = Math.Min(RequiredPoints, _completedPoints + (double)(time - _lastUpdateTime) * Performance);
            }
            // The clock advances even when idle, so idle time is not counted after the process
            // resumes.
            _lastUpdateTime = time;
            // Notifies only when points could have changed.
            if (working)
            {
                NotifyObservers();
            }
        }

        #endregion

        #region Price and orders

        public int MaxOrderCount
        {
            get { return ValueOf(_maxOrderCount); }
        }

        /// <summary>
        /// The price of the whole order, as a new container.
        /// </summary>
        public EntityContainer Price
        {
            get
            {
                // The config's price is cloned, so Multiply never changes it; without a config the
                // result is an empty container.
                EntityContainer price = _config == null ? new EntityContainer(new Dictionary<EntityType, int>()) : _config.Price.Clone();
                if (_orderedCount > 1)
                {
                    price.Multiply(_orderedCount, false);
                }
                return price;
            }
        }

        public bool EnoughEntitiesOnShownBase(EntityType inType)
        {
            if (_config == null || BaseView2.ShownBase == null)
            {
                return false;
            }
            // Compares against the price of one product, not of the whole order.
            return BaseView2.ShownBase.FreeEntitiesCountOnBase(inType) >= _config.Price.GetQuantityInEntityType(inType);
        }

        /// <summary>
        /// The first entity type that one product costs.
        /// </summary>
        public EntityType GetMaterialType()
        {
            if (_config != null)
            {
                // Follows the enumeration order of Quantities and skips zero entries. It returns
                // None when there is no config or no positive entry.
                foreach (KeyValuePair<EntityType, int> pair in _config.Price.Quantities)
                {
                    if (pair.Value > 0)
                    {
                        return pair.Key;
                    }
                }
            }
            return EntityType.None;
        }

        /// <summary>
        /// How many products the free stock of the type pays for on the shown base.
        /// </summary>
        public int MaxOrderSizeByType(EntityType spentResourceType)
        {
            int unitPrice = _config == null ? 0 : _config.Price.GetQuantityInEntityType(spentResourceType);
            // A type that this product does not cost gives int.MaxValue, so it never limits
            // MaxOrderSizeByPrice.
            if (unitPrice <= 0)
            {
                return int.MaxValue;
            }
            IReadonlyBaseModel shownBase = BaseView2.ShownBase;
            int available = shownBase == null ? 0 : shownBase.FreeEntitiesCountOnBase(spentResourceType);
            // Integer division: 1000 free at 300 each give 3. No shown base gives 0.
            return Math.Max(0, available / unitPrice);
        }

        /// <summary>
        /// How many products the shown base can pay for, at most MaxOrderCount.
        /// </summary>
        public int MaxOrderSizeByPrice()
        {
            // Starts from the buffed MaxOrderCount and takes the minimum over every priced type.
            // For example, a limit of 10, crystals for 3 and metal for 7 give 3.
            int result = MaxOrderCount;
            if (_config != null)
            {
                foreach (EntityType type in _config.Price.Quantities.Keys)
                {
                    result = Math.Min(result, MaxOrderSizeByType(type));
                }
            }
            return result;
        }

        #endregion

        #region Changes

        public void ManualPause(long serverTime)
        {
            // Points are settled up to the pause time before the flag is set, so work done before
            // the pause counts.
            UpdatePoints(serverTime);
            _manualPaused = true;
            NotifyObservers();
        }

        public void ManualUnPause(long serverTime)
        {
            // Settling while paused adds nothing but moves the clock to serverTime, so paused time
            // never turns into points.
            UpdatePoints(serverTime);
            _lastUpdateTime = Math.Max(_lastUpdateTime, serverTime);
            _manualPaused = false;
            NotifyObservers();
        }

        /// <summary>
        /// Moves the process from the construction queue into the line; it works from the time.
        /// </summary>
        public void LeaveQueue(long time)
        {
            // No points are settled here; the clock jumps to the given time, so time spent waiting
            // in the queue is not counted.
            _inQueue = false;
            _lastUpdateTime = time;
            NotifyObservers();
        }

        /// <summary>
        /// Gives the factory slot a new order of the count, started at the time.
        /// </summary>
        public void Assign(long id, long startTime, int count)
        {
            // Resets the points and the manual pause; the auto-pause and queue flags are left as
            // they are.
            _id = id;
            _orderedCount = count;
            _completedPoints = 0;
            _lastUpdateTime = startTime;
            _manualPaused = false;
            NotifyObservers();
        }

        /// <summary>
        /// Empties the factory slot after its order was delivered.
        /// </summary>
        public void Unassign()
        {
            _orderedCount = 0;
            _completedPoints = 0;
            // The clock is set to the current server tick; Assign later sets its own start time.
            _lastUpdateTime = AppGlobalVariables.ServerTick;
            _manualPaused = false;
            NotifyObservers();
        }

        public ConveyorModel Clone()
        {
            // The clone builds its own buffables in the constructor and gets none of this one's
            // observers.
            return new ConveyorModel(_id, _baseId, _baseIndex, _playerId, _buildingId, _buildingType, _buildingLevel,
                _processType, _resultType, _config, _slotConfig, _orderedCount, _completedPoints, _lastUpdateTime,
                _manualPaused, _autoPaused, _inQueue);
        }

        public void UpdateFrom(ConveyorModel conveyor)
        {
            // The check runs before the fields are overwritten, and the config is compared by
            // reference. Buffables are remade only when their inputs change; the slot config,
            // counts, points and pause flags are not inputs.
            bool buffablesChanged = _buildingType != conveyor._buildingType || _buildingLevel != conveyor._buildingLevel
                || _processType != conveyor._processType || _resultType != conveyor._resultType || _config != conveyor._config;
            _id = conveyor._id;
            _buildingType = conveyor._buildingType;
            _buildingLevel = conveyor._buildingLevel;
            _processType = conveyor._processType;
            _resultType = conveyor._resultType;
            _config = conveyor._config;
            _slotConfig = conveyor._slotConfig;
            _orderedCount = conveyor._orderedCount;
            _completedPoints = conveyor._completedPoints;
            _lastUpdateTime = conveyor._lastUpdateTime;
            _manualPaused = conveyor._manualPaused;
            _autoPaused = conveyor._autoPaused;
            _inQueue = conveyor._inQueue;
            if (buffablesChanged)
            {
                // The old buffables are destroyed before new ones are made, so no old set is left
                // behind.
                DestroyBuffables();
                CreateBuffables();
            }
            NotifyObservers();
        }

        public void Destroy()
        {
            // After Destroy the consumptions read 0 and Performance falls back to BasePerformance.
            DestroyBuffables();
            ClearObservers();
        }

        #endregion

        public override string ToString()
        {
            return string.Format("[ConveyorModel: Id={0}, BuildingId={1}, Process={2}, Result={3}, Ordered={4}, Points={5}/{6}, Paused={7}, InQueue={8}]",
                _id, _buildingId, _processType, _resultType, _orderedCount, CompletedPoints, RequiredPoints, IsPaused, _inQueue);
        }
    }
}
