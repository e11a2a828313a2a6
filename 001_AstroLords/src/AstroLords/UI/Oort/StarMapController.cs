/*
 * Keeps the star map's scene objects in step with game data: it places map markers for diplomacy
 * bases and for Oort objects (nebulas and trade stations), and builds the zoomed-in model for the
 * selected base. Init defers its setup by one frame, fills the lookup tables from the view's
 * prefab lists, then runs updateBases and, once all configs are downloaded, OnOortObjectsUpdated.
 * Those two methods share _starMapResourcesMap, and each one removes only stale entries of its own
 * marker kinds. OnBaseSelected fills the zoomed types on _selectedResource. enableZoom later
 * creates the zoomed transform and attaches a starbase model, with zoomed transforms cached per
 * entity in _activeZoomedResources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AstroLords.Base;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.Base;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.Utilities;
using UnityEngine;
// ReSharper disable ConvertToAutoProperty

namespace AstroLords.UI.Oort
{
    public class StarMapController : BaseInternalController<OortController>
    {
        /// <summary>
        /// Set on every Init call, including repeated ones, and cleared in Dealloc.
        /// </summary>
        public static StarMapController Instance { get; private set; }

        /// <summary>
        /// Map markers keyed by a string from keyByBase or keyBySectorEntity. Base asteroids and
        /// nebula or trade station entries live side by side here. updateBases and
        /// OnOortObjectsUpdated each reconcile only their own types.
        /// </summary>
        private Dictionary<string, StarMapResource> _starMapResourcesMap;
        /// <summary>
        /// One zoomed transform per StarMapEntity, created lazily by CreateStarMapZoomedResource
        /// and removed by DestroyStarMapZoomedResource. Because the key is the entity, every
        /// resource with the same zoomed type gets the same cached transform.
        /// </summary>
        private Dictionary<StarMapEntity, Transform> _activeZoomedResources;
        /// <summary>
        /// Map-level marker prefabs, limited in Init to the four nebula entities and TRADE_STATION.
        /// updateBases skips a base whose marker type is missing here. OnOortObjectsUpdated indexes
        /// it directly, so every Oort object's starMapType must be one of these five.
        /// </summary>
        private Dictionary<StarMapEntity, Transform> _starMapPrefabsMap;
        /// <summary>
        /// Per nebula type cache filled by getNearestNebula; each entry is a stripped copy under
        /// nebulasContainer.
        /// </summary>
        private Dictionary<StarMapEntity, Transform> _nearestNebulasMap;
        /// <summary>
        /// Built in Init from BaseAsteroid.possibleTypes on the zoomed prefabs and used to turn a
        /// base's BaseType into the zoomed asteroid entity.
        /// </summary>
        private Dictionary<BaseType, StarMapEntity> _baseTypeToStarMapEntityMap;
        private Transform _nearestNebula;
        /// <summary>
        /// The marker of the currently selected base. While it is null, the setCurrentResourcesType
        /// overloads only reset the zoom camera's local Z.
        /// </summary>
        private StarMapResource _selectedResource;
        private float _updateMissionTime;
        /// <summary>
        /// Supplies models for CustomSectorEntity items whose isCustomModel is set. It is created
        /// under starMapContainer and released in Dealloc.
        /// </summary>
        private OortModelsLoaderController _modelsLoaderController;
        
        #region life cycle

        /// <summary>
        /// Инициализация ресурсов
        /// </summary>
        public override void Init()
        {
            // Assigned before the isInited check, so a repeated Init still points the singleton at
            // this component.
            Instance = this;

	        if (this.isInited)
	        {
		        return;
	        }

	        base.Init();
            // Everything below runs one frame later. Until then all maps are null, so the
            // null-guarded methods (updateBases, OnBaseSelected, OnOortObjectsUpdated, the
            // asteroid enumerator) do nothing.
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {

                // StarbaseTypes is static, so this rebuilds the list shared by every instance.
                StarMapController.InitStarbaseTypes();


                _modelsLoaderController = new OortModelsLoaderController(controller.view.starMapContainer);

                _nearestNebulasMap = new Dictionary<StarMapEntity, Transform>();

                _starMapResourcesMap = new Dictionary<string, StarMapResource>();
                _updateMissionTime = 1.0f;
                _activeZoomedResources = new Dictionary<StarMapEntity, Transform>();

                _baseTypeToStarMapEntityMap = new Dictionary<BaseType, StarMapEntity>();
                // The first zoomed prefab that lists a BaseType in possibleTypes owns it. For
                // example, if two prefabs both list the same type, the one earlier in
                // starMapZoomedResources wins and the later one only logs a warning. Prefabs
                // without BaseAsteroid add nothing.
                foreach (var _resource in controller.view.starMapZoomedResources)
                {
                    Transform _prefab = _resource.Prefab;
                    if (null != _prefab.GetComponent<BaseAsteroid>())
                    {
                        var _baseTypes = _prefab.GetComponent<BaseAsteroid>().possibleTypes;
                        foreach (var _bt in _baseTypes)
                        {
                            if (_baseTypeToStarMapEntityMap.ContainsKey(_bt))
                            {
                                Debug.LogWarning("BaseType " + _bt + " already exist for " +
                                                 _baseTypeToStarMapEntityMap[_bt]);
                            }
                            else
                            {
                                _baseTypeToStarMapEntityMap.Add(_bt, _resource.type);
                            }

                        }

                    }

                }

                if (OortGUIView.Instance != null)
                {
                    // The grid receives the lazy enumerator itself. Each enumeration re-reads the
                    // current markers, so the grid always sees the asteroids visible at that
                    // moment.
                    OortGUIView.Instance.gridView.GetComponent<OortCloudCellBehaviour>().oortCloudAsteroidsEnumerator =
                        oortCloudAsteroidsEnumerator;
                }

                OortView2.UpdateGridEnabled();

                _starMapPrefabsMap = new Dictionary<StarMapEntity, Transform>();
                foreach (var resource in controller.view.starMapResources)
                {
                    if ((resource.type == StarMapEntity.BLUE_NEBULA) ||
                        (resource.type == StarMapEntity.CYAN_NEBULA) ||
                        (resource.type == StarMapEntity.GREEN_NEBULA) ||
                        (resource.type == StarMapEntity.VIOLETE_NEBULA) ||
                        (resource.type == StarMapEntity.TRADE_STATION)
                        )
                    {
                        _starMapPrefabsMap.Add(resource.type, resource.Prefab);
                    }
                }

                // Bases are placed immediately. Oort objects need OortCloudConfig, so they wait
                // for the configs to finish downloading. If they are not ready here, the markers
                // appear on the next OortService.OnOortObjectsUpdated event, provided
                // registerNotifications has been called.
                updateBases();
                if (!ConfigController.Instance.IsDownloadedAllConfigs)
                {
                    return;
                }

                OnOortObjectsUpdated();
            });
        }
        #endregion life cycle

        #region private

        /// <summary>
        /// Instantiates the zoomed prefab for the entity inside a new container under
        /// starMapContainer and caches the container. It returns null when no zoomed resource of
        /// that type is configured. Callers go through GetZoomedResourceByType, which checks the
        /// cache first; a second call for a cached entity would throw on the duplicate Add.
        /// </summary>
        private Transform CreateStarMapZoomedResource(StarMapEntity entity)
        {
            foreach (StarMapPrefabResource resource in controller.view.starMapZoomedResources)
            {
                if (resource.type != entity)
                {
                    continue;
                }

                Transform prefab = resource.Prefab;

                GameObject parent = AppFactory.createEmptyGameObject("zoomedPrefabContainer",
                    controller.view.starMapContainer);
                GameObject createdResource = AppFactory.createGameObject(prefab, parent.transform).gameObject;
                createdResource.AddComponent<AwakeHeight>();
                parent.name = createdResource.name;
                // Layer, collider and scale are all applied to the container, not to the
                // instantiated model inside it.
                parent.setLayerRecursevly(0);
                createdResource.setScale(1f); 
                if (OortUtils.isNebula(resource.type))
                {
                    parent.setActive(false);
                }
                else
                {
                    // Non-nebula containers start at scale 0 and get a unit-radius sphere
                    // collider.
                    parent.setScale(0f);
                    parent.setActive(false);

                    var sphereCollider = parent.AddComponent<SphereCollider>();
                    sphereCollider.radius = 1f;
                }

                _activeZoomedResources.Add(entity, parent.transform);
                LogActiveResources();

                // This call decides the starting visibility. Nebula and trade station containers
                // end up active, and every other entity stays inactive. For example, a base
                // asteroid container is left inactive at scale 0 until a caller activates it.
                parent.SetActive(entity == StarMapEntity.BLUE_NEBULA ||
                                 entity == StarMapEntity.CYAN_NEBULA ||
                                 entity == StarMapEntity.GREEN_NEBULA ||
                                 entity == StarMapEntity.VIOLETE_NEBULA ||
                                 entity == StarMapEntity.TRADE_STATION);
                return parent.transform;
            }

            LogActiveResources();
            return null;
        }

        /// <summary>
        /// Does nothing when the entity is not cached. disableStarBase uses this to drop starbase
        /// models.
        /// </summary>
        private void DestroyStarMapZoomedResource(StarMapEntity type)
        {
            if (_activeZoomedResources.ContainsKey(type))
            {
                Debug.Log("DestroyStarMapZoomedResource " + type.ToString());
                GameObject.Destroy(_activeZoomedResources[type].gameObject);
                _activeZoomedResources.Remove(type);
                LogActiveResources();
            }
        }

        /// <summary>
        /// Collects one "entity =&gt; name" line per cached zoomed resource.
        /// </summary>
        private void LogActiveResources()
        {
            StringBuilder log = new StringBuilder("Logging active resources");
            foreach (var act in _activeZoomedResources)
            {
                log.Append(string.Format("\n {0} => {1}", act.Key.ToString(), act.Value.name));
            }
        }

        /// <summary>
        /// Returns the cached container, or creates one. The result is null when no zoomed resource
        /// exists for the type.
        /// </summary>
        private Transform GetZoomedResourceByType(StarMapEntity type)
        {
            if (_activeZoomedResources.ContainsKey(type))
            {
                return _activeZoomedResources[type];
            }
            else
            {
                return CreateStarMapZoomedResource(type);
            }
        }

        /// <summary>
        /// The first matching entry wins. Entities without a zoomed resource get scale 1.
        /// </summary>
        private float GetStarMapZoomedResourceScale(StarMapEntity entity)
        {
            foreach (StarMapPrefabResource resource in controller.view.starMapZoomedResources)
            {
                if (resource.type == entity)
                {
                    return resource.scale;
                }
            }

            return 1f;
        }

        private bool GetStarMapZoomedResourcePrefabExists(StarMapEntity entity)
        {
            foreach (StarMapPrefabResource resource in controller.view.starMapZoomedResources)
            {
                if (resource.type == entity)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public override void Dealloc()
        {
            // Must run after the deferred Init body, because the loader and every map are
            // dereferenced without null checks.
            Instance = null;
            base.Dealloc();

            _modelsLoaderController.Dealloc();
            _modelsLoaderController = null;

            _starMapResourcesMap.Clear();
            _starMapResourcesMap = null;

            _starMapPrefabsMap.Clear();
            _starMapPrefabsMap = null;

            _activeZoomedResources.Clear();
            _activeZoomedResources = null;

            _baseTypeToStarMapEntityMap.Clear();
            _baseTypeToStarMapEntityMap = null;

            _nearestNebulasMap.Clear();
            _nearestNebulasMap = null;

            _nearestNebula = null;
            _selectedResource = null;
        }

        /// <summary>
        /// OortService.OnOortObjectsUpdated is static, so the handler stays attached until
        /// unRegisterNotifications runs. That call must be paired with this one.
        /// </summary>
        public void registerNotifications()
        {
            SingleTimer.Instance.OnceASecond += handleSecond;
            OortService.OnOortObjectsUpdated += OnOortObjectsUpdated;
        }

        public void unRegisterNotifications()
        {
            SingleTimer.Instance.OnceASecond -= handleSecond;
            OortService.OnOortObjectsUpdated -= OnOortObjectsUpdated;
        }

        /// <summary>
        /// Выбранный ресурс на карте
        /// </summary>
        public StarMapResource selectedResource
        {
            get { return _selectedResource; }
        }

        /// <summary>
        /// перечисление видимых астероидов из неизвестного облака
        /// </summary>
        private IEnumerable<StarMapResource> oortCloudAsteroidsEnumerator
        {
            // The body runs lazily, on the first MoveNext. It yields only ALIEN_ASTEROID and
            // USER_ASTEROID markers whose prefab has a StarObserverBehaviour reporting isVissible.
            // The map must not be changed, for example by updateBases, while a caller is still
            // enumerating.
            get
            {
                if (null == _starMapResourcesMap) yield break;
                foreach (var starMapResourceKey in _starMapResourcesMap.Keys)
                {
                    if (_starMapResourcesMap.ContainsKey(starMapResourceKey))
                    {
                        var oortObject = _starMapResourcesMap[starMapResourceKey];
                        if (oortObject.type == StarMapEntity.ALIEN_ASTEROID ||
                            oortObject.type == StarMapEntity.USER_ASTEROID)
                        {
                            var observer = oortObject.prefab.GetComponent<StarObserverBehaviour>();
                            if ((null != observer) && observer.isVissible)
                            {
                                yield return _starMapResourcesMap[starMapResourceKey];
                            }
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Прифаб для типа сектора
        /// </summary>
        /// <param name="item">сектор</param>
        /// <returns></returns>
        public Transform zoomedPrefabByItem(SectorEntity item)
        {
            // The checks run in a fixed order: nebula, the sector named "SUN", a custom model,
            // then the generic zoomed resource. Each branch returns a new instance for the caller.
            Transform _result = null;

            if (item is NebulaInfo)
            {
                // The prefab is looked up by the nebula's starMapType, so that type must be in
                // _starMapPrefabsMap.
                _result = AppFactory.createGameObject(_starMapPrefabsMap[(item as NebulaInfo).starMapType]);
                StarMapUtility.setBillboards(_result);
                StarMapUtility.setMaxParticleSize(_result, 1f);


                return _result;
            }

            if (item.name == "SUN")
            {
                _result = (UnityEngine.Object.Instantiate(CommonResourceContainer.GetSunPrefab()) as GameObject).transform;

                return _result;
            }

            if ((item is CustomSectorEntity) && (item as CustomSectorEntity).isCustomModel)
            //кастомный предмет с моделью
            {
                _result = _modelsLoaderController.getModelBy(item as CustomSectorEntity);
                return AppFactory.createGameObject(_result);
            }

            // The cached container is copied, not handed out, so the caller owns the result. If no
            // resource exists for the entity, the null from GetZoomedResourceByType is passed on
            // to createGameObject.
            _result = GetZoomedResourceByType(item.type.starMapEntityByEntity());
            return AppFactory.createGameObject(_result);
        }

        /// <summary>
        /// Выбор 
        /// </summary>
        /// <param name="baseInfo"></param>
        public void OnBaseSelected(DiplomacyBaseInfo baseInfo)
        {
            // A null baseInfo clears the selection. If the key is unknown, updateBases runs once
            // and the lookup is retried. If it still fails, the previous selection is kept.
            if (null == _starMapResourcesMap)
            {
                return;
            }

            if (baseInfo == null)
            {
                _selectedResource = null;
                return;
            }

            var key = baseInfo.keyByBase();
            if (!_starMapResourcesMap.ContainsKey(key))
            {
                updateBases();
            }

            //если мы не нашли такого пользователя, то просто выйти, т.к. ошибка может быть и не у нас
            if (!_starMapResourcesMap.ContainsKey(key)) return;

            // This is a reference comparison. Reselecting the same marker only gives a pending
            // start-sector zoom its chance and skips repositioning.
            if (_selectedResource == _starMapResourcesMap[key])
            {
                tryToSelectStartSector(baseInfo);
                return; //чтобы не вызывать этот метод для уже выбранной базы
            }

            _selectedResource = _starMapResourcesMap[key];

            // While a start-sector zoom is pending, the zoomed types come from the start sector
            // and the base-derived types below are skipped.
            if (tryToSelectStartSector(baseInfo))
            {
                positionCurrentZoomedResource(baseInfo.ShownLocationInfo);
                return;
            }

            // Example: a USER_ASTEROID marker zooms into the entity that
            // _baseTypeToStarMapEntityMap gives for baseInfo.Type. An ALIEN_ASTEROID marker zooms
            // into its own type.
            _selectedResource.zoomedType = _selectedResource.type == StarMapEntity.USER_ASTEROID
                ? baseInfo.Type.starMapEntityByBaseType(_baseTypeToStarMapEntityMap)
                : _selectedResource.type;
                //могут быть базы вражеские и наши (астероиды и звездные базы)
            _selectedResource.zoomedStarbaseType = baseInfo.starBase.starMapEntityByStarbase(baseInfo.Type == BaseType.ALIEN);
            // These indices are later passed to StarMapUtility.handleStarBaseWeapons when the
            // starbase model is attached.
            _selectedResource.zoomedStarbaseDamagedCannons = baseInfo.starBase.getStarbaseDamagedCannons();
            
            positionCurrentZoomedResource(baseInfo.ShownLocationInfo);
        }

        /// <summary>
        /// Reuses the cached transform for the type if one exists, updating its weapons. Otherwise
        /// it creates a starbase instance with the weapon count for the type, puts it on the NGUI
        /// 3D layer and deactivates it. The caller activates and parents the result; null means
        /// creation failed.
        /// </summary>
        private Transform getStarbaseZoomedResource(StarMapEntity type, HashSet<int> zoomedStarbaseDamagedCannons, bool isAlien)
        {
            if (_activeZoomedResources.ContainsKey(type))
            {
                return StarMapUtility.handleStarBaseWeapons(_activeZoomedResources[type], type, zoomedStarbaseDamagedCannons);
            }

            var baseType = BaseType.NONE;
            if (isAlien)
            {
                baseType = BaseType.ALIEN;
            }
            GameObject _starbase = CommonResourceContainer.CreateStarbaseInstance(StarMapUtility.GetWeaponsCountByStarbase(type), false, baseType, EntityType.Starbase) as GameObject;
            if (null == _starbase)
            {
                return null;
            }

            _starbase.setLayerRecursevly(NGUIUtils.NGUI_3D_LAYER);
            _starbase.setActive(false);

            return StarMapUtility.handleStarBaseWeapons(_starbase.transform, type, zoomedStarbaseDamagedCannons);
        }

        /// <summary>
        /// Acts once per request: it clears controller.model.startSelectedBaseInfo.isNeedToZoom, so
        /// only the first selection after the flag is set takes this path. It needs
        /// _selectedResource to be non-null, which OnBaseSelected guarantees.
        /// </summary>
        private bool tryToSelectStartSector(DiplomacyBaseInfo baseInfo)
        {
            if (!controller.model.startSelectedBaseInfo.isNeedToZoom)
            {
                return false;
            }

            _selectedResource.zoomedType = controller.model.startSelectedBaseInfo.sectorType.starMapEntityByEntity();
            // Overrides the start sector's entity only when the base owner is a USER and the
            // sector type is in the BASE category. In that case the entity is derived from the
            // base type instead.
            _selectedResource.zoomedType = ((baseInfo.relationship.playerType == PlayerType.USER) &&
                                            (controller.model.startSelectedBaseInfo.sectorType.isTypeInCategory(
                                                OortEntityCategory.BASE)))
                ? StarMapUtility.starMapEntityByBaseType(baseInfo.Type, _baseTypeToStarMapEntityMap)
                : _selectedResource.zoomedType;
                //могут быть базы вражеские и наши (астероиды и звездные базы)

            _selectedResource.zoomedStarbaseType = StarMapEntity.UNKNOWN;
            // Starbase type and damaged-cannon set are reset, so no starbase data from an earlier
            // selection carries over.
            _selectedResource.zoomedStarbaseDamagedCannons = new HashSet<int>();

            // This overload only hides the selected marker's map prefab.
            setCurrentResourcesType(_selectedResource.zoomedType);
            controller.model.startSelectedBaseInfo.isNeedToZoom = false;
            return true;
        }

        /// <summary>
        /// Обновление баз на карте с текущим облаком
        /// </summary>
        public void updateBases()
        {

            // Reconciles asteroid markers with the controller's relationships. It first collects
            // the keys of all ALIEN_ASTEROID and USER_ASTEROID markers. Each base found removes
            // its key, and the keys left at the end are destroyed. Nebula and trade station
            // entries are not touched here.
            if (null == _starMapResourcesMap)
            {
                return;
            }

            StarMapResource _resource = null;
            string _key;
            var _asteroidKeysMap = new HashSet<string>();
            foreach (var _key2 in _starMapResourcesMap.Keys)
            {
                if ((_starMapResourcesMap[_key2].type != StarMapEntity.ALIEN_ASTEROID) &&
                    (_starMapResourcesMap[_key2].type != StarMapEntity.USER_ASTEROID))
                {
                    continue;
                }

                _asteroidKeysMap.Add(_key2);
            }


            var relationships = controller.GetUserRelationshipsByFilter(FilterOortBasesFlags.All);
            foreach (var _relationship in relationships)
            {
                foreach (var _base in _relationship.diplomacyBases)
                {
                    // Own bases are always included; other bases only when starBase is null or
                    // enabled. Example: a foreign base with a disabled starBase is skipped, so its
                    // key stays in _asteroidKeysMap and its marker is destroyed below.
                    if ((_relationship.relationship != DiplomacyRelationship.OWN) &&
                        !(_base.starBase == null || _base.starBase.enabled))
                    {
                        continue;
                    }

                    _key = _base.keyByBase(_relationship.userName);
                    if (_asteroidKeysMap.Contains(_key))
                    {
                        _asteroidKeysMap.Remove(_key);
                    }

                    // For an existing marker, only radius, position and observer data are
                    // refreshed. Its zoomed types keep their previous values.
                    if (_starMapResourcesMap.ContainsKey(_key))
                    {
                        _resource = _starMapResourcesMap[_key];
                        _resource.radius = OortService.instance.oortRadiusByBase(_base);
                        _resource.locationInfo = _base.ShownLocationInfo;
                        _resource.location = GeometryUtils.getSphereLocation(_resource.locationInfo, _resource.radius);

                        updateObserverData(_resource, _base);
                    }
                    else
                    {
                        _resource = new StarMapResource();
                        _resource.type = _base.relationship.relationship.starMapEntityByRelationship();

                        // A base whose marker type has no map prefab is never added. Nothing is
                        // created for it, so there is nothing to remove later.
                        if (!_starMapPrefabsMap.ContainsKey(_resource.type))
                        {
                            continue;
                        }

                        _resource.zoomedType = _base.Type.starMapEntityByBaseType(_baseTypeToStarMapEntityMap);
                        //могут быть базы вражеские и наши (астероиды и звездные базы)
                        _resource.zoomedStarbaseType = _base.starBase.starMapEntityByStarbase(_base.Type == BaseType.ALIEN);
                        _resource.zoomedStarbaseDamagedCannons = _base.starBase.getStarbaseDamagedCannons();

                        _resource.prefab = AppFactory.createGameObject(_starMapPrefabsMap[_resource.type],
                            controller.view.starMapContainer);
                        updateObserverData(_resource, _base);
                        _resource.prefab.localEulerAngles = Vector3.zero;
                        _resource.prefab.setScale(0.1f);
                        _resource.radius = OortService.instance.oortRadiusByBase(_base);
                        _resource.locationInfo = _base.ShownLocationInfo;
                        // The position is the point on a sphere of the base's Oort radius at the
                        // shown longitude and latitude.
                        _resource.location = GeometryUtils.getSphereLocation(_base.ShownLocationInfo.longitude,
                            _base.ShownLocationInfo.latitude, _resource.radius);

                        _starMapResourcesMap.Add(_key, _resource);
                    }
                }
            }

            //удаление ненужных астероидов, сигналов, сигналов чужих
            foreach (var _key3 in _asteroidKeysMap)
            {
                // A stale marker that is currently selected is first deselected through
                // OnBaseSelected(null), so _selectedResource never points at a destroyed prefab.
                if (_selectedResource == _starMapResourcesMap[_key3])
                {
                    OnBaseSelected(null);
                }

                Destroy(_starMapResourcesMap[_key3].prefab.gameObject);
                _starMapResourcesMap.Remove(_key3);
            }
        }

        /// <summary>
        /// Проверка, нужно ли показывать на карте базу (была создана на данной сессии)
        /// </summary>
        /// <param name="_baseInfo"></param>
        /// <returns></returns>
        public bool CanShowBase(DiplomacyBaseInfo _baseInfo)
        {
            // Requires the deferred Init to have run, because unlike OnBaseSelected it does not
            // null-check the map. An unknown key triggers one updateBases pass before the answer
            // is given.
            string _key = _baseInfo.keyByBase();
            if (!_starMapResourcesMap.ContainsKey(_key))
            {
                updateBases();
                return _starMapResourcesMap.ContainsKey(_key);
            }

            return true;
        }

        public void setCurrentResourcesType(RadarSectorInfo sector)
        {
            if (null == _selectedResource)
            {
                controller.view.zoomedPrefabsCamera.setLocalZPosition(0f);
                return;
            }

            // Hides the selected marker's prefab. Clearing zoomedPrefab drops only the reference,
            // not the transform, and enableZoom returns early while that reference is set. The
            // next enableZoom call can therefore fetch a transform for the new types.
            _selectedResource.prefab.setActive(false); //deactivate currently visible

            _selectedResource.zoomedPrefab = null;
            _selectedResource.customSector = sector.selectedItem is CustomSectorEntity
                ? sector.selectedItem as CustomSectorEntity
                : null;

            // All three zoomed fields are recomputed from the radar sector's selected item, using
            // the same BaseType map as updateBases.
            _selectedResource.zoomedType = StarMapUtility.starMapEntityBySectorEntity(sector.selectedItem,
                _baseTypeToStarMapEntityMap);
            _selectedResource.zoomedStarbaseType =
                StarMapUtility.starMapEntityByStarbaseSectorEntity(sector.selectedItem);
            _selectedResource.zoomedStarbaseDamagedCannons =
                StarMapUtility.getStarbaseDamagedCannonsBySectorEntity(sector.selectedItem);
        }

        public void setCurrentResourcesType(StarMapEntity type)
        {
            if (null == _selectedResource)
            {
                controller.view.zoomedPrefabsCamera.setLocalZPosition(0f);
                return;
            }

            _selectedResource.prefab.setActive(false); //deactivate currently visible
        }


        /// <summary>
        /// The location is stored on the model and on the resource even while no zoomed prefab
        /// exists. enableZoom later reads zoomedLocationInfo to place the prefab it creates.
        /// </summary>
        public void positionCurrentZoomedResource(BaseLocationInfo location)
        {
            if (null == _selectedResource)
            {
                return;
            }

            controller.model.zoomedLocationInfo = location;
            _selectedResource.zoomedLocationInfo = location;

            if (null == _selectedResource.zoomedPrefab)
            {
                return;
            }

            // Uses the marker's radius, so the zoomed prefab sits on the same sphere as the map
            // marker.
            _selectedResource.zoomedPrefab.transform.localPosition =
                GeometryUtils.getSphereLocation(location.longitude, location.latitude, _selectedResource.radius);
        }

        #region private

        /// <summary>
        /// Markers without a StarObserverBehaviour are skipped. Otherwise the observer receives the
        /// Oort model and the base info, which is what later drives its isVissible flag.
        /// </summary>
        private void updateObserverData(StarMapResource resource, DiplomacyBaseInfo baseInfo)
        {
			StarObserverBehaviour _observer = resource.prefab.GetComponent<StarObserverBehaviour>();
            if (null == _observer)
            {
                return;
            }

			_observer.model = controller.model;
			_observer.DataChanged(_observer.Key, baseInfo);
        }

        #endregion


        #region private - star bases

        /*
         * Возвращает true, если EntityType типа "Звездная база" 
         */
        private Boolean IsStarbase(StarMapEntity entity)
        {
            // A plain membership test on the static list built by InitStarbaseTypes.
            return StarbaseTypes.Contains(entity);
        }
        
        public static List<StarMapEntity> StarbaseTypes;
        
      private static void InitStarbaseTypes()
      {
            StarbaseTypes = new List<StarMapEntity>();
        // Indices 1 through 6, each with both values of the flag, give 12 entries. There are fewer
        // distinct ones if the utility maps two pairs to the same entity.
        for (int i = 1; i <= 6; i++)
        {
          StarbaseTypes.Add(StarMapUtility.StarMapEntityByStarbase(i, false));
          StarbaseTypes.Add(StarMapUtility.StarMapEntityByStarbase(i, true));
        }
      }


        /// <summary>
        /// Does nothing if the resource already has a zoomed prefab. A custom-model sector uses the
        /// loader; everything else uses the cached container for zoomedType. The prefab is placed
        /// at zoomedLocationInfo when one is set, otherwise at the map marker's local position.
        /// </summary>
        private void enableZoom(StarMapResource resource, bool dontTouchDragOrbit)
        {
            if (null != resource.zoomedPrefab)
            {
                return;
            }

            resource.zoomedPrefab = resource.customSector == null || !resource.customSector.isCustomModel
                ? GetZoomedResourceByType(resource.zoomedType)
                : _modelsLoaderController.getModelBy(resource.customSector);

            if (resource.zoomedPrefab == null)
            {
                return;
            }

            var zoomedPrefabPos = resource.zoomedLocationInfo != null
                ? GeometryUtils.getSphereLocation(resource.zoomedLocationInfo.longitude, 
                    resource.zoomedLocationInfo.latitude, 
                    resource.radius)
                : resource.prefab.localPosition;

            resource.zoomedPrefab.localPosition = zoomedPrefabPos;
            resource.zoomedPrefab.setActive(true);

         
            // When the zoomed starbase type is not a starbase entity, every cached starbase
            // container is destroyed. For example, selecting a plain asteroid after a starbase
            // removes the old starbase model.
            if (!IsStarbase(resource.zoomedStarbaseType))
            {
                foreach (StarMapEntity item in StarbaseTypes)
                {
                    disableStarBase(item);
                }
            }
            else
            {
                Transform starbase = getStarbaseZoomedResource(resource.zoomedStarbaseType,
                    resource.zoomedStarbaseDamagedCannons, resource.zoomedType == StarMapEntity.ALIEN_ASTEROID);
                if (null == starbase)
                {
                    return;
                }

                starbase.setActive(true);
                // Parenting makes the starbase follow the zoomed prefab, at a tiny scale and a
                // small x offset from its centre.
                starbase.parent = resource.zoomedPrefab;
                starbase.setScale(0.00005f);
                starbase.localPosition = new Vector3(0.1f, 0, 0);
            }

            
        }

        private void disableStarBase(StarMapEntity type)
        {
            DestroyStarMapZoomedResource(type);
        }

        #endregion


        #region main handlers

        /// <summary>
        /// Reconciles TRADE_STATION and nebula markers with OortService.instance.oortObjects, in
        /// the same way updateBases handles asteroids. Keys of existing entries of those kinds are
        /// collected, matched objects remove theirs, and the leftovers are destroyed at the end.
        /// </summary>
        private void OnOortObjectsUpdated()
        {
            if (null == _starMapResourcesMap)
            {
                return;
            }

            //core
            StarMapResource _resource;
            string _key;
            var _othersKeysMap = new HashSet<string>();
            foreach (var _key2 in _starMapResourcesMap.Keys)
            {
                if ((_starMapResourcesMap[_key2].type != StarMapEntity.TRADE_STATION) &&
                    !_starMapResourcesMap[_key2].type.isNebula())
                {
                    continue;
                }

                _othersKeysMap.Add(_key2);
            }


            var oortCloudConfig = ConfigController.Instance.getConfig<OortCloudConfig>();
            foreach (var _other in OortService.instance.oortObjects.Values)
            {
                _key = _other.keyBySectorEntity();
                if (_othersKeysMap.Contains(_key))
                {
                    _othersKeysMap.Remove(_key);
                }

                if (!_starMapResourcesMap.ContainsKey(_key))
                {
                    _resource = new StarMapResource();
                    _resource.type = _other.starMapType;
                    _resource.zoomedType = _resource.type;

                    // New markers need a map prefab for their starMapType. The direct index throws
                    // if the type is not one of the five loaded in Init.
                    _resource.prefab = AppFactory.createGameObject(_starMapPrefabsMap[_resource.type],
                        controller.view.starMapContainer);
                    _resource.prefab.localEulerAngles = Vector3.zero;
                    _resource.radius = OortUtils.getNotNubesRadius;

                    _resource.prefab.setActive(true);

                    _starMapResourcesMap.Add(_key, _resource);

                    _resource.prefab.localScale = Vector3.one;

                    if (_other is NebulaInfo)
                    {
                        StarMapUtility.handleNebula(_resource, _other as NebulaInfo, oortCloudConfig);
                    }
                    else
                    {
                        var _baseInfo = StarMapUtility.handleTradeStation(_resource, _other as TradeStationInfo,
                            oortCloudConfig);
                        // Trade stations replace the default radius with 15. This happens after
                        // handleTradeStation has run.
                        _resource.radius = 15f;
                    }
                }

                // Read again, so that existing entries also get their position refreshed. Example:
                // a trade station at a given longitude and latitude is placed by getSphereLocation
                // at radius 15.
                _resource = _starMapResourcesMap[_key];

                _resource.locationInfo = _other.location;
                _resource.location = GeometryUtils.getSphereLocation(_other.location.longitude, _other.location.latitude,
                    _resource.radius);
            }

            //удаление ненужных объетов
            foreach (var _key3 in _othersKeysMap)
            {
                Destroy(_starMapResourcesMap[_key3].prefab.gameObject);
                _starMapResourcesMap.Remove(_key3);
            }
        }

        /// <summary>
        /// Runs once a second while registered and does nothing without a current player.
        /// _currentNebula stays null here, so any stored _nearestNebula is deactivated and the
        /// field is then cleared.
        /// </summary>
        private void handleSecond()
        {
            if (PlayerModel.CurrPlayer == null)
            {
                return;
            }

            Transform _currentNebula = null;

            foreach (SectorEntity _sector in OortService.instance.oortObjects.Values)
            {
                if (!(_sector is NebulaInfo))
                {
                    continue;
                }
            }

            if ((_nearestNebula != _currentNebula) && (null != _nearestNebula))
            {
                _nearestNebula.setActive(false);
            }

            _nearestNebula = _currentNebula;
        }

        /// <summary>
        /// Returns one cached copy per nebula type, created under nebulasContainer. The copy loses
        /// its root particle system and its "AdditiveNebula_1" child and starts inactive. The
        /// nebula's starMapType must be in _starMapPrefabsMap.
        /// </summary>
        private Transform getNearestNebula(NebulaInfo nebula)
        {
            if (_nearestNebulasMap.ContainsKey(nebula.starMapType))
            {
                return _nearestNebulasMap[nebula.starMapType];
            }

            var _nebula = AppFactory.createGameObject(_starMapPrefabsMap[nebula.starMapType],
                controller.view.nebulasContainer);
            _nebula.localEulerAngles = Vector3.zero;
            _nebula.localPosition = Vector3.zero;

            _nebula.gameObject.setLayerRecursevly(12); //less then nebula layer

            if (null != _nebula.particleSystem)
            {
                Destroy(_nebula.particleSystem);
            }

            Transform _additive = _nebula.childByName("AdditiveNebula_1");
            if (null != _additive)
            {
                Destroy(_additive.gameObject);
            }

            _nearestNebulasMap.Add(nebula.starMapType, _nebula);
            _nebula.setActive(false);
            return _nebula;
        }

        #endregion


        #region OLD CODE:::old zoomd resources

        /// <summary>
        /// Returns the first configured prefab asset for the entity, not an instance, or null when
        /// none exists.
        /// </summary>
        private Transform GetZoomedResourcePrefab(StarMapEntity entity)
        {
            foreach (StarMapPrefabResource resource in controller.view.starMapZoomedResources)
            {
                if (resource.type != entity)
                {
                    continue;
                }

                return resource.Prefab;
            }

            return null;
        }
        #endregion
    }
}
