/*
 * Holds the client-side state of one base building: its identity, hex footprint, level, type and
 * the single conveyor that drives its current process (construction, upgrade, branch change or
 * salvage). The building subscribes to that conveyor as an observer and passes each conveyor
 * change on to its own observers through UpdateData, so anything watching the building also sees
 * process progress. The Start* methods attach a conveyor and set the process type. LevelUp,
 * ChangeBranch and CancelCurrProcess reset both to NORMAL and no conveyor. Energy and worker use
 * come only from the active conveyor. The stored-category list is rebuilt from the level config
 * whenever level or type changes.
 */
using System;
using AstroLords.Domain;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Domain.Account;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using System.Collections.Generic;
using Assets.Scripts.Datatypes;


namespace AstroLords.Base.Buildings
{
    /// <summary>
    /// A building model that is also an observer, so it can listen to its own process conveyor.
    /// </summary>
    internal class BuildingModel : Observable, IReadonlyBuildingModel, IObserver
    {
        public readonly long _baseId;
        public readonly long _id;
        private readonly long _playerId;

        private EntityType _buildingType;
        private HexCoo[] _positions;
        private int _level;
        private ProcessType _currProcessType;
        private ConveyorModel _currProcessConveyor;
        /// <summary>
        /// Categories this building provides storage capacity for, built by InitStoredCategories.
        /// The list is replaced as a whole and never edited in place.
        /// </summary>
        private IEnumerable<EntityCategory> _storedCategories;

        
        public BuildingModel(long id, long baseId, long playerId, EntityType buildingType, HexCoo[] positions,
                int level, ProcessType currentProcessType, ConveyorModel currProcessConveyor)
        {
                _playerId = playerId;
                _id = id;
                _baseId = baseId;
                _buildingType = buildingType;
                _positions = positions;
                _level = level;
                // Assigning through the property subscribes this building to the conveyor's
                // notifications. The field is still null at this point, so no old conveyor is
                // destroyed.
                CurrProcessConveyor = currProcessConveyor;
                CurrentProcessType = currentProcessType;
                
                // Must run after _buildingType and _level are set, because it reads
                // CurrLevelConfig.
                InitStoredCategories();
        }
        
        

        
        public long BaseId
        {
                get
                {
                        return _baseId;
                }
        }

        public long Id
        {
                get
                {
                        return _id;
                }
        }
        
        public long PlayerId
        {
                get
                {
                    return _playerId;
                }
        }

        public EntityType BuildingType
        {
                get
                {
                        return _buildingType;
                }
        }

        /// <summary>
        /// Resolved from config on each read rather than stored, so after ChangeBranch it follows
        /// the new type.
        /// </summary>
        public EntityType BuildingBranchRootType
        {
                get
                {
                        return BaseLogic.BuildingConfig.GetBranchRoot(_buildingType);
                }
        }
        
        public HexCoo[] Positions
        {
                get
                {
                        return _positions;
                }
        }

        /// <summary>
        /// Virtual with a protected setter, so subclasses can override how level is read or stored
        /// while outside code can only change it through LevelUp, ChangeBranch or UpdateFrom.
        /// </summary>
        public virtual int Level
        {
                get
                {
                        return _level;
                }
                protected set
                {
                        _level = value;
                }
        }

        public virtual ProcessType CurrentProcessType
        {
                get
                {
                        return _currProcessType;
                }
                protected set
                {
                        _currProcessType = value;
                }
        }

        public IReadonlyConveyorModel CurrProcessConveyor
        {
                get
                {
                        return _currProcessConveyor;
                }
                
                // Replacing the conveyor destroys the old one and unsubscribes from it before
                // subscribing to the new one. Assigning the same instance does nothing, so a
                // conveyor in use is not destroyed. A value that is not a ConveyorModel is stored
                // as null by the as-cast.
                set
                {
                        if (_currProcessConveyor == value)
                        {
                                return;
                        }

                        if (_currProcessConveyor != null)
                        {
                                _currProcessConveyor.Destroy();
                                _currProcessConveyor.RemoveObserver(this);
                        }
                        
                        _currProcessConveyor = value as ConveyorModel;
                        
                        if (_currProcessConveyor != null)
                        {
                                _currProcessConveyor.AddObserver(this);
                        }
                }
        }

        
        public BaseLogic.BuildingConfig Configuration
        {
                get
                {
                    // Looked up by the current type on every access, so it switches along with
                    // ChangeBranch.
                    return BasesConfig.Instance.GetBuildingConfig(this.BuildingType);
                }
        }

        public BaseLogic.BuildingLevelConfig CurrLevelConfig
        {
                get
                {
                    return this.Configuration.GetLevelConfig(this.Level);
                }
        }
        
