/*
 * Shows a popup with the details of one building on the shown base and lets the player act on it.
 * The static Show picks the building and opens the popup, and Init fills the title, level,
 * position, 3D preview, action buttons, storage capacities and the type-specific sub-views. While
 * it is shown, the popup observes that building model, and each change re-runs Init on the next
 * frame without replaying the button tween. The shown building sits in a static field that stays
 * set after the popup closes, so confirmation callbacks can still read it. Inside Init,
 * ShowCapacities must run before ShowOverlimitWarningIfNeeded, because the warning reads the
 * categories that ShowCapacities collects.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;
using AstroLords.Domain.Missions.Result;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using Assets.Scripts.Datatypes;

using Debug = UnityEngine.Debug;

namespace AstroLords.Buildings.View {

    public class BuildingPopup : MonoBehaviour, IObserver {
        [SerializeField] private UILabel            _labelTitle;
        [SerializeField] private UILabel            _labelLevel;
        [SerializeField] private UILabel            _labelPosition;
        [SerializeField] private GameObject         _positionParent;

        [SerializeField] private GameObject         _upgradeButton;
        [SerializeField] private GameObject         _destroyButton;
        [SerializeField] private GameObject         _moveButton;
        [SerializeField] private GameObject         _disassembleButton;
        [SerializeField] private GameObject         _counterEspionageButton;
        [SerializeField] private GameObject         _toHangarButton;
        [SerializeField] private GameObject         _destroyAsteroidButton;
        [SerializeField] private TweenScale         _buttonsTween;
        [SerializeField] private StarbaseSwitchView _starbaseSwitchView;
        [SerializeField] private UITable            _buttonsTable;

        /// <summary>
        /// Static, so every popup instance and ShownBuilding share it. OnDisable detaches the
        /// observer but leaves the reference set, so callbacks that run after Close still see the
        /// last building.
        /// </summary>
        private static IReadonlyBuildingModel    _building;

        [SerializeField] private RenderedObjectTexture         _renderedTexture;
        [SerializeField] private RenderedObjectTexture         _renderedTextureStarbase;
        [SerializeField] private SwitchableBuildingView        _switchableView;
        [SerializeField] private CurrentBuildingInfoContent    _filteredPanels;
        [SerializeField] private MainBuildingPopupView         _mainBuildingView;
        [SerializeField] private StarbasePopupView             _starbaseView;
        [SerializeField] private FactoryView                   _factoryView;

        [SerializeField] private GameObject         _prevNextButtonsParent;

        // storage capacity
        [SerializeField] private List<UILabel>      _storageLabels;
        [SerializeField] private List<UISprite>     _storageLabelsPic;
        [SerializeField] private List<GameObject>   _storageLabelsParent;
        [SerializeField] private UITable            _storageTable;
        [SerializeField] private UISprite           _overlimit;

        /// <summary>
        /// Rebuilt by each ShowCapacities call and read by ShowOverlimitWarningIfNeeded; it stays
        /// null until ShowCapacities has run once.
        /// </summary>
        private List<EntityCategory> _storedCategories;
        /// <summary>
        /// Set once an overlimit alert is shown, so refreshes caused by model updates do not repeat
        /// the alert. Awake and OnOverlimitPressed reset it.
        /// </summary>
        private bool _overlimitWarningAlreadyShown;


        #region IObserver implementation

        /// <summary>
        /// Deferred to the next frame and passes initial=false, so a model change refreshes the
        /// content without replaying the buttons tween.
        /// </summary>
        void IObserver.UpdateData(IObservable data) {
            MonoBehaviourInstance.ExecuteAtNextFrame(() => Init(_building, false));
        }

        #endregion

        public static IReadonlyBuildingModel ShownBuilding {
            get { return _building; }
        }

        public FactoryView FactoryView {
            get { return _factoryView; }
        }

        public static BuildingPopup Instance { get; private set; }

        /// <summary>
        /// On mobile a starbase opens its own popup instead; in every other case the building popup
        /// prefab is shown and initialised as a first display.
        /// </summary>
        public static void Show(long id) {
            if (Instance != null) {
                PopUpController.Instance.closeAllPopups();
            }

            IReadonlyBuildingModel building = BaseView2.ShownBase.GetBuildingById(id);
            if (AppGlobalVariables.MobileUI && building is IReadonlyStarbaseModel) {
                StarbasePopup.Show();
                return;
            }

            BuildingPopup popup = PopUpController.Instance.showPopUp("Base/Buildings/BuildingPopup")
                .GetComponent<BuildingPopup>();
            popup.Init(building, true);
        }

        /// <summary>
        /// The first check relies on Unity's overloaded equality, which treats a destroyed
        /// component as null, because the deferred call from UpdateData can arrive after
        /// destruction. The observer is moved to the new building before the active check, so even
        /// an inactive popup follows the newly selected building.
        /// </summary>
        private void Init(IReadonlyBuildingModel inBuilding, bool initial) {
            if (this == null || gameObject == null) return;
            if (_building != null) {
                _building.RemoveObserver(this);
            }
            _building = inBuilding;
            if (_building != null) {
                _building.AddObserver(this);
            }
            
            if (!gameObject.activeInHierarchy) {
                return;
            }

            // Preview size passed to the rendered texture: 1 for the main building, 2 for every
            // other building.
            float size = _building.BuildingType == EntityType.MainBuilding ? 1f : 2f;
            
            // Starbases use their own render texture; the texture that is not used is hidden so
            // only one preview shows.
            if (_building is IReadonlyStarbaseModel) {
                if (_renderedTextureStarbase != null) {
                    _renderedTextureStarbase.Show(BaseView2.ShownBaseAsteroidModel.GetBuildingView(_building.Id).ViewTransform, size);
                }
                if (_renderedTexture != null) {
                    _renderedTexture.Hide();
                }
            } else {
                if (_renderedTexture != null) {
                    _renderedTexture.Show(BaseView2.ShownBaseAsteroidModel.GetBuildingView(_building.Id).ViewTransform, size);
                }
                if (_renderedTextureStarbase != null) {
                    _renderedTextureStarbase.Hide();
                }
            }
                
            _labelTitle.text = AstroLordsLocalization.GetBuildingTitle(_building.BuildingType);
            _labelLevel.text = _building.Level.ToString();
            // The main building and starbases have no grid position; other buildings show the
            // first entry of Positions.
            if (_building.BuildingType == EntityType.MainBuilding || _building is IReadonlyStarbaseModel) {
                _positionParent.SetActive(false);
            } else {
                _positionParent.SetActive(true);
                _labelPosition.text = _building.Positions[0].ToString();
            } 

            UpdateButtonsVisibility();
            // The buttons tween in only on a first display, which includes a switch with the arrow
            // buttons, and not on model refreshes.
            if (initial) {
                SetButtonsShown(true);
            }
            ShowCapacities();
            ShowOverlimitWarningIfNeeded();

            if (_switchableView != null) {
                if (_building is IReadonlySwitchableBuildingModel) {
                    _switchableView.gameObject.SetActive(true);
                    _switchableView.Init(_building as IReadonlySwitchableBuildingModel);
                } else {
                    _switchableView.gameObject.SetActive(false);
                }
            }   
            
            if (_filteredPanels != null) {
                _filteredPanels.ShowBuildingInfo(_building.BuildingType);
            }            

            if (_mainBuildingView != null) {
                _mainBuildingView.gameObject.SetActive(_building.BuildingType == EntityType.MainBuilding);
            }

            if (_starbaseView != null) {
                if (_building is IReadonlyStarbaseModel) {
                    _starbaseView.gameObject.SetActive(true);
                    _starbaseView.Init(_building as IReadonlyStarbaseModel);
                }
                else {
                    _starbaseView.gameObject.SetActive(false);
                }
            }

            if (_factoryView != null) {
                if (_building is IReadonlyProducingBuildingModel) {
                    _factoryView.gameObject.SetActive(true);
                    _factoryView.Init(_building as IReadonlyProducingBuildingModel, initial);
                } else {
                    _factoryView.gameObject.SetActive(false);
                }
            }
            InitMobile();
        }

        /// <summary>
        /// On mobile the base camera follows the shown building. From OnEnable this can run before
        /// Init, while the static field still holds the previously shown building.
        /// </summary>
        private void InitMobile() {
            if (AppGlobalVariables.MobileUI && _building != null) {
                MainCameraOnBase.InstanceOnBase.FollowBuilding(_building.Id);
            }
        }

        public void OnClosePressed() {
            Close();
        }

        private void Close() {
            PopUpController.Instance.closePopup();
        }

        void OnEnable() {
            Instance = this;
            InitMobile();
        }
        
        /// <summary>
        /// Undoes what Init set up: detaches the observer, hides both previews and clears Instance.
        /// When memory is low it also unloads unused assets and forces a garbage collection, and on
        /// mobile it sends the camera back to the whole asteroid.
        /// </summary>
        void OnDisable() {

            if (_building != null) {
                _building.RemoveObserver(this);
            }

            if (_renderedTexture != null) {
                _renderedTexture.Hide();
            }
            if (_renderedTextureStarbase != null) {
                _renderedTextureStarbase.Hide();
            }
            
            Instance = null;
            if (QualityResourcesController.LowOnMemory) {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
            if (AppGlobalVariables.MobileUI) {
                MainCameraOnBase.FollowAsteroid();
            }
        }

        void Awake() {
            InitAlertsShowingOnce();
        }
        
        private void UpdateButtonsVisibility() {
            // Every modifying button requires full control of the shown base.
            bool canModify = BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL;

            // Treats starbases like the main building, so neither can be moved, destroyed or
            // disassembled from here.
            bool isMainBuilding = _building.BuildingType == EntityType.MainBuilding || _building is IReadonlyStarbaseModel;
            
            // check if can be upgraded
            List<EntityType> buildingBranches = BaseLogic.BuildingConfig.GetBranches(_building.BuildingType);
            // The building counts as upgradable if its level is below the max level of its own
            // type or of any branch type. For example, at level 5 with its own max 5 and a branch
            // max 10, the upgrade button still shows.
            buildingBranches.Add(_building.BuildingType);

            bool canBeUpgraded = false;
            foreach (EntityType buildingBranch in buildingBranches) {
                if (_building.Level < BaseLogic.BuildingConfig.GetBuildingConfig(buildingBranch).MaxLevel) {
                    canBeUpgraded = true;
                    break;
                }
            }

            bool isStarbase = _building is IReadonlyStarbaseModel;

            _upgradeButton.gameObject.SetActive(canModify && canBeUpgraded);
            _moveButton.gameObject.SetActive(!isMainBuilding && canModify && _building.CurrLevelConfig.CanBeMoved);
            _destroyButton.gameObject.SetActive(!isMainBuilding && canModify);
            _disassembleButton.gameObject.SetActive(!isMainBuilding && canModify && BaseLogic.BuildingConfig.GetSalvagePossible(_building.BuildingType, _building.Level));

            if (_prevNextButtonsParent != null) {
                // The list holds the current building too when it is in the NORMAL process, so the
                // arrows only appear when there is at least one other building to switch to.
                bool showSwitch = GetBuildingsToSwitchToByArrowButtons().Count > 1;
                _prevNextButtonsParent.gameObject.SetActive(showSwitch);
            }

            if (_counterEspionageButton != null) {
                _counterEspionageButton.SetActive(canModify && _building.BuildingType == EntityType.MainBuilding && BaseService<BasesService>.instance.isCurrentBaseContainsSpies);
            }
            _toHangarButton.SetActive(canModify && isStarbase);


            if (_destroyAsteroidButton != null) {
                // Index 0 is the first base, and that asteroid cannot be rejected;
                // OnDestroyAsterButtonClicked repeats this check.
                _destroyAsteroidButton.SetActive(canModify && _building.BuildingType == EntityType.MainBuilding && BaseView2.ShownBase.Index > 0);
            }

            if (_starbaseSwitchView != null) {
                _starbaseSwitchView.gameObject.SetActive(isStarbase);
                if (isStarbase) {
                    _starbaseSwitchView.Init(BaseView2.ShownBase.Starbase.Switch);
                }
            }
            
            // The mobile layout repositions the table after a short delay; otherwise it asks the
            // table to reposition itself.
            if (AppGlobalVariables.MobileUI) {
                MonoBehaviourInstance.RepositionAfterSmallDelay(_buttonsTable);
            }
            else {
                _buttonsTable.repositionNow = true;
            }
        }

        /// <summary>
        /// The tween object is activated first so the tween can run, and it is played in reverse to
        /// hide the buttons.
        /// </summary>
        public void SetButtonsShown(bool shown) {
            if (_buttonsTween == null) return;

            _buttonsTween.gameObject.SetActive(true);
            _buttonsTween.Play(!shown);
        }

        /// <summary>
        /// True only for a producing building with at least one conveyor whose result type belongs
        /// to the Shell category.
        /// </summary>
        private bool BuildingCreatesShells(IReadonlyBuildingModel building) {
            IReadonlyProducingBuildingModel producingBuilding = building as IReadonlyProducingBuildingModel;
            if (producingBuilding == null) {
                return false;
            }

            foreach (var conveyorModel in producingBuilding.Conveyors) {
                if (Entity.EntityTypeToCategory(conveyorModel.ResultType) == EntityCategory.Shell) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Candidates are buildings in the NORMAL process that have the same type, plus every other
        /// shell producer when the current building makes shells. They are sorted by the integer
        /// value of their type so that Next and Prev step through them in a type order.
        /// </summary>
        private List<IReadonlyBuildingModel> GetBuildingsToSwitchToByArrowButtons() {
            var buildingsToSwitchTo = new List<IReadonlyBuildingModel>();
            bool isShellsCreatingBuilding = BuildingCreatesShells(_building);
            foreach (var b in BaseView2.ShownBase.Buildings) {
                if (b.CurrentProcessType != ProcessType.NORMAL) {
                    continue;
                }

                if (_building.BuildingType == b.BuildingType) {
                    buildingsToSwitchTo.Add(b);
                }
                else if (isShellsCreatingBuilding && BuildingCreatesShells(b)) {
                    buildingsToSwitchTo.Add(b);
                }

            }

            buildingsToSwitchTo.Sort((b1, b2) => ((int)b1.BuildingType).CompareTo((int)b2.BuildingType));
            return buildingsToSwitchTo;
        }

        private void NextButtonClicked() {
            var buildingsToSwitchTo = GetBuildingsToSwitchToByArrowButtons();
            int index = buildingsToSwitchTo.IndexOf(_building);
            // Wraps around: with 3 buildings, index 2 goes to 0. If the current building is not in
            // the list, IndexOf gives -1 and Next picks index 0.
            Init(buildingsToSwitchTo[(index + 1) % buildingsToSwitchTo.Count], true);
        }

        private void PrevButtonClicked() {
            var buildingsToSwitchTo = GetBuildingsToSwitchToByArrowButtons();
            int index = buildingsToSwitchTo.IndexOf(_building);
            // Adding Count before the modulo keeps the result non-negative: with 3 buildings,
            // index 0 gives (0+3-1)%3 = 2.
            Init(buildingsToSwitchTo[(index + buildingsToSwitchTo.Count - 1) % buildingsToSwitchTo.Count], true);
        }

        public void OnOpenMarketClick() {
            OpenMarket();
        }

        public static void OpenMarket() {
            // The market popup opens only when the trade controller returns true.
            if (!TradeController.handleShowMarket()) return;
            PopUpController.Instance.showPopUp("Market/MarketPopup");
        }

        public void DestroyClick() {
            ConfirmationPopup.Show(OnDestroyConfirmed, AstroLordsLocalization.getValue("MAIN_DESTROY_BUILDING_CONFIRMATION"));
        }

        /// <summary>
        /// Close runs first and the request is sent afterwards; the static _building still holds
        /// the building after Close.
        /// </summary>
        private void OnDestroyConfirmed(bool confirmed) {
            if (!confirmed) {
                return;
            }

            Close();
            BuildingModificationConveyorController.SendDestroyBuilding(_building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
        }
        
        public void DisassembleButtonClick() {
            // Disassembling needs the dismantling science at level 1; otherwise only an alert is
            // shown.
            if (!BaseService<ScienceService>.instance.Storage.IsScienceStudied("dismantling", 1)) {
                PopUpController.Instance.showAlertWithMessageKey("MAIN_LEARN_DISMANTLING_FIRST");
                return;
            }
            BaseLogic.ProductConfig productConfig = BaseLogic.BuildingConfig.GetBuildingModificationProductConfig(_building.BuildingType, _building.Level, ProcessType.SALVAGE);
            BuffableLong constractionPerformance = ConveyorModel.GetConstractionPerformanceBuffable(
                BaseView2.ShownPlayer.Id, BaseView2.ShownBase.Id, _building.Id, EntityType.MainBuilding, _building.Level, _building.BuildingType);
            // Integer division of the salvage product points by the construction performance, for
            // example 1000 points at 30 per unit gives a duration of 33. The confirmation shows
            // this duration together with the payback.
            long duration = productConfig.Points / constractionPerformance.Value;

            EntityContainer toDestroy = BaseLogic.BuildingConfig.GetSalvagePayback(_building.Level, _building.BuildingType, _building.Id, _building.BaseId, _building.PlayerId);

            SpendingConfirmationPopup.Show(OnDisassembleConfirmed, 
                AstroLordsLocalization.getValue("MAIN_DISMANTLING_CONFIRMATION"), toDestroy, duration);
        }

        private void OnDisassembleConfirmed(bool confirmed) {
            if (!confirmed) {
                return;
            }

            Close();
            BuildingModificationConveyorController.SendSalvageBuilding(_building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
        }

        public void OnDestroyAsterButtonClicked() {
            // Matches the visibility rule for this button, so the prompt never appears for the
            // first base.
            if (BaseView2.ShownBase.Index == 0) {
                return;
            }

            AsteroidPopup.ShowRejectAsteroidPrompt(confirmed => {
                // After a confirmed rejection the popup closes, and then every remaining popup is
                // closed as well.
                if (!confirmed) {
                    return;
                }
                Close();
                PopUpController.Instance.closeAllPopups();
            });
        }

        private void MoveButtonClick(GameObject sender) {
            // Repeats the move conditions at click time, since the building may have started a
            // process after the buttons were laid out.
            if (_building.CurrentProcessType != ProcessType.NORMAL) return;

            if (!_building.CurrLevelConfig.CanBeMoved) return;

            SpendingConfirmationPopup.Show(OnMoveConfirmed, AstroLordsLocalization.getValue("MOVE_CONFIRMATION_QUESTION"),
                 _building.CurrLevelConfig.MovingPrice);
        }

        private void OnMoveConfirmed(bool confirmed) {
            if (!confirmed) {
                return;
            }
            Close();
            // The popup closes first; the asteroid view then puts the building into its moving
            // mode.
            BaseView2.ShownBaseAsteroidModel.SetBuildingMoving(_building.Id);
        }

        public void UpgradeButtonClick(GameObject sender) {
            // Ignored while the building has a running process conveyor.
            if (_building.CurrProcessConveyor != null) return;

            Close();

            ShowUpgradeOrChangeBranch(_building.Id);
        }

        public static void ShowUpgradeOrChangeBranch(long buildingId) {
            // On mobile, a building that can change branch opens branch selection first; in every
            // other case the upgrade view opens directly.
            if (AppGlobalVariables.MobileUI && SelectBranchPopup.CanChangeBranch(buildingId)) {
                SelectBranchPopup.Show(buildingId);
            } else {
                UpgradeBuildingView.Show(buildingId);
            }
        }

        public void OnCounterEspionageButtonClicked() {
            // Re-evaluates the spy condition at click time and hides the button when it no longer
            // holds, instead of opening the mission popup.
            bool shown = _building.BuildingType == EntityType.MainBuilding && BaseService<BasesService>.instance.isCurrentBaseContainsSpies;
            GameObjectUtils.setActive(_counterEspionageButton.gameObject, shown);
            if (!shown) {
                return;
            }
            SendMissionWithCyborgsPopup.ShowCounterEspionage(BaseView2.ShownBaseId, null);
        }

        public void OnGoToHangarClick() {
            PopUpController.Instance.closePopup();
            BaseNavigationPanel.OnLoadSceneClicked("hangar", null);
        }
        
        public void OnBuildingInfoClick() {
            InfoPopups.Show(_building.BuildingType);
        }

        private void ShowCapacities() {
            // Keeps only the CAPACITY buffs of the current level config. The main building shows
            // no capacity slots at all, even when it has such buffs.
            List<BuffConfig> configs = _building.CurrLevelConfig.GetBuffConfigsCopy();
            for (int i = configs.Count - 1; i >= 0; --i) {
                if (configs[i].Name != "CAPACITY") {
                    configs.RemoveAt(i);
                }
            }
            if (_building.BuildingType == EntityType.MainBuilding) {
                configs.Clear();
            }

            _storedCategories = new List<EntityCategory>();
            string storedCategoryKey = "/BASE_ID/${BASE_ID}/CATEGORY/";
            bool overlimit = false;
            for (int i = 0; i < _storageLabels.Count; ++i) {
                // Slots beyond the number of capacity configs are hidden. A config without the
                // category key is skipped with continue and leaves its slot as it was.
                if (i >= configs.Count) {
                    _storageLabelsParent[i].SetActive(false);
                    continue;
                }
                int startInd = configs[i].FullPredicate.IndexOf(storedCategoryKey);
                if (startInd == -1) continue;

                // Cuts the key out of the predicate and then the trailing "/CAPACITY/", so a
                // predicate made of the key plus "Shell/CAPACITY/" leaves "Shell" for
                // NameToEntityCategory.
                string categoryStr = configs[i].FullPredicate.Remove(startInd, storedCategoryKey.Length);
                categoryStr = categoryStr.Remove(categoryStr.Length - "/CAPACITY/".Length);
                EntityCategory category = Entity.NameToEntityCategory(categoryStr);
                _storedCategories.Add(category);
                
                _storageLabelsParent[i].SetActive(true);
                _storageLabels[i].text = configs[i].Addition.ToString();
                _storageLabelsPic[i].spriteName = AtlasManager.GetEntityCategoryPicName(category);
                
                // A category counts as over the limit when the player's count of it on this base
                // has reached the base capacity; reaching the limit exactly already counts.
                overlimit |= BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(category, BaseView2.ShownBaseId) >=
                             BaseView2.ShownBase.GetStorageCapacity(category);
            }

            MonoBehaviourInstance.RepositionAfterSmallDelay(_storageTable);
            if (_overlimit != null) {
                _overlimit.gameObject.SetActive(overlimit);
            }
        }

        /// <summary>
        /// Clears the once-only flag so the player can see the alert again by pressing the
        /// overlimit marker.
        /// </summary>
        public void OnOverlimitPressed() {
            _overlimitWarningAlreadyShown = false;
            ShowOverlimitWarningIfNeeded();
        }

        /// <summary>
        /// Only shown to players with full control. It reports the first stored category, in slot
        /// order, whose count on the base model has reached capacity. Only five categories have a
        /// message, but the flag is set for any category over the limit.
        /// </summary>
        private void ShowOverlimitWarningIfNeeded() {
            if (_overlimitWarningAlreadyShown) {
                return;
            }
            if (BaseView2.ShownBase.AccessLevel != ObtainedAccessLevel.FULL_CONTROLL) {
                return;
            }
            bool overlimit = false;
            EntityCategory overlimitCategory = EntityCategory.NotRelatedToAnyStorage;
            foreach (var category in _storedCategories) {
                if (BaseView2.ShownBase.EntitiesCountByCategoryOnBase(category) >=
                                    BaseView2.ShownBase.GetStorageCapacity(category)) {
                    overlimit = true;
                    overlimitCategory = category;
                    break;
                }
            }
            if (!overlimit) {
                return;
            }

            _overlimitWarningAlreadyShown = true;
            switch (overlimitCategory) {
                case EntityCategory.Resource:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_MINIRALS");
                    break;
                case EntityCategory.Microchip:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_MICROCHIPS");
                    break;
                case EntityCategory.Minibot:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_MINIBOTS");
                    break;
                case EntityCategory.Shell:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_SHELLS");
                    break;
                case EntityCategory.People:
                    PopUpController.Instance.showAlertWithMessageKey("BASE_OVERLIMIT_PEOPLE");
                    break;
            }
        }

        /// <summary>
        /// Called from Awake, so each new popup object can show the automatic overlimit alert once.
        /// </summary>
        private void InitAlertsShowingOnce() {
            _overlimitWarningAlreadyShown = false;
        }
    }
}
