/*
 * Manages pop-ups that already exist in the scene. Callers register groups of pop-up objects under
 * a key. Opening finds an object by name across all groups, moves it under the last active UI root
 * and pushes it on a stack. _popUpStack holds open pop-ups with the top at the end, _popUpStackMap
 * indexes them by name, and _map holds the registered groups. Closing only pops the top entry, and
 * UnloadPopUps destroys every registered object and empties all three collections.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExistingPopUpController : BasePopUpController
{
    [SerializeField]
    private List<GameObject> _popUpStack = new List<GameObject>();

    private Dictionary<string, GameObject> _popUpStackMap = new Dictionary<string, GameObject>();
    private Dictionary<string, List<GameObject>> _map = new Dictionary<string, List<GameObject>>();

    public override bool IsPopUpExistByName(string name)
    {
        return (null != GetPopUpByName(name));
    }

    public void CloseAllPopupsIfPopupIsInStack(string name)
    {
        GameObject go = GetPopUpByName(name);
        if (_popUpStack.Contains(go))
        {
            PopUpController.Instance.closeAllPopups();
        }
    }

    public override GameObject OpenPopUp(string name, List<GameObject> popUpStack, params object[] args)
    {
        GameObject go = GetPopUpByName(name);
        // The name must already be registered, because go is dereferenced here. The local position
        // is saved because setting transform.parent keeps the world position, and it is restored
        // after the move.
        var oldPosition = go.transform.localPosition;
        // Reopening the pop-up that is already on top returns it without stacking it twice.
        if ((_popUpStack.Count > 0) && (_popUpStack[_popUpStack.Count - 1] != null) && _popUpStack[_popUpStack.Count - 1].name.Equals(name))
        {
            return _popUpStack[_popUpStack.Count - 1];
        }
        go.transform.parent = PopUpController.GetLastActiveUIRoot().transform;
        go.transform.localPosition = oldPosition;
        NGUITools.SetActive(go, true);
        // The object goes on both the caller's stack and this controller's own stack.
        popUpStack.Add(go);
        _popUpStack.Add(go);
        // Only the first object opened under a given name is indexed in _popUpStackMap.
        if (_popUpStackMap.ContainsKey(go.name))
        {
            return go;
        }
        _popUpStackMap.Add(go.name, go);
        return go;
    }

    public override bool ClosePopUp(string name)
    {
        if (_popUpStack.Count == 0)
        {
            return false;
        }

        // The name leaves _popUpStackMap even when the top does not match and nothing is closed.
        _popUpStackMap.Remove(name);
        // A destroyed object on top is dropped and reported as not closed.
        if (null == _popUpStack[_popUpStack.Count - 1])
        {
            _popUpStack.RemoveAt(_popUpStack.Count - 1);
            return false;
        }

        // Only the topmost pop-up can be closed: for stack [A, B], ClosePopUp("A") returns false
        // and leaves both open.
        if (!_popUpStack[_popUpStack.Count - 1].name.Equals(name))
        {
            return false;
        }

        NGUITools.SetActive(_popUpStack[_popUpStack.Count - 1], false);
        if (_popUpStack.Count > 0)
        {
            _popUpStack.RemoveAt(_popUpStack.Count - 1);
        }
        return true;
    }

    public GameObject GetPreviousPopup(GameObject popup)
    {
        // Scanning from the top, the first match returns the entry below it; a match at the
        // bottom, or no match, yields null. For [A, B, C], GetPreviousPopup(C) is B.
        for (var i = _popUpStack.Count - 1; i >= 0; i--)
        {
            if ((_popUpStack[i] == popup) && i > 0)
            {
                return _popUpStack[i - 1];
            }
        }
        return null;
    }

    public void RegisterPopUp(GameObject[] registeredPopUps, string key)
    {
        // An existing key merges the new objects by name, and a new key stores them as a fresh
        // list. Either way the whole group is moved under the last active UI root.
        if (_map.ContainsKey(key))
        {
            AddToMapByKey(registeredPopUps, key);
            MovePopUpToLastUIRoot(key);
        }
        else
        {
            _map.Add(key, ListUtils.convertArrayListToList<GameObject>(registeredPopUps));
            MovePopUpToLastUIRoot(key);
        }
        Log();
    }

    private void Log()
    {
    }

    public void UnRegisterPopUp(string key)
    {
        TryDeleteFromStack(key);
        if (_map.ContainsKey(key))
        {
            _map.Remove(key);
        }
        Log();
    }

    private void UnregisterByName(string key)
    {
        // Drops destroyed entries, and every entry whose name equals key, from all groups.
        foreach (var list in _map.Values)
        {
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if ((null == list[i]) || list[i].name.Equals(key))
                {
                    list.RemoveAt(i);
                }
            }
        }
        Log();
    }

    private void AddToMapByKey(GameObject gameObject, string key)
    {
        // Adds the object only when the key exists and its group holds no object named after the
        // key itself.
        if (!_map.ContainsKey(key) || (null != getPopUpByNameFromCollection(key)))
            return;
        _map[key].Add(gameObject);
        Log();
    }

    private GameObject getPopUpByNameFromCollection(string key)
    {
        // Throws KeyNotFoundException for an unknown key, so callers check _map first.
        var mapByKey = _map[key];
        foreach (var gameObject in mapByKey)
        {
            if (null == gameObject)
            {
                continue;
            }
            if (gameObject.name.Equals(key))
            {
                return gameObject;
            }
        }
        return null;
    }

    private void AddToMapByKey(GameObject[] registeredPopUp, string key)
    {
        if (!_map.ContainsKey(key))
        {
            return;
        }

        var popups = _map[key];

        for (var i = 0; i < registeredPopUp.Length; i++)
        {
            var needToAdd = true;
            for (var j = 0; j < popups.Count; j++)
            {
                // Objects whose name is already in the group are skipped with a warning, so each
                // name appears once per group.
                if (popups[j].name.Equals(registeredPopUp[i].name))
                {
                    Debug.LogWarning("PopUp " + registeredPopUp[i].name + "exist in map");
                    needToAdd = false;
                    break;
                }
            }
            if (needToAdd)
            {
                popups.Add(registeredPopUp[i]);
            }
        }
        _map[key] = popups;
        Log();
    }

    private void TryDeleteFromStack(string key)
    {
        if (!_map.ContainsKey(key))
            return;

        foreach (var go in _map[key])
        {
            if (!_popUpStackMap.ContainsKey(go.name))
            {
                continue;
            }
            _popUpStack.Remove(_popUpStackMap[go.name]);
            _popUpStackMap.Remove(go.name);
        }
        Log();
    }

    private GameObject GetPopUpByName(string name)
    {
        foreach (var list in _map.Values)
        {
            // Searches each group from its end and prunes destroyed objects along the way. The
            // first name match in whichever group is enumerated first wins.
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (null == list[i])
                {
                    list.RemoveAt(i);
                    continue;
                }
                if (!(list[i]).name.Equals(name))
                {
                    continue;
                }
                return list[i];
            }
        }
        return null;
    }

    private void MovePopUpToLastUIRoot(string key)
    {
        if (!_map.ContainsKey(key))
            return;

        var uiRoot = PopUpController.GetLastActiveUIRoot();
        var popUpByName = _map[key];
        foreach (var go in popUpByName)
        {
            go.transform.parent = uiRoot.transform;
        }
    }

    public override void UnloadPopUps()
    {
        foreach (var list in _map.Values)
        {
            foreach (var go in list)
            {
                if (go != null)
                {
                    Destroy(go);
                }
            }
        }
        _map.Clear();
        _popUpStack.Clear();
        _popUpStackMap.Clear();
        Log();
    }

    public void ClearStack()
    {
        // Empties only the stack; the registered groups and _popUpStackMap are kept.
        _popUpStack.Clear();
    }
}
