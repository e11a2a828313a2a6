/*
 * Downloads remote pictures into UITexture views and caches the results in a most-recent-first
 * list capped by ConfigGeneralVisualization's MaxDownloadedPics. GetPicture first detaches the
 * view from any earlier download. It then either joins an existing entry for the same URL, or
 * creates a new one, inserts it at the front, evicts one entry if the cap is exceeded and starts a
 * WWW coroutine. Each PicDownload holds its views and pending callbacks. When the download
 * finishes it assigns the texture to every view and reports the result once to each callback,
 * while Destroy clears the views and reports failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PicturesDownloadManager
{
    public static int MaxCachedPicturesCount
    {
        get { return ConfigGeneralVisualization.Instance.MaxDownloadedPics; }
    }

    /// <summary>
    /// One cached URL with the views it feeds and the callbacks waiting for its result.
    /// IsDownloading stays true until the result arrives or the entry is destroyed.
    /// </summary>
    private class PicDownload
    {
        public readonly string URL;

        private List<Action<bool>> _onResponse;
        private List<UITexture> _views;
        bool _isDestroyed;

        public PicDownload(string URL, UITexture view, Action<bool> onResponse)
        {
            this.URL = URL;
            this._onResponse = new List<Action<bool>>();
            AddResponse(onResponse);
            Pic = null;
            IsDownloading = true;
            _views = new List<UITexture>() {};
            if (view != null)
            {
                _views.Add(view);
            }
            _isDestroyed = false;
            Debug.Log(string.Format("new PicDownload({0}, {1})", URL, view.GetFullName()));
        }

        private IEnumerable<Action<bool>> OnResponse
        {
            get { return _onResponse; }
        }

        public Texture2D Pic { get; private set; }

        public bool IsDownloading { get; private set; }

        public bool ActiveViewsExist()
        {
            foreach (var view in _views)
            {
                if (view != null && (view.gameObject != null) && view.gameObject.activeInHierarchy)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddResponse(Action<bool> onResponse)
        {
            if (onResponse != null)
            {
                _onResponse.Add(onResponse);
            }
        }

        public void AddView(UITexture view)
        {
            _views.Add(view);
            Debug.Log(string.Format("AddView({0}, {1})", URL, view.GetFullName()));
        }

        public void RemoveView(UITexture view)
        {
            _views.Remove(view);
        }

        /// <summary>
        /// Does nothing once the entry has been destroyed, so a download that finishes after
        /// eviction touches no view. Callbacks receive true only for a non-null texture and are
        /// then cleared so each fires once.
        /// </summary>
        public void OnTextureDownloaded(Texture2D texture)
        {
            if (_isDestroyed)
            {
                return;
            }
            IsDownloading = false;
            Pic = texture;
            string viewsList = string.Empty;
            foreach (var view in _views)
            {
                if (view != null)
                {
                    view.mainTexture = texture;
                    viewsList += view.GetFullName() + " ";
                }
            }
            foreach (var response in _onResponse)
            {
                response(texture != null);
            }
            _onResponse.Clear();
            Debug.Log(string.Format("OnTextureDownloaded({0}, {1})", URL, viewsList));
        }

        /// <summary>
        /// Reports false to pending callbacks and marks the entry destroyed, so later calls to
        /// Destroy or OnTextureDownloaded do nothing.
        /// </summary>
        public void Destroy()
        {
            if (_isDestroyed)
            {
                return;
            }
            IsDownloading = false;
            Pic = null;
            string viewsList = string.Empty;
            foreach (var view in _views)
            {
                if (view != null)
                {
                    view.mainTexture = null;
                    viewsList += view.GetFullName() + " ";
                }
            }
            foreach (var response in _onResponse)
            {
                response(false);
            }
            _onResponse.Clear();
            _isDestroyed = true;
            Debug.Log(string.Format("Destroy({0}, {1})", URL, viewsList));
        }
    }

    static private List<PicDownload> _pics = new List<PicDownload>();

    public static void Clear()
    {
        _pics.Clear();
    }

    public static void Init()
    {
        Clear();        
    }

    static private void RemoveView(UITexture view)
    {
        foreach (var download in _pics)
        {
            download.RemoveView(view);
        }
    }

    /// <summary>
    /// A view belongs to at most one download: removing it everywhere first stops an older URL's
    /// result from overwriting it later.
    /// </summary>
    public static void GetPicture(string url, UITexture view, Action<bool> onResponse)
    {
        if (view != null)
        {
            RemoveView(view);
        }

        foreach (var download in _pics)
        {
            if (download.URL == url)
            {
                if (view != null)
                {
                    download.AddView(view);
                }
                // While the same URL is still downloading, the callback waits. Otherwise the
                // cached texture is applied and the callback fires at once, with false if the
                // earlier download failed.
                if (download.IsDownloading)
                {
                    download.AddResponse(onResponse);
                }
                else
                {
                    if (view != null)
                    {
                        view.mainTexture = download.Pic;                        
                    }
                    if (onResponse != null)
                    {
                        onResponse(download.Pic != null);
                    }
                }
                return;
            }
        }

        Debug.Log("pics count = " + _pics.Count);

        PicDownload newDownload = new PicDownload(url, view, onResponse);
        _pics.Insert(0, newDownload);//add to start

        // Eviction removes the entry nearest the end, which is the oldest, among those with no
        // active views, or the very last entry if all have one. With a cap of 3 and four entries
        // where indices 1 and 2 have no active views, the scan ends on index 2 and that one is
        // destroyed.
        if (_pics.Count > MaxCachedPicturesCount)
        {
            int forRemovingInd = _pics.Count - 1;
            for (int i = 0; i < _pics.Count; i++)
            {
                if (!_pics[i].ActiveViewsExist())
                {
                    forRemovingInd = i;
                }
            }
            _pics[forRemovingInd].Destroy();
            _pics.RemoveAt(forRemovingInd);
        }

        MonoBehaviourInstance.Instance.StartCoroutine(DownloadingPic(url, (Texture2D texture) => { newDownload.OnTextureDownloaded(texture); }));        
    }

    private static IEnumerator DownloadingPic(string url, Action<Texture2D> onResponse)
    {
        WWW www = new WWW(url);
        yield return www;
        // On error the callback gets null, which PicDownload reports as failure; the WWW is
        // disposed in both cases.
        if (string.IsNullOrEmpty(www.error))
        {
            if (onResponse != null)
            {
                onResponse(www.textureNonReadable);                
            }
        }
        else
        {
            Debug.Log(string.Format("Pic downloading failed, error = {0}, url={1}", www.error, www.url));
            if (onResponse != null)
            {
                onResponse(null);
            }
        }
        www.Dispose();
    }


}
