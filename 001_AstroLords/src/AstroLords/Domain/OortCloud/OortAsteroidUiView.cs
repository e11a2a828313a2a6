/*
 * Drives the asteroid panel of the Oort cloud screen. It shows starbase info, the owner and the
 * captains, picks the action buttons by diplomatic relation, and plans and starts maneuvers or
 * flights to coordinates. A private Panels value picks which of three sub-panels is shown.
 * UpdateView(model) must run first to set the model, because the per-frame Update and every
 * refresh read it. Planning state is held in the static AsteroidMovementView.plannedManeuver
 * rather than in this component: the panels read it, and the speed slider, the drag area and the
 * plus/minus buttons write it through AsteroidMovementView setters. Diplomacy changes and movement
 * changes of the player's selected own base both trigger a full refresh.
 */
namespace AstroLords.Domain.OortCloud
{
    using System;
    using System.Collections.Generic;
    using AstroLords.Base;
    using AstroLords.Domain.Diplomacy;
    using AstroLords.Domain.Missions;
    using AstroLords.Domain.Missions.Result;
    using AstroLords.Observers;
    using AstroLords.OortCloud;
    using AstroLords.Player;
    using AstroLords.Services;
    using AstroLords.UI.Oort;
    using Assets.Scripts.AstroLords.Config;
    using UnityEngine;

    public class OortAsteroidUIView : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Placeholder text shown in place of starbase level, cannon count and spy count when the
        /// viewer has no access to this asteroid.
        /// </summary>
        private const string unknown = "??";

        /// <summary>
        /// Top of the speed scale. It maps speeds to slider values in the 0..1 range and back, so
        /// speed 4 becomes slider value 0.4.
        /// </summary>
        private const int MaxSpeed = 10;

        /// <summary>
        /// Asteroid currently displayed. It is set only through UpdateView(model), and nearly every
        /// refresh method dereferences it.
        /// </summary>
        private OortAsteroidModel _model;

        [SerializeField]
        private GameObject _infoParent;

        [SerializeField]
        private GameObject _startManeurParent;

        [SerializeField]
        private GameObject _startFlightParent;

        // Base
        [SerializeField]
        private GameObject _notEnoughAccessForStarbaseInfo;

        [SerializeField]
        private UILabel _starbaseLevel;

        [SerializeField]
        private UILabel _starbaseCannonsCount;

        [SerializeField]
        private UILabel _spiesCount;

        [SerializeField]
        private AvatarView _avatar;

        [SerializeField]
        private UILabel _status;

        [SerializeField]
        private UITable _capsTable;

        [SerializeField]
        private CaptainView _capPrefab;

        [SerializeField]
        private GameObject _noCapsParent;

        [SerializeField]
        private GameObject _ownAsterButtonsParent;

        [SerializeField]
        private GameObject _neutralAsterButtonsParent;

        [SerializeField]
        private GameObject _enemyAsterButtonsParent;

        [SerializeField]
        private GameObject _allyAsterButtonsParent;

        /// <summary>
        /// Captain views currently under the captains table, resized to the hangar's lord count by
        /// AppUtils.AdjustViewsCount on each info refresh.
        /// </summary>
        private List<CaptainView> _shownCaps = new List<CaptainView>();

        // END Base

        // Maneur:
        private Panels _panel;

        /// <summary>
        /// Movement of this base is observed so that UpdateData refreshes the view when it changes.
        /// It is held separately so the observer can be removed when the selection changes or the
        /// component is destroyed.
        /// </summary>
        private IReadonlyBaseModel _observedOwnAsteroid;

        [SerializeField]
        private WaitingArrowWithBlackout _allyInspectWaiting;

        [SerializeField]
        private WaitingArrowWithBlackout _enemyInspectWaiting;

        [SerializeField]
        private GameObject _notEnoughAccessLevelForManeur;

        [SerializeField]
        private List<GameObject> _notEnoughAccessLevelForManeurDisabledParents;

        [SerializeField]
        private UILabel _currSpeedLabel;

        [SerializeField]
        private UILabel _currBearingLabel;

        [SerializeField]
        private Transform _currManeurArrow;

        [SerializeField]
        private Transform _planManeurArrow;

        [SerializeField]
        private Transform _currManeurArrowParent;

        [SerializeField]
        private GameObject _spentEnergyParent;

        [SerializeField]
        private UILabel _spentEnergy;

        [SerializeField]
        private UILabel _maneurStatus;

        [SerializeField]
        private GameObject _maneurStatusInfo;

        [SerializeField]
        private GameObject _maneurAccelerateParent;

        [SerializeField]
        private GameObject _maneurExistsParent;

