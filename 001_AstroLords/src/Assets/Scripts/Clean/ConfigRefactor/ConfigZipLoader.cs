/*
 * Downloads config files from the config server, each in its own coroutine with a per-try timeout
 * and a few tries. TotalProgress is the share of the files asked for since the last Reset that
 * have finished, successfully or not. With AppGlobalConstants.IsUsingZipConfigs a file is fetched
 * as "<address>.zip" and the text of its first entry is the config.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace Assets.Scripts.Clean.ConfigRefactor
{
    public static class ConfigZipLoader
    {
        private const float TryTimeoutSeconds = 30f;
        private const int TriesCount = 3;

        private static int _requestedCount;
        private static int _finishedCount;

        public static float TotalProgress
        {
            get
            {
                if (_requestedCount == 0)
                {
                    return 0f;
                }
                return (float)_finishedCount / _requestedCount;
            }
        }

        public static void Reset()
        {
            _requestedCount = 0;
            _finishedCount = 0;
        }

        /// <summary>
        /// Calls onLoaded with the config text and a null error, or with a null text and the error
        /// of the last try. The query, when not empty, is appended to the address.
        /// </summary>
        public static void Load(ConfigAssetStruct asset, string query, Action<string, string> onLoaded)
        {
            _requestedCount++;
            if (asset.uri == null)
            {
                _finishedCount++;
                onLoaded(null, "No config server for " + asset.ConfigName);
                return;
            }

            string url = asset.uri.ToString();
            if (AppGlobalConstants.IsUsingZipConfigs)
            {
                url += ".zip";
            }
            if (!string.IsNullOrEmpty(query))
            {
                url += "?" + query;
            }
            MonoBehaviourInstance.Instance.StartCoroutine(Downloading(url, onLoaded));
        }

        private static IEnumerator Downloading(string url, Action<string, string> onLoaded)
        {
            string error = null;
            for (int tryInd = 0; tryInd < TriesCount; tryInd++)
            {
                WWW www = new WWW(url);
                float startTime = Time.realtimeSinceStartup;
                while (!www.isDone && Time.realtimeSinceStartup - startTime < TryTimeoutSeconds)
                {
                    yield return null;
                }

                if (!www.isDone)
                {
                    error = "Timed out downloading " + url;
                }
                else if (!string.IsNullOrEmpty(www.error))
                {
                    error = www.error + " (" + url + ")";
                }
                else
                {
                    string text = AppGlobalConstants.IsUsingZipConfigs ? UnzipFirstEntry(www.bytes) : www.text;
                    www.Dispose();
                    _finishedCount++;
                    onLoaded(text, null);
                    yield break;
                }
                www.Dispose();
                Debug.LogWarning("Config download try " + (tryInd + 1) + " failed: " + error);
            }

            _finishedCount++;
            onLoaded(null, error);
        }

        private static string UnzipFirstEntry(byte[] bytes)
        {
            using (var zip = new ZipInputStream(new MemoryStream(bytes)))
            {
                if (zip.GetNextEntry() == null)
                {
                    return string.Empty;
                }
                using (var reader = new StreamReader(zip, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
