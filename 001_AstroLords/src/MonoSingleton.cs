/*
 * Base for a component that keeps one static instance for each concrete type T. Awake registers
 * the first instance and destroys the whole GameObject of any later one. OnDestroy clears the slot
 * only for the registered instance, so subclasses that override either method must call the base.
 */
using UnityEngine;

[System.Obsolete("Use usual singleton pattern instead of this generic. This one is NOT thread-safe.")]
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Before any Awake, or after the instance is destroyed, this logs a warning and
            // returns null.
            if (_instance == null)
            {
                Debug.LogWarning(string.Format("Trying to access not initialized MonoSingletone<{0}> instance. Probably forget to call 'base.Awake()' in child class or GameObject/MonoBehaviour is disabled.",
                                               typeof(T).Name));
            }

            return _instance;
        }
    }

    public static bool IsInited
    {
        get { return _instance != null; }
    }

    protected virtual void Awake()
    {
        // T must be the concrete class itself, as in Foo : MonoSingleton<Foo>; otherwise Awake
        // throws.
        if (GetType() != typeof(T))
        {
            throw new System.InvalidOperationException(
                string.Format(
                    "Generic type should be same with class type. Type: {0}, generic type: {1}",
                    GetType().Name,
                    typeof(T).Name));
        }
        if (_instance != null)
        {
            Debug.LogWarning(GetType().Name + " instance is not null. Cannot create new. " +
                             "Old: " + _instance.GetFullName() +
                             ", new: " + this.GetFullName());
            Destroy(gameObject);
            return;
        }

        _instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        // A destroyed duplicate leaves the registered instance in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