        public BaseLogic.BuildingLevelConfig NextLevelConfig
        {
                get
                {
                    // The config for Level + 1, meaning the level an upgrade would reach. For
                    // example, a level 2 building reads the level 3 config.
                    return this.Configuration.GetLevelConfig(this.Level + 1);
                }
        }


        public BaseLogic.ProductConfig GetModificationProcessConfig(ProcessType process)
        {
                return BaseLogic.BuildingConfig.GetBuildingModificationProductConfig(_buildingType, _level, process);
        }



        
        /// <summary>
        /// Zero while no process conveyor is attached. Subclasses can override this to report their
        /// own consumption, and the public EnergyConsumption routes through it.
        /// </summary>
        protected virtual int EnergyConsumptionVirtual
        {
                get
                {
                        if (CurrProcessConveyor != null)
                        {
                                return CurrProcessConveyor.EnergyConsumption;
                        }
                        return 0;
                }
        }
        
        
        protected virtual int WorkerConsumptionVirtual
        {
                get
                {
                        if (CurrProcessConveyor != null)
                        {
                                return CurrProcessConveyor.WorkerConsumption;
                        }
                        return 0;
                }
        }
        
        
        public int EnergyConsumption
        {
                get
                {
                     return this.EnergyConsumptionVirtual;
                }
        }


        public int WorkerConsumption
        {
                get
                {
                     return this.WorkerConsumptionVirtual;
                }
        }



        public virtual void Destroy()
        {
                ClearObservers();
        }

        /// <summary>
        /// Copies state from another model into this instance instead of replacing it, so existing
        /// observers stay attached. The conveyor is matched by presence. If the source has none,
        /// ours is dropped. If we have none, we take a clone, so the two models never share one
        /// conveyor. If both have one, ours is updated in place. Stored categories are taken from
        /// the source rather than recomputed.
        /// </summary>
        public virtual void UpdateFrom(BuildingModel buildingModel)
        {
                _positions = buildingModel.Positions;
                Level = buildingModel.Level;
                CurrentProcessType = buildingModel.CurrentProcessType;

                if (buildingModel.CurrProcessConveyor == null)
                {
                        if (_currProcessConveyor != null)
                        {
                                _currProcessConveyor.Destroy();
                        }
                        
                        CurrProcessConveyor = null;
                }
                else if (_currProcessConveyor == null)
                {
                   CurrProcessConveyor = buildingModel._currProcessConveyor.Clone();
                }
                else
                {
                        _currProcessConveyor.UpdateFrom(buildingModel._currProcessConveyor);
                }

                _storedCategories = buildingModel._storedCategories;
                
                NotifyObservers();
        }

        /// <summary>
        /// Replaces the footprint as given and notifies observers. The positions are not checked
        /// here.
        /// </summary>
        public void Move(HexCoo[] positions)
        {
                _positions = positions;
                NotifyObservers();
        }
        
        /// <summary>
        /// The conveyor is cleared before the level rises, and InitStoredCategories then reads the
        /// new level's config. BuffsController is informed before observers refresh.
        /// </summary>
        public virtual void LevelUp()
        {
                RemoveCurrProcess();
                Level++;
                InitStoredCategories();
                BuffsController.OnBuildingChanged(this.PlayerId, this.Id);
                NotifyObservers();
        }

        /// <summary>
        /// A branch change also counts as one level step: level 3 of the old type becomes level 4
        /// of selectedBranch. The type is assigned before InitStoredCategories so that the new
        /// branch's level config is read.
        /// </summary>
        public virtual void ChangeBranch(EntityType selectedBranch)
        {
                RemoveCurrProcess();
                Level++;
                
                _buildingType = selectedBranch;
                
                InitStoredCategories();
                NotifyObservers();
                BuffsController.OnBuildingChanged(this.PlayerId, this.Id);
        }
        
        /// <summary>
        /// Replaces any current conveyor (the setter destroys the old one) and notifies observers
        /// once. The same pattern applies to StartChangingBranch and StartSalvaging.
        /// </summary>
        public void StartUpgrading(ConveyorModel upgradingConveyor)
        {
                CurrentProcessType = ProcessType.UPGRADE;
                CurrProcessConveyor = upgradingConveyor;
                
                NotifyObservers();
        }
        
        public void StartChangingBranch(ConveyorModel changingBranchConveyor)
        {
                CurrentProcessType = ProcessType.CHANGE_BRANCH;
                CurrProcessConveyor = changingBranchConveyor;
                
                NotifyObservers();
        }
        
        public void StartSalvaging(ConveyorModel salvageConveyor)
        {
                CurrentProcessType = ProcessType.SALVAGE;
                CurrProcessConveyor = salvageConveyor;
                
                NotifyObservers();
        }
        
        public void CancelCurrProcess()
        {
                RemoveCurrProcess();
                NotifyObservers();
        }

