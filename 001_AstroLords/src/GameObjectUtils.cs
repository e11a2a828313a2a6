/*
 * Helpers for finding children by name or component and for setting one coordinate of position
 * or scale. Searches walk the children depth first and never return the root itself.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectUtils
{
    /// <summary>
    /// Calls SetActive only when the object's own flag differs, so repeated calls do nothing; a
    /// null object is ignored. The own flag is compared, so an object under an inactive parent
    /// still gets its flag set.
    /// </summary>
    public static void setActive(GameObject gameObject, bool active)
    {
        if (gameObject != null && gameObject.activeSelf != active)
        {
            gameObject.SetActive(active);
        }
    }

    public static void setActive(Component component, bool active)
    {
        // A null component is ignored; otherwise its GameObject is switched as above.
        if (component != null)
        {
            setActive(component.gameObject, active);
        }
    }

    #region Children

    /// <summary>
    /// The direct child of that name, or null.
    /// </summary>
    public static Transform childByName(Transform parent, string name)
    {
        // Enumerating a Transform gives only its direct children, in sibling order; the first
        // match wins when names repeat.
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// The direct children of that name.
    /// </summary>
    public static List<GameObject> childsByName(GameObject parent, string name)
    {
        var result = new List<GameObject>();
        foreach (Transform child in parent.transform)
        {
            if (child.name == name)
            {
                result.Add(child.gameObject);
            }
        }
        return result;
    }

    public static GameObject recursiveChildByName(GameObject parent, string name)
    {
        // A null GameObject gives null without its transform being read.
        return parent == null ? null : recursiveChildByName(parent.transform, name);
    }

    public static GameObject recursiveChildByName(Transform parent, string name)
    {
        if (parent == null)
        {
            return null;
        }
        // Direct children are checked first through Find, then each child's subtree in sibling
        // order; so a direct child beats any deeper match, while at lower levels the first child's
        // whole subtree comes before its next sibling.
        Transform direct = parent.Find(name);
        if (direct != null)
        {
            return direct.gameObject;
        }
        foreach (Transform child in parent)
        {
            GameObject found = recursiveChildByName(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Every descendant of that name; inactive ones only with includeInactive.
    /// </summary>
    public static List<GameObject> recursiveChildsByName(GameObject parent, string name, bool includeInactive = false)
    {
        var result = new List<GameObject>();
        // The active test applies only to a match; descent goes on into every child, so nested
        // objects of the same name are all returned.
        collect(parent.transform, child => child.name == name && (includeInactive || child.gameObject.activeInHierarchy), result);
        return result;
    }

    /// <summary>
    /// Every descendant whose name contains the text, inactive ones included.
    /// </summary>
    public static GameObject[] recursiveChildsContainsName(GameObject parent, string text)
    {
        var result = new List<GameObject>();
        // Contains is case-sensitive, and an empty text matches every descendant.
        collect(parent.transform, child => child.name.Contains(text), result);
        return result.ToArray();
    }

    /// <summary>
    /// Pre-order walk: a node is added before its descendants. For a root with children A (holding
    /// A1) and B, the order is A, A1, B; the root itself is never tested.
    /// </summary>
    private static void collect(Transform parent, System.Predicate<Transform> match, List<GameObject> result)
    {
        foreach (Transform child in parent)
        {
            if (match(child))
            {
                result.Add(child.gameObject);
            }
            collect(child, match, result);
        }
    }

    /// <summary>
    /// The components of type T on the direct children.
    /// </summary>
    public static List<T> getComponentsInChilds<T>(Transform parent) where T : Component
    {
        var result = new List<T>();
        foreach (Transform child in parent)
        {
            // GetComponent takes only the first T on each child; children without one are skipped,
            // and grandchildren are not looked at.
            T component = child.GetComponent<T>();
            if (component != null)
            {
                result.Add(component);
            }
        }
        return result;
    }

    public static T getRecursiveComponentInChilds<T>(Transform parent) where T : Component
    {
        foreach (Transform child in parent)
        {
            // A child's own component is tried before its subtree, and that subtree before the
            // next sibling, a plain depth-first pre-order unlike recursiveChildByName.
            T component = child.GetComponent<T>();
            if (component == null)
            {
                component = getRecursiveComponentInChilds<T>(child);
            }
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    public static List<T> getRecursiveComponentsInChilds<T>(Transform parent) where T : Component
    {
        var result = new List<T>();
        foreach (Transform child in parent)
        {
            // Each node adds all its T components before those of its descendants, so the list is
            // in pre-order with the root left out.
            result.AddRange(child.GetComponents<T>());
            result.AddRange(getRecursiveComponentsInChilds<T>(child));
        }
        return result;
    }

    #endregion

    #region Position and scale

    public static void setLocalXPosition(Transform transform, float x)
    {
        // Vector3 is a value type, so the position is copied, changed and written back; the other
        // coordinates keep their values.
        Vector3 position = transform.localPosition;
        position.x = x;
        transform.localPosition = position;
    }

    public static void setLocalXPosition(GameObject gameObject, float x)
    {
        setLocalXPosition(gameObject.transform, x);
    }

    public static void setLocalYPosition(Transform transform, float y)
    {
        Vector3 position = transform.localPosition;
        position.y = y;
        transform.localPosition = position;
    }

    public static void setLocalYPosition(GameObject gameObject, float y)
    {
        setLocalYPosition(gameObject.transform, y);
    }

    public static void setLocalZPosition(Transform transform, float z)
    {
        Vector3 position = transform.localPosition;
        position.z = z;
        transform.localPosition = position;
    }

    public static void setLocalZPosition(GameObject gameObject, float z)
    {
        setLocalZPosition(gameObject.transform, z);
    }

    public static void setScale(Transform transform, float scale)
    {
        // All three axes get the same value, replacing any non-uniform scale.
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public static void setScale(GameObject gameObject, float scale)
    {
        setScale(gameObject.transform, scale);
    }

    public static void setXScale(Transform transform, float x)
    {
        // Same copy-and-write-back as the position setters; y and z stay as they were.
        Vector3 scale = transform.localScale;
        scale.x = x;
        transform.localScale = scale;
    }

    public static void setXScale(GameObject gameObject, float x)
    {
        setXScale(gameObject.transform, x);
    }

    public static void setYScale(Transform transform, float y)
    {
        Vector3 scale = transform.localScale;
        scale.y = y;
        transform.localScale = scale;
    }

    public static void setYScale(GameObject gameObject, float y)
    {
        setYScale(gameObject.transform, y);
    }

    #endregion
}
