/*
 * Loads the game's scenes. LoadScene closes the popups, goes through the "loading" scene when the
 * target must first be downloaded (or when FORCE_LOADING_SCENE is set) unless the current scene
 * shows the download itself, downloads what the target needs (its scene bundle and the external
 * bundles queued for it, when the build uses downloadable content), loads the target level and
 * then calls back. LoadingSceneName names the target from the call until just before the
 * callback. The second half of LoadingSceneView.TotalProgress follows the loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class LoadingSceneController : MonoBehaviour
{
    private const float DownloadShare = 0.8f;

    // Scenes that come in bundles when the build uses downloadable content.
    private static readonly string[] StreamedScenes = { Scene.Base, Scene.Fight, Scene.Hangar, Scene.OortCloud };

    private static readonly Dictionary<string, float> _externalBundlesForNextScene = new Dictionary<string, float>();

    private IEnumerator _loading;

    public static LoadingSceneController Instance
    {
        get { return AppFacade.getMonoSingleton<LoadingSceneController>(); }
    }

    /// <summary>
    /// The scene being loaded; empty when no load is going on.
    /// </summary>
    public string LoadingSceneName { get; private set; }

    /// <summary>
    /// The scene whose bundle CachingSceneAssets is downloading; empty when none is.
    /// </summary>
    public string CachedSceneName { get; private set; }

    public float CacheProgress
    {
        get { return string.IsNullOrEmpty(CachedSceneName) ? 0f : DLC.GetScenePreloadingProgress(CachedSceneName); }
    }

    #region Scene state

    public static bool IsSceneAvailable(string sceneName)
    {
        return !isSceneStreamed(sceneName) || DLC.IsSceneAvailable(sceneName);
    }

    public static bool IsSceneCached(string sceneName)
    {
        return !isSceneStreamed(sceneName) || DLC.IsSceneBundleCached(sceneName);
    }

    /// <summary>
    /// The next scene load downloads this external bundle first, waiting for it at most timeout
    /// seconds.
    /// </summary>
    public static void QueueDownloadingExternalBundleOnNextLoadScene(string bundleName, float timeout)
    {
        if (string.IsNullOrEmpty(bundleName))
        {
            return;
        }
        _externalBundlesForNextScene[bundleName] = timeout;
    }

    private static bool isSceneStreamed(string sceneName)
    {
        return AppGlobalVariables.UseDLC && Array.IndexOf(StreamedScenes, sceneName) >= 0;
    }

    #endregion

    #region Loading

    public void LoadScene(string scene, string fromScene, Action onLoaded, bool downloaderCanExistAlready)
    {
        if (null != _loading)
        {
            Debug.LogWarning("LoadingSceneController: loading of " + LoadingSceneName + " replaced by " + scene);
            StopCoroutine(_loading);
        }

        Debug.Log("LoadingSceneController.LoadScene " + scene + " from " + fromScene);
        LoadingSceneName = scene;
        _loading = loading(scene, onLoaded, downloaderCanExistAlready);
        StartCoroutine(_loading);
    }

    private IEnumerator loading(string scene, Action onLoaded, bool downloaderCanExistAlready)
    {
        PopUpController popUps = PopUpController.Instance;
        popUps.PopupsInitedNotBetweenScene = false;
        popUps.closeAllPopups();
        setProgress(0f);

        bool needsDownload = !IsSceneAvailable(scene) || _externalBundlesForNextScene.Count > 0;
        if (!downloaderCanExistAlready && scene != Scene.Loading && Application.loadedLevelName != Scene.Loading
            && (AppGlobalConstants.FORCE_LOADING_SCENE || needsDownload))
        {
            yield return Application.LoadLevelAsync(Scene.Loading);
        }

        if (!IsSceneAvailable(scene))
        {
            DLC.PreloadScene(scene, true);
            while (DLC.IsPreloading(scene))
            {
                setProgress(DLC.GetScenePreloadingProgress(scene) * DownloadShare);
                yield return null;
            }
        }
        yield return StartCoroutine(downloadingExternalBundles());

        AsyncOperation levelLoading = Application.LoadLevelAsync(scene);
        while (!levelLoading.isDone)
        {
            setProgress(DownloadShare + levelLoading.progress * (1f - DownloadShare));
            yield return null;
        }
        setProgress(1f);

        _loading = null;
        LoadingSceneName = null;
        popUps = PopUpController.Instance;
        popUps.ResetScene();
        popUps.PopupsInitedNotBetweenScene = true;

        if (null != onLoaded)
        {
            onLoaded();
        }
    }

    private IEnumerator downloadingExternalBundles()
    {
        List<KeyValuePair<string, float>> bundles = new List<KeyValuePair<string, float>>(_externalBundlesForNextScene);
        _externalBundlesForNextScene.Clear();

        foreach (KeyValuePair<string, float> bundle in bundles)
        {
            DLC.PreloadExternalBundle(bundle.Key);
            float deadline = Time.realtimeSinceStartup + bundle.Value;
            while (DLC.IsPreloading(bundle.Key) && Time.realtimeSinceStartup < deadline)
            {
                yield return null;
            }
            if (DLC.IsPreloading(bundle.Key))
            {
                Debug.LogWarning("LoadingSceneController: external bundle " + bundle.Key + " not downloaded in " + bundle.Value + " s");
                DLC.StopPreload(bundle.Key);
            }
        }
    }

    private static void setProgress(float sceneProgress)
    {
        LoadingSceneView.TotalProgress = 0.5f + 0.5f * Mathf.Clamp01(sceneProgress);
    }

    #endregion

    #region Bundles downloaded in the background

    /// <summary>
    /// Downloads the starter bundles of the base and the base scene bundle.
    /// </summary>
    public IEnumerator LoadingBaseBundles()
    {
        foreach (string bundle in DLC.StarterAssetBundles.Values)
        {
            yield return DLC.Preload(bundle, false);
        }
        yield return DLC.PreloadScene(Scene.Base, false);
    }

    /// <summary>
    /// Downloads the full bundles that replace the base's starter ones, then calls back.
    /// </summary>
    public IEnumerator LoadingBaseFullBundles(Action onDownloaded)
    {
        foreach (string bundle in DLC.StarterAssetBundles.Keys)
        {
            yield return DLC.Preload(bundle, false);
        }
        if (null != onDownloaded)
        {
            onDownloaded();
        }
    }

    /// <summary>
    /// Downloads the bundle of a scene into the cache (CachedSceneName meanwhile), then calls back.
    /// </summary>
    public IEnumerator CachingSceneAssets(string sceneName, Action onCached)
    {
        CachedSceneName = sceneName;
        yield return DLC.PreloadScene(sceneName, false);
        CachedSceneName = null;
        if (null != onCached)
        {
            onCached();
        }
    }

    #endregion
}
