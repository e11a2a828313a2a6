/*
 * What the scene and asset bundle loaders share. Bundles are files on the DLC server:
 * "<remote path>/<bundle name>.txt", listed with their checksums in "<remote path>/checksums.txt"
 * (one bundle a line: its name and checksum, separated by blanks, '=' or ':'). The loader
 * downloads the list first, then each bundle on request (retrying a failed download), and keeps
 * the downloads in a cache folder under the checksum, so a bundle is downloaded again only when
 * its checksum changes. A preloaded bundle is opened into memory when asked to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

/// <summary>
/// The constructor starts downloading the checksum list at once. PreloadAssetBundle creates one
/// BundleState per bundle name and runs Preloading on it. Preloading waits for the checksums,
/// downloads the bundle into its cache path when no file is there, optionally opens it, and fires
/// AssetBundleLoadedEvent when it ends without being stopped, whether or not the bundle was opened.
/// StopPreloadingProcess, Unload and UnloadAll only set Stopped; the running coroutine checks that
/// flag after each yield. All coroutines run on DLC.Instance, or on MonoBehaviourInstance.Instance
/// when DLC.Instance is missing.
/// </summary>
public abstract class StreamedBundleLoader
{
    /// <summary>
    /// Stopped is the only channel by which callers end a running preload; Progress goes from 0 to
    /// 1 and reaches 1 once the file is in the cache.
    /// </summary>
    private class BundleState
    {
        public bool IsExternal;
        public bool Preloading;
        public bool Stopped;
        public float Progress;
        public AssetBundle Bundle;
        public Coroutine Routine;
    }

    private readonly Action _onChecksumsDownloaded;
    /// <summary>
    /// This maps bundle name to checksum and stays empty until the list has been parsed; while it
    /// is empty, every CachePath is null.
    /// </summary>
    private readonly Dictionary<string, string> _checksums = new Dictionary<string, string>();
    private readonly Dictionary<string, BundleState> _bundles = new Dictionary<string, BundleState>();
    private string _remotePath;

    public event Action<string> AssetBundleLoadedEvent;

    protected StreamedBundleLoader(string remotePath, Action onChecksumsDownloaded)
    {
        _remotePath = remotePath;
        _onChecksumsDownloaded = onChecksumsDownloaded;
        // If neither runner exists, StartRoutine returns null and the list is fetched only through
        // a later SetRemotePath.
        StartRoutine(DownloadingChecksums());
    }

    public bool ChecksumsDownloaded { get; private set; }

    public void SetRemotePath(string remotePath)
    {
        _remotePath = remotePath;
        // Once the list is downloaded, a new path does not fetch it again; it is used only for
        // later bundle downloads.
        if (!ChecksumsDownloaded)
        {
            StartRoutine(DownloadingChecksums());
        }
    }

    /// <summary>
    /// Downloads the bundle unless it is cached, and opens it into memory with loadToMemory. A
    /// bundle already preloading gives the running preload.
    /// </summary>
    public Coroutine PreloadAssetBundle(string bundleName, bool isExternalBundle, bool loadToMemory)
    {
        BundleState state;
        // A state that finished without an open bundle (not loaded to memory, or failed) is
        // replaced by a new preload. A running or finished one returns its routine, which is null
        // when no runner existed.
        if (_bundles.TryGetValue(bundleName, out state) && (state.Preloading || state.Bundle != null))
        {
            return state.Routine;
        }
        state = new BundleState { IsExternal = isExternalBundle, Preloading = true };
        _bundles[bundleName] = state;
        state.Routine = StartRoutine(Preloading(bundleName, state, loadToMemory));
        return state.Routine;
    }

    public void StopPreloadingProcess(string bundleName)
    {
        BundleState state;
        if (_bundles.TryGetValue(bundleName, out state) && state.Preloading)
        {
            state.Stopped = true;
        }
    }

    public bool IsCached(string bundleName)
    {
        string path = CachePath(bundleName);
        return path != null && File.Exists(path);
    }

    public bool IsPreloading(string bundleName)
    {
        BundleState state;
        return _bundles.TryGetValue(bundleName, out state) && state.Preloading;
    }

    public float GetPreloadingProgress(string bundleName)
    {
        BundleState state;
        if (_bundles.TryGetValue(bundleName, out state))
        {
            return state.Progress;
        }
        // A bundle never requested reports 1 when its cached file exists. It reports 0 otherwise,
        // including before the checksums are known.
        return IsCached(bundleName) ? 1f : 0f;
    }

    /// <summary>
    /// Whether the bundle is open in memory.
    /// </summary>
    public bool IsAvailable(string bundleName)
    {
        return GetBundle(bundleName) != null;
    }

    public void Unload(string bundleName)
    {
        BundleState state;
        if (!_bundles.TryGetValue(bundleName, out state))
        {
            return;
        }
        // Setting Stopped ends a preload still running; since the state is then removed, that
        // coroutine's identity check keeps it from removing a newer state under the same name.
        state.Stopped = true;
        if (state.Bundle != null)
        {
            // Unload(false) frees the bundle but leaves the assets already loaded from it alive.
            state.Bundle.Unload(false);
        }
        _bundles.Remove(bundleName);
    }

    public void UnloadAll()
    {
        // The keys are copied because Unload removes entries during the loop.
        foreach (string bundleName in new List<string>(_bundles.Keys))
        {
            Unload(bundleName);
        }
    }

    public string LogState()
    {
        var sb = new StringBuilder();
        sb.AppendFormat("remote path: {0}, checksums: {1}\n", _remotePath, ChecksumsDownloaded ? _checksums.Count.ToString() : "not downloaded");
        foreach (KeyValuePair<string, BundleState> pair in _bundles)
        {
            sb.AppendFormat("{0}: {1}, progress {2:0.00}{3}\n", pair.Key,
                pair.Value.Bundle != null ? "in memory" : pair.Value.Preloading ? "preloading" : "not loaded",
                pair.Value.Progress, pair.Value.IsExternal ? ", external" : string.Empty);
        }
        return sb.ToString();
    }

    protected AssetBundle GetBundle(string bundleName)
    {
        BundleState state;
        return _bundles.TryGetValue(bundleName, out state) ? state.Bundle : null;
    }

    private static Coroutine StartRoutine(IEnumerator routine)
    {
        MonoBehaviour runner = DLC.Instance != null ? (MonoBehaviour)DLC.Instance : MonoBehaviourInstance.Instance;
        return runner != null ? runner.StartCoroutine(routine) : null;
    }

    private IEnumerator DownloadingChecksums()
    {
        if (string.IsNullOrEmpty(_remotePath))
        {
            Debug.LogError("StreamedBundleLoader: no remote path to download the checksums from");
            yield break;
        }
        for (int attempt = 0; attempt < AppGlobalConstants.DLCChecksumesDownloadTryCount; ++attempt)
        {
            // The "?t=" ticks make every request's URL unique, so a cached response is not reused.
            // After DLCChecksumesDownloadTryCount failures ChecksumsDownloaded stays false, and
            // preloads keep waiting until stopped.
            WWW www = new WWW(_remotePath + "/" + ConfigMaster.CheckSumsFileName + "?t=" + DateTime.UtcNow.Ticks);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                ParseChecksums(www.text);
                ChecksumsDownloaded = true;
                if (_onChecksumsDownloaded != null)
                {
                    _onChecksumsDownloaded();
                }
                yield break;
            }
            Debug.LogWarning("StreamedBundleLoader: checksums download failed: " + www.error);
        }
    }

    private void ParseChecksums(string text)
    {
        _checksums.Clear();
        foreach (string line in text.Split('\n'))
        {
            // For example "ships = X" or "ships:X\r" both give ["ships", "X"]. Lines with fewer
            // than two parts are skipped, and a repeated name keeps its last checksum.
            string[] parts = line.Split(new[] { ' ', '\t', '=', ':', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2)
            {
                _checksums[parts[0]] = parts[1];
            }
        }
    }

    private string CachePath(string bundleName)
    {
        string checksum;
        if (!_checksums.TryGetValue(bundleName, out checksum))
        {
            return null;
        }
        // The checksum is part of the file name, e.g. Bundles/ships_X plus the extension, so a new
        // checksum means a new path and the old file is not reused.
        return Path.Combine(Path.Combine(Application.persistentDataPath, "Bundles"),
            bundleName + "_" + checksum + ConfigMaster.AssetBundlesFileExtension);
    }

    private IEnumerator Preloading(string bundleName, BundleState state, bool loadToMemory)
    {
        // The bundle path depends on the checksum, so the coroutine waits frame by frame for the
        // list unless it is stopped.
        while (!ChecksumsDownloaded && !state.Stopped)
        {
            yield return null;
        }
        string cachePath = CachePath(bundleName);
        if (!state.Stopped && cachePath == null)
        {
            Debug.LogError("StreamedBundleLoader: no checksum for bundle " + bundleName);
            state.Stopped = true;
        }
        if (!state.Stopped && !File.Exists(cachePath))
        {
            // Up to BundleDownloadTryCount attempts are made, with Progress updated every frame
            // while a download runs.
            for (int attempt = 0; attempt < AppGlobalConstants.BundleDownloadTryCount && !state.Stopped; ++attempt)
            {
                WWW www = new WWW(_remotePath + "/" + bundleName + ConfigMaster.AssetBundlesFileExtension);
                while (!www.isDone && !state.Stopped)
                {
                    state.Progress = www.progress;
                    yield return null;
                }
                if (state.Stopped)
                {
                    break;
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    // The file is written only after a whole successful download, so a failed or
                    // stopped attempt leaves no partial file in the cache.
                    Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                    File.WriteAllBytes(cachePath, www.bytes);
                    break;
                }
                Debug.LogWarning("StreamedBundleLoader: download of " + bundleName + " failed: " + www.error);
            }
        }
        if (!state.Stopped && File.Exists(cachePath))
        {
            state.Progress = 1f;
            if (loadToMemory)
            {
                WWW file = new WWW("file://" + cachePath);
                yield return file;
                if (string.IsNullOrEmpty(file.error))
                {
                    state.Bundle = file.assetBundle;
                }
            }
        }
        // Preloading is cleared on every outcome, so a later PreloadAssetBundle for this name can
        // start again.
        state.Preloading = false;
        if (state.Stopped)
        {
            // The state is removed only while the dictionary still holds this same state, so a
            // preload started after an Unload is not removed.
            if (state.Bundle == null && _bundles.ContainsKey(bundleName) && _bundles[bundleName] == state)
            {
                _bundles.Remove(bundleName);
            }
            yield break;
        }
        if (AssetBundleLoadedEvent != null)
        {
            AssetBundleLoadedEvent(bundleName);
        }
    }
}
