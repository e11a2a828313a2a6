/*
 * Base of the controllers of a screen (a scene or a popup). Awake runs Init. Notifications are
 * registered while the controller is enabled. Start registers the controller with an AppFacade
 * unless Init already made one (subclasses that must not become the facade's controller override
 * Start), then runs OnConfigLoad and mainRequest. The facade is released when the controller is
 * disabled or destroyed.
 */
using UnityEngine;

public class BaseSceneController : MonoBehaviour
{
    protected AppFacade _facade;

    private bool _notificationsRegistered;

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
    }

    public virtual void OnEnable()
    {
        if (_notificationsRegistered)
        {
            return;
        }
        _notificationsRegistered = true;
        registerNotifications();
    }

    protected virtual void Start()
    {
        if (null == _facade)
        {
            _facade = new AppFacade(this);
        }

        OnConfigLoad();
        mainRequest();
    }

    protected virtual void LateUpdate()
    {
    }

    public virtual void OnDisable()
    {
        if (_notificationsRegistered)
        {
            _notificationsRegistered = false;
            unRegisterNotifications();
        }

        deallocFacade();
    }

    protected virtual void OnDestroy()
    {
        deallocFacade();
    }

    /// <summary>
    /// Called by PopUpController when the popup holding this controller is closed.
    /// </summary>
    public virtual void OnClose()
    {
    }

    protected virtual void OnConfigLoad()
    {
    }

    public virtual void mainRequest()
    {
    }

    protected virtual void registerNotifications()
    {
    }

    protected virtual void unRegisterNotifications()
    {
    }

    /// <summary>
    /// Finds the internal controller T on this object, or adds it, and runs its Init if it has not
    /// run yet. The internal controller reaches this controller through its controller property.
    /// </summary>
    protected T InitInternalController<T>() where T : Component
    {
        T internalController = GetComponent<T>();
        if (null == internalController)
        {
            internalController = gameObject.AddComponent<T>();
        }

        BaseBehaviour behaviour = internalController as BaseBehaviour;
        if (null != behaviour && !behaviour.isInited)
        {
            behaviour.Init();
        }
        return internalController;
    }

    private void deallocFacade()
    {
        if (null == _facade)
        {
            return;
        }
        AppFacade facade = _facade;
        _facade = null;
        facade.Dealloc();
    }
}
