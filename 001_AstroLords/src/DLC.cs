/*
 * Acts as a persistent singleton front end over two static loaders, one for scene bundles and one
 * for asset bundles. Init picks a remote server set from the master config and creates both
 * loaders, which report back through checksum callbacks. After that, the static methods pass
 * preload, load, cache, progress and unload requests to the matching loader, and they return null,
 * false or 0 while that loader does not exist. ChangeDLCServer moves both loaders to the next
 * server set, and fixed size tables and name constants describe each bundle.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// DLC - downloable content.
/// This class handles loading of all additional content from server.
/// This content can be a whole asset bundle or just an assset inside one.
/// 
/// To use this class you need to cache it's instance at the start of your function (if not there):
/// DLC _dlc = DLC.Instance;
/// 
/// Then just call _dlc as you need, exmaple:
/// _dlc.Preload("DLC", false);
/// 
/// NOTE: all functionality is avalible via static function of DLC class if Instance is already cached.
/// </summary>
public class DLC : MonoBehaviour
{
	/// <summary>
	/// A closed set of bundles that GetAssetBundlesPath can turn into bundle names; None has no
	/// name and takes the error path there.
	/// </summary>
	public enum AssetBundlesEnum
	{
		AssetBundleAsteroidsSmall,
		AssetBundleAsteroidsOther,
		AssetBundleStarbaseWeaponsSmall,
		AssetBundleOortAssets,
		AssetBundleStarbasesBase,

		None
	}

    /// <summary>
    /// Bundle names used as keys by the loaders and by GetAssetBundleSize; each Starter name is the
    /// smaller variant paired with its full bundle in StarterAssetBundles.
    /// </summary>
    public const string AssetBundleBuildingsStarter = "BuildingsStarter";
	public const string AssetBundleBuildings = "Buildings";

	public const string AssetBundleAsteroidsBaseStarter = "AsteroidsBaseStarter";
	public const string AssetBundleAsteroidsBase = "AsteroidsBase";

	public const string AssetBundleStarbasesBaseStarter = "StarbasesBaseStarter";
	public const string AssetBundleStarbasesBase = "StarbasesBase";

	public const string AssetBundleStarbaseWeaponsSmallStarter = "StarbaseWeaponsSmallStarter";
	public const string AssetBundleStarbaseWeaponsSmall = "StarbaseWeaponsSmall";

	public const string AssetBundleAsteroidsOther = "AsteroidsOther";
	public const string AssetBundleAsteroidsSmall = "AsteroidsSmall";

	public const string AssetBundleStarbasesHangar = "StarbasesHangar";
	public const string AssetBundleStarbasesBattle = "StarbasesBattle";

	public const string AssetBundleStarbaseWeaponsLarge = "StarbasesWeaponsLarge";
	public const string AssetBundleStarbaseWeaponsCommon = "StarbaseWeaponsCommon";

	public const string AssetBundleShipsHangar = "ShipsHangar";
	public const string AssetBundleShipsBattle = "ShipsBattle";

	public const string AssetBundleMusicBase = "MusicBase";
	public const string AssetBundleMusicHangar = "MusicHangar";
	public const string AssetBundleMusicBattle = "MusicBattle";
	public const string AssetBundleMusicArena = "MusicArena";
	public const string AssetBundleOortAssets = "OORTassets";
	public const string AssetBundleMusicOortCloud = "MusicOortCloud";


	public const string AssetBundleSound = "Sound";
	public const string AssetBundleBattle = "Battle";

	public const string ResourcesFolderStarter = "Starter";
	public const string ResourcesFolderFull = "Full";

	/// <summary>
	/// Gates the extra logging in Init and the D key state dump in Update; it starts false and
	/// DetailedLog exposes it read-only.
	/// </summary>
	private bool _detailedLog = false;

	#region Asset bundles size
	/// <summary>
	/// A fixed size figure for the atlas textures, kept beside the per-bundle sizes below.
	/// </summary>
	public const float AtlasTexturesTotalSize = 28.2f;

	/// <summary>
	/// Looks up a hard-coded download size by exact, case-sensitive name match, checked top to
	/// bottom. Any name not listed, including a scene name, returns 0 and so adds nothing to a
	/// summed total. For example, Buildings gives 11.6 and its starter variant BuildingsStarter
	/// gives 10.4.
	/// </summary>
	public static float GetAssetBundleSize(string assetBundleName)
	{
		if (AssetBundleBuildingsStarter == assetBundleName) return 10.4f;
		if (AssetBundleBuildings == assetBundleName) return 11.6f;
		if (AssetBundleOortAssets == assetBundleName) return 11.6f;

		if (AssetBundleAsteroidsBaseStarter == assetBundleName) return 15.5f;
		if (AssetBundleAsteroidsBase == assetBundleName) return 15.3f;

		if (AssetBundleStarbasesBaseStarter == assetBundleName) return 0.435f;
		if (AssetBundleStarbasesBase == assetBundleName) return 0.003f;

		if (AssetBundleStarbaseWeaponsSmallStarter == assetBundleName) return 0.188f;
		if (AssetBundleStarbaseWeaponsSmall == assetBundleName) return 0.323f;

		if (AssetBundleAsteroidsOther == assetBundleName) return 1.8f;
		if (AssetBundleAsteroidsSmall == assetBundleName) return 24.5f;

		if (AssetBundleStarbasesHangar == assetBundleName) return 7.3f;
		if (AssetBundleStarbasesBattle == assetBundleName) return 0.489f;
		if (AssetBundleStarbaseWeaponsLarge == assetBundleName) return 1.3f;
		if (AssetBundleStarbaseWeaponsCommon == assetBundleName) return 0.198f;

		if (AssetBundleShipsHangar == assetBundleName) return 12.3f;
		if (AssetBundleShipsBattle == assetBundleName) return 4.1f;
		if (AssetBundleMusicBase == assetBundleName) return 6f;
		if (AssetBundleMusicHangar == assetBundleName) return 2.4f;
		if (AssetBundleMusicArena == assetBundleName) return 2f;
		if (AssetBundleMusicBattle == assetBundleName) return 2f;
		if (AssetBundleMusicOortCloud == assetBundleName) return 6.4f;

		if (AssetBundleSound == assetBundleName) return 1.5f;
		if (AssetBundleBattle == assetBundleName) return 3f;

		return 0;
	}

	/// <summary>
	/// Works the same way for scene bundles, keyed by scene name, except that an unknown scene logs
	/// an error and returns 1.0 instead of 0. It therefore still counts as a nonzero amount in any
	/// total or ratio built from it.
	/// </summary>
	public static float GetSceneBundleSize(string sceneToLoad)
	{
		if (sceneToLoad == "base") return 4.1f;
		if (sceneToLoad == "fight") return 17.4f;
		if (sceneToLoad == "hangar") return 27.9f;
		if (sceneToLoad == "oortCloud") return 35.8f;

		Debug.LogError("Size for scene assetbundle (" + sceneToLoad + ") not defined");
		return 1.0f;
	}

	/// <summary>
	/// Maps each full bundle name to its starter variant; only these four bundles have one, so a
	/// lookup for any other name finds no entry.
	/// </summary>
	public static Dictionary<string, string> StarterAssetBundles = new Dictionary<string, string>()
	{
		{ AssetBundleBuildings, AssetBundleBuildingsStarter },
		{ AssetBundleAsteroidsBase, AssetBundleAsteroidsBaseStarter },
		{ AssetBundleStarbasesBase, AssetBundleStarbasesBaseStarter },
		{ AssetBundleStarbaseWeaponsSmall, AssetBundleStarbaseWeaponsSmallStarter },
	};

	/// <summary>
	/// Translates an enum value into its bundle name constant; None, or any value without a case,
	/// logs an error and returns an empty string, which is not a bundle name.
	/// </summary>
	public static string GetAssetBundlesPath(DLC.AssetBundlesEnum item)
	{
		switch (item)
		{
			case DLC.AssetBundlesEnum.AssetBundleAsteroidsSmall:
				return DLC.AssetBundleAsteroidsSmall;
			case DLC.AssetBundlesEnum.AssetBundleAsteroidsOther:
				return DLC.AssetBundleAsteroidsOther;
			case DLC.AssetBundlesEnum.AssetBundleStarbaseWeaponsSmall:
				return DLC.AssetBundleStarbaseWeaponsSmall;
			case DLC.AssetBundlesEnum.AssetBundleOortAssets:
				return DLC.AssetBundleOortAssets;
			case DLC.AssetBundlesEnum.AssetBundleStarbasesBase:
				return DLC.AssetBundleStarbasesBase;
			default:
				Debug.LogError("DLC bundle path not set for " + item.ToString());
				return string.Empty;
		}
	}

	#endregion

	#region Loaders
	/// <summary>
	/// Static, so every DLC instance and every static call share them; they stay null until Init
	/// runs, which is why each wrapper below checks for null first.
	/// </summary>
	private static StreamedSceneLoader _sceneLoader;
	private static StreamedAssetLoader _assetLoader;

	/// <summary>
	/// Set by the loader callbacks; both must be true before
	/// StartLoadingBaseIfAllChecksumsDownloaded acts, in whichever order the callbacks arrive.
	/// </summary>
	private bool _sceneChecksumsDownloaded;
	private bool _assetChecksumsDownloaded;

	// check whether DLC content loading is failed
	private static bool _downloadFailed = false;

	/// <summary>
	/// Index into ConfigMaster.BundlesSets, where -1 means no set has been chosen yet; being
	/// static, the rotation continues across instances.
	/// </summary>
	private static int _dlcSetInd = -1;

	/// <summary>
	/// Passes each subscription to whichever loaders exist at that moment. A handler added before
	/// Init reaches neither loader and is not kept for later, and removal likewise only reaches
	/// loaders that exist.
	/// </summary>
	public static event System.Action<string> AssetBundleLoadedEvent
	{
		add
		{
			if (_sceneLoader != null) 
				_sceneLoader.AssetBundleLoadedEvent += value;
			if (_assetLoader != null) 
				_assetLoader.AssetBundleLoadedEvent += value;
		}
		remove
		{
			if (_sceneLoader != null) 
				_sceneLoader.AssetBundleLoadedEvent -= value;
			if (_assetLoader != null) 
				_assetLoader.AssetBundleLoadedEvent -= value;
		}
	}
	#endregion

	#region Singleton
	public static DLC Instance { get; private set; }

	void Awake()
	{
		// The newest instance wins: an earlier one is destroyed with its GameObject before this
		// one takes over, so only one DLC survives scene changes. The static loaders are untouched
		// and outlive the old instance.
		if (Instance != null)
		{
			Destroy(Instance.gameObject);
			Instance = null;
		}
		Instance = this;
		DontDestroyOnLoad(this);

		// Atlas preloading is started again each time an instance wakes.
		AtlasManager.PreloadAtlases();
	}
	#endregion

	public bool DetailedLog { get { return _detailedLog; } }

	public bool TurnOnPreloading
	{
		// to enable preloading, return true
		get { return true; }
	}

	/// <summary>
	/// True only on mobile builds that are not using the mobile UI flag from AppGlobalVariables.
	/// </summary>
	public static bool ManageMemory {
		get {
			// You can tune this parameter to achieve balance between fast battle load time and memory usage
			return Assets.Scripts.AstroLords.Config.AppGlobalVariables.IsMobile && !Assets.Scripts.AstroLords.Config.AppGlobalVariables.MobileUI;
		}
	}

	/// <summary>
	/// Picks the next server set: the first call chooses a random set, and each later call steps to
	/// the next one, wrapping around. With three sets and a first random pick of 2, later calls
	/// give 0, then 1, then 2. Only the Android paths of a set are read.
	/// </summary>
	void GetRemotePathes(out string sceneBundlesRemotePath, out string assetBundlesRemotePath)
	{
		sceneBundlesRemotePath = string.Empty;
		assetBundlesRemotePath = string.Empty;
	
		// With no sets configured, both paths stay empty and the index is left unchanged.
		if (ConfigMaster.BundlesSets == null || ConfigMaster.BundlesSets.Length == 0)
		{
			// no downdload path specified
			Debug.LogError("DLC.Init failed - can't find links to dlc - no hardcoded ones and no links from master config");
			return;
		}

		if (_dlcSetInd == -1)
		{
			_dlcSetInd = Random.Range(0, ConfigMaster.BundlesSets.Length);
		}
		else
		{
			_dlcSetInd = (_dlcSetInd + 1) % ConfigMaster.BundlesSets.Length;
		}

		ConfigMaster.BundlesSet bundles = ConfigMaster.BundlesSets[_dlcSetInd];

		sceneBundlesRemotePath = bundles.SceneBundlesRemotePathAndroid;
		assetBundlesRemotePath = bundles.AssetBundlesRemotePathAndroid;
	}

	/// <summary>
	/// Init this instance.
	/// Must be called before any other calls from this class.
	/// </summary>
	public void Init()
	{
		// Each Init call advances the server rotation, but the paths only reach the loaders if
		// they are created here. Loaders from an earlier Init keep their old paths, and
		// ChangeDLCServer is what moves existing loaders.
		string sceneBundlesRemotePath, assetBundlesRemotePath;
		GetRemotePathes(out sceneBundlesRemotePath, out assetBundlesRemotePath);

		// Reset so that the base-loading check waits for both checksum callbacks again.
		_sceneChecksumsDownloaded = false;
		_assetChecksumsDownloaded = false;

		if (_sceneLoader == null)
			_sceneLoader = new StreamedSceneLoader(sceneBundlesRemotePath, OnSceneChecksumsDownloaded);
		if (_assetLoader == null)
			_assetLoader = new StreamedAssetLoader(assetBundlesRemotePath, OnAssetChecksumsDownloaded);

		// Reads the flag through Instance rather than this, so it needs the singleton that Awake
		// sets.
		if (Instance.DetailedLog) Debug.Log("sceneBundlesRemotePath = " + sceneBundlesRemotePath + "\nassetBundlesRemotePath = " + assetBundlesRemotePath);
	}

	void OnSceneChecksumsDownloaded()
	{
		_sceneChecksumsDownloaded = true;
		StartLoadingBaseIfAllChecksumsDownloaded();
	}

	void OnAssetChecksumsDownloaded()
	{
		_assetChecksumsDownloaded = true;
		StartLoadingBaseIfAllChecksumsDownloaded();
	}

	/// <summary>
	/// Start loading base because preload option is turned off
	/// </summary>
	void StartLoadingBaseIfAllChecksumsDownloaded()
	{
		// Acts only after both checksum callbacks have fired and preloading is off; base bundles
		// are then loaded through LoadingSceneController on the shared MonoBehaviourInstance
		// runner.
		if (_assetChecksumsDownloaded && _sceneChecksumsDownloaded && !TurnOnPreloading)
			MonoBehaviourInstance.Instance.StartCoroutine(LoadingSceneController.Instance.LoadingBaseBundles());
	}

	/// <summary>
	/// Preloads the scene
	/// </summary>
	/// <returns>The scene started preloading</returns>
	public static Coroutine PreloadScene(string sceneName, bool loadToMemory)
	{
		if (_sceneLoader == null)
			return null;
		// Scene bundles are never external; loadToMemory is passed straight through. Before Init
		// this returns null, and a caller yielding null waits only one frame.
		return _sceneLoader.PreloadAssetBundle(sceneName, false, loadToMemory);
	}

	/// <summary>
	/// Preloads the asset
	/// </summary>
	/// <returns>The asset started preloading</returns>
	/// <param name="assetBundleName">Asset bundle name</param>
	/// <param name="isExternalBundle">Whether the bundle is an external one</param>
	public static Coroutine Preload(string assetBundleName, bool isExternalBundle)
	{
		if (_assetLoader == null)
			return null;
		// Asset preloads never ask to load into memory; isExternalBundle is passed to the loader
		// unchanged.
		return _assetLoader.PreloadAssetBundle(assetBundleName, isExternalBundle, false);
	}


	public static void StopPreload(string assetBundleName)
	{
		if (_assetLoader == null)
			return;
		_assetLoader.StopPreloadingProcess(assetBundleName);
	}

	public static void StopScenePreload(string sceneName)
	{
		if (_sceneLoader == null)
			return;
		_sceneLoader.StopPreloadingProcess(sceneName);
	}


	/// <summary>
	/// Load the asset from specified AssetBundle.
	/// NOTE: this will not preload an AssetBundle.
    /// </summary>
	/// <param name='assetPath'>
	/// Asset path    - IF THIS IS EMPTY - will load ALL ASSETS IN BUNDLE
	/// </param>
	/// <param name='assetBundleName'>
	/// Asset bundle name.
	/// </param>
	public static Object Load(string assetPath, string assetBundleName)
	{
		// A null type leaves the type choice to the loader.
		return Load(assetPath, assetBundleName, null);
	}

	/// <summary>
	/// Load the asset from specified AssetBundle.
	/// </summary>
	/// <param name='assetPath'>
	/// Asset path. - IF THIS IS EMPTY - will load ALL ASSETS IN BUNDLE
	/// </param>
	/// <param name='assetBundleName'>
	/// Asset bundle name.
	/// </param>
	public static Object Load(string assetPath, string assetBundleName, System.Type type)
	{
		if (_assetLoader == null)
			return null;

		// False marks a regular, non-external bundle; LoadFromExternalBundle makes the same call
		// with true.
		return _assetLoader.Load(assetPath, assetBundleName, false, type);
	}

	/// <summary>
	/// If asset is streamed (don't log error if asset is not found or content is not loaded)
	/// and can now be loaded from cache.
	/// </summary>
	/// <returns>The load.</returns>
	/// <param name="assetPath">Asset path.</param>
	public static bool CanLoad(string assetPath)
	{
		if (_assetLoader == null)
			return false;

		return _assetLoader.CanLoad(assetPath);
	}

	/// <summary>
	/// Check if the AssetBundle is downloaded and stored into cache.
	/// </summary>
	/// <returns>
	/// True if download finished, false if not and it's neccessary to downdload AssetBundle.
	/// </returns>
	/// <param name='assetBundleName'>
	/// AssetBundle name.
	/// </param>
	public static bool IsAssetBundleCached(string assetBundleName)
	{
		if (_assetLoader == null)
			return false;

		return _assetLoader.IsCached(assetBundleName);
	}

	/// <summary>
	/// Check if the scene bundle is downloaded and stored into cache.
	/// </summary>
	/// <returns>
	/// True if download finished, false if not and it's neccessary to downdload AssetBundle.
	/// </returns>
	/// <param name='sceneName'>
	/// Scene name.
	/// </param>
	public static bool IsSceneBundleCached(string sceneName)
	{
		if (_assetLoader == null)
			return false;
		
		return _sceneLoader.IsCached(sceneName);
	}

	/// <summary>
	/// Determines whether this instance is preloading the specified assetBundleName.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is preloading the specified assetBundleName; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='assetBundleName'>
	/// If set to <c>true</c> asset bundle name.
	/// </param>
	public static bool IsPreloading(string assetBundleName)
	{
		// A name counts as preloading if either loader reports it, so scene and asset bundles
		// share one query.
		if ((_assetLoader != null && _assetLoader.IsPreloading(assetBundleName)) ||
			(_sceneLoader != null && _sceneLoader.IsPreloading(assetBundleName)))
			return true;

		return false;
	}

	public static float GetScenePreloadingProgress(string assetBundleName)
	{
		if (_sceneLoader == null)
			return 0;

		return _sceneLoader.GetPreloadingProgress(assetBundleName);
	}

	public static float GetAssetPreloadingProgress(string assetBundleName)
	{
		if (_assetLoader == null)
			return 0;
		
		return _assetLoader.GetPreloadingProgress(assetBundleName);
	}

	/// <summary>
	/// Determines whether this instance is avalible the specified assetBundleName.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is avalible the specified assetBundleName; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='assetBundleName'>
	/// Asset bundle name.
	/// </param>
	public static bool IsAvailable(string assetBundleName)
	{
		if (_assetLoader == null)
			return false;
		return _assetLoader.IsAvailable(assetBundleName);
	}

	/// <summary>
	/// Determines whether this instance is a avalible specified scene.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is avalible the specified sceneName; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='sceneName'>
	/// Asset bundle name for the scene.
	/// </param>
	public static bool IsSceneAvailable(string sceneName)
	{
		if (_sceneLoader == null)
			return false;
		return _sceneLoader.IsAvailable(sceneName);
	}


	/// <summary>
	/// Unloads the scene asset (main scene bundle)
	/// </summary>
	/// <param name="assetBundleName">Scene name.</param>
	public static void UnloadScene(string assetBundleName)
	{
		if (_sceneLoader == null)
			return;

		_sceneLoader.Unload(assetBundleName);
	}

	/// <summary>
	/// Unloads the Asset assetBundleName.
	/// </summary>
	/// <param name='assetBundleName'>
	/// Asset bundle name.
	/// </param>
	public static void Unload(string assetBundleName)
	{
		if (_assetLoader == null)
			return;
		_assetLoader.Unload(assetBundleName);
	}

	public static void UnloadAll()
	{
		// Unloads assets before scenes, skipping any loader that has not been created yet.
		if (_assetLoader != null)
			_assetLoader.UnloadAll();

		if (_sceneLoader != null)
			_sceneLoader.UnloadAll();
	}

	public static Coroutine PreloadExternalBundle(string assetBundleName)
	{
		if (_assetLoader == null)
			return null;
		// Same as Preload with isExternalBundle set to true.
		return _assetLoader.PreloadAssetBundle(assetBundleName, true, false);
	}

	public static void UnloadExternalBundle(string assetBundleName)
	{
		if (_assetLoader == null)
			return;
		// External bundles unload through the same loader call as regular ones.
		_assetLoader.Unload(assetBundleName);
	}

	/// <summary>
	/// Loads from external bundle.
	/// </summary>
	/// <returns>The from external bundle.</returns>
	/// <param name="assetBundleName">Asset bundle name.</param>
	/// <param name="prefabName">Prefab name.</param>
	public static GameObject LoadFromExternalBundle(string assetBundleName, string prefabName)
	{
		if (_assetLoader == null)
			return null;
		// The as cast yields null if the loaded object is not a GameObject.
		return _assetLoader.Load(prefabName, assetBundleName, true, typeof(GameObject)) as GameObject;
	}

	public void LogState()
	{
		// Dereferences both loaders directly, so Init must have created them.
		string message = "Logging DLC\n";
		message += "Asset loader:\n";
		message += _assetLoader.LogState();
		message += "Scene loader:\n";
		message += _sceneLoader.LogState();

		Debug.Log(message);
	}

	public void Update()
	{
		if (DetailedLog)
		{
			// With detailed logging on, releasing D dumps both loaders' state.
			if (AstroInput.GetKeyUp(KeyCode.D))
				LogState();
		}
	}

	public static void ChangeDLCServer()
	{
		string sceneBundlesRemotePath, assetBundlesRemotePath;
		// Advances to the next server set and points both existing loaders at it. With two sets
		// and the index at 0, the new index is 1, and a second call returns to 0. This needs
		// Instance and both loaders, so Init must have run.
		Instance.GetRemotePathes(out sceneBundlesRemotePath, out assetBundlesRemotePath);

		Debug.Log("Trying to change asset bundle download source, new source pathes are " + sceneBundlesRemotePath + " and " + assetBundlesRemotePath);

		_sceneLoader.SetRemotePath(sceneBundlesRemotePath);
		_assetLoader.SetRemotePath(assetBundlesRemotePath);
	}

	public static bool IsSceneLoadingAvailable(string sceneName)
	{
		bool canDownload = true;
		// Loading is refused only when DLC is in use and LoadingSceneController reports the scene
		// as not available; without DLC every scene counts as loadable.
		if (Assets.Scripts.AstroLords.Config.AppGlobalVariables.UseDLC && !LoadingSceneController.IsSceneAvailable(sceneName))
		{
			canDownload = false;
		}

		return canDownload;
	}
	
}
