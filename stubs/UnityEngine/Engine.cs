// Stands in for the Unity engine's runtime: lifecycle messages, frame loop, coroutines, invokes, destruction, level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal string methodName;
        internal bool done;
        internal object wait;
        internal float waitUntil;
        internal int yieldFrame;
    }
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool doneFlag;
        public bool isDone { get { return doneFlag; } }
        /// <summary>
        /// Progress here is only ever 0 or 1, jumping to 1 when the pending load is processed,
        /// unlike Unity, which reports fractional progress while the load runs.
        /// </summary>
        public float progress { get { return doneFlag ? 1f : 0f; } }
    }

    internal static partial class Engine
    {
        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float due, rate; }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // ---- time ----
        internal static float time, deltaTime, fixedTime, timeScale = 1f, fixedDeltaTime = 0.02f;
        const float maximumDeltaTime = 0.3333333f;
        internal static int frameCount;
        internal static bool inFixedStep;
        internal static System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        // ---- levels ----
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<string> levelNames = new List<string>();
        internal static string loadedLevelName = "";
        static string pendingLevel;
        static bool pendingAdditive;
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static List<MonoBehaviour> loading;

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            MethodInfo zero = null, one = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 && zero == null) zero = m;
                    else if (ps.Length == 1 && one == null && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) one = m;
                }
            return arg != null ? one ?? zero : zero ?? one;
        }

        static MethodInfo Message(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!messageCache.TryGetValue(type, out byName)) messageCache[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (!byName.TryGetValue(name, out m))
            {
                m = FindMethod(type, name, null);
                if (m != null && m.GetParameters().Length != 0) m = null;
                byName[name] = m;
            }
            return m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Message(mb.GetType(), name);
            if (m != null) Invoke(mb, m, null);
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(mb, args) as IEnumerator;
                if (r != null && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, r, m.Name);
            }
            // As the engine does, a script's exception is logged and the frame goes on.
            catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var g in targets.ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    var m = FindMethod(mb.GetType(), name, value);
                    if (m == null) continue;
                    received = true;
                    var ps = m.GetParameters();
                    object arg = value;
                    if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
                    Invoke(mb, m, ps.Length == 0 ? null : new[] { arg });
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- lifecycle ----
        internal static Component AddComponent(GameObject go, Type type, int wireDepth)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: can't add " + type);
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !go.Live.Any(req.IsInstanceOfType) && !req.IsAbstract) AddComponent(go, req, wireDepth);
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            c.go = go;
            go.components.Add(c);
            if (wireDepth >= 0) Wire(c, go, wireDepth);
            if (wireDepth >= 0 && StandInEngine.Art != null) StandInEngine.Art(c);
            var mb = c as MonoBehaviour;
            if (mb != null && go.inScene)
            {
                behaviours.Add(mb);
                Refresh(mb);
            }
            return c;
        }

        static int autoAdding;
        internal static Component AutoAdd(GameObject go, Type type)
        {
            if (!go.placeholder || go.destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform)) return null;
            // A blank component's wiring wakes blank scripts that ask for more: past a few levels they come unwired.
            autoAdding++;
            try { return AddComponent(go, type, autoAdding > 3 ? -1 : 1); }
            finally { autoAdding--; }
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null || !mb.go.inScene) return;
            if (loading != null) { if (!loading.Contains(mb)) loading.Add(mb); return; }
            bool act = mb.go.activeInHierarchy;
            if (act && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed) return;
                act = mb.go.activeInHierarchy;
            }
            bool should = act && mb.enabled;
            if (should && !mb.live) { mb.live = true; Call(mb, "OnEnable"); }
            else if (!should && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
            if (!act) StopCoroutines(mb, c => true);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (!go.inScene) return;
            foreach (var t in go.transform.SelfAndDescendants().ToArray())
                foreach (var mb in t.go.components.OfType<MonoBehaviour>().ToArray()) Refresh(mb);
        }

        internal static void MoveIntoScene(GameObject root)
        {
            var all = root.transform.SelfAndDescendants().Select(t => t.go).ToArray();
            foreach (var g in all) { g.inScene = true; gameObjects.Add(g); }
            foreach (var g in all) behaviours.AddRange(g.components.OfType<MonoBehaviour>());
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                var all = go.transform.SelfAndDescendants().ToArray();
                var mbs = all.SelectMany(t => t.go.components.OfType<MonoBehaviour>()).ToArray();
                foreach (var mb in mbs) if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                foreach (var mb in mbs) if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                foreach (var t in all)
                {
                    t.go.destroyed = true;
                    foreach (var c in t.go.components) Forget(c);
                }
                gameObjects.RemoveAll(g => g.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
                return;
            }
            if (obj is Transform) { Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); return; }
            var comp = obj as Component;
            if (comp != null)
            {
                var mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                Forget(comp);
                comp.go.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutines(mb, x => true);
            invokes.RemoveAll(i => i.owner == mb);
        }

        // ---- coroutines and invokes ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, Root = routine, methodName = methodName };
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    foreach (var waiter in coroutines.ToArray())
                        if (waiter.wait == co && !waiter.done) { waiter.wait = null; Step(waiter); }
                    return;
                }
                var cur = top.Current;
                if (cur is IEnumerator) { co.stack.Push((IEnumerator)cur); continue; }
                if (cur is Coroutine && ((Coroutine)cur).done) continue;
                co.wait = cur;
                co.yieldFrame = frameCount;
                var w = cur as WaitForSeconds;
                co.waitUntil = w != null ? time + w.seconds : 0f;
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines) if (c.owner == owner && match(c)) c.done = true;
        }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && ready(co)) { co.wait = null; Step(co); }
            coroutines.RemoveAll(c => c.done);
        }

        static bool ReadyAfterUpdate(Coroutine co)
        {
            if (co.yieldFrame >= frameCount) return false;
            var w = co.wait;
            if (w == null) return true;
            if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
            if (w is WaitForSeconds) return time >= co.waitUntil;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = time + delay, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.due > time || !invokes.Contains(i) || i.owner.destroyed || !i.owner.go.activeInHierarchy) continue;
                if (i.rate < 0) invokes.Remove(i);
                else i.due = Math.Max(i.due + Math.Max(i.rate, 0.0001f), time);
                var m = FindMethod(i.owner.GetType(), i.method, null);
                if (m == null || m.GetParameters().Length != 0) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                Invoke(i.owner, m, null);
            }
        }

        // ---- frame loop ----
        static void ForLive(string message, bool needStarted)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.live && !mb.destroyed && (!needStarted || mb.started)) Call(mb, message);
        }

        internal static void Frame(float dt)
        {
            frameCount++;
            // Destroyed between frames (by the host's input): as at the end of the frame that took the input, before a load it asked for.
            DestroyDue(time);
            deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
            Input.NextFrame();
            ProcessLoad();

            int steps = 0;
            while (fixedDeltaTime > 0 && fixedTime + fixedDeltaTime <= time + 1e-5f && steps++ < 20)
            {
                fixedTime += fixedDeltaTime;
                inFixedStep = true;
                ForLive("FixedUpdate", true);
                inFixedStep = false;
                RunCoroutines(c => c.wait is WaitForFixedUpdate);
            }
            if (fixedTime + fixedDeltaTime <= time) fixedTime = time;

            foreach (var mb in behaviours.ToArray())
                if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            ForLive("Update", true);
            RunInvokes();
            RunCoroutines(ReadyAfterUpdate);
            ForLive("LateUpdate", true);
            RunCoroutines(c => c.wait is WaitForEndOfFrame);

            DestroyDue(time);
            ProcessLoad();
        }

        static void DestroyDue(float now)
        {
            var due = destroyQueue.Where(d => d.Value <= now).ToArray();
            destroyQueue.RemoveAll(d => d.Value <= now);
            foreach (var d in due) DestroyNow(d.Key);
        }

        // ---- levels ----
        internal static void RequestLoad(string name, bool additive, AsyncOperation op)
        {
            pendingLevel = name;
            pendingAdditive = additive;
            if (op != null) pendingOps.Add(op);
        }

        static void ProcessLoad()
        {
            if (pendingLevel == null) return;
            var name = pendingLevel;
            bool additive = pendingAdditive;
            pendingLevel = null;
            // A level with no registered contents still clears the current root objects and
            // renames the loaded level in this stub, whereas Unity refuses to load a scene missing
            // from the build settings and leaves the current scene in place.
            if (!additive)
            {
                foreach (var g in gameObjects.Where(g => g.transform.parentT == null && !g.keepOnLoad).ToArray()) DestroyNow(g);
                loadedLevelName = name;
            }
            if (!levelNames.Contains(name)) levelNames.Add(name);
            Action populate;
            if (scenes.TryGetValue(name, out populate))
            {
                // As a scene load does, every object is in place before the first Awake.
                loading = new List<MonoBehaviour>();
                try { populate(); }
                catch (Exception e) { Debug.LogException(e); }
                var placed = loading;
                loading = null;
                foreach (var mb in placed) Refresh(mb);
            }
            else Debug.LogWarning("Level '" + name + "' has no registered contents; loaded empty.");
            foreach (var op in pendingOps) op.doneFlag = true;
            pendingOps.Clear();
            int index = levelNames.IndexOf(name);
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.live) continue;
                var m = FindMethod(mb.GetType(), "OnLevelWasLoaded", index);
                if (m != null && m.GetParameters().Length == 1) Invoke(mb, m, new object[] { index });
            }
        }

        internal static void ResetAll()
        {
            foreach (var g in gameObjects.Where(g => g.transform.parentT == null).ToArray())
            {
                try { DestroyNow(g); } catch (Exception e) { Debug.LogException(e); }
            }
            gameObjects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            scenes.Clear(); levelNames.Clear(); pendingOps.Clear();
            pendingLevel = null;
            loading = null;
            loadedLevelName = "";
            time = deltaTime = fixedTime = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
            clock = System.Diagnostics.Stopwatch.StartNew();
        }

        // ---- finding ----
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
                return gameObjects.Where(g => !g.destroyed && g.activeInHierarchy).Cast<Object>();
            return gameObjects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.Live).Where(type.IsInstanceOfType).Cast<Object>();
        }
    }
}
