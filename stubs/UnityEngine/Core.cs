// Stands in for the Unity engine's object model: Object, Component, Behaviour, MonoBehaviour, GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int lastId;
        readonly int instanceId = System.Threading.Interlocked.Increment(ref lastId);
        string objectName = "";
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }
        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null)) return !Alive(b);
            if (ReferenceEquals(b, null)) return !Alive(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }
        public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null); }
        public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type).ToArray(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T)).Cast<T>().ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.transform : null; } }
        internal override string GetName() { return go != null ? go.name : base.GetName(); }
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string m) { go.SendMessage(m); }
        public void SendMessage(string m, SendMessageOptions o) { go.SendMessage(m, o); }
        public void SendMessage(string m, object v, SendMessageOptions o) { go.SendMessage(m, v, o); }
        public void SendMessageUpwards(string m) { go.SendMessageUpwards(m, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string m, SendMessageOptions o) { go.SendMessageUpwards(m, o); }
        public void SendMessageUpwards(string m, object v, SendMessageOptions o) { go.SendMessageUpwards(m, v, o); }
        public void BroadcastMessage(string m, SendMessageOptions o) { go.BroadcastMessage(m, null, o); }
        public void BroadcastMessage(string m, object v, SendMessageOptions o) { go.BroadcastMessage(m, v, o); }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set { if (enabledFlag == value) return; enabledFlag = value; if (this is MonoBehaviour) Engine.Refresh((MonoBehaviour)this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.Root == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Any(i => i.owner == this && i.method == methodName); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, inScene = true, placeholder, keepOnLoad;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        /// <summary>
        /// With asPlaceholder true, the object stays out of Engine.gameObjects and its
        /// activeInHierarchy is false, so GameObject.Find and FindWithTag skip it; the public
        /// constructors always pass false.
        /// </summary>
        internal GameObject(string name, bool asPlaceholder)
        {
            this.name = name;
            inScene = !asPlaceholder;
            placeholder = asPlaceholder;
            var t = new Transform();
            t.go = this;
            components.Add(t);
            if (inScene) Engine.gameObjects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, whereas Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag and null becomes "Untagged", unlike Unity, which throws
        /// for a tag not defined in its tag settings.
        /// </summary>
        public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get { for (var t = transform; t != null; t = t.parentT) if (!t.go.activeFlag) return false; return inScene && !destroyed; }
        }
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Engine.RefreshTree(this);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public Component AddComponent(Type type) { return Engine.AddComponent(this, type, -1); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal IEnumerable<Component> Live { get { return components.Where(c => !c.destroyed); } }
        /// <summary>
        /// When no live component matches, the result comes from Engine.AutoAdd rather than Unity's
        /// plain null, and the renderer, collider and other shortcut properties go through this
        /// path too.
        /// </summary>
        public Component GetComponent(Type type) { return Live.FirstOrDefault(type.IsInstanceOfType) ?? Engine.AutoAdd(this, type); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return Live.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type); }
        public T[] GetComponents<T>() { return Live.OfType<T>().ToArray(); }

        IEnumerable<Component> InChildren(bool includeInactive)
        {
            return transform.SelfAndDescendants().Where(t => includeInactive || t.go.activeInHierarchy || !t.go.inScene).SelectMany(t => t.go.Live);
        }
        public T GetComponentInChildren<T>()
        {
            return (T)(object)(InChildren(false).FirstOrDefault(typeof(T).IsInstanceOfType) ?? Engine.AutoAdd(this, typeof(T)));
        }
        public T[] GetComponentsInChildren<T>() { return InChildren(false).OfType<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(includeInactive).OfType<T>().ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
                if (t.go.activeInHierarchy || !t.go.inScene)
                    foreach (var c in t.go.Live.OfType<T>()) return c;
            return default(T);
        }

        public void SendMessage(string m) { SendMessage(m, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string m, object v) { SendMessage(m, v, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string m, SendMessageOptions o) { SendMessage(m, null, o); }
        public void SendMessage(string m, object v, SendMessageOptions o) { Engine.Send(new[] { this }, m, v, o); }
        public void SendMessageUpwards(string m, SendMessageOptions o) { SendMessageUpwards(m, null, o); }
        public void SendMessageUpwards(string m, object v, SendMessageOptions o)
        {
            var list = new List<GameObject>();
            for (var t = transform; t != null; t = t.parentT) list.Add(t.go);
            Engine.Send(list, m, v, o);
        }
        public void BroadcastMessage(string m, object v, SendMessageOptions o)
        {
            Engine.Send(transform.SelfAndDescendants().Select(t => t.go).Where(g => g.activeInHierarchy || !g.inScene), m, v, o);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            var rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (var g in Engine.gameObjects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (slash < 0 && !name.StartsWith("/")) { if (g.name == name) return g; continue; }
                if (g.transform.parentT != null || g.name != rootName) continue;
                var t = slash < 0 ? g.transform : g.transform.Find(path.Substring(slash + 1));
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
        /// <summary>
        /// Unity throws for a tag not defined in its tag settings; here an unknown tag simply
        /// matches nothing and gives null.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return Engine.gameObjects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.tagValue == tag);
        }
    }
}
