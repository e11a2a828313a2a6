// Stands in for the Unity engine's Instantiate (deep clone with reference remapping) and the editor's scene wiring (blank placeholders in serialized fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Engine
    {
        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            var go = original as GameObject ?? (comp != null ? comp.gameObject : null);
            if (go == null)
            {
                var copy = original is Material ? new Material((Material)original) : (Object)CloneObject(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(go, null, map);
            root.name = go.name + "(Clone)";
            var rt = root.transform;
            rt.localPosition = position ?? go.transform.position;
            rt.localRotation = rotation ?? go.transform.rotation;
            rt.localScale = go.transform.localScale;
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
            foreach (var pair in map)
                if (pair.Value is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
            // Unity does no such wiring. Here, the clones of a placeholder original have their
            // null serialized fields filled by Wire at depth 1.
            if (go.placeholder)
                foreach (var c in map.Values.OfType<MonoBehaviour>().ToArray()) Wire(c, c.go, 1);
            MoveIntoScene(root);
            RefreshTree(root);
            return comp != null ? map[comp] : root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            g.placeholder = src.placeholder;
            g.activeFlag = src.activeFlag;
            map[src] = g;
            map[src.transform] = g.transform;
            var t = g.transform;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            foreach (var c in src.Live.ToArray())
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children.ToArray())
                if (!child.destroyed) CloneTree(child.go, t, map);
            return g;
        }

        static readonly HashSet<string> engineFields = new HashSet<string> { "go", "awoken", "started", "live", "destroyed", "instanceId", "enabledFlag", "objectName" };

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Assembly == engineAssembly) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
            return !t.IsAbstract && !t.IsInterface && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == engineAssembly ? (engineFields.Contains(f.Name) || f.IsStatic) : !(all || IsSerialized(f))) continue;
                    yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType(), false)) f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 7 || (t.IsValueType && t.Assembly == engineAssembly)) return v;
            var arr = v as Array;
            if (arr != null)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            var list = v as IList;
            if (list != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in list) copy.Add(CloneValue(e, map, depth + 1));
                return copy;
            }
            if (t.Assembly == engineAssembly && !t.IsValueType) return CloneObject(v);
            if (!IsSerializableType(t)) return v;
            var n = t.IsValueType ? v : Activator.CreateInstance(t, true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        /// <summary>
        /// This copies every instance field, serialized or not, only one level deep, so the copy
        /// shares any list, array or nested object with the original, whereas Unity duplicates
        /// serialized lists and arrays.
        /// </summary>
        internal static object CloneObject(object src)
        {
            var n = Activator.CreateInstance(src.GetType(), true);
            foreach (var f in Fields(src.GetType(), true)) f.SetValue(n, f.GetValue(src));
            return n;
        }

        // ---- scene wiring: blank placeholders in serialized fields, as the editor's references would be ----
        internal static void Wire(object target, GameObject owner, int depth)
        {
            if (depth > 5) return;
            for (var t = target.GetType(); t != null && t.Assembly != engineAssembly && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || target is Component && StandInEngine.LeftEmpty != null && StandInEngine.LeftEmpty((Component)target, f.Name)) continue;
                    var cur = f.GetValue(target);
                    // A serializable plain object that the script makes itself holds art references too.
                    if (cur != null && !(cur is Object) && !(cur is string) && !(cur is IEnumerable) && cur.GetType().IsClass && cur.GetType().IsSerializable)
                        Wire(cur, owner, depth + 1);
                    if (cur is Object ? (Object)cur != null : cur != null) continue;
                    var blank = Blank(f.FieldType, f.Name, owner, depth);
                    if (blank != null) f.SetValue(target, blank);
                }
        }

        /// <summary>
        /// Unity leaves an unassigned GameObject, component or asset reference null. Here such a
        /// field gets a new placeholder child of the owner (with the component added), or
        /// Resources.Blank's asset named after the field. Value types and abstract or base engine
        /// types stay unset.
        /// </summary>
        static object Blank(Type ft, string name, GameObject owner, int depth)
        {
            if (ft.IsValueType) return null;
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType) return Activator.CreateInstance(ft);
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || ft == typeof(Object) || ft == typeof(Component) || ft == typeof(MonoBehaviour) || ft == typeof(Behaviour)) return null;
                if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    // The placeholder child joins Engine.gameObjects only when its owner is in the
                    // scene; otherwise it stays outside the scene list, like its owner.
                    var child = new GameObject(name, !owner.inScene) { placeholder = true };
                    child.transform.parentT = owner.transform;
                    owner.transform.children.Add(child.transform);
                    if (ft == typeof(GameObject)) return child;
                    if (ft == typeof(Transform)) return child.transform;
                    return AddComponent(child, ft, depth + 1);
                }
                var asset = Resources.Blank(ft);
                if (asset != null) asset.name = name;
                return asset;
            }
            if (depth >= 3 || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var plain = Activator.CreateInstance(ft, true);
            Wire(plain, owner, depth + 1);
            return plain;
        }
    }
}
