/*
 * Popup that shows what upgrading, constructing or switching the branch of a base building would
 * change. The static Show overloads open the popup through PopUpController and call Init. Init
 * registers the view as an observer of the building model, works out which process and branch to
 * present, then sets up each sub-view in a fixed order, ending with the table of parameter rows.
 * Model updates (UpdateData) and branch clicks (ShowBranch) run Init again with the stored branch.
 * Update closes the popup once a process it has seen running on the building is gone.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using Assets.Scripts.Datatypes;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Domain.Config;
using UnityEngine;
using AstroLords.Domain.Hangar.Starbase;

namespace AstroLords.Buildings.View
{
	public class UpgradeBuildingView : MonoBehaviour, IObserver
	{
		/// <summary>
		/// Observed model; null means the popup previews construction of a type that has no
		/// building yet.
		/// </summary>
		private IReadonlyBuildingModel _building;
        /// <summary>
        /// Process the popup presents, derived in Init; NORMAL is replaced by UPGRADE or
        /// CHANGE_BRANCH there.
        /// </summary>
        private ProcessType _shownProcess;
        /// <summary>
        /// Kept between Init calls, so observer refreshes and ShowBranch keep the branch the user
        /// picked.
        /// </summary>
        private EntityType _selectedBranch;
        private EntityType _buildingType;

		[SerializeField]
		private UILabel _title;
		
        [SerializeField]
        private UILabel _processTitle;
		
		[SerializeField]
		private GameObject _upgradeParent;
		
		[SerializeField]
		private GameObject _backButton;
		
		[SerializeField]
        private BuildingUpgradeIcons _upgradeIconsNoBranches;
        [SerializeField]
        private BuildingChooseBranchView _upgradeIconsChooseBranchSmall;
		[SerializeField]
		private BuildingUpgradeIconsRow _upgradeIconsSmall;
		
		[SerializeField]
		private BuildingUpgradeIcons _upgradeIconsWithBranches;
		[SerializeField]
		private BuildingChooseBranchView _upgradeIconsChooseBranchBig;
		
		[SerializeField]
		private SwitchableBuildingUpgradeView _switchableBuildingUpgrade;
		
		[SerializeField]
        private FactoryBuildingUpgradeView _factoryUpgradeView;
		
		[SerializeField]
        private BuildingModificationView _buildingModificationView;
		
		[SerializeField]
        private UpgradeStarbaseView _starbaseUpgradeView;
		
		[SerializeField]
        private MainBuildingUpgradeView _mainBuildingUpgradeView;
		
		[SerializeField]
		private ParameterUpgradeView _parameterUpgradeViewPrefab;
		
		[SerializeField]
		private FactoryConveyorUpgradeView _conveyorUpgradeViewPrefab;
        /// <summary>
        /// Row views created from the prefabs and reused between refreshes; AdjustViewsCount
        /// resizes these lists to the number of rows needed.
        /// </summary>
        private List<ParameterUpgradeView> _parameterUpgradeViews = new List<ParameterUpgradeView>();
        private List<FactoryConveyorUpgradeView> _conveyorUpgradeViews = new List<FactoryConveyorUpgradeView>();
		
		[SerializeField]
		private UIDraggablePanel _upgradeViewPanel;
		
		[SerializeField]
		private UITable _upgradeViewTable;
		
		[SerializeField]
		private LevelChangePanel _levelsPanel;

	    /// <summary>
	    /// Set to true once the building has been seen with a running process. Show and OnEnable
	    /// reset it to false so each opening starts unlatched.
	    /// </summary>
	    private bool _processExisted;
        /// <summary>
        /// Buff names left out of the parameter rows. The field is public, static and mutable, and
        /// the loop that reads it checks it for null.
        /// </summary>
        public static List<string> ShownBuffsNamesExceptions = new List<string>
        {
            "CONSTRUCTION_SLOT/MAX_ORDER_COUNT",
            "POINTS",
            "HEALTH_LIMIT"
        };

		/// <summary>
		/// Points at the most recently initialised popup; Init sets it and Close clears it.
		/// </summary>
		public static UpgradeBuildingView Instance
        {
            get;
            private set;
        }

		/// <summary>
		/// Loads the popup by resource path and takes its UpgradeBuildingView component, so the
		/// popup's prefab must carry that component.
		/// </summary>
		private static UpgradeBuildingView OpenPopup()
        {
            return PopUpController.Instance.showPopUp("Base/Buildings/UpgradePopup").GetComponent<UpgradeBuildingView>();
        }

        public static void Show(long id)
        {
            Show(id, EntityType.None);
        }

        /// <summary>
        /// Refuses only when both hold: the building is at its maximum level and its current
        /// process is UPGRADE. Example: MaxLevel 10, Level 10, process UPGRADE shows the alert and
        /// opens nothing; the same level with process NORMAL still opens the popup.
        /// </summary>
        public static void Show(long id, EntityType selectedBranch)
        {
            var building = BaseView2.ShownBase.GetBuildingById(id);
            if (building.Level >= building.Configuration.MaxLevel && building.CurrentProcessType == ProcessType.UPGRADE)
            {
                PopUpController.Instance.showAlertWithMessageKey("GAME_BUILDING_CANT_UPGRADE_MAX_LEVEL");
                return;
            }
            var view = OpenPopup();
            view._processExisted = false;
            view.Init(building, building.BuildingType, selectedBranch);
        }

        /// <summary>
        /// Construction preview for a type with no building. _building stays null, so the process
        /// becomes CONSTRUCTION and the level counts as 0.
        /// </summary>
        public static void Show(EntityType buildingType)
        {
            var view = OpenPopup();
            view.Init(buildingType);
        }

		#region
		public IReadonlyBuildingModel Building
        {
            get
            {
                return _building;
            }
        }

        /// <summary>
        /// 0 when there is no building, so a construction preview compares level 0 with level 1.
        /// </summary>
        private int BuildingLevel
        {
            get
            {
                if (_building == null)
                    return 0;

                return _building.Level;
            }
        }

        private void OnEnable()
        {
            _processExisted = false;
        }

        /// <summary>
        /// Removes the observer so model changes cannot re-run Init on a hidden popup. It also
        /// clears _building, which is why ShowBuildingPopup reads the id before closing.
        /// </summary>
        private void OnDisable()
        {
            if (_building != null)
            {
                _building.RemoveObserver(this);
            }
            _building = null;

            if (AppGlobalVariables.MobileUI)
            {
                MainCameraOnBase.FollowAsteroid();
            }
        }

        public void OnClosePressed()
        {
            Close();
        }

        /// <summary>
        /// Observer callback. It ignores anything that is not a building model and rebuilds the
        /// popup, keeping the current _selectedBranch.
        /// </summary>
        public void UpdateData(AstroLords.Observers.IObservable data)
        {
            if(data is IReadonlyBuildingModel)
                this.Init((data as IReadonlyBuildingModel));
        }

        /// <summary>
        /// Clears Instance before asking PopUpController to close the popup.
        /// </summary>
        private void Close()
        {
            Instance = null;
            PopUpController.Instance.closePopup();
        }

        private void Init(IReadonlyBuildingModel building)
        {
            this.Init(building, building.BuildingType, _selectedBranch);
        }

        private void Init(EntityType buildingType)
        {
            this.Init(null, buildingType, _selectedBranch);
        }

        /// <summary>
        /// Main setup, run on every open and refresh. It switches the observer to the new model
        /// first, so an earlier building stops calling UpdateData on this view. Next it derives
        /// _buildingType, _shownProcess and _selectedBranch, and only then starts the sub-view
        /// inits, which read those fields.
        /// </summary>
        private void Init(IReadonlyBuildingModel building, EntityType buildingType, EntityType selectedBranch)
        {
            Instance = this;
            if (_building != null)
            {
                _building.RemoveObserver(this);
            }
            _building = building;
            if (_building != null)
            {
                _building.AddObserver(this);

                _buildingType = _building.BuildingType;
                // The NORMAL check below compares with the _selectedBranch field as it stood
                // before this call, not with the selectedBranch argument, which is stored further
                // down.
                _shownProcess = _building.CurrentProcessType;
                // Текущий процесс равен нормал, значит нет процесса, значит мы хотим его запустить: восстановление, аплгрейд или смена веток, в зависимости от типа юилдинга
                if (_shownProcess == ProcessType.NORMAL)
                    _shownProcess = (_building.BuildingType == _selectedBranch) ? ProcessType.UPGRADE : ProcessType.CHANGE_BRANCH;
            }
            else
            {
                _buildingType = buildingType;
                _shownProcess = ProcessType.CONSTRUCTION;
            }

            if(_building != null && _building.CurrProcessConveyor != null && _shownProcess == ProcessType.CHANGE_BRANCH)
            {
                _selectedBranch = _building.CurrProcessConveyor.ResultType;
            }

            // Если это не юилдинг, то ветка равна типу юилдинга
            if (_building == null)
                _selectedBranch = _buildingType;
            else if(!IsSalvage) // не будем корячиться с выбором ветки при разбирании
            {
                _selectedBranch = selectedBranch;
                // Branches that can be shown at the building's current level. When the requested
                // branch is not among them, the first entry is used, so the list must not be
                // empty.
                var shownBuildings = BuildingChooseBranchView.GetShownBuildings(_buildingType, _building.Level, false);
                // Обрабатываем случай, когда мы хотим отобразить ветку, которая недоступна на текущем уровне юилдинга
                if(!shownBuildings.Contains(_selectedBranch))
                    _selectedBranch = shownBuildings[0];
            }
            
			// The title follows the selected branch, not the building's current type.
			_title.text = AstroLordsLocalization.GetBuildingTitle(_selectedBranch);
            if (_processTitle != null)
            {
                _processTitle.text = BuildingModificationView.GetProcessLocalizedTitle(_shownProcess);
            }

            // The upgrade block is shown only for UPGRADE, CHANGE_BRANCH and CONSTRUCTION; SALVAGE
            // and any other process hide it.
            if (_upgradeParent != null)
			    _upgradeParent.SetActive(_shownProcess == ProcessType.UPGRADE || _shownProcess == ProcessType.CHANGE_BRANCH || _shownProcess == ProcessType.CONSTRUCTION);

            _backButton.SetActive(true);

            // Each Init* call below shows or hides its own sub-view from the fields just set.
            // InitGenericBuilding runs last and fills the shared parameter table.
            InitSwitchable();

            InitProducing(_building as IReadonlyProducingBuildingModel);

            InitBuildingModificationConveyor();

            InitUpgradeBranches();

            InitStarbase(_building);
            
            InitMainBuilding(_building);

			InitGenericBuilding();
			
            // On the mobile UI the base camera moves to the building; OnDisable moves it back to
            // the asteroid.
            if (AppGlobalVariables.MobileUI && _building != null)
            {
                MainCameraOnBase.InstanceOnBase.FollowBuilding(_building.Id);
            }
        }

        /// <summary>
        /// Chooses one of three icon layouts. Salvage hides them all. A switchable building shows
        /// the with-branches icons, rooted at the selected branch's root. Any other building shows
        /// the small branch chooser when its current level config has branches, and the no-branches
        /// icons when it does not. A construction preview has no building, so it always takes the
        /// no-branches path at level 0.
        /// </summary>
        private void InitUpgradeBranches()
        {
            if (IsSalvage)
            {
                if (_upgradeIconsNoBranches != null)
                    _upgradeIconsNoBranches.gameObject.SetActive(false);

                if (_upgradeIconsWithBranches != null)
                    _upgradeIconsWithBranches.gameObject.SetActive(false);

                if (_upgradeIconsChooseBranchSmall != null)
                    _upgradeIconsChooseBranchSmall.gameObject.SetActive(false);
            }
            else if (BaseLogic.BuildingConfig.GetBuildingConfig(_buildingType).IsSwitchableBuilding)
            {
                // Root of the branch tree the selected branch belongs to; both the with-branches
                // icons and the big chooser start from it.
                var root = BaseLogic.BuildingConfig.GetBranchRoot(_selectedBranch);
			    
                if (_upgradeIconsNoBranches != null)
                    _upgradeIconsNoBranches.gameObject.SetActive(false);

                if (_upgradeIconsWithBranches != null)
                {
                    _upgradeIconsWithBranches.gameObject.SetActive(true);
                    _upgradeIconsWithBranches.Init(root, _selectedBranch, BuildingLevel);
                }

                if (_upgradeIconsChooseBranchSmall != null)
                    _upgradeIconsChooseBranchSmall.gameObject.SetActive(false);
			    
                if (_upgradeIconsChooseBranchBig != null)
                    _upgradeIconsChooseBranchBig.Init(root, BuildingLevel, _selectedBranch);
            }
            else
            {
                if (_building != null && _building.CurrLevelConfig.BranchesCount > 0)
                {
                    if (_upgradeIconsNoBranches != null)
                        _upgradeIconsNoBranches.gameObject.SetActive(false);
				    
                    if (_upgradeIconsWithBranches != null)
                        _upgradeIconsWithBranches.gameObject.SetActive(false);

                    if (_upgradeIconsChooseBranchSmall != null)
                    {
                        _upgradeIconsChooseBranchSmall.gameObject.SetActive(true);
                        _upgradeIconsChooseBranchSmall.Init(_buildingType, _building.Level, _selectedBranch);
                    }
					
					if (_upgradeIconsSmall != null)
						_upgradeIconsSmall.Init(_buildingType, _selectedBranch, _building.Level);
                }
                else
                {
                    if (_upgradeIconsNoBranches != null)
                    {
                        _upgradeIconsNoBranches.gameObject.SetActive(true);
                        _upgradeIconsNoBranches.Init(_buildingType, _buildingType, _building != null ? _building.Level : 0);
                    }
				    
                    if (_upgradeIconsWithBranches != null)
                        _upgradeIconsWithBranches.gameObject.SetActive(false);

                    if (_upgradeIconsChooseBranchSmall != null)
                        _upgradeIconsChooseBranchSmall.gameObject.SetActive(false);
                }
                // Only the non-switchable path resets the scroll position of the no-branches
                // icons, and only when they contain a draggable panel.
                if (_upgradeIconsNoBranches != null && _upgradeIconsNoBranches.gameObject.GetComponentInChildren<UIDraggablePanel>() != null)
                {
                    _upgradeIconsNoBranches.gameObject.GetComponentInChildren<UIDraggablePanel>().ResetPosition();
                }
            }
        }
		/// <summary>
		/// Needs a building: a construction preview never counts as salvage.
		/// </summary>
		private bool IsSalvage
		{
			get
			{
				return _building != null && _shownProcess == ProcessType.SALVAGE;
			}
		}

		/// <summary>
		/// Shown for switchable building types outside salvage. With no building the view is
		/// activated but gets no Init call.
		/// </summary>
		private void InitSwitchable()
        {
            if (_switchableBuildingUpgrade == null)
                return;

            if (!BaseLogic.BuildingConfig.GetBuildingConfig(_buildingType).IsSwitchableBuilding || IsSalvage)
            {
                _switchableBuildingUpgrade.gameObject.SetActive(false);
                return;
            }

            _switchableBuildingUpgrade.gameObject.SetActive(true);
            if (_building != null)
                _switchableBuildingUpgrade.Init(_building as IReadonlySwitchableBuildingModel, _selectedBranch);
        }

        /// <summary>
        /// The cast at the call site gives null for buildings that do not produce, which hides the
        /// factory view.
        /// </summary>
        private void InitProducing(IReadonlyProducingBuildingModel factory)
        {
            if (_factoryUpgradeView == null)
                return;

            if (factory == null || IsSalvage)
                _factoryUpgradeView.gameObject.SetActive(false);
            else
            {
                _factoryUpgradeView.gameObject.SetActive(true);
                _factoryUpgradeView.Init(factory, _selectedBranch);
            }
        }

        /// <summary>
        /// Not hidden here: it always gets the building (null for construction), the type and the
        /// branch.
        /// </summary>
        private void InitBuildingModificationConveyor()
        {
            if (_buildingModificationView == null)
                return;

            _buildingModificationView.Init(_building, _buildingType, _selectedBranch);
        }

        public void OnFinishNowPressed()
        {

        }

        public void OnPauseResumePressed()
        {
        }

        public void OnAbortPressed()
        {
        }

        /// <summary>
        /// Shown only when the model is a starbase and the popup is not salvaging.
        /// </summary>
        private void InitStarbase(IReadonlyBuildingModel building)
        {
            if (_starbaseUpgradeView == null)
                return;

            if (building is IReadonlyStarbaseModel && !IsSalvage)
            {
                _starbaseUpgradeView.gameObject.SetActive(true);
                _starbaseUpgradeView.Init(building as IReadonlyStarbaseModel, _selectedBranch);
            }
            else
                _starbaseUpgradeView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shown only for the MainBuilding type outside salvage; it is passed the building's level.
        /// </summary>
        private void InitMainBuilding(IReadonlyBuildingModel building)
        {
            if (_mainBuildingUpgradeView == null)
                return;

            if (_buildingType == EntityType.MainBuilding && !IsSalvage)
            {
                _mainBuildingUpgradeView.gameObject.SetActive(true);
                _mainBuildingUpgradeView.Init(building.Level);
            }
            else
                _mainBuildingUpgradeView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the info popup for the building type, offset 50 units to the right.
        /// </summary>
        public void OnBuildingInfoClick()
        {
            InfoPopups.Show(_buildingType, Vector3.right * 50f, true);
        }

        /// <summary>
        /// The id is read before Close, because closing disables the popup and OnDisable sets
        /// _building to null. All other popups are then closed before the building popup opens.
        /// </summary>
        public void ShowBuildingPopup(GameObject sender)
        {
		    long id = _building.Id;
            Close();
            PopUpController.Instance.closeAllPopups();
            BuildingPopup.Show(id);
        }

        private void Update()
        {
            UpdateClosing();
        }

        // строит - получили данные - показали - закрыли - улетели в развитие - появились в развитии - надо закрыть поуп
        private void UpdateClosing()
        {
            if (_building == null) return;
            if (_building.CurrProcessConveyor != null && BaseView2.ShownBase.GetBuildingById(_building.Id) != null)
                _processExisted = true;
            else if (_processExisted)
                Close();
        }

        /// <summary>
        /// Stores the branch, then refreshes through UpdateData so Init runs with it as the
        /// requested branch.
        /// </summary>
        public void ShowBranch(EntityType selectedBranch)
        {
            _selectedBranch = selectedBranch;
            UpdateData( Building );
        }

        #region
		/// <summary>
		/// Builds rows that pair a current value with a next value. A salvaging building gets an
		/// empty list. The main building gets seven fixed rows (five storage caps, energy and
		/// science) from CalcMainBuildingParameters at level and level + 1. Other buildings get one
		/// row per visible buff, then energy and worker consumption, then five starbase rows when
		/// the model is a starbase.
		/// </summary>
		public static List<ParameterUpgradeView.Data> GetBuildingUpgradeParameters(IReadonlyBuildingModel building, EntityType selectedBranch)
		{
            List<ParameterUpgradeView.Data> datas = new List<ParameterUpgradeView.Data>();
            Color currentValueColor = Color.white;
            Color nextValueColor = Color.green;
            // A construction has no building yet: it shows the type's level 1 against nothing.
            EntityType buildingType = building != null ? building.BuildingType : selectedBranch;
            int level = building != null ? building.Level : 0;
            if (building != null && building.CurrentProcessType == ProcessType.SALVAGE)
            {
            }
            else if (buildingType == EntityType.MainBuilding)
            {
                int currMineralsCap, currMinibotsCap, currMicrochipsCap, currShellsCap, currPopulationCap, currEnergyProduction, currScienceProduction;
                MainBuildingUpgradeLevelView.CalcMainBuildingParameters(level, out currMineralsCap, out currMinibotsCap, out currMicrochipsCap, out currShellsCap, out currPopulationCap, out currEnergyProduction, out currScienceProduction);
                int nexMineralsCap, nexMinibotsCap, nexMicrochipsCap, nexShellsCap, nexPopulationCap, nexEnergyProduction, nexScienceProduction;
                MainBuildingUpgradeLevelView.CalcMainBuildingParameters(level + 1, out nexMineralsCap, out nexMinibotsCap, out nexMicrochipsCap, out nexShellsCap, out nexPopulationCap, out nexEnergyProduction, out nexScienceProduction);

                datas.Add(new ParameterUpgradeView.Data(AstroLordsLocalization.getValue("STORAGE_MINERALS"), currMineralsCap.ToString(),
                    nexMineralsCap.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityPicName(EntityType.Minerals)));
                datas.Add(new ParameterUpgradeView.Data(AstroLordsLocalization.getValue("STORAGE_MINIBOTS"), currMinibotsCap.ToString(), 
                    nexMinibotsCap.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityPicName(EntityType.Minibot)));
                datas.Add(new ParameterUpgradeView.Data(AstroLordsLocalization.getValue("STORAGE_MICROCHIPS"), currMicrochipsCap.ToString(), 
                    nexMicrochipsCap.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityPicName(EntityType.Microchip)));
                datas.Add(new ParameterUpgradeView.Data(AstroLordsLocalization.getValue("STORAGE_SHELLS"), currShellsCap.ToString(), 
                    nexShellsCap.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityCategoryPicName(EntityCategory.Shell)));
                datas.Add(new ParameterUpgradeView.Data(AstroLordsLocalization.getValue("STORAGE_PEOPLE"), currPopulationCap.ToString(), 
                    nexPopulationCap.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityCategoryPicName(EntityCategory.People)));
                datas.Add(new ParameterUpgradeView.Data(AstroLordsLocalization.getValue("CONSTRUCTION_ENERGY_PRODUCTION"), currEnergyProduction.ToString(),
                    nexEnergyProduction.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityPicName(EntityType.Energy)));
                datas.Add(new ParameterUpgradeView.Data(AstroLordsLocalization.getValue("CURRENTBUILDING_MAIN_SCIENCE_RESEARCHSPEED"), currScienceProduction.ToString(),
                    nexScienceProduction.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityPicName(EntityType.Science)));
            }
            else
            {
                string valueName, nextValue, currentValue;
                // Current values come from the building's own type at its level; next values come
                // from selectedBranch at level + 1. A branch change therefore compares the present
                // branch with the target branch's next level.
                var currentConfigs = BaseLogic.BuildingConfig.GetBuildingConfig(buildingType).GetLevelConfig(level).GetBuffConfigsCopy();
                // With no building, the current list is emptied, so every row shows an empty
                // current value.
                if (building == null)
                    currentConfigs.Clear();
                var nextConfigs = BaseLogic.BuildingConfig.GetBuildingConfig(selectedBranch).GetLevelConfig(level + 1).GetBuffConfigsCopy();

                // The loop runs over next-level buffs only, so a buff present now but missing at
                // the next level gets no row.
                for (int i = 0; i < nextConfigs.Count; i++)
                {
                    if ((ShownBuffsNamesExceptions != null) && (ShownBuffsNamesExceptions.Contains(nextConfigs[i].Name)))
                        continue;

                    if (!AstroLordsLocalization.BuffIsVisible(nextConfigs[i].FullPredicate))
                        continue;

                    valueName = nextConfigs[i].LocalizedTitle;
                    nextValue = nextConfigs[i].GetBuffValue;
                    currentValue = string.Empty;
                    // A current value is found when the macros and name match the next-level buff.
                    // Without a match the current value stays empty and the row reads as a new
                    // buff.
                    foreach (var buffConfig in currentConfigs)
                    {
                        if (buffConfig.MacrosAndNameEquals(nextConfigs[i]))
                        {
                            currentValue = buffConfig.GetBuffValue;
                            break;
                        }
                    }
                    string bg = AtlasManager.GetBuffPredicatePictureName(nextConfigs[i].FullPredicate);

                    datas.Add(new ParameterUpgradeView.Data(valueName, currentValue, nextValue, currentValueColor, nextValueColor, bg, AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas"));
                }

                // The energy row is added when either side is positive. Example: current 0 and
                // next 3 gives a row "0" → "3"; 0 and 0 gives no row.
                int currentConsumption = GetEnergyConsumption(building, buildingType, level);
                int nextConsumption = GetNextEnergyConsumption(building, selectedBranch, level);
                if (currentConsumption > 0 || nextConsumption > 0)
                {
                    valueName = AstroLordsLocalization.getValue("CONSTRUCTION_ENERGY_CONSUMPTION");
                    datas.Add(new ParameterUpgradeView.Data(valueName, currentConsumption.ToString(), nextConsumption.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityPicName(EntityType.Energy)));
                }

                currentConsumption = GetWorkersConsumption(building, buildingType, level);
                nextConsumption = GetNextWorkersConsumption(building, selectedBranch, level);
                if (currentConsumption > 0 || nextConsumption > 0)
                {
                    valueName = AstroLordsLocalization.getValue("CONSTRUCTION_WORKERS_CONSUMPTION");

                    datas.Add(new ParameterUpgradeView.Data(valueName, currentConsumption.ToString(),
                        nextConsumption.ToString(), currentValueColor, nextValueColor, AtlasManager.GetEntityPicName(EntityType.Worker)));
                }

                // Starbase rows for cannons, radars, shell capacity, hit points and radar radius.
                // Cannon and radar counts take the branch into account; shell capacity and health
                // take their current values from the shown base and player. Radar radius depends
                // only on the level.
                var starbase = building as IReadonlyStarbaseModel;
                if (starbase != null)
                {
                    currentConsumption = StarbaseBase.GetStarbaseWeaponsCountByLevel(starbase.Level, starbase.BuildingType);
                    nextConsumption = StarbaseBase.GetStarbaseWeaponsCountByLevel(starbase.Level + 1, selectedBranch);
                    valueName = AstroLordsLocalization.getValue("STARBASE_CANNONS_NAME");

                    datas.Add(new ParameterUpgradeView.Data(valueName, currentConsumption.ToString(),
                        nextConsumption.ToString(), currentValueColor, nextValueColor, Base.Buildings.Starbase.StarbaseCannonModel.GetPicName(), AppGlobalVariables.MobileUI ? "MobileIconsAtlas" : "MainGUIAtlas"));

                    currentConsumption = StarbaseBase.GetStarbaseRadarCountByLevel(starbase.Level, starbase.BuildingType);
                    nextConsumption = StarbaseBase.GetStarbaseRadarCountByLevel(starbase.Level + 1, selectedBranch);
                    valueName = AstroLordsLocalization.getValue("HANGAR_STARBASE_RADARS");

                    datas.Add(new ParameterUpgradeView.Data(valueName, currentConsumption.ToString(),
                        nextConsumption.ToString(), currentValueColor, nextValueColor, Base.Buildings.Starbase.StarbaseRadarModel.GetPicName(), AppGlobalVariables.MobileUI ? "MobileIconsAtlas" : "MainGUIAtlas"));

                    currentConsumption = StarBaseInfo.CalcStarbaseShellsLimit(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
                    nextConsumption = UpgradeStarbaseView.GetNextLevelAmmo(starbase, selectedBranch);
                    valueName = AstroLordsLocalization.getValue("STARBASE_CAPACITY");

                    datas.Add(new ParameterUpgradeView.Data(valueName, currentConsumption.ToString(),
                        nextConsumption.ToString(), currentValueColor, nextValueColor, AtlasManager.WeaponLimitSpriteName, AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas"));

                    currentConsumption = StarBaseInfo.CalcStarbaseHealthLimit(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
                    nextConsumption = UpgradeStarbaseView.GetNextLevelHp(starbase, selectedBranch);
                    valueName = AstroLordsLocalization.getValue("STARBASE_HP_NAME");

                    datas.Add(new ParameterUpgradeView.Data(valueName, currentConsumption.ToString(),
                        nextConsumption.ToString(), currentValueColor, nextValueColor, AtlasManager.StarbaseHPSpriteName, AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas"));

                    currentConsumption = StarbaseConfig.Instance.GetRadarRadius(starbase.Level);
                    nextConsumption = StarbaseConfig.Instance.GetRadarRadius(starbase.Level + 1);
                    valueName = AstroLordsLocalization.getValue("STARBASE_RADIUS");

                    datas.Add(new ParameterUpgradeView.Data(valueName, currentConsumption.ToString(),
                        nextConsumption.ToString(), currentValueColor, nextValueColor, AtlasManager.RadarRadiusSpriteName, AppGlobalVariables.MobileUI ? "MobileAtlas" : "MainGUIAtlas"));
                }
            }

            return datas;
        }

        /// <summary>
        /// A switchable model reports its own consumption. Any other building gets a temporary
        /// buffable for the type and level, which is read once and then destroyed.
        /// </summary>
        private static int GetEnergyConsumption(IReadonlyBuildingModel building, EntityType type, int level)
        {
            var workable = building as IReadonlySwitchableBuildingModel;
            if (workable != null)
                return workable.EnergyConsumptionWhenNotPaused;

            var buffable = BaseLogic.BuildingConfig.GetEnergyConsumptionWhenNotPausedBuffable(BaseView2.ShownPlayer.Id, BaseView2.ShownBaseId, -1, type, level);
            int result = buffable.Value;
            buffable.Destroy();
            return result;
        }

        /// <summary>
        /// Same pattern as GetEnergyConsumption, applied to workers.
        /// </summary>
        private static int GetWorkersConsumption(IReadonlyBuildingModel building, EntityType type, int level)
        {
            IReadonlySwitchableBuildingModel workable = building as IReadonlySwitchableBuildingModel;
            if (workable != null)
                return workable.WorkersConsumptionWhenNotPaused;

            BuffableInt buffable = BaseLogic.BuildingConfig.GetWorkersConsumptionWhenNotPausedBuffable(BaseView2.ShownPlayer.Id, BaseView2.ShownBaseId, -1, type, level);
            int result = buffable.Value;
            buffable.Destroy();
            return result;
        }

        /// <summary>
        /// With an existing building the next value is the raw level config for level + 1, with no
        /// buffs applied. A construction preview instead evaluates the buffable at level + 1, for
        /// example level 1 when level is 0.
        /// </summary>
        private static int GetNextEnergyConsumption(IReadonlyBuildingModel building, EntityType type, int level)
        {
            if (building != null)
            {
                return BaseLogic.BuildingConfig.GetBuildingConfig(type).GetLevelConfig(level + 1).EnergyConsumption;
            }
            else
            {
                var buffable = BaseLogic.BuildingConfig.GetEnergyConsumptionWhenNotPausedBuffable(BaseView2.ShownPlayer.Id, BaseView2.ShownBaseId, -1, type, level + 1);
                int result = buffable.Value;
                buffable.Destroy();
                return result;
            }
        }

        /// <summary>
        /// Same split as GetNextEnergyConsumption, applied to workers.
        /// </summary>
        private static int GetNextWorkersConsumption(IReadonlyBuildingModel building, EntityType type, int level)
        {
            if (building != null)
            {
                return BaseLogic.BuildingConfig.GetBuildingConfig(type).GetLevelConfig(level + 1).WorkersConsumption;
            }
            else
            {
                BuffableInt buffable = BaseLogic.BuildingConfig.GetWorkersConsumptionWhenNotPausedBuffable(BaseView2.ShownPlayer.Id, BaseView2.ShownBaseId, -1, type, level + 1);
                int result = buffable.Value;
                buffable.Destroy();
                return result;
            }
        }
        #endregion

		/// <summary>
		/// Fills the shared table. First come the parameter rows, then one conveyor row per slot,
		/// then the level panel, then a scroll reset and a delayed reposition. It returns early
		/// with no table or while salvaging.
		/// </summary>
		private void InitGenericBuilding()
		{
			if(_upgradeViewTable == null || _shownProcess == ProcessType.SALVAGE)
			{
                return;
			}
            
            List<ParameterUpgradeView.Data> datas = GetBuildingUpgradeParameters(_building, _selectedBranch);

			// The prefab is deactivated before AdjustViewsCount is called with it and the table
			// object. The loop below then indexes the list up to datas.Count, so the list must
			// hold at least that many views.
			_parameterUpgradeViewPrefab.gameObject.SetActive(false);
            AppUtils.AdjustViewsCount(_parameterUpgradeViews, _upgradeViewTable.gameObject, _parameterUpgradeViewPrefab, datas.Count);

            for(int i = 0; i < datas.Count; i ++)
            {
                _parameterUpgradeViews[i].Init(datas[i]);
            }

            BaseLogic.BuildingConfig config = BaseLogic.BuildingConfig.GetBuildingConfig(_selectedBranch);
            // Uses the conveyor slots at the selected branch's maximum level, so the table lists
            // every slot the branch can ever have, not only the unlocked ones. The main building
            // gets no conveyor rows.
            int conveyorsCount = config.GetLevelConfig(config.MaxLevel).ConveyorSlots.Count;
            if(_buildingType == EntityType.MainBuilding)
			{
				conveyorsCount = 0;
			}

			_conveyorUpgradeViewPrefab.gameObject.SetActive(false);
            AppUtils.AdjustViewsCount(_conveyorUpgradeViews, _upgradeViewTable.gameObject, _conveyorUpgradeViewPrefab, conveyorsCount);

			for(int i = 0; i < conveyorsCount; i ++)
            {
                _conveyorUpgradeViews[i].Init(_buildingType, _selectedBranch, BuildingLevel, i);
            }

			if(_levelsPanel != null)
			{
	            // Shows the change from the current level to the next, for example 0 → 1 for a
	            // construction preview.
	            _levelsPanel.UpdateLevels(BuildingLevel, BuildingLevel + 1);
			}

			if(_upgradeViewPanel != null)
			{
				_upgradeViewPanel.ResetPosition();
			}

            // The reposition is delayed, presumably so that the views activated above are laid out
            // first.
            MonoBehaviourInstance.RepositionAfterSmallDelay(_upgradeViewTable);
        }
		#endregion
	}
}
