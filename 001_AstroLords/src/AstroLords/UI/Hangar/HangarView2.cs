/*
 * Keeps the hangar's selection state in static fields: which lord is shown, and whether the
 * starbase or captain tab is active. It also keeps the hangar in step with the shown base. Start
 * subscribes to the shown player's resources and cards and to base changes. Each base change or
 * starbase notification goes through UpdateShownBase, which re-attaches to the current starbase,
 * shows its asteroid and name, picks a captain or falls back to the starbase tab, and refreshes
 * the hangar, store and active pop-up. Setting ShownLordId or IsStarbaseTabShown while no instance
 * exists only stores the value.
 */
using System;
using AstroLords.Base.Buildings;
using AstroLords.Observers;
using AstroLords.Domain;
using UnityEngine;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Cards;

namespace AstroLords.UI.Hangar
{
	public class HangarView2 : MonoBehaviour, IObserver
	{
        [SerializeField]
        private UILabel _asteroidName;

        #region current shown lord

        /// <summary>
        /// -1 means no lord is selected; ShowCaptainIfExistsStarbaseOtherwise sets it when the base
        /// has no captain.
        /// </summary>
        private static long _shownLordId = -1;

        public static long ShownLordId
        {
            get { return _shownLordId; }
            set
            {
                _shownLordId = value;

                if (Instance == null)
                {
                    return;
                }

                // General and store data are refreshed only while the captain tab is visible; on
                // the starbase tab the id is just stored.
                if (!IsStarbaseTabShown)
                {
                    UpdateCaptainTab();
                }
                Instance._captainTabInited = true;
            }
        }

        public static LordInfo ShownLord
        {
            get { return BaseView2.ShownPlayer.GetGeneralById(_shownLordId, false); }
        }

        /// <summary>
        /// Gives the shown lord's position among the lords that ShouldBeShownInHangar accepts, in
        /// OwnLords order. Example: with lords A (this base), B (another base) and C (this base),
        /// and C shown, the result is 1 because B is not counted. Returns -1 when the shown lord is
        /// not among them.
        /// </summary>
        public static int CurrLordIndexOnBase
        {
            get
            {
                int currIndex = 0;
                foreach (var captain in BaseView2.ShownPlayer.OwnLords)
                {
                    if (ShouldBeShownInHangar(captain))
                    {
                        if (captain.Id == ShownLordId)
                        {
                            return currIndex;
                        }
                        else
                        {
                            currIndex++;
                        }
                    }
                }

                return -1;
            }
            // Inverse of the getter: in the example above, a value of 1 selects C through
            // ShownLordId, so that setter's refresh applies. An index past the end logs an error
            // and leaves the selection unchanged.
            set
            {
                int currIndex = 0;
                foreach (var captain in BaseView2.ShownPlayer.OwnLords)
                {
                    if (ShouldBeShownInHangar(captain))
                    {
                        if (currIndex == value)
                        {
                            ShownLordId = captain.Id;
                            return;
                        }
                        else
                        {
                            currIndex++;
                        }
                    }
                }

                Debug.LogError("HangarView2.CurrLordIndexOnBase.set");
            }
        }

        /// <summary>
        /// A lord counts as in the hangar when it is stationed at, or training on, the base
        /// currently shown.
        /// </summary>
        private static bool ShouldBeShownInHangar(LordInfo captain)
        {
            return (captain.position.Type == BaseLordLocation.LordsPositionType.BASE || captain.position.Type == BaseLordLocation.LordsPositionType.TRAINING)
                && captain.position.BaseId == BaseView2.ShownBaseId;
        }

        #endregion current shown lord

        #region is starbase model

        private bool _captainTabInited;
        private static bool _isStarbaseTabShown = false;

        private static void UpdateCaptainTab()
        {
            HangarService.Instance.UpdateGeneral();
            HangarService.Instance.UpdateStore();
        }

        public static bool IsStarbaseTabShown
        {
            get { return _isStarbaseTabShown; }
            set
            {
                // Unchanged values return early, so tab switching runs only on a real change.
                if (_isStarbaseTabShown == value)
                {
                    return;
                }

                _isStarbaseTabShown = value;

                if (Instance == null)
                {
                    return;
                }

                if (_isStarbaseTabShown)
                {
                    HangarTabs.SwitchToStarbase();
                }
                else
                {
                    HangarTabs.SwitchToCaptain();
                }
                Instance._starbaseTabInited = true;
            }
        }

        private bool _starbaseTabInited;

        #endregion is starbase model

        private PlayerModel _observedPlayer;

        public static HangarView2 Instance { get; private set; }
        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // The player is captured once, and OnDestroy removes the observers from this same
            // object.
            _observedPlayer = BaseView2.ShownPlayer;
            _observedPlayer.AddResourceObserver(this);
            _observedPlayer.AddCardsObserver(this);
            HangarService.Instance.UpdateStore();

            UpdateShownBase(BaseView2.ShownBaseId);
            BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;
        }