        [SerializeField]
        private GameObject _maneurNotExistsCantStartParent;

        [SerializeField]
        private GameObject _maneurStartNewParent;

        [SerializeField]
        private GameObject _maneurCantStartStarbaseOffParent;

        [SerializeField]
        private GameObject _maneurDontStartNewParent;

        [SerializeField]
        private GameObject _flightTargetParent;

        [SerializeField]
        private UILabel _flightTargetCoo;

        [SerializeField]
        private UILabel _flightRemainingTime;

        /// <summary>
        /// Set by the replace button so the current-maneuver panel hides the existing-maneuver
        /// block and offers starting a new one even though a maneuver is running. Cleared by cancel
        /// and by opening a planning panel.
        /// </summary>
        private bool _replaceManeurPressed;

        // END Currrent Maneur

        // Flight to Coo
        [SerializeField]
        private WaitingArrowWithBlackout _priceWaiting;

        [SerializeField]
        private UILabel _flightMineralsPrice;

        [SerializeField]
        private UILabel _flightEnergyPrice;

        [SerializeField]
        private UILabel _flightDurationPrice;

        [SerializeField]
        private PlusMinusBehaviourWithAcceleration _XPlusMinus;

        [SerializeField]
        private UILabel _XFlightTarget;

        [SerializeField]
        private PlusMinusBehaviourWithAcceleration _YPlusMinus;

        [SerializeField]
        private UILabel _YFlightTarget;

        /// <summary>
        /// Declared for price refresh timing; nothing in this class reads or writes it.
        /// </summary>
        private float _remainingTimeBeforeUpdatingPriceFromServer;

        [SerializeField]
        private WaitingArrowWithBlackout _startFlightWaiting;

        // END Flight to Coo

        // Pland Maneur
        [SerializeField]
        private UILabel _plannedManeurAngle;

        [SerializeField]
        private UnityEngine.Transform _plannedManeurCurrArrow;

        [SerializeField]
        private UnityEngine.Transform _plannedManeurDestArrow;

        [SerializeField]
        private UnityEngine.Transform _plannedManeurArrowParent;

        [SerializeField]
        private UISlider _plannedManeurCurrSpeed;

        [SerializeField]
        private UILabel _plannedManeurCurrSpeedLabel;

        [SerializeField]
        private UISlider _plannedManeurDestSpeed;

        [SerializeField]
        private UILabel _plannedManeurDestSpeedLabel;

        [SerializeField]
        private UILabel _plannedManeurMineralsPrice;

        [SerializeField]
        private UILabel _plannedManeurEnergyPrice;

        [SerializeField]
        private UILabel _plannedManeurDurationPrice;

        [SerializeField]
        private UITouchArea _plannedManeurTouchArea;

        [SerializeField]
        private WaitingArrowWithBlackout _startManeurWaiting;

        // END Planned Maneur
        [SerializeField]
        private bool _maneurInSeparateWindow;

        [SerializeField]
        private bool _onlyManeuringWindow;

        [SerializeField]
        private WaitingArrowWithBlackout _accelerateWaiting;

        [SerializeField]
        private UISprite _asterIco;

        [SerializeField]
        private UILabel _asterName;

        // END Maneur

        private enum Panels
        {
            Info = 0, 
            StartManeur, 
            StartFlight
        }

        /// <summary>
        /// Wires the flight plus/minus buttons and the server price event, then hides the captain
        /// template so only its clones appear in the table. The touch area handler turns drags into
        /// a planned bearing.
        /// </summary>
        private void Awake()
        {
            // The X/Y plus/minus behaviours are used without null checks, so both must be assigned
            // on every prefab using this component.
            this.InitFlightToCoo();
            if (this._capPrefab != null)
            {
                this._capPrefab.gameObject.SetActive(false);
            }

            if (this._plannedManeurTouchArea != null)
            {
                this._plannedManeurTouchArea.OnPositionChanged += this.OnAngleChangedByDragging;
            }
        }

        /// <summary>
        /// Undoes every subscription that outlives the object: the static flight price event, the
        /// touch area event and the movement observer. Leaving the static event subscribed would
        /// keep calling into a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            AsteroidMovementView.OnFlightPriceFromServerReceived -= this.OnFlightPriceFromServerReceived;

            if (this._plannedManeurTouchArea != null)
            {
                this._plannedManeurTouchArea.OnPositionChanged -= this.OnAngleChangedByDragging;
            }

