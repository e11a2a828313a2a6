/*
 * Static and instance helpers that create GameObjects, empty or from prefabs or Resources, and
 * place them under a parent with some local transform values reset. Most instantiation goes
 * through ClassUtils.Instantiate; the GameObject-parent overload of createPrefab uses
 * NGUITools.AddChild instead. weaponQuarterByIndex maps an index to a group number.
 */
using UnityEngine;

using Object = UnityEngine.Object;

public class AppFactory
{
    static public GameObject createEmptyGameObject(string name, Transform parentTransform)
    {
        GameObject emptyGameObject = new GameObject(name);
        // Setting Transform.parent keeps the world position, so localPosition is reset afterwards
        // to put the object at the parent's origin.
        emptyGameObject.transform.parent     = parentTransform;
        emptyGameObject.transform.localPosition = Vector3.zero;
        return emptyGameObject;
    }

    /// <summary>
    /// With the default null parent the object stays at the scene root and a zero local position is
    /// the world origin.
    /// </summary>
    static public T createEmptyGameObjectWithComponent<T>(Transform parentTransform = null) where T : Component
    {
        GameObject emptyGameObject = new GameObject(typeof(T).Name);
        emptyGameObject.transform.parent        = parentTransform;
        emptyGameObject.transform.localPosition = Vector3.zero;
        return emptyGameObject.AddComponent<T>();
    }

    /// <summary>
    /// Position and scale are reset relative to the parent; rotation is left as instantiated.
    /// </summary>
    static public Transform createGameObject(Transform prefab, Transform parent)
    {
        var result = ClassUtils.Instantiate(prefab) as Transform;

        result.parent           = parent;
        result.localPosition    = Vector3.zero;
        result.localScale       = Vector3.one;

        return result;
    }
    static public Transform createGameObject(Transform prefab)
    {
        return createGameObject(prefab, null);
    }

	/// <summary>
	/// Only reparents; local position and scale are whatever reparenting produced.
	/// </summary>
	static public GameObject CreateGameObjectFromResources(string path, Transform parent)
	{
		GameObject go = ClassUtils.Instantiate(Resources.Load(path)) as GameObject;
		
		go.transform.parent = parent;			
		return go;
	}

    /// <summary>
    /// Returns the T on the instantiated root object, after resetting its local scale and position
    /// under the parent.
    /// </summary>
    static public T CreateGameObjectFromResources<T>(string path, Transform parent, bool performanceApproved = false) where T : Component
    {
        GameObject go = ClassUtils.Instantiate(Resources.Load(path), performanceApproved) as GameObject;

        go.transform.parent = parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        return go.GetComponent<T>();
    }

    virtual public void Dealloc()
    {
    }

    public GameObject createPrefab(GameObject prefab)
    {
        return ClassUtils.Instantiate(prefab) as GameObject;
    }
    public GameObject createPrefab(GameObject prefab, GameObject parent)
    {
        return NGUITools.AddChild(parent, prefab);
    }
    public Transform createPrefab(Transform prefab, Transform parent)
    {
        Transform tr = ClassUtils.Instantiate(prefab) as Transform;
        tr.parent           = parent.transform;
        tr.localPosition    = Vector3.zero;
        tr.localScale       = Vector3.one;
        return tr;
    }

    /// <summary>
    /// Copies local position and rotation from another transform; scale is not set.
    /// </summary>
    public GameObject createPrefab(GameObject prefab, Transform parent, Transform instatiatedTransform)
    {
        var result = ClassUtils.Instantiate(prefab) as GameObject;
        result.transform.parent = parent;
        result.transform.localPosition = instatiatedTransform.localPosition;
        result.transform.localRotation = instatiatedTransform.localRotation;
        return result;
    }

    /// <summary>
    /// Example: 1 or 2 give 1, 3 or 4 give 2, 5 or 6 give 3, 7 or 8 give 4, 9 to 12 give 5, above
    /// 12 gives 0. Zero and negative indices pass the first test and give 1.
    /// </summary>
    public int weaponQuarterByIndex(int index)
    {
        if (index <= 2) {
            return 1;
        } else if (index <= 4) {
            return 2;
        } else if (index <= 6) {
            return 3;
        } else if (index <= 8) {
            return 4;
        } else if (index <= 12) {
            return 5;
        } else {
            return 0;
        }
    }
}
