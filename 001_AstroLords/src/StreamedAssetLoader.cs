/*
 * Loads the asset bundles from the DLC server (see StreamedBundleLoader); an asset bundle is
 * always opened into memory once downloaded, so its assets can be loaded from it.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Object = UnityEngine.Object;

public class StreamedAssetLoader : StreamedBundleLoader
{
    public StreamedAssetLoader(string remotePath, Action onChecksumsDownloaded)
        : base(remotePath, onChecksumsDownloaded)
    {
    }

    public new Coroutine PreloadAssetBundle(string bundleName, bool isExternalBundle, bool loadToMemory)
    {
        return base.PreloadAssetBundle(bundleName, isExternalBundle, true);
    }

    /// <summary>
    /// Whether the bundle is open (always, without DLC), so that its assets load at once.
    /// </summary>
    public bool CanLoad(string bundleName)
    {
        return !AppGlobalVariables.UseDLC || IsAvailable(bundleName);
    }

    /// <summary>
    /// Without DLC, the asset from Resources. With an empty path, the open bundle's main asset. Null, with an error logged, while the
    /// bundle isn't open and for an asset named by path (the bundles are read through their main
    /// asset only).
    /// </summary>
    public Object Load(string assetPath, string bundleName, bool isExternalBundle, Type type)
    {
        if (!AppGlobalVariables.UseDLC)
        {
            // Without DLC the assets are built in, under the same paths in Resources.
            return Resources.Load(assetPath, type ?? typeof(Object));
        }
        AssetBundle bundle = GetBundle(bundleName);
        if (bundle == null)
        {
            Debug.LogError(string.Format("StreamedAssetLoader: bundle {0} is not loaded, can't load {1}", bundleName, assetPath));
            return null;
        }
        if (string.IsNullOrEmpty(assetPath))
        {
            return bundle.mainAsset;
        }
        Debug.LogError(string.Format("StreamedAssetLoader: can't load {0} by name from bundle {1}", assetPath, bundleName));
        return null;
    }
}
