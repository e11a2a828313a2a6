/*
 * On Awake, deactivates each listed object whose disable flag is set and leaves the rest as they
 * are.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectsDisabler : MonoBehaviour
{
    [System.Serializable]
    public class DisablableObject
    {
        public GameObject obj;
        public bool disable = true;
    }

    [SerializeField] List<DisablableObject> objects;

    void Awake()
    {
        foreach (var o in objects)
        {
            if (!o.disable)
                continue;

            o.obj.SetActive(false);
        }
    }
}
