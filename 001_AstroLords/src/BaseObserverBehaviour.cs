/*
 * A view component that shows one value. Its key is a dotted path of fields and properties: from
 * the model that DataBindingController holds for a GameObject above it, or from the value that a
 * parent observer passes down through SetValueToListener. DataChanged(key, data) hands it the value
 * at path key; when its own key lies deeper, it reads the rest of the path from that value. The
 * value is shown at once while the component is enabled and active, else on the first Update after
 * it is enabled again.
 */
using System;
using UnityEngine;

public abstract class BaseObserverBehaviour : MonoBehaviour
{
    [SerializeField]
    private string _key;

    private object _data;
    private bool _isInited;
    private bool _isDealloced;
    private bool _isDataChanged;
    private bool _hasPendingData;
    private bool _isRegistered;
    private bool _isFedByParent;

    public string Key
    {
        get { return _key ?? string.Empty; }
    }

    public object Data
    {
        get { return _data; }
    }

    protected bool isInited
    {
        get { return _isInited; }
    }

    protected bool isDealloced
    {
        get { return _isDealloced; }
    }

    // True while the data being shown is another object than the one shown before it, and while
    // such data waits to be shown.
    protected bool IsDataChanged
    {
        get { return _isDataChanged; }
    }

    internal bool isFedByParent
    {
        get { return _isFedByParent; }
    }

    // Observers that pass their value on to the observers below them; those are fed by them.
    internal virtual bool passesDataToChildren
    {
        get { return false; }
    }

    public virtual void Init()
    {
        _isInited = true;
        _isDealloced = false;
    }

    public virtual void Dealloc()
    {
        unregister();
        _isDealloced = true;
        _isInited = false;
        _hasPendingData = false;
        _data = null;
    }

    public virtual void OnEnable()
    {
        if (!_isInited)
        {
            Init();
        }

        if (!_isRegistered)
        {
            _isRegistered = true;
            BaseSingletonController<DataBindingController>.instance.addObserver(this);
        }
    }

    public virtual void OnDisable()
    {
        unregister();
    }

    protected virtual void Update()
    {
        if (_hasPendingData && canShow)
        {
            showData();
        }
    }

    protected virtual void OnDestroy()
    {
        if (_isInited)
        {
            Dealloc();
        }
    }

    public virtual void DataChanged(string key, object data)
    {
        object value;
        if (!valueForKey(key, data, out value))
        {
            return;
        }

        bool isOther = value == null || value.GetType().IsValueType ? !Equals(_data, value) : !ReferenceEquals(_data, value);
        _isDataChanged = _isDataChanged || isOther;
        _data = value;

        if (canShow)
        {
            showData();
        }
        else
        {
            _hasPendingData = true;
        }
    }

    public void UpdateData()
    {
        DataChanged(Key, _data);
    }

    protected T getModel<T>() where T : class
    {
        DataBindingController controller = DataBindingController.current;
        return controller == null ? null : controller.findModel(gameObject) as T;
    }

    // Passes newValue to the observers on listener and below it, except this one; each reads its
    // key from newValue. An observer that passes data on itself takes over the part below it.
    protected virtual void SetValueToListener(object newValue, GameObject listener)
    {
        feed(newValue, listener);
    }

    internal abstract void showValue(string key, object value);

    private bool canShow
    {
        get { return enabled && gameObject.activeInHierarchy; }
    }

    private void showData()
    {
        _hasPendingData = false;
        try
        {
            showValue(Key, _data);
        }
        finally
        {
            _isDataChanged = false;
        }
    }

    private bool valueForKey(string key, object data, out object value)
    {
        string own = Binding.normalizePath(Key);
        string given = Binding.normalizePath(key);
        value = data;

        if (own.Length == 0 || own == given)
        {
            return true;
        }
        if (given.Length == 0)
        {
            return Binding.tryGetValue(data, own, out value);
        }
        if (own.StartsWith(given + ".", StringComparison.Ordinal))
        {
            return Binding.tryGetValue(data, own.Substring(given.Length + 1), out value);
        }
        return true;
    }

    private void feed(object newValue, GameObject listener)
    {
        if (listener == null)
        {
            return;
        }

        bool passesOn = false;
        foreach (BaseObserverBehaviour observer in listener.GetComponents<BaseObserverBehaviour>())
        {
            if (observer == this)
            {
                continue;
            }

            passesOn = passesOn || observer.passesDataToChildren;
            observer._isFedByParent = true;
            try
            {
                observer.DataChanged(string.Empty, newValue);
            }
            catch (Exception e)
            {
                DataBindingController.reportError(observer, e);
            }
        }

        if (passesOn)
        {
            return;
        }

        Transform parent = listener.transform;
        for (int i = 0; i < parent.childCount; ++i)
        {
            feed(newValue, parent.GetChild(i).gameObject);
        }
    }

    private void unregister()
    {
        if (!_isRegistered)
        {
            return;
        }

        _isRegistered = false;
        DataBindingController controller = DataBindingController.current;
        if (controller != null)
        {
            controller.removeObserver(this);
        }
    }
}
