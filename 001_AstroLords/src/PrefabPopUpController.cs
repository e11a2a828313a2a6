/*
 * Manages pop-ups instantiated from Resources prefabs. IsPopUpExistByName loads and instantiates a
 * prefab into a name-keyed cache. OpenPopUp then activates the cached instance and pushes it on a
 * stack, which ClosePopUp pops only from the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPopUpController : BasePopUpController
{
    [SerializeField]
    private List<GameObject> _popUpStack = new List<GameObject>();

    private Dictionary<string, GameObject> _cachedPopUp = new Dictionary<string, GameObject>();

    public override bool IsPopUpExistByName(string name)
    {
        // For example "A\\B" becomes "A/B", which serves as both the Resources path suffix and the
        // cache key.
        name = name.Replace("\\", "/");
        // A cached instance that has not been destroyed answers at once, without any loading.
        if (_cachedPopUp.ContainsKey(name) && (null != _cachedPopUp[name]))
            return true;
        var prefab = Resources.Load(PopUpController.UIPath + name) as GameObject;
        if (null == prefab)
        {
            prefab = Resources.Load(PopUpController.UIPathAlt + name) as GameObject;
        }
        if (null != prefab)
        {
            // Deactivating the prefab first makes the new child start inactive until OpenPopUp
            // shows it.
            prefab.SetActive(false);
            var popUp = NGUITools.AddChild(PopUpController.GetLastActiveUIRoot(), prefab);
            popUp.setScale(1);
            popUp.name = name;
            // A stale entry, such as a destroyed instance, is replaced.
            if (_cachedPopUp.ContainsKey(name))
            {
                _cachedPopUp.Remove(name);
            }
            _cachedPopUp.Add(name, popUp);
            return true;
        }
        return false;
    }

    public GameObject GetPopUpByName(string name)
    {
        // Throws KeyNotFoundException unless IsPopUpExistByName has cached the name first;
        // OpenPopUp has the same precondition.
        return _cachedPopUp[name];
    }

    public override GameObject OpenPopUp(string name, List<GameObject> popUpStack, params object[] args)
    {
        name = name.Replace("\\", "/");
        if ((_popUpStack.Count > 0))
        {
            if (((_popUpStack[_popUpStack.Count - 1]).name.Equals(name)))
            {
                return _popUpStack[_popUpStack.Count - 1];
            }
        }
        NGUITools.SetActive(_cachedPopUp[name], true);
        popUpStack.Add(_cachedPopUp[name]);
        _popUpStack.Add(_cachedPopUp[name]);
        return _cachedPopUp[name];
    }

    public override bool ClosePopUp(string name)
    {
        if (_popUpStack.Count == 0)
        {
            return false;
        }

        if (!_popUpStack[_popUpStack.Count - 1].name.Equals(name))
        {
            return false;
        }
        NGUITools.SetActive(_popUpStack[_popUpStack.Count - 1], false);
        _popUpStack.RemoveAt(_popUpStack.Count - 1);
        return true;
    }

    public void UnRegisterPopUp(GameObject[] registeredPopUps)
    {
        foreach (var popUp in registeredPopUps)
        {
            if (popUp == null)
                continue;

            if (_cachedPopUp.ContainsKey(popUp.name))
            {
                _cachedPopUp.Remove(popUp.name);
            }
        }
    }

    public override void UnloadPopUps()
    {
        // Forgets cached instances and the stack without destroying any object.
        _cachedPopUp.Clear();
        _popUpStack.Clear();
    }
}
