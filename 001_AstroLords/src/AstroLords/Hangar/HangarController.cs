/*
 * Drives the hangar scene from one MonoBehaviour. Awake wires the UI strategy, the pop-ups and a
 * HangarFacade, then has HangarService register its listeners and load the general and the current
 * starbase with its buffs. Each frame, Update hands control to HangarService.update, and
 * BaseModel.OnLoadBases triggers a reload of the starbase and its buffs. OnDestroy releases the
 * drag-and-drop controller, the service, the pop-up controller and the facade, and unsubscribes
 * from the static event. SetStarbaseImprovementsCapacity is a static helper that fills a
 * StarBaseInfo with buffed slot limits for artifacts, improvements and officers.
 */
using AstroLords.UI;
using AstroLords.Domain;
using UnityEngine;
using AstroLords.Hangar;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Services;
using AstroLords.UI.Hangar;
using AstroLords.Player;
using AstroLords.Buffs;
using Assets.Scripts.Base.Logic;
using AstroLords.Domain.Hangar.Starbase;
using ConfigsController = AstroLords.Configs.ConfigController;

namespace AstroLords.Hangar
{
    [RequireComponent(typeof(DragDropController))]
    [RequireComponent(typeof(HangarUiController))]
    public sealed class HangarController : MonoBehaviour, IPopUpHandler, IPopUpStartHandler
    {
        [SerializeField]
        private HangarView _view = new HangarView();

        private DragDropController _dragDropController;
        private HangarService _hangarService;

        private HangarFacade _facade;

        private PopUpController _popUpController;

        /// <summary>
        /// Explicit interface implementation, so the pop-up system gets this component's own
        /// GameObject through IPopUpHandler.
        /// </summary>
        GameObject IPopUpHandler.gameObject
        {
            get { return gameObject; }
        }

        #region Overrides

        private void Awake()
        {
            AppGlobalVariables.getUIStrategy.handleHangarPanel(_view.mainPanel);
            AppGlobalVariables.getUIStrategy.handleHangarLists(_view.uiCamera.gameObject);

            _hangarService = HangarService.Instance;

            _dragDropController = GetComponent<DragDropController>();

            _popUpController = GetComponent<PopUpController>();

            // A facade is created only when none exists yet; otherwise _facade stays null and
            // OnDestroy skips its Dealloc.
            if (TypedAppFacade<HangarFacade>.instance == null)
            {
                if (HangarUiController.Instance == null)
                {
                    Debug.LogError("HangarUiController.Instance==null");
                }

                _facade = new HangarFacade(this, _view, HangarUiController.Instance, _dragDropController);
            }

            // Registers the pop-ups found under popUpWrapper by the name filter "popup", with this
            // GameObject as their owner.
            AppFacade.PopUpController.registerPopUpsInContainerContainsName(_view.popUpWrapper, "popup", gameObject);

            _hangarService.addListeners();
            AstroLordsLocalization.updateLanguage();
            _hangarService.UpdateGeneral();
            _hangarService.GetStarBase();
            // RefreshStarbaseBuffs runs right after GetStarBase, the same pairing that OnLoadBases
            // repeats whenever bases reload.
            _hangarService.Model.CurrentStarBase.RefreshStarbaseBuffs();
            // This is a static event, so the matching unsubscribe in OnDestroy keeps a destroyed
            // controller from still being called.
            BaseModel.OnLoadBases += OnLoadBases;
        }

        public void OnStart(object[] args)
        {
        }

        private void OnDestroy()
        {
            _dragDropController.Dealloc();
            _dragDropController = null;
            _hangarService.removeListeners();
            _hangarService.Dealloc();
            _hangarService = null;
            _popUpController.Dealloc();
            _popUpController = null;
            if (_facade != null)
            {
                _facade.Dealloc();
            }
            _facade = null;
            BaseModel.OnLoadBases -= OnLoadBases;
        }

        public void OnClose()
        {
        }

        private void OnLoadBases()
        {
            _hangarService.GetStarBase();
            _hangarService.Model.CurrentStarBase.RefreshStarbaseBuffs();
        }

        /// <summary>
        /// Derives the three starbase slot limits. The predicate set narrows step by step: base id,
        /// lord id, lord type from GetStarbaseType for the shown player, ship type STARBASE, then
        /// one card type. For each card type, a BuffableInt starts from that card type's capacity
        /// in the STARBASE config entry under the "SLOT_LIMIT" buffer id. Its buffed Value is
        /// stored in info, and the BuffableInt is destroyed right after reading.
        /// </summary>
        public static void SetStarbaseImprovementsCapacity(long baseId, StarBaseInfo info)
        {
            var basePredicates = new PredicatesCollection().AddBaseId(baseId);
            var lordPredicates = basePredicates.Copy().AddLordId(baseId);
            var lordTypePredicates = lordPredicates.Copy().AddLordType(StarBaseInfo.GetStarbaseType(baseId, BaseView2.ShownPlayer.Id));
            var starbasePredicates = lordTypePredicates.Copy().AddShipType(ShipType.STARBASE);
            string bufferId = "SLOT_LIMIT";
            // Each card type starts from a fresh copy of starbasePredicates, so the Artifact
            // filter is built separately from the Improve and Officer filters.
            var predicates = starbasePredicates.Copy().AddCardType(EntityType.Artifact);
            var slotLimit = new BuffableInt(ConfigsController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].artefactCapacity, bufferId, BaseView2.ShownPlayer.Id, predicates);
            info.artefactsCapacity = slotLimit.Value;
            slotLimit.Destroy();

            predicates = starbasePredicates.Copy().AddCardType(EntityType.Improve);
            slotLimit = new BuffableInt(ConfigsController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].improveCapacity, bufferId, BaseView2.ShownPlayer.Id, predicates);
            info.improvesCapacity = slotLimit.Value;
            slotLimit.Destroy();

            predicates = starbasePredicates.Copy().AddCardType(EntityType.Officer);
            slotLimit = new BuffableInt(ConfigsController.Instance.getConfig<ShipsConfig>().Ships[ShipType.STARBASE].officerCapacity, bufferId, BaseView2.ShownPlayer.Id, predicates);
            info.officersCapacity = slotLimit.Value;
            slotLimit.Destroy();
        }

        /// <summary>
        /// All per-frame work is delegated to the service.
        /// </summary>
        private void Update()
        {
            _hangarService.update();
        }

        #endregion Overrides
    }
}
