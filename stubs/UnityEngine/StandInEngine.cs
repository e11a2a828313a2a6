// The host-facing control of the engine stand-in: settings, scenes, placing components, running frames, feeding input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class StandInEngine
    {
        static string Base { get { return Path.Combine(Path.GetTempPath(), "StandInEngine"); } }

        public static string PlayerPrefsPath { get; set; } = Path.Combine(Base, "playerprefs.txt");
        public static string PersistentDataPath { get; set; } = Path.Combine(Base, "persistent");
        public static string DataPath { get; set; } = Path.Combine(Base, "data");
        public static string DeviceUniqueIdentifier { get; set; } = "standin-device-0001";
        public static int ScreenWidth { get; set; } = 1280;
        public static int ScreenHeight { get; set; } = 720;
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;
        public static string SrcValue { get; set; } = "";
        public static bool IsDebugBuild { get; set; } = true;
        public static bool LogToConsole { get; set; } = true;
        public static bool QuitRequested { get; internal set; }

        public static event Action<string, string, LogType> LogMessage
        {
            add { Debug.Logged += value; }
            remove { Debug.Logged -= value; }
        }

        public static void RegisterScene(string name, Action populate)
        {
            Engine.scenes[name] = populate;
            if (!Engine.levelNames.Contains(name)) Engine.levelNames.Add(name);
        }

        public static T Place<T>(string objectPath) where T : Component { return (T)Place(typeof(T), objectPath); }
        public static Component Place(Type type, string objectPath)
        {
            Transform parent = null;
            GameObject go = null;
            foreach (var part in objectPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Transform found = null;
                if (parent != null) found = parent.Find(part);
                else foreach (var g in Engine.gameObjects)
                        if (!g.destroyed && g.transform.parentT == null && g.name == part) { found = g.transform; break; }
                if (found == null)
                {
                    var n = new GameObject(part);
                    if (parent != null) n.transform.SetParent(parent, false);
                    found = n.transform;
                }
                parent = found;
                go = found.gameObject;
            }
            if (go == null) go = new GameObject(type.Name);
            var existing = go.GetComponent(type);
            return existing != null ? existing : Engine.AddComponent(go, type, 1);
        }

        // Called with each script the engine adds wired to a blank object, to set what the missing art would hold.
        public static Action<Component> Art;
        // Tells the serialized fields of a script that the missing art leaves empty.
        public static Func<Component, string, bool> LeftEmpty;

        public static void AddResource(string path, Object asset) { Resources.assets[path] = asset; }
        // A prefab of the missing art: a blank object outside the scene holding the prefab's scripts, wired as the editor would.
        public static GameObject Prefab(string name, params Type[] scripts)
        {
            var prefab = new GameObject(name, true);
            foreach (var script in scripts) Engine.AddComponent(prefab, script, 1);
            return prefab;
        }
        // Gives a serialized field of the art a blank child holding `script`, where the art holds a subclass of the field's type.
        public static void SetArt(Component owner, string field, Type script)
        {
            var child = new GameObject(field, !owner.go.inScene) { placeholder = true };
            child.transform.SetParent(owner.transform, false);
            owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .SetValue(owner, child.AddComponent(script));
        }
        // Points a serialized field of the art at the component of its type on the owner's own object, or the nearest above it.
        // (none where neither holds one)
        public static void SetOwnArt(Component owner, string field)
        {
            var f = owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            var blank = f.GetValue(owner) as Component;
            if (blank != null && blank.go != owner.go) Engine.DestroyNow(blank.go);
            Component held = null;
            for (var t = owner.transform; t != null && held == null; t = t.parentT) held = t.gameObject.components.FirstOrDefault(f.FieldType.IsInstanceOfType);
            f.SetValue(owner, held);
        }
        // Gives a serialized list or array of the art `count` blank items (holding `script`), children named after the field.
        public static void FillList(Component owner, string field, int count, Type script = null)
        {
            var f = owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            Type item = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
            var items = new System.Collections.ArrayList();
            for (int i = 0; i < count; i++)
            {
                if (!typeof(Object).IsAssignableFrom(item)) { items.Add(Activator.CreateInstance(item)); continue; }
                var child = new GameObject(field + i, !owner.go.inScene) { placeholder = true };
                child.transform.SetParent(owner.transform, false);
                if (item == typeof(GameObject) && script != null) child.AddComponent(script);
                items.Add(item == typeof(GameObject) ? child : (object)(child.GetComponent(script ?? item) ?? child.AddComponent(script ?? item)));
            }
            if (f.FieldType.IsArray) f.SetValue(owner, items.ToArray(item));
            else { var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType); foreach (var o in items) list.Add(o); f.SetValue(owner, list); }
        }

        public static void Frame(float deltaTime) { Engine.Frame(deltaTime); }
        public static void RunFrames(int count, float deltaTime) { for (int i = 0; i < count; i++) Engine.Frame(deltaTime); }
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds) { return RunUntil(condition, timeoutSeconds, 0.02f); }
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float deltaTime)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Engine.Frame(deltaTime);
                Thread.Sleep(10);
            }
            return true;
        }

        public static void SetMousePosition(Vector3 position) { Input.mouse = position; }
        public static void SetKey(KeyCode key, bool down) { if (down) Input.held.Add(key); else Input.held.Remove(key); }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetTouches(params Touch[] touches) { Input.touchList = touches ?? new Touch[0]; }
        public static void TypeText(string text) { Input.typedPending += text; }

        // The active object at a path from a root, as GameObject.Find; a name may hold '/': at each step the longest child name that fits wins.
        // A step "name[n]" takes the n-th (from 1) active child of that name.
        public static GameObject Find(string path)
        {
            path = path.TrimStart('/');
            IEnumerable<Transform> level = Engine.gameObjects.Where(g => g.transform.parentT == null).Select(g => g.transform);
            while (true)
            {
                var active = level.Where(t => !t.destroyed && t.go.activeInHierarchy).ToList();
                var next = active.Where(t => path == t.name || path.StartsWith(t.name + "/") || path.StartsWith(t.name + "["))
                    .OrderByDescending(t => t.name.Length).FirstOrDefault();
                int close = next == null || path.Length == next.name.Length || path[next.name.Length] != '[' ? -1 : path.IndexOf(']', next.name.Length);
                if (close > 0)
                {
                    string name = next.name;
                    next = active.Where(t => t.name == name).ElementAtOrDefault(int.Parse(path.Substring(name.Length + 1, close - name.Length - 1)) - 1);
                    path = name + path.Substring(close + 1);
                }
                if (next == null || path == next.name) return next == null ? null : next.go;
                path = path.Substring(next.name.Length + 1);
                level = next.children;
            }
        }
        public static void Reset()
        {
            Engine.ResetAll();
            Resources.Clear();
            PlayerPrefs.Unload();
            Input.ResetAll();
            QuitRequested = false;
        }
    }
}
