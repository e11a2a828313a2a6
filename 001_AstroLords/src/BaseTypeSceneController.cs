/*
 * Scene controller with a data-binding model M and a serialized view V. Init makes the model
 * through Binding.init (so a binding subclass of M, where one exists, reports its changes), and
 * while the controller is enabled the model is registered with an AppFacade, which hands it to the
 * DataBindingController for this object's observers. Destroying the controller deallocates the
 * model (when it is IDealloc) and the view.
 */
using System;
using UnityEngine;

public class BaseTypeSceneController<M, V> : BaseSceneController
    where M : IBindable, new()
    where V : BaseView
{
    [SerializeField]
    protected V _view;

    protected M _model;

    public M model
    {
        get { return _model; }
    }

    public V view
    {
        get { return _view; }
    }

    protected override void Init()
    {
        base.Init();

        // The engine's serializer always creates serializable fields; do the same when it did not.
        if (null == _view)
        {
            _view = Activator.CreateInstance<V>();
        }
        _model = Binding.init<M>();
    }

    public override void OnEnable()
    {
        if (null == _facade && null != _model)
        {
            _facade = new AppFacade(this, _model);
        }
        base.OnEnable();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        IDealloc model = _model as IDealloc;
        if (null != model)
        {
            model.Dealloc();
        }
        _model = default(M);

        if (null != _view)
        {
            _view.Dealloc();
        }
    }
}
