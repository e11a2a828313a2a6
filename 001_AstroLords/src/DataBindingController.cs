/*
 * Holds the models that screens show, each for the GameObject of its screen or popup, and the
 * enabled observers. An observer takes the model of the nearest GameObject above it (its own
 * included) that has one; an observer with an empty key takes only a model of its own GameObject.
 * When a model reports a property, each of its observers whose key names that property, a path
 * below it or one above it gets the value at its key again. An observer whose key names no member
 * of the model gets nothing from it, and one that a parent observer feeds is left to that parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataBindingController
{
    public static event Action<ObserverException> OnError;

    private class ModelEntry
    {
        public object model;
        public GameObject gameObject;
    }

    private static DataBindingController _current;

    private readonly List<ModelEntry> _models = new List<ModelEntry>();
    private readonly List<BaseObserverBehaviour> _observers = new List<BaseObserverBehaviour>();
    private readonly Dictionary<BaseObserverBehaviour, object> _boundModels = new Dictionary<BaseObserverBehaviour, object>();

    public DataBindingController()
    {
        _current = this;
    }

    internal static DataBindingController current
    {
        get { return _current; }
    }

    public void addModel(object model, GameObject gameObject)
    {
        if (model == null || gameObject == null)
        {
            return;
        }

        removeEntry(model);
        _models.Add(new ModelEntry { model = model, gameObject = gameObject });

        foreach (BaseObserverBehaviour observer in _observers.ToArray())
        {
            bindObserver(observer);
        }
    }

    public void removeModel(object model)
    {
        if (model == null || !removeEntry(model))
        {
            return;
        }

        foreach (BaseObserverBehaviour observer in _observers.ToArray())
        {
            object bound;
            if (_boundModels.TryGetValue(observer, out bound) && ReferenceEquals(bound, model))
            {
                bindObserver(observer);
            }
        }
    }

    internal void addObserver(BaseObserverBehaviour observer)
    {
        if (!_observers.Contains(observer))
        {
            _observers.Add(observer);
        }
        _boundModels.Remove(observer);
        bindObserver(observer);
    }

    internal void removeObserver(BaseObserverBehaviour observer)
    {
        _observers.Remove(observer);
        _boundModels.Remove(observer);
    }

    internal object findModel(GameObject gameObject)
    {
        for (Transform t = gameObject == null ? null : gameObject.transform; t != null; t = t.parent)
        {
            object model = modelOf(t.gameObject);
            if (model != null)
            {
                return model;
            }
        }
        return null;
    }

    internal void modelChanged(object model, string propertyName)
    {
        string path = Binding.normalizePath(propertyName);
        foreach (BaseObserverBehaviour observer in _observers.ToArray())
        {
            object bound;
            if (!_boundModels.TryGetValue(observer, out bound) || !ReferenceEquals(bound, model))
            {
                continue;
            }
            if (isAffected(Binding.normalizePath(observer.Key), path))
            {
                deliver(observer, model);
            }
        }
    }

    internal static void reportError(BaseObserverBehaviour observer, Exception exception)
    {
        ObserverException error = exception as ObserverException;
        if (error == null)
        {
            string name = observer == null ? "observer" : observer.GetType().Name + " '" + observer.name + "'";
            error = new ObserverException(name + " failed to show data for key '" + (observer == null ? string.Empty : observer.Key) + "'", exception);
        }

        Debug.LogException(error);
        if (OnError != null)
        {
            OnError(error);
        }
    }

    private static bool isAffected(string key, string path)
    {
        return key.Length == 0 || path.Length == 0 || key == path
            || key.StartsWith(path + ".", StringComparison.Ordinal)
            || path.StartsWith(key + ".", StringComparison.Ordinal);
    }

    // Binds the observer to its nearest model and gives it the value there, unless it is bound to
    // that model already.
    private void bindObserver(BaseObserverBehaviour observer)
    {
        if (observer == null)
        {
            return;
        }

        object model = modelFor(observer);
        object bound;
        if (_boundModels.TryGetValue(observer, out bound) && ReferenceEquals(bound, model))
        {
            return;
        }

        if (model == null)
        {
            _boundModels.Remove(observer);
            return;
        }

        _boundModels[observer] = model;
        deliver(observer, model);
    }

    private object modelFor(BaseObserverBehaviour observer)
    {
        if (Binding.normalizePath(observer.Key).Length == 0)
        {
            return modelOf(observer.gameObject);
        }
        return findModel(observer.gameObject);
    }

    private void deliver(BaseObserverBehaviour observer, object model)
    {
        if (observer.isFedByParent)
        {
            return;
        }

        object value;
        if (!Binding.tryGetValue(model, observer.Key, out value))
        {
            return;
        }

        try
        {
            observer.DataChanged(observer.Key, value);
        }
        catch (Exception e)
        {
            reportError(observer, e);
        }
    }

    private object modelOf(GameObject gameObject)
    {
        for (int i = _models.Count - 1; i >= 0; --i)
        {
            if (ReferenceEquals(_models[i].gameObject, gameObject))
            {
                return _models[i].model;
            }
        }
        return null;
    }

    private bool removeEntry(object model)
    {
        return _models.RemoveAll(e => ReferenceEquals(e.model, model)) > 0;
    }
}
