/*
 * Opens and closes the game's popups, keeping the open ones on a stack whose top is the active
 * popup. A popup is found by name first among the popups a screen registered
 * (ExistingPopUpController), then as a prefab in Resources under UIPath or UIPathAlt
 * (PrefabPopUpController, which instantiates it under the last active UI root and reuses it). On
 * opening, IPopUpStartHandler components of the popup receive the arguments and its
 * BaseObserverBehaviour receives the data; on closing, the popup gets the OnPopupClosed message,
 * is deactivated, its IPopUpHandler components get OnClose and onClosePopUp is raised. Alerts
 * are popups too: the text is looked up in the localization and shown in an alert popup.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.UI;
using UnityEngine;

public class PopUpController : MonoBehaviour
{
    private const string AlertPopUp = "General/AlertPopup";
    private const string AlertWithButtonPopUp = "General/AlertWithButtonPopup";
    private const string ReconnectMessageKey = "NOT_CONNECTED_TRY_RELOAD";

    private static GameObject _fallbackUIRoot;

    private readonly List<GameObject> _popUpStack = new List<GameObject>();
    private readonly Dictionary<GameObject, BasePopUpController> _popUpOwners = new Dictionary<GameObject, BasePopUpController>();
    private List<BasePopUpController> _popUpSources;

    public event Action<GameObject> onClosePopUp;

    public static PopUpController Instance
    {
        get { return AppFacade.getMonoSingleton<PopUpController>(); }
    }

    /// <summary>
    /// Resources folder of the popup prefabs of the current interface (mobile or desktop).
    /// </summary>
    public static string UIPath
    {
        get { return AppGlobalVariables.MobileUI ? "MobileUI/Popups/" : "UI/Popups/"; }
    }

    /// <summary>
    /// Resources folder searched when a prefab is missing under UIPath: the other interface's.
    /// </summary>
    public static string UIPathAlt
    {
        get { return AppGlobalVariables.MobileUI ? "UI/Popups/" : "MobileUI/Popups/"; }
    }

    /// <summary>
    /// The topmost active UI root of the loaded scenes; where there is none, a root is made for
    /// the current scene.
    /// </summary>
    public static GameObject GetLastActiveUIRoot()
    {
        for (int i = UIRoot.list.Count - 1; i >= 0; i--)
        {
            UIRoot root = UIRoot.list[i];
            if (null != root && root.gameObject.activeInHierarchy)
            {
                return root.gameObject;
            }
        }

        if (null == _fallbackUIRoot)
        {
            _fallbackUIRoot = new GameObject("UI Root");
            _fallbackUIRoot.AddComponent<UIRoot>();
        }
        return _fallbackUIRoot;
    }

    /// <summary>
    /// False from the start of a scene change until the new scene's popups can be shown.
    /// </summary>
    public bool PopupsInitedNotBetweenScene { get; set; }

    public int CountOpenedPopUps
    {
        get
        {
            removeDestroyedPopUps();
            return _popUpStack.Count;
        }
    }

    #region Opening

    public GameObject showPopUp(string name, params object[] args)
    {
        GameObject popUp = openPopUp(name, args);
        if (null == popUp)
        {
            return null;
        }

        if (null != args && args.Length > 0)
        {
            foreach (MonoBehaviour behaviour in popUp.GetComponents<MonoBehaviour>())
            {
                IPopUpStartHandler startHandler = behaviour as IPopUpStartHandler;
                if (null != startHandler)
                {
                    startHandler.OnStart(args);
                }
            }
        }
        return popUp;
    }

    /// <summary>
    /// Opens the popup and hands the data to its observer: one item as it is, several as the
    /// array; no item leaves the observer's data as it was.
    /// </summary>
    public GameObject showPopUpWithData(string name, params object[] data)
    {
        GameObject popUp = showPopUp(name, data);
        if (null != popUp)
        {
            setPopUpData(popUp, data);
        }
        return popUp;
    }

    /// <summary>
    /// Hands new data to the open popup with this name; a popup that is not open is left closed.
    /// </summary>
    public void updatePopUpWithData(string name, params object[] data)
    {
        removeDestroyedPopUps();
        for (int i = _popUpStack.Count - 1; i >= 0; i--)
        {
            if (_popUpStack[i].name == name)
            {
                setPopUpData(_popUpStack[i], data);
                return;
            }
        }
    }

    /// <summary>
    /// Hands the active popup's observer its own data again, so that it shows the current state.
    /// </summary>
    public void updateActivePopUpData()
    {
        GameObject popUp = getActivePopUp();
        if (null == popUp)
        {
            return;
        }
        BaseObserverBehaviour observer = popUp.GetComponent<BaseObserverBehaviour>();
        if (null != observer && null != observer.Data)
        {
            observer.DataChanged(observer.Key, observer.Data);
        }
    }

    public GameObject getActivePopUp()
    {
        removeDestroyedPopUps();
        return _popUpStack.Count > 0 ? _popUpStack[_popUpStack.Count - 1] : null;
    }

    public GameObject getLastActivePopUp()
    {
        removeDestroyedPopUps();
        for (int i = _popUpStack.Count - 1; i >= 0; i--)
        {
            if (_popUpStack[i].activeInHierarchy)
            {
                return _popUpStack[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The topmost open popup that covers the popups below it (a mobile popup that closes them).
    /// </summary>
    public GameObject GetLastPopupClosingUnderlying()
    {
        removeDestroyedPopUps();
        for (int i = _popUpStack.Count - 1; i >= 0; i--)
        {
            BasicMobilePopup mobilePopup = _popUpStack[i].GetComponent<BasicMobilePopup>();
            if (null != mobilePopup && mobilePopup.ClosesUnderlyingPopups)
            {
                return _popUpStack[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Registers the children of container whose names contain namePart (in any case) as popups
    /// that can be opened by their names; they are moved under the last active UI root.
    /// </summary>
    public void registerPopUpsInContainerContainsName(GameObject container, string namePart, GameObject owner)
    {
        if (null == container)
        {
            return;
        }

        List<GameObject> popUps = new List<GameObject>();
        Transform containerTransform = container.transform;
        for (int i = 0; i < containerTransform.childCount; i++)
        {
            GameObject child = containerTransform.GetChild(i).gameObject;
            if (child.name.IndexOf(namePart, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                popUps.Add(child);
            }
        }
        if (popUps.Count == 0)
        {
            return;
        }

        existingPopUps.RegisterPopUp(popUps.ToArray(), null != owner ? owner.name : container.name);
    }

    #endregion

    #region Closing

    public void closePopup()
    {
        removeDestroyedPopUps();
        if (_popUpStack.Count == 0)
        {
            return;
        }

        int topIndex = _popUpStack.Count - 1;
        GameObject popUp = _popUpStack[topIndex];
        _popUpStack.RemoveAt(topIndex);

        List<IPopUpHandler> handlers = new List<IPopUpHandler>();
        foreach (MonoBehaviour behaviour in popUp.GetComponents<MonoBehaviour>())
        {
            IPopUpHandler handler = behaviour as IPopUpHandler;
            if (null != handler)
            {
                handlers.Add(handler);
            }
        }

        if (popUp.activeInHierarchy)
        {
            popUp.SendMessage("OnPopupClosed", SendMessageOptions.DontRequireReceiver);
        }

        BasePopUpController owner;
        bool closedByOwner = _popUpOwners.TryGetValue(popUp, out owner) && null != owner && owner.ClosePopUp(popUp.name);
        if (!_popUpStack.Contains(popUp))
        {
            _popUpOwners.Remove(popUp);
        }
        if (!closedByOwner && null != popUp && !_popUpStack.Contains(popUp))
        {
            NGUITools.SetActive(popUp, false);
        }

        foreach (IPopUpHandler handler in handlers)
        {
            handler.OnClose();
        }

        if (null != onClosePopUp)
        {
            onClosePopUp(popUp);
        }
        SceneGUIHider.UpdateView();
    }

    public void closeAllPopups()
    {
        removeDestroyedPopUps();
        while (_popUpStack.Count > 0)
        {
            closePopup();
            removeDestroyedPopUps();
        }
    }

    /// <summary>
    /// Forgets the popups of the scene that is left: the stack, the cached prefab instances and
    /// the registered popups.
    /// </summary>
    public void ResetScene()
    {
        _popUpStack.Clear();
        _popUpOwners.Clear();
        foreach (BasePopUpController source in popUpSources)
        {
            source.UnloadPopUps();
        }
    }

    public void Dealloc()
    {
        closeAllPopups();
        ResetScene();
    }

    #endregion

    #region Messages

    /// <summary>
    /// Shows the text for key, formatted with args where there are any; a key without a text is
    /// shown as it is.
    /// </summary>
    public void showAlertWithMessageKey(string key, params object[] args)
    {
        string message = AstroLordsLocalization.getValue(key);
        if (null != args && args.Length > 0)
        {
            message = string.Format(message, args);
        }
        showMessage(message);
    }

    public void showLocalizedMessage(string key)
    {
        showMessage(AstroLordsLocalization.getValue(key));
    }

    /// <summary>
    /// Shows the text whose key is keyFormat filled with args.
    /// </summary>
    public void showFormatMessage(string keyFormat, params object[] args)
    {
        showMessage(AstroLordsLocalization.getFormat(keyFormat, args));
    }

    /// <summary>
    /// Shows an error that the server answered: a known error code as its text, anything else in
    /// the alert that reports it to the developers.
    /// </summary>
    public void showAlertWithServerErrorMessage(string message)
    {
        if (AstroLordsLocalization.KeyExists(message))
        {
            showMessage(AstroLordsLocalization.getValue(message));
            return;
        }
        showReportToDevelopers(message, message);
    }

    public void showMessage(string message)
    {
        Debug.Log("Alert: " + message);
        GameObject popUp = showPopUp(AlertPopUp);
        if (null == popUp)
        {
            return;
        }
        popUp.GetComponent<StringAlertPopup>().SetMessage(message);
    }

    /// <summary>
    /// Shows the connection-lost alert with its reconnect button (once, however often the
    /// connection is reported lost).
    /// </summary>
    public void showReconnectMessage()
    {
        string message = AstroLordsLocalization.getValue(ReconnectMessageKey);
        Debug.Log("Alert: " + message);
        GameObject popUp = showPopUp(AlertWithButtonPopUp);
        if (null == popUp)
        {
            return;
        }
        AlertWithButton alert = popUp.GetComponent<AlertWithButton>();
        alert.SetMessage(message);
        alert.InitReconnect(message);
    }

    /// <summary>
    /// Shows alert (a text key or a text) in the alert that sends messageToDevelopers to the
    /// developers.
    /// </summary>
    public void showReportToDevelopers(string alert, string messageToDevelopers)
    {
        Debug.Log("Alert: " + alert);
        GameObject popUp = showPopUp(AlertWithButtonPopUp);
        if (null == popUp)
        {
            return;
        }
        popUp.GetComponent<AlertWithButton>().InitReportToDevelopers(alert, messageToDevelopers);
    }

    #endregion

    #region Internals

    private List<BasePopUpController> popUpSources
    {
        get
        {
            if (null == _popUpSources)
            {
                _popUpSources = new List<BasePopUpController>();
                _popUpSources.Add(getOrAddComponent<ExistingPopUpController>());
                _popUpSources.Add(getOrAddComponent<PrefabPopUpController>());
            }
            return _popUpSources;
        }
    }

    private ExistingPopUpController existingPopUps
    {
        get { return (ExistingPopUpController)popUpSources[0]; }
    }

    private T getOrAddComponent<T>() where T : Component
    {
        T component = GetComponent<T>();
        return null != component ? component : gameObject.AddComponent<T>();
    }

    private GameObject openPopUp(string name, object[] args)
    {
        if (string.IsNullOrEmpty(name))
        {
            Debug.LogError("PopUpController: no popup name");
            return null;
        }

        removeDestroyedPopUps();
        foreach (BasePopUpController source in popUpSources)
        {
            if (!source.IsPopUpExistByName(name))
            {
                continue;
            }

            GameObject popUp = source.OpenPopUp(name, _popUpStack, args ?? new object[0]);
            if (null == popUp)
            {
                continue;
            }
            _popUpOwners[popUp] = source;
            if (!popUp.activeSelf)
            {
                NGUITools.SetActive(popUp, true);
            }
            SceneGUIHider.UpdateView();
            return popUp;
        }

        Debug.LogError("PopUpController: popup " + name + " not found");
        return null;
    }

    private static void setPopUpData(GameObject popUp, object[] data)
    {
        if (null == data || data.Length == 0)
        {
            return;
        }
        object value = data.Length == 1 ? data[0] : data;

        BaseObserverBehaviour observer = popUp.GetComponent<BaseObserverBehaviour>();
        if (null != observer)
        {
            observer.DataChanged(observer.Key, value);
        }
    }

    private void removeDestroyedPopUps()
    {
        for (int i = _popUpStack.Count - 1; i >= 0; i--)
        {
            if (null == _popUpStack[i])
            {
                _popUpStack.RemoveAt(i);
            }
        }
    }

    #endregion
}
