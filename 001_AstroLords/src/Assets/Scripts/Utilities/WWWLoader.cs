/*
 * Starts a WWW request and later gives a callback either the downloaded bytes or an error message.
 * Load returns the request at once, so callers can watch its progress. The wait is an iterator on
 * a lazily created hidden WWWLoader and runs as a coroutine on the shared MonoBehaviourInstance.
 * The request is disposed before the callback runs.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public sealed class WWWLoader : MonoBehaviour
    {
        private static WWWLoader _instance;

        private static WWWLoader SingletoneInstance
        {
            get
            {
                if (_instance == null)
                {
                    // create singleton gameObject
                    _instance = new GameObject("_WWWLoader").AddComponent(typeof (WWWLoader)) as WWWLoader;
                }
                return _instance;
            }
        }

        public static WWW Load(string url, Action<byte[], string> onDownloadComplete)
        {
            var www = new WWW(url);
            MonoBehaviourInstance.Instance.StartCoroutine(SingletoneInstance.WaitForLoad(www, onDownloadComplete));
            return www;
        }

        IEnumerator WaitForLoad(WWW www, Action<byte[], string> onDownloadComplete)
        {
            yield return www;
            string errorMessage = null;
            // On error the callback gets an empty array, not null, along with the message; on
            // success the message stays null.
            byte[] bytesArray = new byte[0];
            if (!string.IsNullOrEmpty(www.error))
            {
                errorMessage = "WWWLoader Error - \"" + www.url + "\" : " + www.error;
            }
            else
            {
                bytesArray = www.bytes;
            }
            www.Dispose();

            onDownloadComplete(bytesArray, errorMessage);
        }

        public static string CahcedFileNameByUrl(string url)
        {
            return string.Format("Temp/{0}.txt", PathUtils.getNameWithoutExtensionByPath(url));
        }
    }
}
