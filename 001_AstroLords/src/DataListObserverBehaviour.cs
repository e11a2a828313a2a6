/*
 * Shows a list or array: one child made from the item prefab per element, in order, each
 * positioned one offset after the previous one and given its element through SetValueToListener.
 * Children left over from a longer list are hidden and reused later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataListObserverBehaviour : BaseDataObserverBehaviour
{
    [SerializeField]
    private GameObject _prefabItem;

    [SerializeField]
    protected Vector2 _itemOffset;

    private readonly List<GameObject> _items = new List<GameObject>();

    internal override bool passesDataToChildren
    {
        get { return true; }
    }

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);

        List<object> values = new List<object>();
        IEnumerable enumerable = data as IEnumerable;
        // A string is enumerable too, but it is taken as no list rather than split into
        // characters.
        if (enumerable != null && !(data is string))
        {
            foreach (object value in enumerable)
            {
                values.Add(value);
            }
        }

        GameObject previousItem = null;
        for (int i = 0; i < values.Count; ++i)
        {
            if (i == _items.Count)
            {
                _items.Add(null);
            }
            // A slot left null, because there was no prefab, is tried again on the next update.
            // Its element is skipped, and the next item is placed after the last one shown.
            if (_items[i] == null)
            {
                _items[i] = CreatePrefabByItemData(values[i], i);
            }

            GameObject item = _items[i];
            if (item == null)
            {
                continue;
            }

            NGUITools.SetActive(item, true);
            placeItem(item, previousItem);
            SetValueToListener(values[i], item);
            previousItem = item;
        }

        // Children beyond the new count are hidden but kept for reuse.
        for (int i = values.Count; i < _items.Count; ++i)
        {
            NGUITools.SetActive(_items[i], false);
        }

        // Any component on this GameObject with a Reposition method, such as a table or grid, can
        // arrange the items.
        SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);
    }

    protected virtual GameObject CreatePrefabByItemData(object itemData, int ind)
    {
        if (_prefabItem == null)
        {
            return null;
        }

        GameObject item = NGUITools.AddChild(gameObject, _prefabItem);
        // Index 7 with a prefab named "Row" gives "007 Row"; the zero padding keeps name order
        // equal to list order.
        item.name = string.Format("{0:000} {1}", ind, _prefabItem.name);
        return item;
    }

    protected virtual void placeItem(GameObject item, GameObject previousItem)
    {
        // With an offset of (0, -40), the items sit at y 0, -40, -80, and so on.
        item.transform.localPosition = previousItem == null
            ? Vector3.zero
            : previousItem.transform.localPosition + new Vector3(_itemOffset.x, _itemOffset.y, 0f);
    }
}
