// Stands in for NGUI's helpers: NGUITools (children, activation, destruction, colliders, colour codes) and NGUIMath (widget bounds).
using UnityEngine;

public static class NGUITools
{
    // A new empty child at the parent's origin, on the parent's layer.
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject();
        Attach(parent, go);
        return go;
    }

    // A copy of the prefab under the parent, at the parent's origin, named like the prefab.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null) return AddChild(parent);
        var go = (GameObject)Object.Instantiate(prefab);
        go.name = prefab.name;
        Attach(parent, go);
        return go;
    }

    // The flag records an editor undo step: nothing at run time.
    public static GameObject AddChild(GameObject parent, GameObject prefab, bool undo)
    {
        return AddChild(parent, prefab);
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        MarkParentAsChanged(go);
    }

    // A new widget of type T on a child object, drawn above the widgets already under the parent.
    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        int depth = CalculateNextDepth(go);
        T widget = AddChild(go).AddComponent<T>();
        widget.depth = depth;
        widget.gameObject.name = typeof(T).Name;
        return widget;
    }

    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }

    // A box collider on the object that covers its widgets.
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
        return box;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = Existing<T>(t.gameObject);
            if (comp != null) return comp;
        }
        return null;
    }

    // Widgets under the object look their panel up again after a change of parent.
    public static void MarkParentAsChanged(GameObject go)
    {
        if (go == null) return;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.CheckParent();
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    // The object's component of type T if it has one; unlike GetComponent, a placeholder object gets none added.
    internal static T Existing<T>(GameObject go) where T : class
    {
        if (go == null) return null;
        T[] found = go.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }

    // A destroyed object leaves its parent at once, so layouts no longer see it.
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        var go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null) Object.DestroyImmediate(obj);
    }

    // The colour as an RRGGBB code for label text.
    public static string EncodeColor(Color c)
    {
        int r = Mathf.Clamp(Mathf.RoundToInt(c.r * 255f), 0, 255);
        int g = Mathf.Clamp(Mathf.RoundToInt(c.g * 255f), 0, 255);
        int b = Mathf.Clamp(Mathf.RoundToInt(c.b * 255f), 0, 255);
        return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
    }
}

public static class NGUIMath
{
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, trans);
    }

    // Bounds of the active widgets at and below child, in root's local space; empty at the origin when there are none.
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        return Calculate(child, root);
    }

    // Bounds of the active widgets at and below the transform, in world space.
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        return Calculate(trans, null);
    }

    static Bounds Calculate(Transform child, Transform space)
    {
        if (child == null) return new Bounds(Vector3.zero, Vector3.zero);
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            Vector3 lmin, lmax;
            w.GetLocalCorners(out lmin, out lmax);
            Transform wt = w.transform;
            for (int i = 0; i < 4; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? lmin.x : lmax.x, (i & 2) == 0 ? lmin.y : lmax.y, 0f);
                Vector3 p = wt.TransformPoint(corner);
                if (space != null) p = space.InverseTransformPoint(p);
                if (!any) { min = p; max = p; any = true; }
                else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            }
        }
        if (!any) return new Bounds(space != null ? Vector3.zero : child.position, Vector3.zero);
        var b = new Bounds();
        b.SetMinMax(min, max);
        return b;
    }
}
