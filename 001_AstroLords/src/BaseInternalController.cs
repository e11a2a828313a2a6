/*
 * A part of a scene controller C that lives on the same object (BaseSceneController adds it with
 * InitInternalController). controller finds C on this object or, failing that, on a parent.
 */
using UnityEngine;

public class BaseInternalController<C> : BaseBehaviour where C : BaseSceneController
{
    private C _controller;

    protected C controller
    {
        get
        {
            if (null == _controller)
            {
                _controller = findController();
            }
            return _controller;
        }
    }

    public override void Dealloc()
    {
        _controller = null;
        base.Dealloc();
    }

    private C findController()
    {
        for (Transform current = transform; null != current; current = current.parent)
        {
            C found = current.GetComponent<C>();
            if (null != found)
            {
                return found;
            }
        }
        return null;
    }
}
