/*
 * Base of the game's behaviours. Init runs once, in Start (or earlier when an owner such as
 * BaseSceneController.InitInternalController calls it), and Dealloc runs once, when the object is
 * destroyed, if Init ran and nobody deallocated it already. OnEnable can come before Init, so
 * subclasses that need Init's state there check isInited.
 */
using UnityEngine;

public class BaseBehaviour : MonoBehaviour, IDealloc
{
    public bool isInited { get; private set; }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        if (!isInited)
        {
            Init();
        }
    }

    public virtual void Init()
    {
        isInited = true;
    }

    public virtual void Dealloc()
    {
        isInited = false;
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void LateUpdate()
    {
    }

    protected virtual void OnDestroy()
    {
        if (isInited)
        {
            Dealloc();
        }
    }
}
