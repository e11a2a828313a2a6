using System.Collections.Generic;
using AstroLords.Base.Buildings;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Observes the starbase it was last given, and rebuilds every part of the popup whenever that
    /// model notifies it.
    /// </summary>
    public class StarbasePopupView : MonoBehaviour, IObserver
    {
        [SerializeField]
        private UILabel _officersCount;

        [SerializeField]
        private UILabel _artefactCount;

        [SerializeField]
        private UILabel _runesCount;

        [SerializeField]
        private GameObject _pauseico;

        [SerializeField]
        private StarbaseStatisticView _statisticTab;

        [SerializeField]
        private StarBaseStatList _statList;

        [SerializeField]
        private GameObject _cannonPrefab;

        [SerializeField]
        private GameObject _cannonTable;

        [SerializeField]
        private GameObject _radarPrefab;

        [SerializeField]
        private GameObject _radarTable;

        [SerializeField] 
        private GameObject _hideAsteroidButton;
        
        [SerializeField] 
        private GameObject _autoequipButton;

        /// <summary>
        /// The model currently observed. Init swaps the observer registration from the old model to
        /// the new one.
        /// </summary>
        private IReadonlyStarbaseModel _starbase;

        [SerializeField]
        private InventorySlot _slotPrefab;

        [SerializeField]
        private UIGrid _identifiablesGrid;

        [SerializeField]
        private GameObject _emptySlot;

        /// <summary>
        /// Slot views made for officers, improves and artefacts are kept here so the next rebuild
        /// can destroy them.
        /// </summary>
        private readonly List<InventorySlot> _identifiableItemViews = new List<InventorySlot>();

        [SerializeField]
        private CardsDraggingView _cardsDraggingView;

        private readonly List<GameObject> _emptySlots = new List<GameObject>();

        /// <summary>
        /// Any change notification rebuilds the whole popup. Init removes this observer before
        /// adding it again, so it is never registered twice.
        /// </summary>
        void IObserver.UpdateData(IObservable data)
        {
            this.Init(this._starbase);
        }

        /// <summary>
        /// Passing null detaches from the old model and returns at once, leaving the widgets as
        /// they were. The order matters: the observer is removed before _starbase is replaced.
        /// </summary>
        public void Init(IReadonlyStarbaseModel starbase)
        {
            if (_starbase != null)
            {
                _starbase.RemoveObserver(this);
            }

            _starbase = starbase;
            if (_starbase == null)
            {
                return;
            }
            _starbase.AddObserver(this);

            SetCount();
            _statisticTab.Init(starbase);
            UpdateIdentifiables();
            // Statistics come from the officers, artifacts and improves held on the starbase. The
            // skills list is always empty here.
            _statList.SetItemsInStatistics(StatInfo.generateStatInfoByBuffContainers(
                this._starbase.CardsHolder.GetOfficers(), this._starbase.CardsHolder.GetArtifacts(),
                this._starbase.CardsHolder.GetImproves(), new List<SkillInfo>()));

            // The cannon table is optional and checked for null, but the radar table is used
            // without a check.
            if (_cannonTable != null)
            {
                foreach (Transform possibleBtn in _cannonTable.transform)
                {
                    // Unity's Destroy takes effect at the end of the frame. The new children are
                    // added alongside the old ones until then, and repositionNow lets the grid lay
                    // them out afterwards.
                    GameObject.Destroy(possibleBtn.gameObject);
                }
            }

            foreach (Transform possibleBtn in _radarTable.transform)
            {
                GameObject.Destroy(possibleBtn.gameObject);
            }

            if (_cannonTable != null)
            {
                foreach (var cannon in _starbase.Cannons)
                {
                    GameObject newCannon = NGUITools.AddChild(_cannonTable, _cannonPrefab, false);
                    newCannon.SetActive(true);
                    newCannon.GetComponent<StarBaseCannonItemUI>().Init(cannon);
                }
                _cannonTable.GetComponent<UIGrid>().repositionNow = true;
            }

            // Iterates over the parameter, which at this point is the same object as _starbase.
            foreach (var radar in starbase.Radars)
            {
                GameObject newRadar = NGUITools.AddChild(_radarTable, _radarPrefab, false);
                newRadar.SetActive(true);
                newRadar.GetComponent<StarBaseRadarItemUI>().Init(radar);
            }
            _radarTable.GetComponent<UIGrid>().repositionNow = true;

            // The button views are only initialized when there is full control. Without it, both
            // buttons are just hidden.
            if (BaseView2.ShownBase.FullControl)
            {
                _hideAsteroidButton.GetComponent<HideAsteroidButtonView>().Init(BaseView2.ShownBase.Id, true);
                _autoequipButton.GetComponent<AutoequipStarbaseButtonView>().Init(BaseView2.ShownBase.Id, true);
            }
            _hideAsteroidButton.SetActive(BaseView2.ShownBase.FullControl);
            _autoequipButton.SetActive(BaseView2.ShownBase.FullControl);
        }

        /// <summary>
        /// Stops listening to the model. The button views are destroyed even if they were never
        /// initialized.
        /// </summary>
        private void OnDisable()
        {
            if (_starbase != null)
            {
                _starbase.RemoveObserver(this);
            }
            _hideAsteroidButton.GetComponent<HideAsteroidButtonView>().Destroy();
            _autoequipButton.GetComponent<AutoequipStarbaseButtonView>().Destroy();
        }

        /// <summary>
        /// Each label shows "held/capacity", for example 2 officers with a capacity of 5 displays
        /// "2/5".
        /// </summary>
        private void SetCount()
        {
            this._officersCount.text = this._starbase.CardsHolder.OfficersCount + "/" + this._starbase.OfficersCapacity;
            this._artefactCount.text = this._starbase.CardsHolder.ArtifactsCount + "/" + this._starbase.ArtefactsCapacity;
            this._runesCount.text = this._starbase.CardsHolder.ImprovesCount + "/" + this._starbase.ImprovesCapacity;
        }

        public void OnBuildingInfoClick(GameObject go)
        {
            InfoPopups.Show(EntityType.Starbase, Vector3.right * 50f, true);
        }

        /// <summary>
        /// Filled slots are added in the order officers, then improves, then artefacts, with the
        /// empty placeholders appended after them. All of them go into the same grid.
        /// </summary>
        private void UpdateIdentifiables()
        {
            foreach (var identifiableItemView in _identifiableItemViews)
            {
                Destroy(identifiableItemView.gameObject);
            }
            _identifiableItemViews.Clear();
            foreach (Cards.OfficerModel officerModel in _starbase.CardsHolder.GetOfficers())
            {
                var tempItem = NGUITools.AddChild(_identifiablesGrid.gameObject, _slotPrefab.gameObject, false).GetComponent<InventorySlot>();
                tempItem.Build(officerModel);
                _identifiableItemViews.Add(tempItem);
            }
            foreach (Cards.ImproveModel improveModel in _starbase.CardsHolder.GetImproves())
            {
                var tempItem = NGUITools.AddChild(_identifiablesGrid.gameObject, _slotPrefab.gameObject, false).GetComponent<InventorySlot>();
                tempItem.Build(improveModel);
                _identifiableItemViews.Add(tempItem);
            }
            foreach (Cards.ArtefactModel artefactModel in _starbase.CardsHolder.GetArtifacts())
            {
                var tempItem = NGUITools.AddChild(_identifiablesGrid.gameObject, _slotPrefab.gameObject, false).GetComponent<InventorySlot>();
                tempItem.Build(artefactModel);
                _identifiableItemViews.Add(tempItem);
            }
            AddEmptySlots();
            _identifiablesGrid.Reposition();
            _identifiablesGrid.repositionNow = true;
        }

        /// <summary>
        /// Each category adds (capacity − count) empty slots. For example, 2 officers with a
        /// capacity of 5 adds 3. When the count already meets or exceeds the capacity, that
        /// category adds none. Old placeholders are deactivated first, because Destroy only
        /// completes at the end of the frame.
        /// </summary>
        private void AddEmptySlots()
        {
            foreach (GameObject slot in _emptySlots)
            {
                slot.SetActive(false);
                GameObject.Destroy(slot);
            }
            _emptySlots.Clear();

            for (int i = _starbase.CardsHolder.OfficersCount; i < _starbase.OfficersCapacity; i++)
            {
                _emptySlots.Add(NGUITools.AddChild(_identifiablesGrid.gameObject, _emptySlot, false));
            }
            for (int i = _starbase.CardsHolder.ArtifactsCount; i < _starbase.ArtefactsCapacity; i++)
            {
                _emptySlots.Add(NGUITools.AddChild(_identifiablesGrid.gameObject, _emptySlot, false));
            }
            for (int i = _starbase.CardsHolder.ImprovesCount; i < _starbase.ImprovesCapacity; i++)
            {
                _emptySlots.Add(NGUITools.AddChild(_identifiablesGrid.gameObject, _emptySlot, false));
            }
        }

        /// <summary>
        /// Hands the shown base id and player id to the card dragging view so it can work on this
        /// starbase.
        /// </summary>
        public void OnCardsTabPressed()
        {
            this._cardsDraggingView.InitStarbase(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id);
        }
    }
}
