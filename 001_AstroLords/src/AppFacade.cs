/*
 * Keeps a stack of live facades, one per scene controller or popup, and exposes the most recent
 * one through static accessors for its controller, data-binding model and UI message receiver.
 * Each constructor pushes the new facade via addInstance, which makes it current and raises
 * OnInstanceChange; Dealloc pops it, falls back to the previous facade and calls its acivate hook,
 * then unregisters its model from DataBindingController. Separately it owns a root object kept
 * across scene loads, under which one component per type is created on demand and cached in a
 * type-keyed dictionary, with helpers to destroy one, all of them, or the whole root.
 */
using UnityEngine;

using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using AstroLords.Services;
using System;

public class AppFacade
{
    /// <summary>
    /// Raised after every push and pop of the facade stack, including the pop that leaves it empty.
    /// </summary>
    public static Action OnInstanceChange = null;

    /// <summary>
    /// The current facade: the last entry of _instances after every push and pop, or null when the
    /// stack is empty.
    /// </summary>
    static private AppFacade _instance = null;
    readonly private BaseSceneController _controller;
    readonly private object             _dataBindingModel;

    readonly private GameObject         _uiSendMessageReceiver;

    static private GameObject _monoInstance = null;
    /// <summary>
    /// One cached component per requested type, each on its own child of _monoInstance.
    /// </summary>
    static Dictionary<Type, Component> _monoInstances = new Dictionary<Type, Component>();

    public AppFacade(BaseSceneController controller)
    {
        _controller = controller;

        // The controller's GameObject receives UI messages; with no controller the receiver stays
        // null.
        if (null != _controller && null == _uiSendMessageReceiver)
            _uiSendMessageReceiver = _controller.gameObject;

        addInstance();
    }
    /// <summary>
    /// The popup becomes the message receiver only if it carries a BaseSceneController. addInstance
    /// runs before _dataBindingModel is assigned, so OnInstanceChange handlers read a null
    /// DataBindingModel during construction.
    /// </summary>
    public AppFacade(object dataBindingModel, GameObject popup)
    {
        BaseSceneController bsc = popup.GetComponent<BaseSceneController>();
        _uiSendMessageReceiver = null != bsc ? popup : null;

        addInstance();

        _dataBindingModel = dataBindingModel;
        BaseSingletonController<DataBindingController>.instance.addModel(dataBindingModel, popup);
    }

    /// <summary>
    /// controller must be non-null here, since its GameObject is used to register the model.
    /// </summary>
    public AppFacade(BaseSceneController controller, object dataBindingModel)
    {
        _controller = controller;

        if (null != _controller && null == _uiSendMessageReceiver)
            _uiSendMessageReceiver = _controller.gameObject;

        addInstance();

        _dataBindingModel = dataBindingModel;
        BaseSingletonController<DataBindingController>.instance.addModel(dataBindingModel, controller.gameObject);
    }

    /// <summary>
    /// Forwards to the overload without a service.
    /// </summary>
    public AppFacade(object dataBindingModel, GameObject popup, BaseAppService service)
        : this(dataBindingModel, popup)
    {
    }
    public AppFacade(BaseSceneController controller, object dataBindingModel, BaseAppService service)
        : this(controller, dataBindingModel)
    {
    }

    [Obsolete("Deprecated, use ConfigController.Instance")]
    static public ConfigController ConfigController
    {
        get { return ConfigController.Instance; }
    }
    
    [Obsolete("Deprecated, use PopUpController.Instance")]
    static public PopUpController PopUpController
    {
        get { return PopUpController.Instance; }
    }

    static public GameObject UiSendMessageReceiver
    {
        get
        {
            if (_instance == null)
                return null;
            return _instance._uiSendMessageReceiver;
        }
    }

    /// <summary>
    /// Returns null when no facade exists or the current controller is not a T.
    /// </summary>
    [Obsolete("Deprecated")]
    static public T getController<T>() where T : BaseSceneController
    {
        if (_instance == null)
            return null;

        return _instance._controller as T;
    }

    static public bool isExistController<T>()
    {
        return _instance != null && null != _instance._controller && _instance._controller is T;
    }
    static public bool isExistFacade
    {
        get { return !object.ReferenceEquals(null, _instance); }
    }

