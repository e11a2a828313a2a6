// Stands in for the Unity engine's camera, audio, animation, particles, line renderer and physics queries: state holders that render, play and hit nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

    public class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); } }
        /// <summary>
        /// Here current always equals main, while in Unity it is the camera now rendering and is
        /// null outside rendering.
        /// </summary>
        public static Camera current { get { return main; } }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public DepthTextureMode depthTextureMode { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        Rect pixelRect { get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        public float aspect { get { return pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; } }

        // View space: the camera's own axes, unscaled; z is the depth along its forward.
        Vector3 ToView(Vector3 world)
        {
            var v = transform.InverseTransformPoint(world);
            var s = transform.lossyScale;
            return new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);
        }
        Vector3 FromView(Vector3 view)
        {
            var s = transform.lossyScale;
            return transform.TransformPoint(new Vector3(view.x / s.x, view.y / s.y, view.z / s.z));
        }
        Vector2 HalfExtents(float depth)
        {
            float h = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Vector2(h * aspect, h);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = ToView(p);
            var e = HalfExtents(v.z);
            return new Vector3(e.x == 0 ? 0.5f : (v.x / e.x + 1f) * 0.5f, e.y == 0 ? 0.5f : (v.y / e.y + 1f) * 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var e = HalfExtents(p.z);
            return FromView(new Vector3((p.x * 2f - 1f) * e.x, (p.y * 2f - 1f) * e.y, p.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewport(p)); }
        Vector3 ScreenToViewport(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Ray ScreenPointToRay(Vector3 p)
        {
            var v = ScreenToViewport(p);
            var a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            var b = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
            return new Ray(a, b - a);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }
    public class AudioSource : Behaviour
    {
        float startedAt = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get { return startedAt >= 0 && clip != null && (loop || Time.time - startedAt < clip.length); } }
        public void Play() { startedAt = Time.time; }
        public void Stop() { startedAt = -1f; }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
    public class AnimationState
    {
        internal float startedAt = -1f;
        internal AnimationClip clip;
        internal string name;
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public WrapMode wrapMode { get; set; }
    }
    // Its clips are blank: a state is made on first use, with length 0 unless the clip says otherwise.
    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        /// <summary>
        /// An unknown name gets a new state with a blank clip here, while Unity's indexer returns
        /// null for a name with no clip.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                var s = states.FirstOrDefault(x => x.name == name);
                if (s == null) states.Add(s = new AnimationState { name = name, clip = clip != null && clip.name == name ? clip : new AnimationClip { name = name } });
                return s;
            }
        }
        public bool IsPlaying(string name)
        {
            var s = states.FirstOrDefault(x => x.name == name);
            return s != null && s.enabled && (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || Time.time - s.startedAt < s.length / Math.Max(0.0001f, Math.Abs(s.speed)));
        }
        public bool Play() { return clip != null && Play(clip.name); }
        /// <summary>
        /// This always returns true here, while Unity returns false when the animation has no clip
        /// of that name.
        /// </summary>
        public bool Play(string name)
        {
            var s = this[name];
            s.enabled = true; s.startedAt = Time.time; s.time = 0f;
            return true;
        }
        /// <summary>
        /// The switch happens at once with no fade, unlike Unity, which blends the animations over
        /// a fade time.
        /// </summary>
        public void CrossFade(string name) { Play(name); }
        public void Stop() { foreach (var s in states) s.enabled = false; }
    }

    public class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public bool enableEmission { get; set; } = true;
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2]; // two positions, as the engine gives a new line
        float startWidth = 1f, endWidth = 1f;
        Color startColor = Color.white, endColor = Color.white;
        public void SetVertexCount(int count) { Array.Resize(ref points, Math.Max(0, count)); }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = names.IndexOf(name);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            // An unknown name becomes a new layer here, up to 32 names, while Unity returns -1 for
            // any name not set up in its layer settings.
            names.Add(name);
            return names.Count - 1;
        }
    }

    public struct RaycastHit
    {
        public float distance { get; set; }
        public Collider collider { get; set; }
    }
    public class Rigidbody : Component
    {
        public bool freezeRotation { get; set; }
    }
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }
    /// <summary>
    /// Every query here misses and returns an empty hit, whereas Unity tests the ray or line
    /// against the scene's colliders.
    /// </summary>
    public class Physics
    {
        public static bool Raycast(Ray ray) { return false; }
        public static bool Raycast(Ray ray, float distance) { return false; }
        public static bool Raycast(Ray ray, float distance, int layerMask) { return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { hit = new RaycastHit(); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { hit = new RaycastHit(); return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) { hit = new RaycastHit(); return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) { hit = new RaycastHit(); return false; }
    }

    public sealed class QualitySettings
    {
        static int level = 3;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, 5); }
    }
}
