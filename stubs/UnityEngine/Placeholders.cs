// Stands in for the Unity engine's assets and Resources: shaders, materials, textures and text assets are blank holders; Resources.Load gives placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which gives null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { if (source != null) { shader = source.shader; foreach (var p in source.props) props[p.Key] = p.Value; } }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        T Get<T>(string n, T d) { object v; return props.TryGetValue(n, out v) && v is T ? (T)v : d; }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public void SetFloat(string n, float v) { props[n] = v; }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public void SetMatrix(string n, Matrix4x4 m) { props[n] = m; }
        public void SetTextureOffset(string n, Vector2 o) { props[n + "_Offset"] = o; }
    }
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; private set; } = "";
    }

    public sealed class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static void Clear() { cache.Clear(); assets.Clear(); }

        internal static Object Blank(Type type)
        {
            if (type == null || type == typeof(Object) || type == typeof(GameObject)) return new GameObject("Placeholder", true);
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(type.Name, true).GetComponent(type);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(1, 1);
            if (type == typeof(Material)) return new Material((Shader)null);
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            return (Object)Activator.CreateInstance(type, true);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        /// <summary>
        /// A path with no asset gives a blank placeholder named after the path's last part in this
        /// stub, unlike Unity, which gives null.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            Object o;
            if (assets.TryGetValue(path, out o) && o != null)
            {
                if (type.IsInstanceOfType(o)) return o;
                if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
            }
            var key = type.FullName + "|" + path;
            if (cache.TryGetValue(key, out o) && o != null) return o;
            o = Blank(type);
            if (o != null)
            {
                var slash = path.LastIndexOf('/');
                o.name = slash < 0 ? path : path.Substring(slash + 1);
                cache[key] = o;
            }
            return o;
        }
        /// <summary>
        /// This frees nothing in this stub, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object o) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { doneFlag = true }; }
    }
}
