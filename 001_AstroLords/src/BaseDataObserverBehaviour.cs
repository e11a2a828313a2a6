/*
 * An observer that takes its value as an object of any type.
 */
public abstract class BaseDataObserverBehaviour : BaseObserverBehaviour
{
    internal override void showValue(string key, object value)
    {
        DataHasChanged(key, value);
    }

    protected virtual void DataHasChanged(string key, object data)
    {
    }
}
