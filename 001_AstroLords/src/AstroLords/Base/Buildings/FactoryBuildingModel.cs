/*
 * A building that makes entities: one production slot for each product of its level, besides the
 * slot (if any) that works on the building itself. Its consumption is its own plus its slots'.
 * On a level or branch change the slots follow the new level's products; a slot whose product
 * stays keeps its order.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Datatypes;
using AstroLords.Domain;
using BaseLogic;

namespace AstroLords.Base.Buildings
{
    /// <summary>
    /// Keeps one ConveyorModel per product of the current level, listens to each of them, and adds
    /// their energy and worker use to its own; a level-up or branch change rebuilds the list from
    /// CurrLevelConfig.
    /// </summary>
    internal class FactoryBuildingModel : BuildingModel, IReadonlyProducingBuildingModel
    {
        /// <summary>
        /// The building owns these slots. Each one added is observed by the building, and
        /// RemoveConveyors unobserves and destroys every one before clearing the list. The order
        /// stays as it was given, and UpdateFrom depends on that because it matches slots by index.
        /// </summary>
        private readonly List<ConveyorModel> _conveyors = new List<ConveyorModel>();
        private readonly int _baseIndex;

        /// <summary>
        /// The given slots are taken over as they are, not copied. Only the process conveyor, the
        /// slot that works on the building itself, goes to the base class.
        /// </summary>
        public FactoryBuildingModel(long id, long baseId, int baseIndex, long playerId, EntityType buildingType, HexCoo[] positions,
            int level, ProcessType currentProcessType, ConveyorModel currProcessConveyor, List<ConveyorModel> conveyors)
            : base(id, baseId, playerId, buildingType, positions, level, currentProcessType, currProcessConveyor)
        {
            _baseIndex = baseIndex;
            foreach (ConveyorModel conveyor in conveyors)
            {
                AddConveyor(conveyor);
            }
        }

        /// <summary>
        /// Registers the building as an observer of the slot. RemoveConveyors is the only place
        /// that undoes this, so a slot must not leave the list any other way.
        /// </summary>
        private void AddConveyor(ConveyorModel conveyor)
        {
            _conveyors.Add(conveyor);
            conveyor.AddObserver(this);
        }

        /// <summary>
        /// The removed slot objects are destroyed, so they must not be read afterwards.
        /// RebuildConveyors clones them before calling this for that reason.
        /// </summary>
        private void RemoveConveyors()
        {
            foreach (ConveyorModel conveyor in _conveyors)
            {
                conveyor.RemoveObserver(this);
                conveyor.Destroy();
            }
            _conveyors.Clear();
        }

        /// <summary>
        /// Yields from the live list. If the slots are rebuilt or replaced while a caller is still
        /// enumerating, the List enumerator throws InvalidOperationException.
        /// </summary>
        public IEnumerable<IReadonlyConveyorModel> Conveyors
        {
            get
            {
                foreach (ConveyorModel conveyor in _conveyors)
                {
                    yield return conveyor;
                }
            }
        }

        public int ConveyorsCount
        {
            get { return _conveyors.Count; }
        }

        /// <summary>
        /// Counts only the slots that currently hold an order.
        /// </summary>
        public int AssignedConveyorsCount
        {
            get
            {
                int count = 0;
                foreach (ConveyorModel conveyor in _conveyors)
                {
                    if (conveyor.IsAssigned)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Has no bounds check. An index outside 0 to ConveyorsCount - 1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ConveyorModel GetProducingConveyorByInd(int ind)
        {
            return _conveyors[ind];
        }

        /// <summary>
        /// Matches only assigned slots, so an empty slot never matches an id. Returns null when no
        /// slot matches.
        /// </summary>
        public IReadonlyConveyorModel GetProducingConveyor(long id)
        {
            foreach (ConveyorModel conveyor in _conveyors)
            {
                if (conveyor.IsAssigned && conveyor.Id == id)
                {
                    return conveyor;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first slot with that result type, whether or not it holds an order. Returns
        /// null when the level makes no such product.
        /// </summary>
        public IReadonlyConveyorModel GetProducingConveyor(EntityType type)
        {
            foreach (ConveyorModel conveyor in _conveyors)
            {
                if (conveyor.ResultType == type)
                {
                    return conveyor;
                }
            }
            return null;
        }

        /// <summary>
        /// The base figure plus every slot's figure. For example, a base of 5 with slots using 2
        /// and 3 gives 10.
        /// </summary>
        protected override int EnergyConsumptionVirtual
        {
            get
            {
                int consumption = base.EnergyConsumptionVirtual;
                foreach (ConveyorModel conveyor in _conveyors)
                {
                    consumption += conveyor.EnergyConsumption;
                }
                return consumption;
            }
        }

        /// <summary>
        /// Added up the same way as energy: the base value plus each slot's worker consumption.
        /// </summary>
        protected override int WorkerConsumptionVirtual
        {
            get
            {
                int consumption = base.WorkerConsumptionVirtual;
                foreach (ConveyorModel conveyor in _conveyors)
                {
                    consumption += conveyor.WorkerConsumption;
                }
                return consumption;
            }
        }

        /// <summary>
        /// Gives the slot of the type the order that the server started.
        /// </summary>
        public void StartProducing(long conveyorId, long startTime, int count, EntityType type)
        {
            // The slot is found by product type, not by id. Assign then gives it conveyorId, which
            // lets OnProducingFinished find it later by that id.
            ConveyorModel conveyor = GetProducingConveyor(type) as ConveyorModel;
            if (conveyor == null)
            {
                // An order for a product the level lacks is logged and dropped, not thrown.
                UnityEngine.Debug.LogError("Factory " + BuildingType + " has no slot for " + type);
                return;
            }
            conveyor.Assign(conveyorId, startTime, count);
            NotifyObservers();
        }

        /// <summary>
        /// Empties the slot whose order was delivered.
        /// </summary>
        public void OnProducingFinished(long conveyorId)
        {
            // An unknown id, or one whose slot is already empty, is ignored silently, because only
            // assigned slots match an id.
            ConveyorModel conveyor = GetProducingConveyor(conveyorId) as ConveyorModel;
            if (conveyor == null)
            {
                return;
            }
            conveyor.Unassign();
            NotifyObservers();
        }

        public override void LevelUp()
        {
            // The base runs first so that Level and CurrLevelConfig already show the new level
            // when the slots are rebuilt.
            base.LevelUp();
            RebuildConveyors();
        }

        public override void ChangeBranch(EntityType selectedBranch)
        {
            base.ChangeBranch(selectedBranch);
            RebuildConveyors();
        }

        /// <summary>
        /// Makes the slots of the current level, keeping the orders of the products that stay.
        /// </summary>
        private void RebuildConveyors()
        {
            // Clones are taken because RemoveConveyors destroys the originals. Keyed by result
            // type, so if two slots share a type only the later one is kept.
            var old = new Dictionary<EntityType, ConveyorModel>();
            foreach (ConveyorModel conveyor in _conveyors)
            {
                old[conveyor.ResultType] = conveyor.Clone();
            }
            RemoveConveyors();
            // With no level config the building ends up with no slots.
            BuildingLevelConfig levelConfig = CurrLevelConfig;
            if (levelConfig != null)
            {
                foreach (KeyValuePair<EntityType, ConveyorSlotConfig> slot in levelConfig.ConveyorSlots)
                {
                    ConveyorModel conveyor = ConveyorModelDeserializer.CreateEmptyFactoryConveyor(slot.Key, Id, BaseId, _baseIndex,
                        PlayerId, BuildingType, Level, slot.Value);
                    ConveyorModel previous;
                    // For example, level 2 makes A and B, and A holds an order. Level 3 makes A
                    // and C, so the new A gets A's id, time and count, C starts empty, and B's
                    // order is dropped.
                    if (old.TryGetValue(slot.Key, out previous) && previous.IsAssigned)
                    {
                        conveyor.Assign(previous.Id, previous.LastUpdateTime, previous.OrderedCount);
                    }
                    AddConveyor(conveyor);
                }
            }
            // Every clone is only read from, so each one is destroyed here, whether its order was
            // carried over or not.
            foreach (ConveyorModel conveyor in old.Values)
            {
                conveyor.Destroy();
            }
            // Observers hear one notification, after the whole new set of slots is in place.
            NotifyObservers();
        }

        public override void UpdateFrom(BuildingModel buildingModel)
        {
            // When the given model is not a factory, only the base part is updated.
            FactoryBuildingModel factory = buildingModel as FactoryBuildingModel;
            if (factory != null)
            {
                // With equal counts, the slots are updated in place by index, which keeps the same
                // objects and their observers. Otherwise this building's slots are replaced by
                // clones, so the two models share no slot.
                if (factory._conveyors.Count == _conveyors.Count)
                {
                    for (int i = 0; i < _conveyors.Count; i++)
                    {
                        _conveyors[i].UpdateFrom(factory._conveyors[i]);
                    }
                }
                else
                {
                    RemoveConveyors();
                    foreach (ConveyorModel conveyor in factory._conveyors)
                    {
                        AddConveyor(conveyor.Clone());
                    }
                }
            }
            base.UpdateFrom(buildingModel);
        }

        /// <summary>
        /// Makes a deep copy: every slot and the process conveyor are cloned, and the new
        /// building's constructor observes its own copies.
        /// </summary>
        public override BuildingModel Clone()
        {
            var conveyors = new List<ConveyorModel>();
            foreach (ConveyorModel conveyor in _conveyors)
            {
                conveyors.Add(conveyor.Clone());
            }
            ConveyorModel processConveyor = CurrProcessConveyor == null ? null : ((ConveyorModel)CurrProcessConveyor).Clone();
            return new FactoryBuildingModel(Id, BaseId, _baseIndex, PlayerId, BuildingType, Positions, Level, CurrentProcessType,
                processConveyor, conveyors);
        }

        public override void Destroy()
        {
            // The slots are released before the base class is torn down.
            RemoveConveyors();
            base.Destroy();
        }

        public override string ToString()
        {
            // For example, "...; [FactoryBuildingModel: Conveyors=3, Assigned=1]".
            return base.ToString() + string.Format("; [FactoryBuildingModel: Conveyors={0}, Assigned={1}]", ConveyorsCount, AssignedConveyorsCount);
        }
    }
}