        /// <summary>
        /// Keeps the current lord if it is still on the shown base, otherwise takes the first lord
        /// there. With no lord on the base, it clears the selection and forces the starbase tab.
        /// </summary>
        private void ShowCaptainIfExistsStarbaseOtherwise()
        {
            LordInfo captain = BaseView2.ShownPlayer.GetGeneralById(ShownLordId, false);
            if (captain == null || !ShouldBeShownInHangar(captain))
            {
                captain = GetFirstCaptainOnBase(BaseView2.ShownBaseId);
            }

            if (captain != null)
            {
                // The lord is set before the tab flag. If the starbase tab was showing,
                // ShownLordId skips its captain refresh and the switch to the captain tab follows.
                ShownLordId = captain.Id;
                IsStarbaseTabShown = false;
            }
            else
            {
                ShownLordId = -1;
                IsStarbaseTabShown = true;
            }
        }

        /// <summary>
        /// Returns the first lord in OwnLords order that ShouldBeShownInHangar accepts, or null.
        /// </summary>
        private LordInfo GetFirstCaptainOnBase(long baseId)
        {
            foreach (var captain in BaseView2.ShownPlayer.OwnLords)
            {
                if (ShouldBeShownInHangar(captain))
                {
                    return captain;
                }
            }

            return null;
        }

        private void OnDestroy()
        {
            _observedStarbase.RemoveObserver(this);
            _observedStarbase = null;
            _observedPlayer.RemoveResourceObserver(this);
            _observedPlayer.RemoveCardsObserver(this);
            _observedPlayer = null;

            BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;
        }

        private IReadonlyStarbaseModel _observedStarbase;

        private void UpdateShownBase(long baseId)
        {
            // Stops observing the previous starbase only when the base id differs from the
            // requested one.
            if (_observedStarbase != null && _observedStarbase.BaseId != baseId)
            {
                _observedStarbase.RemoveObserver(this);
                _observedStarbase = null;
            }

            // The starbase is re-read from BaseView2.ShownBase on every call, including calls for
            // the same base.
            _observedStarbase = BaseView2.ShownBase.Starbase;
            _observedStarbase.AddObserver(this);
            HangarView.Instance.ShowAsteroidModel(baseId);
            HangarService.Instance.UpdateMeliorsStarbaseModelFromNormalModel();
            _asteroidName.text = BaseView2.ShownPlayer.GetBaseModel(baseId).Name;

            // The lord and tab are chosen after the asteroid, starbase model and name are updated,
            // and before the hangar and store refresh.
            ShowCaptainIfExistsStarbaseOtherwise();

            HangarService.Instance.updateHangarAndStore();
            if (HangarUiController.Instance != null)
            {
                HangarUiController.Instance.updateActivePopUp();
            }
        }

        private void OnShownBaseChanged()
       {
            UpdateShownBase(BaseView2.ShownBaseId);
        }

        /// <summary>
        /// Starbase notifications rebuild the whole base view; every other notification goes to the
        /// resource and card check.
        /// </summary>
        public void UpdateData(IObservable data)
		{
            if (data is IReadonlyStarbaseModel)
            {
                UpdateShownBase(BaseView2.ShownBaseId);
            }
            else
            {
                UpdateStorageIfNeeded(data);
            }
        }

        private void UpdateStorageIfNeeded(IObservable data)
        {
            OneResourceObservable rescObservable = data as OneResourceObservable;
            // Resource changes count only for the shown base, and only for minibots or
            // shell-category entities.
            if (rescObservable != null && rescObservable.BaseId == BaseView2.ShownBaseId)
            {
                if (rescObservable.Type == EntityType.Minibot || Entity.EntityTypeToCategory(rescObservable.Type) == EntityCategory.Shell)
                {
                    if (HangarService.Instance != null) HangarService.Instance.updateHangarAndStore();
                }
            }

            CardsHolder cardsHolder = data as CardsHolder;
            // Any card holder change triggers a refresh, with no base filter.
            if (cardsHolder != null)
            {
                if (HangarService.Instance != null) HangarService.Instance.updateHangarAndStore();
            }
        }

        public void OnStarbaseTabClicked()
        {
            HangarTabs.SwitchToStarbase();
        }

        /// <summary>
        /// With no captain on the shown base, the user gets an alert and the starbase tab stays
        /// selected.
        /// </summary>
        public void OnCaptainsTabClicked()
        {
            if (GetFirstCaptainOnBase(BaseView2.ShownBaseId) != null)
            {
                HangarTabs.SwitchToCaptain();
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey("HANGAR_NO_GENERALS_ON_BASE");
                HangarTabs.SwitchToStarbase();
            }
        }

        /// <summary>
        /// Tab switching is routed through the hangarProtectionButtons singleton, seen as
        /// IHangarTabs.
        /// </summary>
        private static IHangarTabs HangarTabs
        {
            get { return hangarProtectionButtons.Instance; }
        }
    }
}
