/*
 * Shows and drives the build, upgrade or branch-change panel for one building on the base
 * currently shown. The view observes a building model, and every notification re-renders it
 * through UpdateData. That method picks one of two modes: a price panel built from the product
 * config when there is no building or no running process, or a conveyor view when a process
 * exists. Button handlers check requirements against the shown base, then send server commands.
 * While a request is pending they show a waiting blackout, which the matching response callback
 * hides. Init must run before use, and OnDisable drops the observer registration.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Datatypes;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.Buildings.View
{
  public class BuildingModificationView : MonoBehaviour, IObserver
  {
    /// <summary>
    /// Each action button has its own waiting overlay, shown when its request is sent and hidden by
    /// that request's response callback.
    /// </summary>
    [SerializeField]
    private WaitingArrowWithBlackout _upgradeBlackout;
    [SerializeField]
    private WaitingArrowWithBlackout _inQueueBlackout;
    [SerializeField]
    private WaitingArrowWithBlackout _finishBlackout;
    [SerializeField]
    private WaitingArrowWithBlackout _pauseBlackout;
    [SerializeField]
    private WaitingArrowWithBlackout _cancelBlackout;
    [SerializeField]
    private WaitingArrowWithBlackout _moveLeftBlackout;
    [SerializeField]
    private WaitingArrowWithBlackout _moveRightBlackout;
    /// <summary>
    /// Null means the panel is for constructing a new building of _buildingType rather than
    /// modifying an existing one.
    /// </summary>
    private IReadonlyBuildingModel _building;
    private EntityType _buildingType;
    /// <summary>
    /// Compared with _buildingType by GetProcess: equal gives UPGRADE, different gives
    /// CHANGE_BRANCH.
    /// </summary>
    private EntityType _selectedBranch;
    /// <summary>
    /// Zero is the only level at which the build button can appear in UpdateUpgradePricePanel.
    /// </summary>
    private int _buildingLevel;
    [SerializeField]
    private UILabel _processTitle;
    [SerializeField]
    private GameObject _buildButton;
    [SerializeField]
    private GameObject _upgradeButton;
    [SerializeField]
    private GameObject _queueButton;
    [SerializeField]
    private TwoButtonsOrOneInCenter _buildUpgradeButtonsRow;
    [SerializeField]
    private GameObject _cancelButton;
    [SerializeField]
    private GameObject _moveLeftButton;
    [SerializeField]
    private GameObject _moveRightButton;
    [SerializeField]
    private ConveyorView _buildingProcessParent;
    [SerializeField]
    private ButtonsResizer _resizer;
    [SerializeField]
    private GameObject _upgradePriceParent;
    [SerializeField]
    private RequirementView _scienceRequirementView;
    [SerializeField]
    private BuildingRequirementView _buildingRequirementView;
    [SerializeField]
    private ResourceRequirementView _creditsRequirement;
    [SerializeField]
    private ResourceRequirementView _mineralsRequirement;
    [SerializeField]
    private ResourceRequirementView _energyRequirement;
    [SerializeField]
    private ResourceRequirementView _workersRequirement;
    [SerializeField]
    private ResourceRequirementView _microchipsRequirement;
    [SerializeField]
    private ResourceRequirementView _deuteriumRequirementOnUpgradeButton;
    [SerializeField]
    private ResourceRequirementView _deuteriumRequirementOnInQueueButton;
    [SerializeField]
    private ResourceRequirementView _deuteriumRequirement;
    [SerializeField]
    private ResourceRequirementView _tritiumRequirementOnUpgradeButton;
    [SerializeField]
    private ResourceRequirementView _tritiumRequirementOnInQueueButton;
    [SerializeField]
    private ResourceRequirementView _tritiumRequirement;
    [SerializeField]
    private DurationRequirementView _durationRequirement;
    [SerializeField]
    private UITable _requirementsTable;
    /// <summary>
    /// When set, UpdatePrice starts the NGUI anchor fixing on the requirements table after
    /// repositioning it.
    /// </summary>
    [SerializeField]
    private bool _fixingNGUIAnchorsInRequirements;
    /// <summary>
    /// Cached by UpdatePrice and read later by UpdateUpgradePricePanel and
    /// PerformBuildingModification, so they hold whatever the last price refresh computed.
    /// </summary>
    private bool _enoughEnergy;
    private bool _enoughWorkers;

    /// <summary>
    /// Of these overlays, only _inQueueBlackout is null-checked, so every other blackout field must
    /// be assigned in the inspector.
    /// </summary>
    private void DisableBlackouts()
    {
      this._upgradeBlackout.Hide();
      if (this._inQueueBlackout != null)
        this._inQueueBlackout.Hide();
      this._finishBlackout.Hide();
      this._pauseBlackout.Hide();
      this._cancelBlackout.Hide();
      this._moveLeftBlackout.Hide();
      this._moveRightBlackout.Hide();
    }

    /// <summary>
    /// Unregisters from the previous building before registering with the new one, so only one
    /// model notifies this view. With a null building, the selected branch is forced to the
    /// building type and the level to zero, which makes GetConfig use the construction config.
    /// </summary>
    public void Init(IReadonlyBuildingModel building, EntityType buildingType, EntityType selectedBranch)
    {
      this.DisableBlackouts();
      if (this._building != null)
        this._building.RemoveObserver(this);
      this._building = building;
      if (this._building != null)
      {
        this._building.AddObserver(this);
        this._buildingType = this._building.BuildingType;
        this._buildingLevel = this._building.Level;
        this._selectedBranch = selectedBranch;
      }
      else
      {
        this._buildingType = buildingType;
        this._buildingLevel = 0;
        this._selectedBranch = this._buildingType;
      }
      this.UpdateData(this._building);
    }

    /// <summary>
    /// Sets only the type and level, leaving _building, _selectedBranch and the observer
    /// registration as earlier calls left them.
    /// </summary>
    public void Init(EntityType buildingType, int buildingLevel)
    {
      this._buildingType = buildingType;
      this._buildingLevel = buildingLevel;
      this.UpdateData(null);
    }

    /// <summary>
    /// After this runs the view no longer observes anything, so it has to be initialised again
    /// before it can follow a building's changes.
    /// </summary>
    private void OnDisable()
    {
      if (this._building != null)
        this._building.RemoveObserver(this);
      this._building = null;
    }

    /// <summary>
    /// Called both by Init and as the observer callback. The argument is ignored and the state is
    /// re-read from _building each time.
    /// </summary>
    public void UpdateData(IObservable data)
    {
      if (this._building == null || this._building.CurrProcessConveyor == null)
        this.UpdateUpgradePricePanel();
      else
        this.UpdateDataForExistingProcess();
    }

    /// <summary>
    /// Process mode: hides the price block, shows the cancel button only with full control of the
    /// base, binds the conveyor view to the running process and refreshes the queue arrows.
    /// </summary>
    private void UpdateDataForExistingProcess()
    {
      this.UpdateTitle(this._building.CurrentProcessType);
      this._upgradePriceParent.SetActive(false);
      if (this._cancelButton != null)
      {
        bool fullControl = BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL;
        this._cancelButton.gameObject.SetActive(fullControl);
        if (this._resizer != null)
          this._resizer.Resize();
      }
      this._buildingProcessParent.gameObject.SetActive(true);
      this._buildingProcessParent.Init(this._building.CurrProcessConveyor, false);
      this.UpdateMoveInQueueButtonsVisibility();
    }

    /// <summary>
    /// UpdatePrice must run first because it sets _enoughEnergy and _enoughWorkers, which the queue
    /// button depends on. The build button in turn reads the queue button's state, so these lines
    /// must stay in this order. Example with full control at level 0: if energy and workers both
    /// suffice, the queue button is hidden and the build button shows. If workers are short, the
    /// queue button shows and the build button stays hidden. The upgrade button follows full
    /// control alone.
    /// </summary>
    private void UpdateUpgradePricePanel()
    {
      this.UpdateTitle(this.GetProcess());
      this.UpdatePrice();
      bool fullControl = BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL;
      GameObjectUtils.setActive(this._queueButton, fullControl && (!this._enoughEnergy || !this._enoughWorkers));
      GameObjectUtils.setActive(this._buildButton, fullControl && (this._queueButton != null && !this._queueButton.activeSelf) && this._buildingLevel == 0);
      GameObjectUtils.setActive(this._upgradeButton, fullControl);
      // The row is told whether any of the build or upgrade buttons is visible and, separately,
      // whether the queue button is.
      if (this._buildUpgradeButtonsRow != null)
        this._buildUpgradeButtonsRow.SetVisible(this._buildButton.activeSelf || this._upgradeButton.activeSelf, this._queueButton != null && this._queueButton.activeSelf);
      GameObjectUtils.setActive(this._upgradePriceParent, true);
      GameObjectUtils.setActive(this._buildingProcessParent, false);
      GameObjectUtils.setActive(this._moveLeftButton, false);
      GameObjectUtils.setActive(this._moveRightButton, false);
      if (this._resizer != null)
        this._resizer.Resize();
      this.UpdateScienceRequirement();
      this.UpdateBuildingRequirement();
    }

    private void UpdateTitle(ProcessType type)
    {
      if (!(this._processTitle != null))
        return;
      this._processTitle.text = BuildingModificationView.GetProcessLocalizedTitle(type);
    }

    /// <summary>
    /// Joins the localized "CONSTRUCTION_PROCESS" text, a space, and the text whose key ends in the
    /// enum name. For UPGRADE that key is CONSTRUCTION_PROCESS_TYPE_UPGRADE.
    /// </summary>
    public static string GetProcessLocalizedTitle(ProcessType type)
    {
      return AstroLordsLocalization.getValue("CONSTRUCTION_PROCESS") + " " + AstroLordsLocalization.getValue("CONSTRUCTION_PROCESS_TYPE_" + type.ToString());
    }

    /// <summary>
    /// Depends only on the type and branch fields, not on whether a building exists.
    /// </summary>
    private ProcessType GetProcess()
    {
      return this._buildingType == this._selectedBranch ? ProcessType.UPGRADE : ProcessType.CHANGE_BRANCH;
    }

    /// <summary>
    /// For an existing building, the config is looked up by its current type, level, process and
    /// selected branch. Without a building, the CONSTRUCTION config at level 0 is used. Each
    /// requirement property calls this again instead of caching the result.
    /// </summary>
    private BaseLogic.ProductConfig GetConfig()
    {
      if (this._building != null)
        return BaseLogic.BuildingConfig.GetBuildingModificationProductConfig(this._building.BuildingType, this._building.Level, this.GetProcess(), this._selectedBranch);
      return BaseLogic.BuildingConfig.GetBuildingModificationProductConfig(this._buildingType, 0, ProcessType.CONSTRUCTION);
    }

    /// <summary>
    /// Only the first science requirement in the config is considered. A config with none yields
    /// null.
    /// </summary>
    private BaseLogic.ProductConfig.ScienceRequirementsForProduct ScienceRequirement
    {
      get
      {
        BaseLogic.ProductConfig config = this.GetConfig();
        if (config == null || config.ScienceRequirements == null || config.ScienceRequirements.Count <= 0)
          return null;
        return config.ScienceRequirements[0];
      }
    }

    /// <summary>
    /// A missing science requirement counts as fulfilled. Otherwise the science storage must report
    /// that science studied at the required level.
    /// </summary>
    private bool ScienceRequirementFulfilled
    {
      get
      {
        BaseLogic.ProductConfig.ScienceRequirementsForProduct scienceRequirement = this.ScienceRequirement;
        if (scienceRequirement == null)
          return true;
        return ScienceService.instance.Storage.IsScienceStudied(scienceRequirement.Name, scienceRequirement.Level);
      }
    }

    /// <summary>
    /// Builds a label such as the localized science title, then the short level word padded with
    /// spaces, then the level number. The last argument tells the view whether a requirement exists
    /// at all.
    /// </summary>
    private void UpdateScienceRequirement()
    {
      BaseLogic.ProductConfig.ScienceRequirementsForProduct scienceRequirement = this.ScienceRequirement;
      string requiredBuildingName = string.Empty;
      if (scienceRequirement != null)
        requiredBuildingName = AstroLordsLocalization.getFormat("sciences_{0}_title", new object[1]{ scienceRequirement.Name }) + string.Format(" {0} ", AstroLordsLocalization.getValue("SHORT_LEVEL_TITLE")) + scienceRequirement.Level;
      this._scienceRequirementView.UpdateRequirement(requiredBuildingName, this.ScienceRequirementFulfilled, scienceRequirement != null);
    }

    /// <summary>
    /// Like the science requirement, only the first building requirement is used, and null means
    /// there is none.
    /// </summary>
    private BaseLogic.ProductConfig.BuildingRequirementForProduct BuildingRequirement
    {
      get
      {
        BaseLogic.ProductConfig config = this.GetConfig();
        if (config == null || config.BuildingRequirements == null || config.BuildingRequirements.Count <= 0)
          return null;
        return config.BuildingRequirements[0];
      }
    }

    public bool BuildingRequirementFulfilled
    {
      get
      {
        BaseLogic.ProductConfig.BuildingRequirementForProduct requirement = this.BuildingRequirement;
        if (requirement == null)
          return true;
        return BuildingModificationView.GetBuildingRequirementFulfilled(requirement.BuildingType, requirement.Level);
      }
    }

    /// <summary>
    /// True as soon as any building on the shown base has the required type and a level at least as
    /// high as required. For example, a requirement of level 3 is met by a level 4 building. A base
    /// with no matching building gives false.
    /// </summary>
    public static bool GetBuildingRequirementFulfilled(EntityType buildingType, int buildingLevel)
    {
      foreach (IReadonlyBuildingModel building in BaseView2.ShownBase.Buildings)
      {
        if (building.BuildingType == buildingType && building.Level >= buildingLevel)
          return true;
      }
      return false;
    }

    /// <summary>
    /// When there is no requirement the view receives EntityType.None and level -1 instead of a
    /// real building.
    /// </summary>
    private void UpdateBuildingRequirement()
    {
      if (this._buildingRequirementView == null)
        return;
      BaseLogic.ProductConfig.BuildingRequirementForProduct requirement = this.BuildingRequirement;
      string requiredBuildingName = string.Empty;
      if (requirement != null)
      {
        requiredBuildingName = BuildingModificationView.GetBuildRequiredBuildingText(requirement);
        this._buildingRequirementView.UpdateBuildingRequirement(requirement.BuildingType, requirement.Level);
      }
      else
        this._buildingRequirementView.UpdateBuildingRequirement(EntityType.None, -1);
    }

    public static string GetBuildRequiredBuildingText(BaseLogic.ProductConfig.BuildingRequirementForProduct requirement)
    {
      return BuildingModificationView.GetBuildRequiredBuildingText(requirement.BuildingType, requirement.Level);
    }

    /// <summary>
    /// Produces the localized "BUILDING_REQUIRED" text, a line break, the localized title of the
    /// building, then " : " and the level.
    /// </summary>
    public static string GetBuildRequiredBuildingText(EntityType building, int level)
    {
      string format = AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", new object[1] { Entity.EntityTypeToName(building) });
      return AstroLordsLocalization.getValue("BUILDING_REQUIRED") + "\n" + format + " : " + level;
    }

    /// <summary>
    /// The config is dereferenced without a null check, so a config must exist for the current
    /// type, level and branch. Worker and energy consumption is computed with ProcessType.UPGRADE
    /// whatever the actual process is, then compared with the base's free workers and free energy.
    /// </summary>
    private void UpdatePrice()
    {
      BaseLogic.ProductConfig config = this.GetConfig();
      long currentBuildingId = -1;
      if (this._building != null)
        currentBuildingId = this._building.Id;
      BuffableInt workers;
      BuffableInt energy;
      ConveyorModel.GetConsumptionBuffables(config.WorkersConsumption, config.EnergyConsumption, BaseView2.ShownPlayer.Id, BaseView2.ShownBaseId, currentBuildingId, this._buildingType, this._buildingType, ProcessType.UPGRADE, out workers, out energy);
      this._energyRequirement.UpdateResourceRequirement(EntityType.Energy, energy.Value);
      this._workersRequirement.UpdateResourceRequirement(EntityType.Worker, workers.Value);
      workers.Destroy();
      energy.Destroy();
      this._enoughWorkers = workers.Value <= BaseView2.ShownBase.FreeWorkers;
      this._enoughEnergy = energy.Value <= BaseView2.ShownBase.FreeEnergy;
      bool enoughResources = this._enoughEnergy && this._enoughWorkers;
      this._creditsRequirement.UpdateResourceRequirement(EntityType.Credits, config.Price.GetQuantityInEntityType(EntityType.Credits));
      this._mineralsRequirement.UpdateResourceRequirement(EntityType.Minerals, config.Price.GetQuantityInEntityType(EntityType.Minerals));
      // Deuterium and tritium prices appear on the upgrade button when energy and workers suffice,
      // and on the queue button when they do not. The copy on the other button is hidden.
      if (this._deuteriumRequirementOnUpgradeButton != null)
      {
        if (enoughResources)
          this._deuteriumRequirementOnUpgradeButton.UpdateResourceRequirement(EntityType.Deuterium, config.Price.GetQuantityInEntityType(EntityType.Deuterium));
        else
          this._deuteriumRequirementOnUpgradeButton.gameObject.SetActive(false);
      }
      if (this._deuteriumRequirementOnInQueueButton != null)
      {
        if (!enoughResources)
          this._deuteriumRequirementOnInQueueButton.UpdateResourceRequirement(EntityType.Deuterium, config.Price.GetQuantityInEntityType(EntityType.Deuterium));
        else
          this._deuteriumRequirementOnInQueueButton.gameObject.SetActive(false);
      }
      if (this._tritiumRequirementOnUpgradeButton != null)
      {
        if (enoughResources)
          this._tritiumRequirementOnUpgradeButton.UpdateResourceRequirement(EntityType.Tritium, config.Price.GetQuantityInEntityType(EntityType.Tritium));
        else
          this._tritiumRequirementOnUpgradeButton.gameObject.SetActive(false);
      }
      if (this._tritiumRequirementOnInQueueButton != null)
      {
        if (!enoughResources)
          this._tritiumRequirementOnInQueueButton.UpdateResourceRequirement(EntityType.Tritium, config.Price.GetQuantityInEntityType(EntityType.Tritium));
        else
          this._tritiumRequirementOnInQueueButton.gameObject.SetActive(false);
      }
      if (this._deuteriumRequirement != null)
        this._deuteriumRequirement.UpdateResourceRequirement(EntityType.Deuterium, config.Price.GetQuantityInEntityType(EntityType.Deuterium));
      if (this._tritiumRequirement != null)
        this._tritiumRequirement.UpdateResourceRequirement(EntityType.Tritium, config.Price.GetQuantityInEntityType(EntityType.Tritium));
      if (this._microchipsRequirement != null)
        this._microchipsRequirement.UpdateResourceRequirement(EntityType.Microchip, config.Price.GetQuantityInEntityType(EntityType.Microchip));
      // Duration is construction points divided by the buffed construction performance. For
      // example, 1000 points at a performance of 50 gives 20.
      BuffableLong constractionPerformanceBuffable = AstroLords.Base.ConveyorModel.GetConstractionPerformanceBuffable(BaseView2.ShownPlayer.Id, BaseView2.ShownBase.Id, currentBuildingId, EntityType.MainBuilding, this._buildingLevel, this._buildingType);
      this._durationRequirement.UpdateDurationRequirement(config.Points / constractionPerformanceBuffable.Value);
      constractionPerformanceBuffable.Destroy();
      // The table is repositioned after a short delay so the rows reflect the requirement views
      // just updated.
      MonoBehaviourInstance.RepositionAfterSmallDelay(this._requirementsTable);
      if (!this._fixingNGUIAnchorsInRequirements)
        return;
      AppUtils.StartFixingNGUIAnchors(this._requirementsTable.transform);
    }

    /// <summary>
    /// Every resource listed in the price must be available free on the shown base. An empty price
    /// passes.
    /// </summary>
    private bool ResourceRequirementFulfilled
    {
      get
      {
        BaseLogic.ProductConfig config = this.GetConfig();
        foreach (EntityType key in config.Price.Quantities.Keys)
        {
          if (!this.OneResourceRequirementFulfilled(key, config))
            return false;
        }
        return true;
      }
    }

    private bool OneResourceRequirementFulfilled(EntityType type, BaseLogic.ProductConfig config)
    {
      return BaseView2.ShownBase.FreeEntitiesCountOnBase(type) >= config.Price.GetQuantityInEntityType(type);
    }

    private void OnUpgradeButtonClick()
    {
      this.PerformBuildingModification(false);
    }

    private void OnBuildButtonClick()
    {
      this.PerformBuildingModification(true);
    }

    /// <summary>
    /// Requirements are checked in a fixed order: science, then buildings, then resources, and only
    /// the first failure is reported. For a resource failure, deuterium and tritium are compared
    /// with the current player's totals rather than the base's, and a general message is shown
    /// otherwise. Short energy or workers do not stop the action. They only raise an alert, and the
    /// request still goes ahead.
    /// </summary>
    private void PerformBuildingModification(bool buildOrUpgrade)
    {
      if (!this.ScienceRequirementFulfilled || !this.BuildingRequirementFulfilled || !this.ResourceRequirementFulfilled)
      {
        if (this.ScienceRequirementFulfilled)
        {
          if (this.BuildingRequirementFulfilled)
          {
            BaseLogic.ProductConfig config = this.GetConfig();
            if (config.Price.Deuterium > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium))
              PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
            else if (config.Price.GetQuantityInEntityType(EntityType.Tritium) > PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium))
              PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughTritium);
            else
              PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughResources);
          }
          else
            PopUpController.Instance.showAlertWithMessageKey("BUILDING_REQUIREMENT_NOT_FULLFILLED");
        }
        else
          PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.UpgradeBuildingNeedToUpgradeScience);
      }
      else
      {
        if (!this._enoughEnergy || !this._enoughWorkers)
          UIBuildWindow.ShowNotEnoughWorkersEnergyForConstructionAlert(this._enoughWorkers, this._enoughEnergy, true);
        // Building closes the popup and hands over to the asteroid model to place a new building.
        // Upgrading sends either an upgrade or a branch-change command, depending on GetProcess.
        if (buildOrUpgrade)
        {
          this.Hide();
          BaseView2.ShownBaseAsteroidModel.SetNewBuildingPositioning(this._buildingType);
        }
        else
        {
          this._upgradeBlackout.ShowWaiting();
          if (this.GetProcess() == ProcessType.UPGRADE)
            BuildingModificationConveyorController.SendUpgradeBuilding(this._building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, new NetworkCommandsProcessor.SendToServerResponseDelegate(this.OnUpgradeResponse));
          else if (this.GetProcess() == ProcessType.CHANGE_BRANCH)
            BuildingModificationConveyorController.SendChangeBranch(this._building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, this._selectedBranch, new NetworkCommandsProcessor.SendToServerResponseDelegate(this.OnUpgradeResponse));
        }
      }
    }

    private void OnUpgradeResponse(CommandData responseData, CommandData requestData)
    {
      this._upgradeBlackout.Hide();
    }

    /// <summary>
    /// Energy is checked before workers for the message, so a shortage of both reports energy. The
    /// request carries the conveyor's current paused state.
    /// </summary>
    private void OnPauseResumeButtonClick()
    {
      IReadonlyConveyorModel currProcessConveyor = this._building.CurrProcessConveyor;
      bool enoughWorkers = currProcessConveyor.EnoughWorkersWhenActive();
      bool enoughEnergy = currProcessConveyor.EnoughEnergyWhenActive();
      if (!enoughWorkers || !enoughEnergy)
      {
        if (!enoughEnergy)
          PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_ENERGY");
        else
          PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_WORKERS");
      }
      else
      {
        this._pauseBlackout.ShowWaiting();
        BuildingModificationConveyorController.SendPauseResumeConveyor(currProcessConveyor.Id, this._building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, currProcessConveyor.IsPaused, new NetworkCommandsProcessor.SendToServerResponseDelegate(this.OnPauseResponse));
      }
    }

    private void OnPauseResponse(CommandData responseData, CommandData requestData)
    {
      this._pauseBlackout.Hide();
    }

    /// <summary>
    /// Nothing is sent until the player confirms in the popup.
    /// </summary>
    private void OnCancelButtonClick()
    {
      ConfirmationPopup.Show(new Action<bool>(this.ResponceForCancelButton), AstroLordsLocalization.getValue("CURRENTBUILDING_CANCEL"));
    }

    /// <summary>
    /// The popup is closed right after sending, without waiting for the reply. OnCancelResponse
    /// then hides the cancel blackout.
    /// </summary>
    private void ResponceForCancelButton(bool confirmed)
    {
      if (!confirmed)
        return;
      IReadonlyConveyorModel currProcessConveyor = this._building.CurrProcessConveyor;
      if (currProcessConveyor == null)
      {
        Debug.LogError("There is no slot which works on building with UserName: " + this._building.Id);
      }
      else
      {
        this._cancelBlackout.ShowWaiting();
        BuildingModificationConveyorController.SendCancelConveyor(currProcessConveyor.Id, this._building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, new NetworkCommandsProcessor.SendToServerResponseDelegate(this.OnCancelResponse));
        this.Hide();
      }
    }

    private void OnCancelResponse(CommandData responseData, CommandData requestData)
    {
      this._cancelBlackout.Hide();
    }

    /// <summary>
    /// The price of finishing now comes from the remaining time on the conveyor and is confirmed as
    /// a deuterium spend. The energy and worker check comes first and blocks the confirmation.
    /// </summary>
    private void OnInstantCompleteButtonClick()
    {
      IReadonlyConveyorModel currProcessConveyor = this._building.CurrProcessConveyor;
      bool enoughEnergy = currProcessConveyor.EnoughEnergyWhenActive();
      bool enoughWorkers = currProcessConveyor.EnoughWorkersWhenActive();
      if (!enoughEnergy || !enoughWorkers)
      {
        UIBuildWindow.ShowNotEnoughWorkersEnergyForConstructionAlert(enoughWorkers, enoughEnergy, false);
      }
      else
      {
        int finishingPrice = BaseLogic.BuildingConfig.GetInstantCompletionPrice(currProcessConveyor.RemainingTime);
        SpendingConfirmationPopup.Show(new Action<bool>(this.OnInstantCompleteConfirmClick), AstroLordsLocalization.getValue("CONSTRUCTION_BUILDING_FINISH_BUILDING_NOW"), finishingPrice, CurrencyType.DEUTERIUM);
      }
    }

    /// <summary>
    /// Sends the instant-finish command and closes the popup. The response handler only shows an
    /// alert when the server returns an error.
    /// </summary>
    private void OnInstantCompleteConfirmClick(bool confirmed)
    {
      if (!confirmed)
        return;
      IReadonlyConveyorModel currProcessConveyor = this._building.CurrProcessConveyor;
      if (currProcessConveyor == null)
      {
        Debug.LogError("There is no slot which works on building with UserName: " + this._building.Id);
      }
      else
      {
        BuildingModificationConveyorController.SendFinishBuildingInstantly(this._building.Id, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, new NetworkCommandsProcessor.SendToServerResponseDelegate(this.onFinishBuildingResponse));
        this.Hide();
      }
    }

    private void onFinishBuildingResponse(CommandData responseData, CommandData requestData)
    {
      string error = NetworkCommandsProcessor.GetError(responseData);
      if (!string.IsNullOrEmpty(error))
        PopUpController.Instance.showAlertWithMessageKey(error);
    }

    public void Hide()
    {
      PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Swaps the building with the entry just before it in the construction queue. For example, at
    /// index 2 it swaps indices 1 and 2.
    /// </summary>
    public void OnMoveLeftButtonClick()
    {
      this._moveLeftBlackout.ShowWaiting();
      int indInQueue = BaseView2.ShownBase.ConstructionLine.GetIndInQueue(this._building.Id);
      ConstructionLineController.SendSwapItemsInQueue(indInQueue - 1, indInQueue, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, new NetworkCommandsProcessor.SendToServerResponseDelegate(this.OnSwapItemsResponse));
    }

    /// <summary>
    /// Swaps with the next entry instead. For example, at index 2 it swaps indices 3 and 2.
    /// </summary>
    public void OnMoveRightButtonClick()
    {
      this._moveRightBlackout.ShowWaiting();
      int indInQueue = BaseView2.ShownBase.ConstructionLine.GetIndInQueue(this._building.Id);
      ConstructionLineController.SendSwapItemsInQueue(indInQueue + 1, indInQueue, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, new NetworkCommandsProcessor.SendToServerResponseDelegate(this.OnSwapItemsResponse));
    }

    /// <summary>
    /// One callback serves both move buttons, so both blackouts are hidden and the arrows are
    /// re-evaluated for the new position.
    /// </summary>
    private void OnSwapItemsResponse(CommandData responseData, CommandData requestData)
    {
      this._moveRightBlackout.Hide();
      this._moveLeftBlackout.Hide();
      this.UpdateMoveInQueueButtonsVisibility();
    }

    /// <summary>
    /// Both arrows are hidden unless the running process is queued and the queue is not empty. The
    /// left arrow hides when the building is first and the right arrow when it is last. For
    /// example, in a queue of three with the building at index 0, only the right arrow shows.
    /// </summary>
    private void UpdateMoveInQueueButtonsVisibility()
    {
      if (this._building == null || this._building.CurrProcessConveyor == null || (!this._building.CurrProcessConveyor.IsInQueue || BaseView2.ShownBase.ConstructionLine.BuildingsInQueueCount <= 0))
      {
        this._moveLeftButton.SetActive(false);
        this._moveRightButton.SetActive(false);
        if (this._resizer != null)
          this._resizer.Resize();
      }
      else
      {
        this._moveLeftButton.SetActive(BaseView2.ShownBase.ConstructionLine.GetBuildingInQueue(0) != this._building.Id);
        this._moveRightButton.SetActive(BaseView2.ShownBase.ConstructionLine.GetBuildingInQueue(BaseView2.ShownBase.ConstructionLine.BuildingsInQueueCount - 1) != this._building.Id);
        if (this._resizer != null)
          this._resizer.Resize();
      }
    }
  }
}
