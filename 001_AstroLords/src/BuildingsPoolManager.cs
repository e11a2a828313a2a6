/*
 * Keeps one persistent instance across scene loads and preloads the building models of the
 * player's main base into Pool while the login scene is up. At login, SaveMainBaseBuildingsLocally
 * writes the base type and a type and upgrade index for each building as base64 into PlayerPrefs.
 * When the login scene is ready, OnLoginSceneInited reads that list back, and Update then creates
 * one building view every BuildingsPreloadingInterval seconds and pushes it into Pool. The object
 * destroys itself when changing to a scene other than base or login, and preloading stops once the
 * current scene is neither login nor loading.
 */
using AstroLords.Base;

using UnityEngine;
using System.Collections.Generic;
using System.IO;
using AstroLords.Base.Buildings;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Assets.Scripts.Datatypes;

using Debug = UnityEngine.Debug;

public class BuildingsPoolManager : MonoBehaviour {
    /// <summary>
    /// One saved building: its type and its upgrade index for the saved base type.
    /// </summary>
    private class BuildingModelDesc {
        public readonly EntityType BuildingType;
        public readonly int UpgradeInd;

        public BuildingModelDesc(EntityType buildingType, int upgradeInd) {
            BuildingType = buildingType;
            UpgradeInd = upgradeInd;
        }
    }

    private const string PrefKey = "CachedMainBase";
    private const float BuildingsPreloadingInterval = 0.5f; // seconds
    private static BuildingsPoolManager _sInstance;
    private BaseType _savedBaseType;
    private List<BuildingModelDesc> _savedBuildings;
    [SerializeField] private bool _disabled;
    private bool _isPreLoadingBuildings;
    /// <summary>
    /// Countdown to the next instantiation, decreased by frame time in UpdateBuildingsPreloading.
    /// </summary>
    private float _preloadingNextBuildingRemainingTime;

    public static BuildingsPoolManager Instance {
        get { return _sInstance; }
        private set { _sInstance = value; }
    }

    #region Unity Functions

    private void Awake() {
        // A second instance destroys its own object, so only the first one keeps the scene
        // subscriptions.
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        BaseClient.DontDestroyOnLoad(gameObject, true);
        Scene.OnSceneChangingStarted += OnSceneChangingStarted;
        Scene.OnSceneLoad += OnSceneChanged;
    }
    
    /// <summary>
    /// The pool is only kept while heading to the base or login scene; any other target destroys
    /// it, and OnDestroy then unsubscribes.
    /// </summary>
    private void OnSceneChangingStarted() {
        if (Scene.TargetScene != "base" && Scene.TargetScene != "login") {
            Destroy(gameObject);
        }
    }

    public static void Clear() {
        if (Instance != null) {
            Destroy(Instance.gameObject);
        }
    }

    private void OnDestroy() {
        Scene.OnSceneChangingStarted -= OnSceneChangingStarted;
        Scene.OnSceneLoad -= OnSceneChanged;
        // Only the registered instance clears Instance, so a rejected duplicate leaves the live
        // one in place.
        if (Instance == this) {
            Instance = null;
        }
    }

    public void OnLogin() {
        SaveMainBaseBuildingsLocally();
    }

