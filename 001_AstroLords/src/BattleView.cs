/*
 * Shows and hides the battle scene view and its decorations backdrop. A static decorations name,
 * set before the battle, chooses between the quality-dependent default prefab, a named prefab from
 * Resources, or an external bundle loaded by a coroutine. Hide returns pooled objects, clears
 * markers and notifications, destroys the decorations and unloads the bundle if one was used. Init
 * resets blindness effects and places destination markers for the go-to aims of the current battle
 * preset.
 */
using System.Collections;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

public class BattleView : MonoBehaviour
{
    /// <summary>
    /// Treated the same as an empty name: both load the default decorations.
    /// </summary>
    private const string DefaultDecorationsName = "DecorationsDefault";

	[SerializeField]
	private Transform _asteroidParent;

	public Camera BattleCamera;

    private GameObject _decorations;

    /// <summary>
    /// Battle Decorations to show when no specified by the server
    /// </summary>
    [SerializeField]
    private string _defaultDecorationsPath;

    /// <summary>
    /// Low quality default battle decorations
    /// </summary>
    [SerializeField]
    private string _defaultDecorationsLowQualityPath;
    
    /// <summary>
    /// Name of the required battle decorations prefab 
    /// </summary>
    private static string DecorationsName;
        
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static BattleView Instance { get; private set; }

	/// <summary>
	/// Show the battle view.
	/// </summary>
	public void Show ()
	{
		Instance = this;
        gameObject.SetActive(true);

        GameObject decorationsPrefab;

        // The default is used for no name or the default name. Without external DLC a named prefab
        // comes from Resources, falling back to the default if missing; otherwise it comes from a
        // bundle.
        if (string.IsNullOrEmpty(DecorationsName) ||
            DecorationsName.Equals(DefaultDecorationsName))
        {
            decorationsPrefab = GetDefaultDecorationsPrefab();
        }
        else if (AppGlobalVariables.UseExternalDLC == false)
        {
            decorationsPrefab = GetDecorationsPrefabWithoutDLCByName(DecorationsName);

            if (decorationsPrefab == null)
            {
                decorationsPrefab = GetDefaultDecorationsPrefab();
            }

        }
        else
        {
            // The bundle path returns early, so it skips the unload and collection that follow the
            // synchronous paths.
            StartCoroutine(DownloadBundleAndInstantiate());
            return;
        }

        InstantiateDecorations(decorationsPrefab);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private IEnumerator DownloadBundleAndInstantiate()
    {
        // Waits until the bundle is preloaded, then loads the prefab that shares the bundle's
        // name.
        yield return DLC.PreloadExternalBundle(DecorationsName); //to check if prefab is downloaded already
        string prefabNameInBundle = DecorationsName;
        var prefab = DLC.LoadFromExternalBundle(DecorationsName, prefabNameInBundle);
        InstantiateDecorations(prefab);
    }

    private void InstantiateDecorations(GameObject prefab)
    {
        _decorations = ClassUtils.Instantiate(prefab, Vector3.zero, Quaternion.identity, false) as GameObject;
        _decorations.SetActive(true);
    }
    
    /// <summary>
    /// Destroys the decorations.
    /// </summary>
    public void DestroyDecorations()
    {
        Destroy(_decorations);
        _decorations = null;
    }

	/// <summary>
	/// Hides the battle view.
	/// </summary>
	public void Hide ()
	{
        Pool.Instance.ReturnAllItems();
	    MiniMapController.RemoveAll();
	    FloatingFadingNotification.DestroyAll();
        // Coroutines stop before the decorations are destroyed, so a pending bundle download
        // cannot instantiate decorations into a hidden view.
        StopAllCoroutines();
        Instance = null;
        gameObject.SetActive(false);
        Instance = null;
        DestroyDecorations();
        // Only a bundle that Show would have loaded is unloaded: external DLC on and a non-default
        // name.
        if (AppGlobalVariables.UseExternalDLC && 
            !string.IsNullOrEmpty(DecorationsName) && 
            !string.Equals(DecorationsName, DefaultDecorationsName))
        {
            DLC.UnloadExternalBundle(DecorationsName);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private GameObject GetDefaultDecorationsPrefab()
    {
        
        // Quality index 0 uses the low-quality default; any higher index uses the full one.
        if (QualityResourcesController.GetCurrResourceQualityInd() > 0)
        {
            return Resources.Load(_defaultDecorationsPath) as GameObject;
        }

        return Resources.Load(_defaultDecorationsLowQualityPath) as GameObject;
    }

    private GameObject GetDecorationsPrefabWithoutDLCByName(string DecorationsName)
    {
        // The path is the current quality folder, then Full/BattleDecorations/, then the name; a
        // failed load is logged and returns null, which lets Show fall back to the default.
        string path = QualityResourcesController.GetCurrResourceQuality() + "/Full/BattleDecorations/" + DecorationsName;
        var result = Resources.Load(path) as GameObject;
        if (result == null)
            Debug.LogError("Battle decoratuions loading without DLC failed for " + path);
        return result;
    }
    
    /// <summary>
    /// Sets the name of the DecorationsPrefab.
    /// </summary>
    /// <param name="name">Name of decorations prefab.</param>
    public static void SetBattleDecorationsName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            SetDefaultBattleDecorationsName();
            return;
        }
        
        //to strip off file extension if present
        int lastDotInd = name.LastIndexOf(".");
        if (lastDotInd != -1)
        {
            DecorationsName = name.Remove(lastDotInd);
        }
        else
        {
            DecorationsName = name;
        }
        // Each non-empty name queues its bundle for download at the next scene load.
        LoadingSceneController.QueueDownloadingExternalBundleOnNextLoadScene(DecorationsName, 30f);
    }

    private static void SetDefaultBattleDecorationsName()
    {
        DecorationsName = string.Empty;
    }

    public static void Init()
    {
        Battle.Effects.Blindness.Init();
        ShowQuestBattleDestinations();
    }

    private static void ShowQuestBattleDestinations()
    {
        Battle.Weapons.BlackHoleView.ResetQuestDestinations();
        // Old markers are cleared first, so a battle without a preset ends up with none.
        if (string.IsNullOrEmpty(Battle.BattleInstance.Instance.PresetName))
            return;

        BattlePresetConfig preset = BattlePresetsConfig.BattlePresetConfigsDictionary[Battle.BattleInstance.Instance.PresetName];
        foreach (var aim in preset.AimsList)
        {
            // Only go-to-destination aims produce a marker, placed for that aim's team.
            BattleAimGoToDestination gotoAim = aim as BattleAimGoToDestination;
            if (gotoAim == null)
                continue;

            AddQuestDestination(gotoAim, gotoAim.Team);
        }
    }

    private static void AddQuestDestination(BattleAimGoToDestination gotoAim, AppGlobalConstants.UserTeam team)
    {
        Battle.Weapons.BlackHoleView.CreateDestinationMarker(gotoAim.Destination, team);
    }
}
