/*
 * Loads the scene bundles from the DLC server (see StreamedBundleLoader); a scene bundle is
 * opened into memory when its preload asks for it.
 */
using System;

public class StreamedSceneLoader : StreamedBundleLoader
{
    public StreamedSceneLoader(string remotePath, Action onChecksumsDownloaded)
        : base(remotePath, onChecksumsDownloaded)
    {
    }
}