    private void SaveMainBaseBuildingsLocally() {
        // Layout is the base type as an int, the building count, then a type int and an upgrade
        // index int for each building; LoadMainBaseBuildingsLocally reads it back in the same
        // order. Base index 0 is the main base.
        MemoryStream buildingsDesc = new MemoryStream(1000);
        BinaryWriter writer = new BinaryWriter(buildingsDesc);
        IReadonlyBaseModel mainBase = PlayerModel.CurrPlayer.GetBaseModel(PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
        
        _savedBaseType = mainBase.Type;
        writer.Write((int)_savedBaseType);
        writer.Write(mainBase.BuildingsCount);

        foreach (var building in mainBase.Buildings) {
            writer.Write((int)building.BuildingType);
            int upgradeInd = BaseLogic.BuildingConfig.GetUpgradeInd(building.BuildingType, building.Level, _savedBaseType);
            writer.Write(upgradeInd);
        }
        writer.Close();
        
        byte[] bytes = buildingsDesc.ToArray();
        string buildingsStr = System.Convert.ToBase64String(bytes);
        PlayerPrefs.SetString(PrefKey, buildingsStr);
    }

    private void LoadMainBaseBuildingsLocally() {
        // Resets the list and base type first, so a missing or empty preference leaves an empty
        // list and preloading ends on its first step.
        _savedBuildings = new List<BuildingModelDesc>();
        _savedBaseType = BaseType.NONE;
        
        string buildingsStr = PlayerPrefs.GetString(PrefKey, string.Empty);
        if (string.IsNullOrEmpty(buildingsStr)) {
            return;
        }

        byte[] bytes = System.Convert.FromBase64String(buildingsStr);
        if (bytes == null || bytes.Length == 0) {
            return;
        }
        MemoryStream buildingsStream = new MemoryStream(bytes);
        BinaryReader reader = new BinaryReader(buildingsStream);

        _savedBaseType = (BaseType)reader.ReadInt32();
        
        int numBuildings = reader.ReadInt32();
        for (int i = 0; i < numBuildings; ++i) {
            EntityType buildingType = (EntityType)reader.ReadInt32();
            int upgradeInd = reader.ReadInt32();
            _savedBuildings.Add(new BuildingModelDesc(buildingType, upgradeInd));
        }
        reader.Close();
    }
    #endregion

    public static void OnLoginSceneInited() {
        if (Instance != null) {
            Instance.StartBuildingsPreloading();
        }
    }

    void Update() {
        if (_disabled) return;
        UpdateBuildingsPreloading();
    }

    private void StartBuildingsPreloading() {
        LoadMainBaseBuildingsLocally();
        // A negative remaining time makes the first Update create a building right away, without
        // waiting a full interval.
        _preloadingNextBuildingRemainingTime = -1;
        _isPreLoadingBuildings = true;
    }

    private void UpdateBuildingsPreloading() {
        if (!_isPreLoadingBuildings) {
            return;
        }

        _preloadingNextBuildingRemainingTime -= Time.deltaTime;
        if (_preloadingNextBuildingRemainingTime > 0) {
            return;
        }

        // The interval restarts before the empty check, so "Buildings ready" is logged one
        // interval after the last building is created.
        _preloadingNextBuildingRemainingTime = BuildingsPreloadingInterval;

        if (_savedBuildings.Count == 0) {
            _isPreLoadingBuildings = false;
            Debug.Log("Buildings ready");
            return;
        }

        ProblemLoggerController.PerformanceLogAddTimestamp("BuildingsPoolManager.UpdateBuildingsPreloading start adding building");
        // Buildings are taken from the front, in the order they were saved.
        BuildingModelDesc curDesc = _savedBuildings[0];
        _savedBuildings.RemoveAt(0);

        BuildingView view;
        if (!StarbaseModel.IsStarbase(curDesc.BuildingType)) {
            view = BaseResourceContainer.CreateBuildingModelInstance(
            curDesc.BuildingType, curDesc.UpgradeInd,
            0, false, _savedBaseType);
        } else {
            
            // Starbases are created through a separate factory that takes the upgrade index plus
            // one; when it returns no object, nothing is pooled.
            GameObject starbase = CommonResourceContainer.CreateStarbaseInstance
                (
                    curDesc.UpgradeInd + 
                    1, 
                    true, _savedBaseType, curDesc.BuildingType);
            
            if (starbase != null) {
                view = starbase.GetComponent<BuildingView>();
            }
            else {
                view = null;
            }
        }
        
        if (view != null) {
            Pool.Instance.Push(view);
        }

        ProblemLoggerController.PerformanceLogAddTimestamp("BuildingsPoolManager.UpdateBuildingsPreloading end adding building");
    }

    private void OnSceneChanged(string sceneName) {
        // Entering any scene other than login or loading drops the remaining queue and stops
        // preloading, so building creation does not go on during gameplay.
        if (Scene.CurrentSceneName != "login" && 
            Scene.CurrentSceneName != "loading") {
            if (_savedBuildings != null) _savedBuildings.Clear();
            _isPreLoadingBuildings = false;
        }
    }
}
