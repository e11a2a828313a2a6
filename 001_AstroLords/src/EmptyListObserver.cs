using UnityEngine;
using System.Collections;

/// <summary>
/// Shows _emptyListGO only while the observed data enumerates to zero items.
/// </summary>
public class EmptyListObserver : BaseRecursiveDataTypeObserverBehaviour<object>
{

    [SerializeField]
    GameObject _emptyListGO;

    protected override void DataHasChanged(string key, object data)
    {
        // Null data leaves the indicator's state unchanged.
        if (data != null)
        {
            GameObjectUtils.setActive(_emptyListGO, Count((IEnumerable)data) == 0);
        }
    }

    bool IsEmpty(IEnumerable en)
    {
        foreach (var o in en)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Walks the whole sequence to count it.
    /// </summary>
    int Count(IEnumerable en)
    {
        int i = 0;
        foreach (var o in en)
        {
            i++;
        }
        return i;
    }

}