        /// <summary>
        /// Does not notify observers, so callers choose when to notify after their other changes.
        /// </summary>
        private void RemoveCurrProcess()
        {
                CurrentProcessType = ProcessType.NORMAL;
                CurrProcessConveyor = null;
        }
        
        public IEnumerable<EntityCategory> StoredCategories 
        { 
               get
               {
                       return _storedCategories;
               }
        }
        
        /// <summary>
        /// Keeps only buffs named CAPACITY, then extracts a category name from each buff's
        /// predicate. For example, "/BASE_ID/${BASE_ID}/CATEGORY/X/CAPACITY/" loses the master
        /// filter to become "X/CAPACITY/". Trimming the last ten characters then leaves "X", which
        /// is converted to an EntityCategory.
        /// </summary>
        public  void InitStoredCategories()
        {
                 List<BuffConfig> storageConfigs = CurrLevelConfig.GetBuffConfigsCopy();
                 // Iterates backwards so that RemoveAt does not shift items that have not been
                 // checked yet.
                 for (int i = storageConfigs.Count - 1; i >=0; --i)
                  {
                         if (storageConfigs[i].Name != "CAPACITY")
                         {
                                 storageConfigs.RemoveAt(i);
                         }
                 }
                string masterFilter = "/BASE_ID/${BASE_ID}/CATEGORY/";
                List<EntityCategory> categories = new List<EntityCategory>();
                bool isMasterQueueBuilding = false;
                for(int i = 0; i < storageConfigs.Count; i++)
                {
                        int index = storageConfigs[i].FullPredicate.IndexOf(masterFilter);
                        // Predicates without the per-base category filter add no category.
                        if (index == -1)
                        {
                                continue;
                        }
                        
                        string predicatesCategory = storageConfigs[i].FullPredicate.Remove(index, masterFilter.Length);

                        // Trims by length only, so the predicate is expected to end with
                        // "/CAPACITY/".
                        predicatesCategory = predicatesCategory.Remove(predicatesCategory.Length - "/CAPACITY/".Length);
                        EntityCategory category = Entity.NameToEntityCategory(predicatesCategory);
                        categories.Add(category);
                }
                _storedCategories = categories;
        }

        public override string ToString()
        {
                return string.Format(
                        "BuildingModel, BuildingType={0}, level={2}, energy cons={3}, workers cons={4}, process conveyor = {1}",
                        BuildingType, _currProcessConveyor == null ? "NONE" : _currProcessConveyor.ToString(), Level,
                            EnergyConsumption, WorkerConsumption);
        }

        /// <summary>
        /// Called by the observed conveyor. It ignores the argument and forwards the change to this
        /// building's observers.
        /// </summary>
        public void UpdateData(IObservable data)
        {
                NotifyObservers();
        }
        
        public bool IsSalvaged
        {
                get; private set;
        }

        /// <summary>
        /// One-way flag; nothing in this class clears it.
        /// </summary>
        public void SetSalvaged()
        {
                IsSalvaged = true;
        }


        /// <summary>
        /// Copies the conveyor so that the clone's setter subscribes to its own copy instead of
        /// taking over this one. The positions array is shared by reference. IsSalvaged is not
        /// carried over, and the constructor recomputes the stored categories.
        /// </summary>
        public virtual BuildingModel Clone()
        {
                ConveyorModel conveyorModel = null;
                
                if (_currProcessConveyor != null)
                {
                        conveyorModel = _currProcessConveyor.Clone();
                }
                
                return new BuildingModel(Id, _baseId, _playerId, 
                    _buildingType, _positions, _level, _currProcessType, conveyorModel);
        }

        public static Buff SolveMacrosForBuilding(IReadonlyBuildingModel building, BuffConfig config)
        {
                return SolveMacrosForBuilding(building.PlayerId, building.BaseId, building.Id, building.BuildingType, config);
        }

        /// <summary>
        /// Binds base id, building id and the numeric building type to the config's macro
        /// placeholders, such as ${BASE_ID}, and attaches no buffable descriptor.
        /// </summary>
        public static Buff SolveMacrosForBuilding(long playerId, long baseId, long buildingId, EntityType buildingType, BuffConfig config)
        {
            Dictionary<BuffConfig.MacrosPredicate, long> arguments = new Dictionary<BuffConfig.MacrosPredicate, long>();

            
            arguments.Add(BuffConfig.MacrosPredicate.BASE_ID, baseId);
            arguments.Add(BuffConfig.MacrosPredicate.BUILDING_ID, buildingId);
            arguments.Add(BuffConfig.MacrosPredicate.BUILDING_TYPE, (long)buildingType);

            return new Buff(config, arguments, (BuffableDescriptor)null);
        }

    }
}
