/*
 * Turns clicks and toggles on the Oort cloud map into model updates, popups, scene loads and
 * mission setups. Most handlers read state from the wrapped controller (its model, view, radar and
 * star map controllers) or from shared services and the Oort UI strategy, then pass a data object
 * to a popup or to the mission-with-captains popup. A static Instance is set in Init and cleared
 * in either teardown method, so static callers reach a live controller only between those calls.
 * Filter changes write the model flag first, then refresh the grid, save the flag and rebuild the
 * shown bases.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain.OortCloud;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.OortCloud;

using AstroLords.UI.Diplomacy;
using AstroLords.UI.Diplomacy.Domain;
using AstroLords.UI.Missions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    public class OortUiController : BaseInternalController<OortController>
    {
        /// <summary>
        /// The relationship list row highlight that is currently on; it is replaced on each row
        /// click, so at most one highlight set through this field is active at a time.
        /// </summary>
        private UnityEngine.GameObject _activeHighLight;

        /// <summary>
        /// Set in Init and reset to null in Dealloc and DeallocFromSynch, so it is null whenever no
        /// controller is live.
        /// </summary>
        public static OortUiController Instance { get; private set; }

        public override void Init()
        {
            // Assigned before base.Init runs, so code reached during base initialisation can
            // already see this instance.
            Instance = this;
            base.Init();
        }

        public override void Dealloc()
        {
            Instance = null;
            if (AppFacade.IsExistService<PopUpController>())
            {
            }

            base.Dealloc();
        }

        /// <summary>
        /// Teardown variant that clears Instance and then runs the base teardown, with no popup
        /// service check.
        /// </summary>
        public void DeallocFromSynch()
        {
            Instance = null;
            base.Dealloc();
        }

        /// <summary>
        /// Works on a local copy of the model's filter flags and writes it back once all the
        /// observer's flags have been applied.
        /// </summary>
        public void OnFilterChange(OortFilterObserver observer)
        {
            var flags = controller.model.filterFlag;

            // remove "all" to avoid interference
            if (flags == FilterOortBasesFlags.All)
            {
                // Expands All into its separate flags so single bits can be cleared. For example,
                // All with Own unchecked becomes every flag except All, Grid and Own.
                flags = FilterOortBasesFlags.Own;

                foreach (FilterOortBasesFlags flag in Enum.GetValues(typeof(FilterOortBasesFlags)))
                {
                    // All and Grid are skipped, so the expanded set keeps the grid flag off.
                    if (flag == FilterOortBasesFlags.All || flag == FilterOortBasesFlags.Grid)
                    {
                        continue;
                    }

                    flags |= flag;
                }
            }

            // Each flag the observer listens to is set when its box is checked and cleared when it
            // is not.
            foreach (var listenFlag in observer.listenFlags)
            {
                if (observer.isChecked)
                {
                    flags |= listenFlag;
                }
                else
                {
                    flags = flags & ~listenFlag;
                }
            }

            // The new flags are stored in the model before the grid, the saved filter and the base
            // list are refreshed.
            controller.model.filterFlag = flags;
            OortView2.UpdateGridEnabled();
            controller.saveFilterFlag();

            controller.updateBases();
        }

        /// <summary>
        /// Places the shown target marker at the highlighted longitude and latitude on a sphere of
        /// the highlight radius, then rotates the view to that spot.
        /// </summary>
        public void onShowClick()
        {
            var blueHhighlighted = OortHighlightManager.Instance.HighlightedPos;
            var oortDistanceState = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>().oortDistanceState;
            var radius = OortHighlightManager.Instance.Radius;

            // The marker is moved only when the controller, its view and the target all exist; the
            // rotation below runs either way.
            if (controller != null &&
               controller.view != null &&
               controller.view.showedTarget != null)
            {
                controller.view.showedTarget.position = GeometryUtils.getSphereLocation(
                    blueHhighlighted.Longitude,
                    blueHhighlighted.Latitude,
                    radius);
            }

            OortHighlightManager.Instance.HighlightedPos = blueHhighlighted;
            OortView2.Instance.RotateToLocation(blueHhighlighted);
        }

        /// <summary>
        /// The button's tween target carries the observer to update, and the button's own name is
        /// the key for the relationship filter.
        /// </summary>
        public void onRelationshipListClick(GameObject btnRelationship)
        {
            var observer = btnRelationship
                                .GetComponent<UIButtonTween>()
                                .tweenTarget
                                .GetComponent<BaseObserverBehaviour>();

            var filter = OortConstants.kRelationshipFilterButtons[btnRelationship.name];

            // Sends null before the filtered list, so the observer is cleared before it receives
            // the new relationships.
            observer.DataChanged(observer.Key, null);
            observer.DataChanged(observer.Key, controller.GetUserRelationshipsByFilter(filter));
        }

        /// <summary>
        /// Stores the chosen relationship on the shared Oort UI strategy, where other Oort views
        /// can read it.
        /// </summary>
        public void onRelationshipItemClick(DiplomacyRelationInfo relationship)
        {
            var uiStrategy = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>();
            uiStrategy.relationship = relationship;
        }

        /// <summary>
        /// Hides the previous row highlight and shows the new one; clicking the same row again
        /// hides it and turns it back on.
        /// </summary>
        public void onRelationshipItemClick(GameObject highLight)
        {
            if (_activeHighLight != null)
            {
                _activeHighLight.SetActive(false);
            }

            _activeHighLight = highLight;

            _activeHighLight.SetActive(true);
        }

        public void onCreatePirateRaidClick()
        {
            // The spy popup is opened for a pirate raid with only the mission type and the user
            // player type filled in.
            PopUpController.Instance.showPopUpWithData("Missions/PirateRaid/send_spy_popup", new SendSpiesPopUpData(MissionType.PIRATE_RAID, null, null, null, null, PlayerType.USER));
        }

        public void onTradeButtonClick()
        {
            AstroLords.Buildings.View.BuildingPopup.OpenMarket();
        }

        public void onTransportationClick()
        {
            OpenTransportationPopupIfPossible();
        }

        /// <summary>
        /// Static so callers without an instance can use it. Three checks run in order: more than
        /// one base, the starbase prompt, then at least two enabled starbases. Three bases with one
        /// enabled starbase give the ONLY_ONE_STARBASE_ENABLED alert.
        /// </summary>
        public static void OpenTransportationPopupIfPossible()
        {
            if (BaseModel.BasesCount <= 1)
            {
                PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_BASES");
                return;
            }

            // When this returns true the method stops without opening the transportation popup.
            if (BaseView2.ShowEnableStarbaseIfDisabled())
            {
                return;
            }

            List<IReadonlyBaseModel> offBasesList = new List<IReadonlyBaseModel>(),
                                     onBasesList = new List<IReadonlyBaseModel>();

            // A base can land in both lists, one of them or neither, because the enabled and
            // switching states are checked separately.
            foreach (var baseInfo in PlayerModel.CurrPlayer.Bases)
            {
                if (baseInfo.Starbase.Switch.Enabled)
                {
                    onBasesList.Add(baseInfo);
                }

                if (baseInfo.Starbase.Switch.Switching)
                {
                    offBasesList.Add(baseInfo);
                }
            }

            if (onBasesList.Count < 2)
            {
                PopUpController.Instance.showAlertWithMessageKey("ONLY_ONE_STARBASE_ENABLED");
                return;
            }
            // Only the bases with enabled starbases are passed to the transportation popup.
            PopUpController.Instance.showPopUpWithData("OortCloud/TransportationPopup", new TransportationPopUpData(onBasesList));
        }

        public static void OnConfirmationAccepted(bool success)
        {
            // The popup is closed first, so it closes whether or not the player confirmed.
            PopUpController.Instance.closePopup();

            if (!success)
            {
                return;
            }

            // The switch-on request is sent only for the base now shown, and only while its
            // starbase is off.
            if (!BaseView2.ShownBase.Starbase.Switch.Enabled)
            {
                StarbaseController.SendStarbaseSwitchState(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, true);
            }
        }

        public void OnConfirmationDeclined()
        {
            PopUpController.Instance.closePopup();
        }

        public void onGotoBaseClick(RadarSectorInfo sector)
        {
            // Only sectors whose selected item holds a base can be opened; any other selection is
            // ignored.
            if (!(sector.selectedItem is SectorWithBaseEntity))
            {
                return;
            }

            // The base is selected before the base scene loads, so that scene opens on it.
            BaseModel.SelectBase((sector.selectedItem as SectorWithBaseEntity).baseInfo.id);

            Scene.LoadScene("base");
        }

        public void onCreateExploration(RadarSectorInfo sector)
        {
            // The exploration popup receives the sector and the id of the base now shown.
            PopUpController.Instance.showPopUpWithData("Missions/Explorers/send_explorers_popup",
                new SendExplorersPopUpData(sector, BaseView2.ShownBaseId, null));
        }

        public void onTransportLordsClick(SectorWithBaseEntity item)
        {
            // common behaviour if union
            if (item.baseInfo.relationship.relationship == DiplomacyRelationship.UNION)
            {
                // For an ally the goal is help: the ally's bases are the choices and the clicked
                // base is passed along.
                SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(
                    item.baseInfo.relationship.userName, GoalInfo.HelpGoal,
                    item.baseInfo.relationship.bases, PlayerType.USER,
                    null, item.baseInfo));
                return;
            }
            // not union
            if (BasesService.instance.AllUserBases.Count <= 1)
            {
                PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_DESTINATION_BASES");
                return;
            }

            // A new list is built, so the popup works on its own list and not on the service's
            // collection.
            var bases = new List<BaseInfo>(BasesService.instance.AllUserBases);

            SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(
                item.baseInfo.relationship.userName, GoalInfo.TransportLordsGoal,
                bases, PlayerType.USER,
                null, null));
        }

        public void onShowInfoClick(SectorWithBaseEntity item)
        {
            ProfileController.Show(item.baseInfo.relationship.userName);
        }

        /// <summary>
        /// The info popup gets the zoomed prefab for the item from the star map controller and the
        /// GUI camera it is drawn with.
        /// </summary>
        public void onShowLocalInfoClick(SectorEntity item)
        {
            var zoomedPrefab = controller.starMapController.zoomedPrefabByItem(item);
            PopUpController.Instance.showPopUpWithData("OortCloud/InfoPopup",
                new OortInfoPopData(zoomedPrefab, OortGUIView.Instance.uiCamera, item));
        }

        public void onContresEspionageClick(SectorWithBaseEntity item)
        {
            // Bases in the Kuiper Belt are refused with a science alert before any relationship
            // check.
            if (item.baseInfo.IsInKuiperBelt)
            {
                PopUpController.Instance.showAlertWithMessageKey("SCIENCE_REQUIRED_astromovement_1");
                return;
            }

            // Own bases open counter-espionage, allies open the union counter-espionage popup,
            // neutral or empty owners open the espionage window; any other relationship does
            // nothing.
            if (item.baseInfo.relationship.relationship == DiplomacyRelationship.OWN)
            {
                DiplomacyController.showCounterEspionageByUserName(item.baseInfo.relationship.userName);
            }
            // open union popup
            else if (item.baseInfo.relationship.relationship == DiplomacyRelationship.UNION)
            {
                PopUpController.Instance.showPopUpWithData("Diplomacy/Unions/contr_espionage_allice_hel_pop_up",
                    new UnionCounterEspionageData(
                        BasesService.instance.AllUserBases,
                        DiplomacyService.instance.getRelation(item.baseInfo.relationship.userName, PlayerType.USER).bases,
                        item.baseInfo.relationship.userName
                    ));
            }
            // open espionage popup
            else if (item.baseInfo.relationship.relationship == DiplomacyRelationship.NEUTRAL || item.baseInfo.relationship.relationship == DiplomacyRelationship.EMPTY)
            {
                string baseName = item.baseInfo.name;
                List<ExtendedBaseInfo> allBases = new List<ExtendedBaseInfo>(BasesService.instance.Bases.Values);
                List<BaseInfo> enemyBases = item.baseInfo.relationship.bases;


                // Finds the clicked base by name and swaps it with the first entry, so the spy
                // window starts on it. For example, [A, B, C] with C clicked becomes [C, B, A]; if
                // no name matches, the order stays.
                int indexOfName = -1;
                for (int i = 0; i < enemyBases.Count; i++)
                {
                    if (enemyBases[i].name == baseName)
                    {
                        indexOfName = i;
                        break;
                    }
                }

                if (indexOfName != -1)
                {
                    // The swap changes the relationship's own base list in place, since enemyBases
                    // refers to that list.
                    BaseInfo temp = enemyBases[indexOfName];
                    enemyBases[indexOfName] = enemyBases[0];
                    enemyBases[0] = temp;
                }

                PopUpController.Instance.showPopUpWithData("Missions/Espionage/send_spy_window",
                    new SendSpiesPopUpData(MissionType.ESPIONAGE, allBases, item.baseInfo.relationship.getUserName, enemyBases, null, PlayerType.USER));
            }
        }

        public void onEspionageEnemyClick(SectorWithBaseEntity item)
        {
            DiplomacyController.showEspionageByUserName(item.baseInfo.relationship.getUserName, item.baseInfo.relationship.playerType, true, item.baseInfo as WarBaseInfo);
        }

        public void onEspionageAlienClick(AlienAsteroidInfo item)
        {
            DiplomacyController.showEspionageByAlien(item);
        }

        public void onInspectBaseAllyClick(SectorWithBaseEntity item)
        {
            EspionagePopUpBehaviour.WatchPlayerBase(item.baseInfo.relationship.userName, item.baseInfo.id);
        }

        public void onInspectBaseEnemyClick(SectorWithBaseEntity item)
        {
            EspionagePopUpBehaviour.WatchPlayerBase(item.baseInfo.relationship.userName, item.baseInfo.id);
        }

        public void onAttackEnemyClick(SectorWithBaseEntity item)
        {
            if (item.baseInfo.IsInKuiperBelt)
            {
                PopUpController.Instance.showAlertWithMessageKey("SCIENCE_REQUIRED_astromovement_1");
                return;
            }
            // By default the mission targets the clicked base from the current base.
            var info = new MissionAttackPopUpInfo(item.baseInfo.relationship.getUserName, PlayerType.USER, item.baseInfo, BasesService.instance.CurrentBase);

            // Against a neutral owner the goal becomes robbery, with all of that owner's bases as
            // choices.
            if (item.baseInfo.relationship.relationship == DiplomacyRelationship.NEUTRAL)
            {
                List<BaseInfo> bases = ListUtils.convertListTo<BaseInfo>(item.baseInfo.relationship.diplomacyBases);
                info = new MissionAttackPopUpInfo(item.baseInfo.relationship.getUserName, GoalInfo.RobberyGoal, bases,
                                             PlayerType.USER, BasesService.instance.CurrentBase, item.baseInfo);
            }

            SendMissionWithCaptainsPopup.Show(info);
        }

        public void onAttackAlienClick(AlienAsteroidInfo item)
        {
            // Alien targets always get the robbery goal over the alien's bases, with the alien
            // player type and no preselected base.
            List<BaseInfo> bases = ListUtils.convertListTo<BaseInfo>(item.baseInfo.relationship.diplomacyBases);
            var info = new MissionAttackPopUpInfo(item.baseInfo.relationship.getUserName, GoalInfo.RobberyGoal, bases,
                                             PlayerType.ALIEN, BasesService.instance.CurrentBase, null);

            SendMissionWithCaptainsPopup.Show(info);
        }

        public void onAttackEmptyAsteroid(EmptyAsteroidInfo item)
        {
            // The empty asteroid is wrapped as a one-entry base list so the same mission popup can
            // handle it; its name is localized for the title.
            EmptyBaseInfo emptyBaseInfo = new EmptyBaseInfo(item.name, item.id, 0, item.location);
            List<BaseInfo> bases = new List<BaseInfo>();
            bases.Add(emptyBaseInfo);
            var info = new MissionAttackPopUpInfo(AstroLordsLocalization.getValue(item.name),
                                GoalInfo.CaptureEmptyAsteroid, bases,
                                PlayerType.USER, BasesService.instance.CurrentBase, null);

            SendMissionWithCaptainsPopup.Show(info);
        }

        public void onGotoEmptyBase(SectorEntity item)
        {
            // Alien asteroids go to the AI base path; only other entities reach the empty-base
            // handling.
            if (item is AlienAsteroidInfo)
            {
                onGotoAiBase(item);
                return;
            }

            bool wasZoomedOut = tryToZoomInAiOrEmptyBase();
            // show empty base app
            if (!wasZoomedOut)
            {
                EspionagePopUpBehaviour.WatchEmptyBase();
            }
        }

        /// <summary>
        /// Returns true whenever the radar is showing, but zooms into the selected sector only when
        /// the camera is also near the location. With the radar shown and the camera far, it
        /// returns true without zooming, and the callers then do nothing.
        /// </summary>
        private bool tryToZoomInAiOrEmptyBase()
        {
            var strategy = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>();
            var state = strategy.oortDistanceState;
            bool wasZoomedOut = false;

            if ((state & OortDistanceState.ShowRadar) != 0)
            {
                if ((state & OortDistanceState.IsCameraNearLocation) != 0)
                {
                    controller.radarController.onZoomInClick(controller.model.selectedSector);
                }
                wasZoomedOut = true;
            }
            return wasZoomedOut;
        }

        /// <summary>
        /// Expects an AlienAsteroidInfo; when no radar zoom applies, the owner's base is opened for
        /// watching by user name and base id.
        /// </summary>
        public void onGotoAiBase(SectorEntity item)
        {
            bool wasZoomedOut = tryToZoomInAiOrEmptyBase();
            if (!wasZoomedOut)
            {
                string userName = (item as AlienAsteroidInfo).baseInfo.relationship.getUserName;
                long baseId = (item as AlienAsteroidInfo).baseInfo.id;
                EspionagePopUpBehaviour.WatchPlayerBase(userName, baseId);
            }
        }

        /// <summary>
        /// Builds an exploration mission from the model's current base to its selected sector, with
        /// a result typed by the item's type, wrapped in a one-element array.
        /// </summary>
        public object[] getMissionBySelectedSector(SectorEntity item)
        {
            var mission = new ExplorationMissionInfo();

            mission.source = controller.model.currentBase;
            // The destination's id and index are then overwritten with those of the selected
            // sector.
            mission.destination = new ExplorationDestinationInfo(null, mission.source.id);
            mission.destination.id = controller.model.selectedSector.id;
            mission.destination.index = controller.model.selectedSector.index;
            mission.result = new ExplorationMissionResult(item.type);

            return new object[] { mission };
        }


    }
}
