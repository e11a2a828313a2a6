/*
 * Caches scene bundles in the background one scene at a time, in the fixed order base, hangar,
 * fight, oortCloud, and shows one progress item per scene. When DLC is off or preloading is on,
 * the items are hidden and nothing is started. Otherwise Start begins the first missing scene, and
 * Update polls each frame: it fills the active progress bar and, when the static caching flag
 * differs from the value last drawn, starts the next missing scene and redraws. The completion
 * callbacks clear that flag, which is what moves the chain to the next scene.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class CachingDLCView : MonoBehaviour
{
    [SerializeField] private CachingDLCViewItem _loadingBaseVisualizer;
    [SerializeField] private CachingDLCViewItem _loadingArenaVisualizer;
    [SerializeField] private CachingDLCViewItem _loadingBattleVisualizer;
    [SerializeField] private CachingDLCViewItem _loadingHangarVisualizer;
    [SerializeField] private CachingDLCViewItem _loadingOortVisualizer;
    [SerializeField] private GameObject _loadingVisualizer;

    /// <summary>
    /// The caching flag as of the last redraw; a mismatch with the static flag means a download
    /// started or finished.
    /// </summary>
    private bool _isShowingCachingSceneAssets;
    /// <summary>
    /// Static, so a download in flight is seen by every instance of this view and no second
    /// download starts.
    /// </summary>
    private static bool _isCachingSceneAssets;

    /// <summary>
    /// Download order; the last entry doubles as the marker that all scenes are loaded.
    /// </summary>
    private static readonly List<string> OrderedSceneToDownload =
        new List<string>() { "base", "hangar", "fight", "oortCloud" };

    public static bool IsDownloadingWebDLC
    {
        get
        {
            // if last scene is loaded - that means that others also
            var lastSceneName = OrderedSceneToDownload[OrderedSceneToDownload.Count - 1];
            // Example: while oortCloud cannot be loaded yet, this returns true.
            return !DLC.IsSceneLoadingAvailable(lastSceneName);
        }
    }

    /// <summary>
    /// Unknown names give null and callers skip them; _loadingBattleVisualizer has no name here, so
    /// only HideAllItems touches it.
    /// </summary>
    private CachingDLCViewItem GetSceneLoadingVisualizer(string sceneName)
    {
        if (sceneName == "base") return _loadingBaseVisualizer;
        if (sceneName == "hangar") return _loadingHangarVisualizer;
        if (sceneName == "fight") return _loadingArenaVisualizer;
        if (sceneName == "oortCloud") return _loadingOortVisualizer;
        return null;
    }

    private void Start()
    {
        if (!AppGlobalVariables.UseDLC || DLC.Instance.TurnOnPreloading)
        {
            HideAllItems();
        }
        else
        {
            DownloadNextScene();
            UpdateView();
        }
    }

    private void Update()
    {
        if (!AppGlobalVariables.UseDLC || DLC.Instance.TurnOnPreloading)
        {
            return;
        }
        UpdateProgressbars();

        // Nothing changes unless a download has started or finished since the last redraw.
        if (_isShowingCachingSceneAssets == _isCachingSceneAssets)
            return;

        DownloadNextScene();
        UpdateView();
    }

    private void HideAllItems()
    {
        var visualisation =
            new List<CachingDLCViewItem>()
            {
                _loadingBaseVisualizer,
                _loadingArenaVisualizer,
                _loadingBattleVisualizer,
                _loadingHangarVisualizer,
                _loadingOortVisualizer,
            };
        foreach (var cachingDLCViewItem in visualisation)
        {
            // Skips serialized fields left unassigned.
            if (cachingDLCViewItem != null)
            {
                cachingDLCViewItem.gameObject.SetActive(false);
            }
        }
    }

    private void DownloadNextScene()
    {
        var sceneToCache = GetNeededCachingScene();
        Debug.Log("sceneToCache = " + sceneToCache);

        // Empty means either a download is running or every scene is available, so nothing starts.
        if (!string.IsNullOrEmpty(sceneToCache))
        {
            _isCachingSceneAssets = true;
            // base goes through the full-bundle download with its own callback; every other scene
            // uses CachingSceneAssets. Both coroutines run on MonoBehaviourInstance, not on this
            // component.
            if (sceneToCache != "base")
            {
                MonoBehaviourInstance.Instance.StartCoroutine(LoadingSceneController.Instance.CachingSceneAssets(
                    sceneToCache,
                    OnCachingFinished
                    ));
            }
            else
            {
                MonoBehaviourInstance.Instance.StartCoroutine(LoadingSceneController.Instance.LoadingBaseFullBundles(OnBaseFullBundlesDownloadedDuringPlay));
            }
        }
    }

    private void OnCachingFinished()
    {
        Debug.Log("caching scene finished");
        // Clearing the flag makes the next Update see a mismatch and move on.
        _isCachingSceneAssets = false;
    }

    private void OnBaseFullBundlesDownloadedDuringPlay()
    {
        _isCachingSceneAssets = false;
        // Besides clearing the flag, the base path calls the base view's asteroid step and sends a
        // sync command.
        AstroLords.Player.BaseView2.MakeNextHideAsteroidDestroyAsteroid();              
        SyncCommand.Send(null);
        Debug.Log("---BASE starter changing to base full---");        
    }

    private void UpdateView()
    {        
        if (AppGlobalVariables.UseDLC)
        {
            // Recording the flag here is what lets Update's comparison settle again.
            _isShowingCachingSceneAssets = _isCachingSceneAssets;
            var cachedSceneName = LoadingSceneController.Instance.CachedSceneName;

            for (var i = 0; i < OrderedSceneToDownload.Count; i++)
            {
                var loadingVisualizer = GetSceneLoadingVisualizer(OrderedSceneToDownload[i]);

                if (loadingVisualizer == null) continue;
                // The scene being cached keeps its live bar, uncached scenes show at zero, and
                // cached scenes are hidden.
                if (cachedSceneName == OrderedSceneToDownload[i])
                {
                    loadingVisualizer.gameObject.SetActive(true);
                }
                else if (!LoadingSceneController.IsSceneCached(OrderedSceneToDownload[i]))
                {
                    loadingVisualizer.gameObject.SetActive(true);
                    loadingVisualizer.UpdateProgress(0);
                }
                else
                {
                    loadingVisualizer.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            //-- Hiding all sprites
            for (var i = 0; i < OrderedSceneToDownload.Count; i++)
            {
                var loadingVisualizer = GetSceneLoadingVisualizer(OrderedSceneToDownload[i]);

                if (loadingVisualizer == null) continue;
                loadingVisualizer.gameObject.SetActive(false);                
            }
        }
    }

    private void UpdateProgressbars()
    {
        for (var i = 0; i < OrderedSceneToDownload.Count; i++)
        {
            var loadingVisualizer = GetSceneLoadingVisualizer(OrderedSceneToDownload[i]);

            if (loadingVisualizer == null) continue;
            if (!loadingVisualizer.gameObject.activeInHierarchy) continue;
            // Only the visible item of the scene currently being cached gets CacheProgress.
            if (LoadingSceneController.Instance.CachedSceneName != OrderedSceneToDownload[i]) continue;

            loadingVisualizer.UpdateProgress(LoadingSceneController.Instance.CacheProgress);
        }
    }

    private string GetNeededCachingScene()
    {
        // While a download is in flight this returns empty, so only one runs at a time.
        if (_isCachingSceneAssets) return string.Empty;

        var sceneToCache = string.Empty;

        for (var i = 0; i < OrderedSceneToDownload.Count; i++)
        {
            // Picks the first scene not yet available; with base and hangar available but fight
            // not, it returns "fight".
            if (!LoadingSceneController.IsSceneAvailable(OrderedSceneToDownload[i]))
            {
                sceneToCache = OrderedSceneToDownload[i];
                break;
            }
        }

        if (string.IsNullOrEmpty(sceneToCache))
            return string.Empty;

        return sceneToCache;
    }
}
