/*
 * On enable, loads a GUI prefab from the main popup path, falling back to the alternate path. It
 * creates the prefab unparented at this object's world position and raises the static
 * onGUIInstantiated event. On disable it destroys that copy, so each enable makes a fresh one.
 */
using System;
using UnityEngine;

public class SceneGUIPrefabInstantiator : MonoBehaviour
{
    [SerializeField] private string _prefabPathInResourcesPopups;
    private GameObject _instance;

    public static event Action onGUIInstantiated;

    private void OnEnable()
    {
        var prefab = Resources.Load(PopUpController.UIPath + _prefabPathInResourcesPopups) as GameObject;
        if (prefab == null)
        {
            prefab = Resources.Load(PopUpController.UIPathAlt + _prefabPathInResourcesPopups) as GameObject;
        }
        _instance = Instantiate(prefab) as GameObject;
        _instance.transform.position = transform.position;

        if (onGUIInstantiated != null)
        {
            onGUIInstantiated();
        }
    }

    private void OnDisable()
    {
        if (_instance != null)
        {
            Destroy(_instance);
            _instance = null;
        }
    }
}
