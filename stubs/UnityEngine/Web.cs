// Stands in for the Unity engine's WWW and WWWForm: real HTTP requests on a background thread; downloaded assets are blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        volatile bool done;
        volatile float progressValue;
        byte[] body = new byte[0];
        string errorText;
        readonly Dictionary<string, string> headersIn = new Dictionary<string, string>();

        // Mono's HttpWebRequest waits on pool tasks; with the pool at its default size a burst of downloads
        // starves it, and the game's sends through BeginInvoke with it.
        static WWW() { int w, io; ThreadPool.GetMinThreads(out w, out io); ThreadPool.SetMinThreads(Math.Max(w, 128), Math.Max(io, 128)); }

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var sent = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            // A thread of its own, as the engine's downloads take none of the .NET pool, which the game's
            // BeginInvoke calls need; Mono's blocking request still runs its I/O there (see the static constructor).
            new Thread(() => Run(postData, sent)) { IsBackground = true }.Start();
        }
        static Dictionary<string, string> ToDictionary(Hashtable h)
        {
            var d = new Dictionary<string, string>();
            if (h != null) foreach (DictionaryEntry e in h) d[e.Key.ToString()] = e.Value == null ? "" : e.Value.ToString();
            return d;
        }

        void Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = WebRequest.Create(url);
                var http = request as HttpWebRequest;
                if (postData != null) request.Method = "POST";
                foreach (var h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value;
                    else if (http != null && string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) http.UserAgent = h.Value;
                    else if (http != null && string.Equals(h.Key, "Accept", StringComparison.OrdinalIgnoreCase)) http.Accept = h.Value;
                    else try { request.Headers[h.Key] = h.Value; } catch (ArgumentException) { }
                }
                if (postData != null)
                {
                    if (request.ContentType == null) request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = postData.Length;
                    using (var s = request.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                using (var response = request.GetResponse()) Read(response);
            }
            catch (WebException e)
            {
                var r = e.Response as HttpWebResponse;
                if (r != null)
                {
                    using (r) Read(r);
                    errorText = (int)r.StatusCode + " " + r.StatusDescription;
                }
                else errorText = e.Message;
            }
            catch (Exception e) { errorText = e.Message; }
            progressValue = 1f;
            done = true;
        }

        void Read(WebResponse response)
        {
            var http = response as HttpWebResponse;
            if (http != null) headersIn["STATUS"] = "HTTP/" + http.ProtocolVersion + " " + (int)http.StatusCode + " " + http.StatusDescription;
            foreach (string key in response.Headers.AllKeys) headersIn[key.ToUpperInvariant()] = response.Headers[key];
            using (var s = response.GetResponseStream())
            using (var m = new MemoryStream())
            {
                var buffer = new byte[16384];
                int n;
                long total = response.ContentLength;
                while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    m.Write(buffer, 0, n);
                    if (total > 0) progressValue = Math.Min(0.99f, (float)m.Length / total);
                }
                body = m.ToArray();
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public float progress { get { return progressValue; } }
        public string error { get { return done ? errorText : null; } }
        public byte[] bytes { get { return done ? body : new byte[0]; } }
        public string text
        {
            get
            {
                var b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Dictionary<string, string> responseHeaders { get { return done ? new Dictionary<string, string>(headersIn) : new Dictionary<string, string>(); } }
        /// <summary>
        /// A new 1x1 texture: the downloaded bytes are never decoded, unlike Unity, where this
        /// gives the image read from the response.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(1, 1); } }
        /// <summary>
        /// The same 1x1 texture as above, where Unity makes one that cannot be read back from
        /// script.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }
        /// <summary>
        /// An empty clip, not one built from the downloaded audio as in Unity.
        /// </summary>
        public AudioClip audioClip { get { return new AudioClip(); } }
        /// <summary>
        /// An empty bundle whatever was downloaded, where Unity loads the bundle from the response
        /// bytes.
        /// </summary>
        public AssetBundle assetBundle { get { return new AssetBundle(); } }
        /// <summary>
        /// Does nothing, so the request runs on to its end, whereas Unity's Dispose aborts a
        /// download still in progress.
        /// </summary>
        public void Dispose() { }

        internal static string Escape(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string[]> files = new List<string[]>();
        readonly List<byte[]> fileData = new List<byte[]>();
        readonly string boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e) { fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? ""))); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add(new[] { fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream" });
            fileData.Add(contents ?? new byte[0]);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", files.Count > 0 ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                var m = new MemoryStream();
                if (files.Count == 0)
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        var part = (i > 0 ? "&" : "") + WWW.Escape(fields[i].Key) + "=";
                        Write(m, part);
                        Write(m, WWW.Escape(Encoding.UTF8.GetString(fields[i].Value)));
                    }
                    return m.ToArray();
                }
                foreach (var f in fields)
                {
                    Write(m, "--" + boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n");
                    m.Write(f.Value, 0, f.Value.Length);
                    Write(m, "\r\n");
                }
                for (int i = 0; i < files.Count; i++)
                {
                    Write(m, "--" + boundary + "\r\nContent-Type: " + files[i][2] + "\r\nContent-disposition: form-data; name=\"" + files[i][0] + "\"; filename=\"" + files[i][1] + "\"\r\n\r\n");
                    m.Write(fileData[i], 0, fileData[i].Length);
                    Write(m, "\r\n");
                }
                Write(m, "--" + boundary + "--\r\n");
                return m.ToArray();
            }
        }
        static void Write(Stream s, string text) { var b = Encoding.UTF8.GetBytes(text); s.Write(b, 0, b.Length); }
    }


    public class AssetBundle : Object
    {
        /// <summary>
        /// A blank object in place of the bundle's main asset that Unity would load from it.
        /// </summary>
        public Object mainAsset { get { return Resources.Blank(typeof(GameObject)); } }
        /// <summary>
        /// Does nothing, where Unity frees the bundle and, when asked, the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