            if (this._observedOwnAsteroid != null)
            {
                this._observedOwnAsteroid.Movement.RemoveObserver(this);
                this._observedOwnAsteroid = null;
            }
        }

        /// <summary>
        /// Diplomacy subscription lives only while enabled, so a hidden panel does not refresh on
        /// relation changes.
        /// </summary>
        private void OnEnable()
        {
            DiplomacyService.OnDiplomacyChange += this.OnDiplomacyChange;
        }

        private void OnDisable()
        {
            DiplomacyService.OnDiplomacyChange -= this.OnDiplomacyChange;
        }

        private void OnDiplomacyChange()
        {
            this.UpdateView();
        }

        /// <summary>
        /// Called by the observed movement model of the selected own base. Any change triggers a
        /// full refresh rather than a partial one.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            this.UpdateView();
        }

        /// <summary>
        /// Switching to a different asteroid resets the panel to Info and seeds the planned
        /// maneuver with the current bearing and speed as both start and end, so a fresh plan
        /// starts as "no change". Reassigning the same model keeps the current panel and plan.
        /// </summary>
        public void UpdateView(OortAsteroidModel model)
        {
            if (this._model != model)
            {
                this._panel = Panels.Info;
                if (model != null)
                {
                    AsteroidMovementView.SetPlannedManeuver(new ManeurModel(model.BaseModel.Movement.CurrBearing, model.BaseModel.Movement.CurrSpeed, model.BaseModel.Movement.CurrBearing, model.BaseModel.Movement.CurrSpeed, null));
                }
            }
            
            this._model = model;
            this.UpdateView();
        }

        /// <summary>
        /// Full refresh. It fills the info panel when Info is selected, then always updates the
        /// relation buttons, the movement subscription and the access gating, ensures a planned
        /// maneuver exists, and finally refreshes the movement sub-panel.
        /// </summary>
        private void UpdateView()
        {
            switch (this._panel)
            {
                case Panels.Info:
                    // Starbase details are shown only with access above NONE; otherwise each label
                    // gets the "??" placeholder and the not-enough-access notice is shown.
                    if (this._model.BaseModel.AccessLevel > ObtainedAccessLevel.NONE)
                    {
                        if (this._notEnoughAccessForStarbaseInfo != null)
                        {
                            this._notEnoughAccessForStarbaseInfo.SetActive(false);
                        }

                        if (this._starbaseLevel != null)
                        {
                            this._starbaseLevel.text = this._model.BaseModel.starBase.Level.ToString();
                        }

                        if (this._starbaseCannonsCount != null)
                        {
                            this._starbaseCannonsCount.text = this._model.BaseModel.starBase.RepairedCannonsCount.ToString();
                        }

                        if (this._spiesCount != null)
                        {
                            this._spiesCount.text = this._model.BaseModel.spies.ToString();
                        }
                    }
                    else
                    {
                        if (this._notEnoughAccessForStarbaseInfo != null)
                        {
                            this._notEnoughAccessForStarbaseInfo.SetActive(true);
                        }

                        if (this._starbaseLevel != null)
                        {
                            this._starbaseLevel.text = unknown;
                        }

                        if (this._starbaseCannonsCount != null)
                        {
                            this._starbaseCannonsCount.text = unknown;
                        }
                        
                        if (this._spiesCount != null)
                        {
                            this._spiesCount.text = unknown;
                        }
                    }

                    if (this._avatar != null)
                    {
                        this._avatar.SetUser(this._model.OwnerName);
                    }

                    // Relation of the owner to the current user picks the localized status key,
                    // for example a relationship value ENEMY gives the key
                    // RELATIONSHIP_ENEMY_TITLE.
                    DiplomacyRelationInfo relationInfo = DiplomacyService.instance.getRelation(this._model.OwnerName, PlayerType.USER);
                    if (this._status != null)
                    {
                        this._status.text = AstroLordsLocalization.getFormat("RELATIONSHIP_{0}_TITLE", relationInfo.relationship.ToString());
                    }

                    if (this._capsTable != null)
                    {
                        // Adjusts the number of captain views to the hangar's lord count before
                        // indexing, so _shownCaps[i] exists for every i below lordsList.Count.
                        List<LordInfo> lordsList = this._model.BaseModel.getBaseHangar.lords;
                        AppUtils.AdjustViewsCount(this._shownCaps, this._capsTable.gameObject, this._capPrefab, lordsList.Count);
                        for (int i = 0; i < lordsList.Count; i++)
                        {
                            this._shownCaps[i].SetObservedCaptain(lordsList[i]);
                        }

                        if (this._noCapsParent != null)
                        {
                            this._noCapsParent.SetActive(lordsList.Count == 0);
                        }

                        // Repositioning is deferred briefly so the table lays out after the newly
                        // activated or removed views settle.
                        MonoBehaviourInstance.RepositionAfterSmallDelay(this._capsTable);
                    }

                    break;
            }

            // The other three button parents are toggled only when the own-asteroid parent is
            // assigned. ENEMY and AI share the enemy button set, and a relation matching none of
            // the four leaves all four hidden.
            if (this._ownAsterButtonsParent != null)
            {
                this._ownAsterButtonsParent.SetActive(this._model.BaseModel.relationship.relationship == DiplomacyRelationship.OWN);
                this._neutralAsterButtonsParent.SetActive(this._model.BaseModel.relationship.relationship == DiplomacyRelationship.NEUTRAL);
                this._enemyAsterButtonsParent.SetActive(this._model.BaseModel.relationship.relationship == DiplomacyRelationship.ENEMY || this._model.BaseModel.relationship.relationship == DiplomacyRelationship.AI);
                this._allyAsterButtonsParent.SetActive(this._model.BaseModel.relationship.relationship == DiplomacyRelationship.UNION);
            }

            this.UpdateSelectedAsteroidMovementSubscription();

            // Access exactly NONE hides the maneuver controls listed in
            // _notEnoughAccessLevelForManeurDisabledParents and shows the not-enough-access notice
            // instead.
            bool enoughAccessForManeur = this._model.BaseModel.AccessLevel != ObtainedAccessLevel.NONE; 
            if (this._notEnoughAccessLevelForManeur != null)
            {
                this._notEnoughAccessLevelForManeur.SetActive(!enoughAccessForManeur);
            }

            if (this._notEnoughAccessLevelForManeurDisabledParents != null)
            {
                foreach (GameObject parent in this._notEnoughAccessLevelForManeurDisabledParents)
                {
                    parent.SetActive(enoughAccessForManeur);
                }
            }

            // A planned maneuver must exist before UpdateMovement, because the planning panels
            // read AsteroidMovementView.plannedManeuver without null checks.
            AsteroidMovementView.GeneratePlannedManeurIfNotExist();
            this.UpdateMovement();
        }

        /// <summary>
        /// Keeps exactly one observer registration, on the movement of
        /// AsteroidMovementView.OwnSelectedBase. It returns early when the selection is unchanged;
        /// otherwise it removes the old registration before adding the new one, so the same view is
        /// never registered twice.
        /// </summary>
        private void UpdateSelectedAsteroidMovementSubscription()
        {
            IReadonlyBaseModel selected = AsteroidMovementView.OwnSelectedBase;
            if (this._observedOwnAsteroid == AsteroidMovementView.OwnSelectedBase)
            {
                return;
            }

            if (this._observedOwnAsteroid != null)
            {
                this._observedOwnAsteroid.Movement.RemoveObserver(this);
                this._observedOwnAsteroid = null;
            }

            this._observedOwnAsteroid = selected;
            if (this._observedOwnAsteroid != null)
            {
                this._observedOwnAsteroid.Movement.AddObserver(this);
            }
        }

        /// <summary>
        /// Refreshes the movement panels every frame. This keeps the remaining flight time counting
        /// down and reflects changes to the shared planned maneuver made by the slider, the drag
        /// area or the price callbacks.
        /// </summary>
        private void Update()
        {
            this.UpdateMovement();
        }

        public void OnTransportResourcesPressed()
        {
            OortUiController.Instance.onTransportationClick();
        }

        /// <summary>
        /// Own bases open the base scene directly. Union bases use the ally waiting spinner; every
        /// other relation uses the enemy one. The spinner's Hide is passed as the completion
        /// callback, so it disappears when the espionage watch call finishes.
        /// </summary>
        public void OnInspectPressed()
        {
            WaitingArrowWithBlackout waiting = null;
            switch (this._model.BaseModel.relationship.relationship)
            {
                case DiplomacyRelationship.OWN:
                    Scene.LoadScene("base");
                    return;
                case DiplomacyRelationship.UNION:
                    waiting = this._allyInspectWaiting;
                    break;
                default:
                    waiting = this._enemyInspectWaiting;
                    break;
            }

            waiting.ShowWaiting();
            EspionagePopUpBehaviour.WatchPlayerBase(this._model.OwnerName, this._model.AsteroidId, waiting.Hide);
        }

        /// <summary>
        /// Captain relocation passes this asteroid's id and no target base model, unlike attack and
        /// support, which send from the currently shown base to this asteroid's base.
        /// </summary>
        public void OnTransportCaptainsPressed()
        {
            SendMissionWithCaptainsPopup.Show(MissionType.LORDS_RELOCATION, this._model.AsteroidId, null, null);
        }

        public void OnAttackPressed()
        {
            SendMissionWithCaptainsPopup.Show(MissionType.ROBBERY, BaseView2.ShownBaseId, this._model.BaseModel, null);
        }

        public void OnSendSpiesPressed()
        {
            SendMissionWithCyborgsPopup.ShowSendEspionage(BaseView2.ShownBaseId, this._model.BaseModel);
        }

        public void OnUnionCounterEspionage()
        {
            SendMissionWithCyborgsPopup.ShowSendCounterEspionageToAlly(BaseView2.ShownBaseId, this._model.BaseModel);
        }

        public void OnSendSupportPressed()
        {
            SendMissionWithCaptainsPopup.Show(MissionType.SUPPORT, BaseView2.ShownBaseId, this._model.BaseModel, null);
        }

        /// <summary>
        /// Toggles the three panel parents to match _panel, then refreshes only the active panel.
        /// Without access, it stops after the toggling, so neither the plan panels nor the price
        /// wait are updated.
        /// </summary>
        private void UpdateMovement()
        {
            if (this._infoParent != null)
            {
                this._infoParent.SetActive(this._panel == Panels.Info);
            }

            this._startManeurParent.SetActive(this._panel == Panels.StartManeur);
            this._startFlightParent.SetActive(this._panel == Panels.StartFlight);

            if (this._model.BaseModel.AccessLevel == ObtainedAccessLevel.NONE)
            {
                return;
            }

            switch (this._panel)
            {
                case Panels.Info:
                    this.UpdateCurrMovementPanel();
                    break;
                case Panels.StartManeur:
                    this.UpdatePlanManeurPanel();
                    break;
                case Panels.StartFlight:
                    this.UpdatePlanFlightPanel();
                    break;
            }

            // Runs on every movement refresh, which includes every frame, so the pending flight
            // price request started by coordinate changes gets a chance to progress.
            AsteroidMovementView.UpdateWaitingToUpdatePriceToPoint();
        }

        /// <summary>
        /// Shows the current movement: the speed and bearing labels, the current arrow and, if a
        /// maneuver is running, a second arrow at its end bearing and speed. Sub-objects are gated
        /// on maneuver existence, ownership, starbase switch state and the replace flag.
        /// </summary>
        private void UpdateCurrMovementPanel()
        {
            // The trajectory preview belongs only to the maneuver planning panel, so the info
            // panel hides it on every refresh.
            TrajectoryPreview.HideTrajectoryPlan();
            IReadonlyMovementModel movement = this._model.BaseModel.Movement;
            if (this._currSpeedLabel != null && this._currBearingLabel != null)
            {
                AsteroidMovementView.UpdateFormattedSpeedBearing(this._currSpeedLabel, this._currBearingLabel);
            }

            if (this._currManeurArrow != null)
            {
                AsteroidMovementView.UpdateBearingArrow(this._currManeurArrow, this._currManeurArrowParent, movement.CurrBearing, movement.CurrSpeed);
            }

            if (this._planManeurArrow != null)
            {
                if (movement.CurrManeur == null)
                {
                    this._planManeurArrow.gameObject.SetActive(false);
                }
                else
                {
                    this._planManeurArrow.gameObject.SetActive(true);
                    AsteroidMovementView.UpdateBearingArrow(this._planManeurArrow, this._currManeurArrowParent, movement.CurrManeur.EndBearing, movement.CurrManeur.EndSpeed);
                }
            }

            int energyPrice = movement.EnergyConsumption;
            if (this._spentEnergyParent != null)
            {
                // Spent-energy block is hidden when consumption is zero or negative; the label
                // text is still updated.
                this._spentEnergyParent.SetActive(energyPrice > 0);
            }

            if (this._spentEnergy != null)
            {
                this._spentEnergy.text = energyPrice.ToString();
            }

            if (this._maneurStatus != null && this._maneurStatusInfo != null)
            {
                AsteroidMovementView.UpdateCurrPhaseText(this._maneurStatusInfo, this._maneurStatus);
            }

            // Existing-maneuver block: shown while a maneuver runs, unless the user pressed
            // replace.
            if (this._maneurExistsParent != null)
            {
                this._maneurExistsParent.SetActive(movement.CurrManeur != null && !this._replaceManeurPressed);
            }

            // Foreign asteroids with no maneuver show a "can't start" notice instead of start
            // buttons.
            if (this._maneurNotExistsCantStartParent != null)
            {
                this._maneurNotExistsCantStartParent.SetActive(movement.CurrManeur == null && !this._model.BaseModel.IsOwn);
            }

            // Start-new block needs an own base whose starbase switch is on, and either no running
            // maneuver or replace pressed. For example, an own base with a running maneuver and
            // replace not pressed shows no start block.
            if (this._maneurStartNewParent != null)
            {
                this._maneurStartNewParent.SetActive((this._replaceManeurPressed || movement.CurrManeur == null) && this._model.BaseModel.IsOwn && PlayerModel.CurrPlayer.GetBaseModel(this._model.BaseModel.id).Starbase.Switch.Enabled);
            }

            // Own base with its starbase switched off shows the "starbase off" notice regardless
            // of maneuver state.
            if (this._maneurCantStartStarbaseOffParent != null)
            {
                this._maneurCantStartStarbaseOffParent.SetActive(this._model.BaseModel.IsOwn && !PlayerModel.CurrPlayer.GetBaseModel(this._model.BaseModel.id).Starbase.Switch.Enabled);
            }

            // This reads activeSelf of the start-new block set just above, so it must stay after
            // that step. It becomes active only in the replace case, when a new maneuver would
            // supersede a running one.
            if (this._maneurStartNewParent != null && this._maneurDontStartNewParent != null)
            {
                this._maneurDontStartNewParent.SetActive(this._maneurStartNewParent.activeSelf && movement.CurrManeur != null);
            }

            // Acceleration is offered once per maneuver: only on own bases, while a maneuver runs
            // that is not yet accelerated.
            if (this._maneurAccelerateParent != null)
            {
                this._maneurAccelerateParent.SetActive(movement.CurrManeur != null && this._model.BaseModel.IsOwn && !movement.CurrManeur.Accelerated);
            }

            // A maneuver with a target location is a flight to coordinates, so only then is the
            // target shown.
            if (this._flightTargetParent != null)
            {
                if (movement.CurrManeur == null || movement.CurrManeur.TargetLocation == null)
                {
                    this._flightTargetParent.SetActive(false);
                }
                else
                {
                    this._flightTargetParent.SetActive(true);
                    if (this._flightTargetCoo != null)
                    {
                        this._flightTargetCoo.text = movement.CurrManeur.TargetLocation.ToFormattedString();
                    }
                }
            }

            if (this._flightRemainingTime != null)
            {
                this._flightRemainingTime.gameObject.SetActive(movement.CurrManeur != null);

                if (movement.CurrManeur != null)
                {
                    // Remaining time is the maneuver end tick minus the current server tick. For
                    // example, end 5000 and server tick 4400 give 600 formatted as days, hours,
                    // minutes and seconds.
                    this._flightRemainingTime.text = (movement.CurrManeur.EndTime - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString();
                }
            }
        }

        /// <summary>
        /// Called from Awake. The plus/minus callbacks receive the step size, and the decreasing
        /// ones negate it before shifting the target.
        /// </summary>
        private void InitFlightToCoo()
        {
            this._XPlusMinus.Subscribe(this.OnXIncreased, this.OnXDecreased);
            this._YPlusMinus.Subscribe(this.OnYIncreased, this.OnYDecreased);
            AsteroidMovementView.OnFlightPriceFromServerReceived += this.OnFlightPriceFromServerReceived;
        }

        /// <summary>
        /// Server price reply for a flight to the planned coordinates; it fills the three price
        /// labels of the flight panel.
        /// </summary>
        private void OnFlightPriceFromServerReceived(long duration, int energy, int minerals)
        {
            this._flightMineralsPrice.text = minerals.ToString();
            this._flightEnergyPrice.text = energy.ToString();
            this._flightDurationPrice.text = duration.ToDayHourMinutesSecondsString();
        }

        /// <summary>
        /// A flight plan needs a target location. If the shared plan has none, for example right
        /// after the maneuver panel cleared it, it is set to the origin (0,0) and a price request
        /// is started. The labels show longitude as X and latitude as Y, rounded to whole numbers.
        /// </summary>
        private void UpdatePlanFlightPanel()
        {
            TrajectoryPreview.HideTrajectoryPlan();
            if (AsteroidMovementView.plannedManeuver.TargetLocation == null)
            {
                AsteroidMovementView.SetDestinationCoo(new OortLocationModel(0f, 0f));
                AsteroidMovementView.StartWaitingToUpdatePriceToPoint(this._priceWaiting);
            }

            this._XFlightTarget.text = Mathf.RoundToInt(AsteroidMovementView.plannedManeuver.TargetLocation.Longitude).ToString();
            this._YFlightTarget.text = Mathf.RoundToInt(AsteroidMovementView.plannedManeuver.TargetLocation.Latitude).ToString();
        }

        private void OnXIncreased(int delta)
        {
            this.OnFlightTargetCooInputChanged(delta, 0);
        }

        private void OnXDecreased(int delta)
        {
            this.OnFlightTargetCooInputChanged(-delta, 0);
        }

        private void OnYIncreased(int delta)
        {
            this.OnFlightTargetCooInputChanged(0, delta);
        }

        private void OnYDecreased(int delta)
        {
            this.OnFlightTargetCooInputChanged(0, -delta);
        }

        /// <summary>
        /// Shifts the planned target by whole units and asks for a new price. For example, target
        /// (12,-3) with X increased by 5 becomes (17,-3). TargetLocation must already exist, which
        /// UpdatePlanFlightPanel ensures once the flight panel has been shown.
        /// </summary>
        private void OnFlightTargetCooInputChanged(int xShift, int yShift)
        {
            AsteroidMovementView.SetDestinationCoo(new OortLocationModel(AsteroidMovementView.plannedManeuver.TargetLocation.Longitude + xShift, AsteroidMovementView.plannedManeuver.TargetLocation.Latitude + yShift));
            AsteroidMovementView.StartWaitingToUpdatePriceToPoint(this._priceWaiting);
        }

        /// <summary>
        /// The callback runs whether or not the start succeeded. It hides the spinner, returns to
        /// Info, and then either closes the popup in maneuver-only mode or refreshes in place.
        /// </summary>
        public void OnStartFlightPressed()
        {
            this._startFlightWaiting.ShowWaiting();
            AsteroidMovementView.StartFlightToCoo(this._model.AsteroidId, AsteroidMovementView.plannedManeuver.TargetLocation, delegate(bool success)
            {
                this._startFlightWaiting.Hide();
                this._panel = Panels.Info;
                if (this._onlyManeuringWindow)
                {
                    PopUpController.Instance.closePopup();
                }
                else
                {
                    this.UpdateMovement();
                }
            });
        }

        /// <summary>
        /// Maneuver and flight share one planned maneuver, so an existing target location is
        /// cleared here to turn the plan back into a bearing and speed change. Both arrows share
        /// one parent so current and planned headings are drawn against the same origin.
        /// </summary>
        private void UpdatePlanManeurPanel()
        {
            if (AsteroidMovementView.plannedManeuver.TargetLocation != null)
            {
                AsteroidMovementView.SetDestinationCoo(null);
            }

            IReadonlyMovementModel movement = this._model.BaseModel.Movement;
            this._plannedManeurAngle.text = AsteroidMovementView.plannedManeuver.EndBearing.ToString();
            AsteroidMovementView.UpdateBearingArrow(this._plannedManeurCurrArrow, this._plannedManeurArrowParent, movement.CurrBearing, movement.CurrSpeed);
            AsteroidMovementView.UpdateBearingArrow(this._plannedManeurDestArrow, this._plannedManeurArrowParent, AsteroidMovementView.plannedManeuver.EndBearing, AsteroidMovementView.plannedManeuver.EndSpeed);
            // The float cast keeps the division fractional. For example, speed 7 gives 7/10 = 0.7
            // instead of integer 0.
            this._plannedManeurCurrSpeed.sliderValue = movement.CurrSpeed / (float)(MaxSpeed);
            this._plannedManeurCurrSpeedLabel.text = movement.CurrSpeed.ToString();
            this._plannedManeurDestSpeed.sliderValue = AsteroidMovementView.plannedManeuver.EndSpeed / (float)(MaxSpeed);
            this._plannedManeurDestSpeedLabel.text = AsteroidMovementView.plannedManeuver.EndSpeed.ToString();
            this._plannedManeurEnergyPrice.text = AsteroidMovementView.plannedManeuver.EnergyConsumption.ToString();
            // Duration comes from OortUtils using the global cloud config. The minerals price
            // comes from AsteroidMovementView and is computed from the shared plan.
            this._plannedManeurDurationPrice.text = OortUtils.getManeuverTime(AsteroidMovementView.plannedManeuver, OortCloudConfig.Instance).ToDayHourMinutesSecondsString();
            this._plannedManeurMineralsPrice.text = AsteroidMovementView.CalcManeurMineralsPrice().ToString();

            TrajectoryPreview.ShowTrajectoryPlan();
        }

        /// <summary>
        /// Converts slider value back to a whole speed, for example 0.37 × 10 = 3.7 rounds to 4.
        /// The asteroid id is passed along with the new speed.
        /// </summary>
        public void OnPlannedSpeedSliderChanged()
        {
            int plannedSpeed = Mathf.RoundToInt(this._plannedManeurDestSpeed.sliderValue * MaxSpeed);
            AsteroidMovementView.SetPlannedSpeed(plannedSpeed, this._model.AsteroidId);
        }

        /// <summary>
        /// Drag position on the touch area is turned into a bearing by AsteroidMovementView and
        /// stored as the planned end bearing; the next frame's refresh redraws the arrow.
        /// </summary>
        private void OnAngleChangedByDragging(Vector2 position)
        {
            int angle = AsteroidMovementView.GetAngleFromTouchArea(position);
            AsteroidMovementView.SetPlannedAngle(angle);
        }

        /// <summary>
        /// Like the flight start, the callback ignores success: it hides the spinner, returns to
        /// Info, and closes or refreshes depending on _onlyManeuringWindow.
        /// </summary>
        public void OnStartManeurPressed()
        {
            this._startManeurWaiting.ShowWaiting();
            AsteroidMovementView.StartNormalManeur(this._model.AsteroidId, AsteroidMovementView.plannedManeuver, delegate(bool success)
            {
                this._startManeurWaiting.Hide();
                this._panel = Panels.Info;
                if (this._onlyManeuringWindow)
                {
                    PopUpController.Instance.closePopup();
                }
                else
                {
                    this.UpdateMovement();
                }
            });
        }

        /// <summary>
        /// Only flips the flag; UpdateCurrMovementPanel then hides the existing-maneuver block and
        /// shows the start-new and don't-start blocks.
        /// </summary>
        public void OnReplaceManeurPressed()
        {
            this._replaceManeurPressed = true;
            this.UpdateMovement();
        }

        /// <summary>
        /// Drops the replace state and any planning panel and returns to the info view.
        /// </summary>
        public void OnCancelPlanManeurPressed()
        {
            this._replaceManeurPressed = false;
            this._panel = Panels.Info;
            this.UpdateMovement();
        }

        /// <summary>
        /// Inline mode switches to the maneuver sub-panel. Separate-window mode closes this popup
        /// and opens the maneuvering popup preset to maneuver planning.
        /// </summary>
        public void OnPlanManeurPressed()
        {
            if (!this._maneurInSeparateWindow)
            {
                this._panel = Panels.StartManeur;
                this._replaceManeurPressed = false;
                this.UpdateMovement();
            }
            else
            {
                PopUpController.Instance.closePopup();
                ShowManeuring(this._model, true);
            }
        }

        /// <summary>
        /// Same flow as maneuver planning, but it selects the flight-to-coordinates sub-panel.
        /// </summary>
        public void OnPlanFlightPressed()
        {
            if (!this._maneurInSeparateWindow)
            {
                this._panel = Panels.StartFlight;
                this._replaceManeurPressed = false;
                this.UpdateMovement();
            }
            else
            {
                PopUpController.Instance.closePopup();
                ShowManeuring(this._model, false);
            }
        }

        /// <summary>
        /// Confirmation and the request are handled by AsteroidMovementView; the callback only
        /// hides the spinner, and the UI changes arrive through the next refresh.
        /// </summary>
        public void OnAccelerateManeurPressed()
        {
            this._accelerateWaiting.ShowWaiting();
            AsteroidMovementView.AccelerateManeurAfterConfirmation(delegate(bool success)
            {
                this._accelerateWaiting.Hide();
            });
        }

        public void OnManeurPhasesInfoClick()
        {
            AsteroidMovementView.ShowManeurPhasesInfo();
        }

        /// <summary>
        /// Opens the dedicated maneuvering popup. It moves the camera to the Oort distance state,
        /// binds the asteroid through UpdateView (which resets the panel and seeds the plan if the
        /// popup shows a different asteroid), then opens maneuver planning when maneurOrFlight is
        /// true or flight planning when false. The name and icon are set last.
        /// </summary>
        public static void ShowManeuring(OortAsteroidModel asteroid, bool maneurOrFlight)
        {
            OortView2.Instance.SetCameraState(OortCameraController.DistanceState.Oort);
            OortAsteroidUIView window = PopUpController.Instance.showPopUp("OortCloud/AsteroidManeuringPopup").GetComponent<OortAsteroidUIView>();
            window.UpdateView(asteroid);
            if (maneurOrFlight)
            {
                window.OnPlanManeurPressed();
            }
            else
            {
                window.OnPlanFlightPressed();
            }

            window.UpdateAsterNameIco();
        }

        /// <summary>
        /// Sprite name comes from the asteroid model and the name from its base. Each is skipped
        /// when its widget is unassigned.
        /// </summary>
        private void UpdateAsterNameIco()
        {
            if (this._asterIco != null)
            {
                this._asterIco.spriteName = this._model.Ico;
            }

            if (this._asterName != null)
            {
                this._asterName.text = this._model.BaseModel.BaseName;
            }
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }

        /// <summary>
        /// Clears the trajectory preview that the maneuver planning panel shows.
        /// </summary>
        private void OnPopupClosed()
        {
            TrajectoryPreview.HideTrajectoryPlan();
        }
    }
}
