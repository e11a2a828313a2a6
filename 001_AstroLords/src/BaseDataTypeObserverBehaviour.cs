/*
 * An observer of a value of type T. A value of another type is a binding error.
 */
public abstract class BaseDataTypeObserverBehaviour<T> : BaseObserverBehaviour
{
    public T GetData
    {
        get { return Data is T ? (T)Data : default(T); }
    }

    internal override void showValue(string key, object value)
    {
        if (value != null && !(value is T))
        {
            throw new ObserverException(string.Format("{0} '{1}' expects {2} for key '{3}' but got {4}",
                GetType().Name, name, typeof(T).Name, key, value.GetType().Name));
        }

        DataHasChanged(key, value == null ? default(T) : (T)value);
    }

    protected virtual void DataHasChanged(string key, T data)
    {
    }
}
