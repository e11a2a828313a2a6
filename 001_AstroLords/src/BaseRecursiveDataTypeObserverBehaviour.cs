/*
 * An observer of a value of type T that passes the value on to the observers below it through
 * SetValueToListener; their keys are paths within that value.
 */
public abstract class BaseRecursiveDataTypeObserverBehaviour<T> : BaseDataTypeObserverBehaviour<T>
{
    internal override bool passesDataToChildren
    {
        get { return true; }
    }
}
