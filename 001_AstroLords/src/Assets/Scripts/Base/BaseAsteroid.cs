/*
 * The asteroid model of the base screen (or, small, of the hangar): it suits the base types it
 * lists, carries the hex map, and keeps one Building object for each building of the shown base,
 * following the base's buildings as they are added or removed.
 */
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Observers;
using AstroLords.Player;
using UnityEngine;

namespace Assets.Scripts.Base
{
    /// <summary>
    /// Keeps the scene in step with the shown base through UpdateBuildingViews, which makes,
    /// refreshes and removes Building objects. Each call it subscribes to the shown base's
    /// buildings collection if that collection changed, so later add or remove notifications run
    /// the same method again. The Building objects hang under the HexBuilder, which is found or
    /// added on first use. Destroy must run before the asteroid goes, to drop the subscription and
    /// the child objects.
    /// </summary>
    public class BaseAsteroid : MonoBehaviour, IObserver
    {
        /// <summary>
        /// CanBeShownFor matches only types in this list, so an empty list matches no type.
        /// </summary>
        public List<BasesConfig.BaseType> possibleTypes = new List<BasesConfig.BaseType>();

        [SerializeField]
        private bool _isSmall;

        [SerializeField]
        private ParticleSystem _explosion;

        private HexBuilder _hexBuilder;
        private readonly Dictionary<long, Building> _buildingViews = new Dictionary<long, Building>();
        /// <summary>
        /// The collection this object is subscribed to, kept so the subscription can be dropped
        /// when the shown base changes or in Destroy.
        /// </summary>
        private IObservable _observedBuildings;

        public long AsteroidId { get; set; }

        public bool CanBeShownFor(BasesConfig.BaseType type, bool isSmall = false)
        {
            // Both the size flag and the type must match: a small asteroid listing MAIN_DEFAULT
            // gives false for CanBeShownFor(MAIN_DEFAULT), because isSmall defaults to false.
            return _isSmall == isSmall && possibleTypes.Contains(type);
        }

        /// <summary>
        /// The hex map, laid out for the shown base's type when first asked for.
        /// </summary>
        public HexBuilder HexBuilder
        {
            get
            {
                if (_hexBuilder == null)
                {
                    // An existing HexBuilder in the children is preferred; one is added to this
                    // object only when none is found.
                    _hexBuilder = GetComponentInChildren<HexBuilder>();
                    if (_hexBuilder == null)
                    {
                        _hexBuilder = gameObject.AddComponent<HexBuilder>();
                    }
                }
                // The map is built only while it has no hexes and a main or secondary base is
                // shown, so for NONE, ALIEN or EMPTY the check runs again on every get.
                // GetBaseConfig indexes a dictionary, so a type missing from the config throws
                // here.
                if (!_hexBuilder.Hexes.GetEnumerator().MoveNext() && BaseView2.ShownBase != null
                    && BasesConfig.IsMainOrSecondary(BaseView2.ShownBase.Type))
                {
                    _hexBuilder.Build(BasesConfig.Instance.GetBaseConfig(BaseView2.ShownBase.Type).mapMaxLines);
                }
                return _hexBuilder;
            }
        }

        public Building GetBuildingView(long buildingId)
        {
            Building view;
            return _buildingViews.TryGetValue(buildingId, out view) ? view : null;
        }

        /// <summary>
        /// Makes, updates and removes Building objects to match the shown base's buildings.
        /// </summary>
        public void UpdateBuildingViews()
        {
            IReadonlyBaseModel shownBase = BaseView2.ShownBase;
            var shownIds = new HashSet<long>();
            IObservable buildings = shownBase == null ? null : shownBase.BuildingsObservable;
            // The subscription changes only when the collection differs, so repeated calls never
            // add this observer twice; with no shown base it is dropped and null stored.
            if (buildings != _observedBuildings)
            {
                if (_observedBuildings != null) _observedBuildings.RemoveObserver(this);
                if (buildings != null) buildings.AddObserver(this);
                _observedBuildings = buildings;
            }
            if (shownBase != null)
            {
                foreach (IReadonlyBuildingModel building in shownBase.Buildings)
                {
                    // Every id seen is kept, so the loop below can find views whose building is
                    // gone.
                    shownIds.Add(building.Id);
                    Building view = GetBuildingView(building.Id);
                    if (view == null)
                    {
                        CreateBuildingView(building, shownBase);
                    }
                    else
                    {
                        view.UpdateBuldingInfo();
                    }
                }
            }
            // The keys are copied because RemoveBuildingView changes the dictionary, which would
            // break enumerating it directly.
            foreach (long id in new List<long>(_buildingViews.Keys))
            {
                if (!shownIds.Contains(id))
                {
                    RemoveBuildingView(id);
                }
            }
        }

        void IObserver.UpdateData(IObservable data)
        {
            // Unity makes a destroyed component compare equal to null, so a notification that
            // arrives after destruction does nothing.
            if (this != null) UpdateBuildingViews();
        }

        private void CreateBuildingView(IReadonlyBuildingModel building, IReadonlyBaseModel baseModel)
        {
            var go = new GameObject("Building_" + building.Id);
            // The new object sits at the hex map's origin with identity rotation and scale;
            // Building then moves it onto its own hexes.
            go.transform.parent = HexBuilder.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            Building view;
            // The starbase check comes first, so a starbase model gets StarbaseAsBuilding whatever
            // its BuildingType.
            if (building is IReadonlyStarbaseModel)
            {
                view = go.AddComponent<StarbaseAsBuilding>();
            }
            else if (building.BuildingType == EntityType.Mine)
            {
                view = go.AddComponent<MineBuildingView>();
            }
            else
            {
                view = go.AddComponent<Building>();
            }
            _buildingViews[building.Id] = view;
            view.InitView(building.Id, baseModel.Id, baseModel.PlayerId);
        }

        private void RemoveBuildingView(long id)
        {
            // The indexer throws for an unknown id; both callers pass only keys taken from the
            // dictionary.
            Building view = _buildingViews[id];
            _buildingViews.Remove(id);
            // The component may already be destroyed, for example along with the hex map, which
            // Unity's null check catches.
            if (view != null)
            {
                Object.Destroy(view.gameObject);
            }
        }

        public void SetNewBuildingPositioning(EntityType buildingType)
        {
            HexBuilder.StartPlacing(buildingType);
        }

        public void SetBuildingMoving(long buildingId)
        {
            HexBuilder.StartMoving(buildingId);
        }

        public void ShowExplosion()
        {
            if (_explosion != null)
            {
                _explosion.Play();
            }
        }

        /// <summary>
        /// Removes the building objects, before the asteroid itself goes.
        /// </summary>
        public void Destroy()
        {
            // The subscription is dropped first, so a notification during teardown cannot recreate
            // views.
            if (_observedBuildings != null) _observedBuildings.RemoveObserver(this);
            _observedBuildings = null;
            foreach (long id in new List<long>(_buildingViews.Keys))
            {
                RemoveBuildingView(id);
            }
        }
    }
}