    /// <summary>
    /// Creates the persistent root on first use, then per type a child GameObject named after the
    /// type with a T added; later calls return the cached component.
    /// </summary>
    static public T getMonoSingleton<T>() where T : Component
    {
        if (null == _monoInstance)
        {
            GameObject go = new GameObject("SyroLio");
            BaseClient.DontDestroyOnLoad(go);
            _monoInstance = go;
        }

        Type type = typeof(T);
        if (!_monoInstances.ContainsKey(type))
        {
            GameObject go = new GameObject(type.Name);
            go.transform.parent = _monoInstance.transform;
            _monoInstances.Add(type, go.AddComponent<T>());
        }

        return _monoInstances[type] as T;
    }

    public static void UncheckModuleSystem()
    {
        AppGlobalVariables.isUseModuleSystem = false;
    }

    /// <summary>
    /// Destroying the root also removes its children; clearing the dictionary lets the next
    /// getMonoSingleton rebuild both the root and the components.
    /// </summary>
    public static void DestroyMonoSingleton()
    {
        if (null == _monoInstance)
            return;

        _monoInstances.Clear();
        GameObject.Destroy(_monoInstance);
        _monoInstance = null;
    }

    /// <summary>
    /// Keeps the root but destroys each cached component's GameObject.
    /// </summary>
    public static void DestroyMonoInstances()
    {
        if (null == _monoInstance)
            return;

        foreach (var comp in _monoInstances.Values)
        {
            GameObject.Destroy(comp.gameObject);
        }

        _monoInstances.Clear();
    }

    public static void DestroyMonoSingleton<T>()
    {
        if (null == _monoInstance)
            return;

        Type type = typeof(T);
        if (!_monoInstances.ContainsKey(type))
            return;

        GameObject.Destroy(_monoInstances[type].gameObject);
        _monoInstances.Remove(type);
    }

    //It's used to avoid mono singleton twice creating. If newcomer is, destroy it.
    public static bool checkOnMonoSingleton(Component component)
    {
        // A type with no registered instance, or the registered component itself, passes; any
        // other component of that type loses its whole GameObject.
        Type type = component.GetType();
        if (!_monoInstances.ContainsKey(type))
            return true;

        if (_monoInstances[type] == component)
            return true;

        GameObject.Destroy(component.gameObject);
        return false;
    }

    /// <summary>
    /// True only for types created through getMonoSingleton and not destroyed since.
    /// </summary>
    public static bool IsExistService<T>()
    {
        return _monoInstances.ContainsKey(typeof(T));
    }



    static public object DataBindingModel
    {
        get
        {
            return _instance == null ? null : _instance._dataBindingModel;
        }
    }


    static private List<AppFacade> _instances = new List<AppFacade>();
    /// <summary>
    /// Pops this facade before unregistering its model, so OnInstanceChange runs while the model is
    /// still registered.
    /// </summary>
    virtual public void Dealloc()
    {
        removeInstance();

        if (_dataBindingModel == null)
            return;

        BaseSingletonController<DataBindingController>.instance.removeModel(_dataBindingModel);
    }

    private UIRoot lastRoot { get { return PopUpController.GetLastActiveUIRoot().GetComponent<UIRoot>(); } }



    virtual protected void acivate() { }


    private void addInstance()
    {
        _instances.Add(this);
        _instance = this;
        if (OnInstanceChange != null)
            OnInstanceChange();
    }
    /// <summary>
    /// Example: facades A then B are pushed; B.Dealloc removes B, A becomes current and A.acivate
    /// runs. If A is removed while B is current, B stays current and B.acivate still runs.
    /// </summary>
    private void removeInstance()
    {
        _instances.Remove(this);

        _instance = null;
        if (_instances.Count > 0)
        {
            _instance = _instances[_instances.Count - 1];
            _instance.acivate();
        }
        if (OnInstanceChange != null)
            OnInstanceChange();
    }
}

public class TypedAppFacade<T> : AppFacade where T : class
{
    /// <summary>
    /// Static fields of a generic class exist per constructed type, so each T has its own
    /// reference.
    /// </summary>
    static protected T _instance = default(T);

    public TypedAppFacade(object dataBindingModel, GameObject popup) : base(dataBindingModel, popup) { }
    public TypedAppFacade(object dataBindingModel, GameObject popup, BaseAppService service) : base(dataBindingModel, popup, service) { }
    public TypedAppFacade(BaseSceneController controller, object dataBindingModel, BaseAppService service) : base(controller, dataBindingModel, service) { }

    static new public T instance { get { return _instance; } }

    /// <summary>
    /// Clears the typed reference before the base pops the stack and unregisters the model.
    /// </summary>
    public override void Dealloc()
    {
        _instance = default(T);
        base.Dealloc();
    }
}
