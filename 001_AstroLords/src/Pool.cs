/*
 * Reuses scene objects instead of creating and destroying them. Pop gives a free pooled item
 * matching the prefab (PoolItem.EqualsTo, ready for reuse) or a new clone, activated; Push
 * deactivates an item and keeps it under the pool. The pool fills itself at Start from the
 * PoolStartItemsDescriptionAbstract components on its object. Instance makes a pool that
 * survives scene loads when the scene placed none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pool : MonoBehaviour
{
    [Serializable]
    public class ItemCountPair
    {
        public PoolItem itemPrefab;
        public int count;
    }

    private static Pool _instance;

    private readonly List<PoolItem> _freeItems = new List<PoolItem>();
    private readonly List<PoolItem> _activeItems = new List<PoolItem>();

    public static Pool Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject holder = new GameObject("Pool");
                DontDestroyOnLoad(holder);
                _instance = holder.AddComponent<Pool>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void Start()
    {
        foreach (PoolStartItemsDescriptionAbstract description in GetComponents<PoolStartItemsDescriptionAbstract>())
        {
            List<ItemCountPair> items = description.StartItemsDescription;
            if (items == null)
            {
                continue;
            }
            foreach (ItemCountPair pair in items)
            {
                if (pair == null || pair.itemPrefab == null)
                {
                    continue;
                }
                for (int i = 0; i < pair.count; i++)
                {
                    Push(CreateItem(pair.itemPrefab));
                }
            }
        }
    }

    private PoolItem CreateItem(PoolItem prefab)
    {
        PoolItem item = ClassUtils.Instantiate(prefab) as PoolItem;
        if (item != null)
        {
            // Clones keep the prefab's name so that PoolItemByName matches them.
            item.gameObject.name = prefab.gameObject.name;
        }
        return item;
    }

    public PoolItem Pop(PoolItem prefab)
    {
        if (prefab == null)
        {
            Debug.LogError("Pool: cannot pop an item for an empty prefab");
            return null;
        }

        PoolItem item = null;
        for (int i = 0; i < _freeItems.Count; i++)
        {
            PoolItem candidate = _freeItems[i];
            if (candidate == null)
            {
                _freeItems.RemoveAt(i);
                i--;
                continue;
            }
            if (candidate.ReadyForReusage && candidate.EqualsTo(prefab))
            {
                _freeItems.RemoveAt(i);
                item = candidate;
                break;
            }
        }

        if (item == null)
        {
            item = CreateItem(prefab);
            if (item == null)
            {
                return null;
            }
        }

        item.transform.parent = null;
        _activeItems.Add(item);
        item.Activate();
        return item;
    }

    public void Push(PoolItem item)
    {
        if (item == null || item.IsInPool || _freeItems.Contains(item))
        {
            return;
        }
        _activeItems.Remove(item);
        item.transform.parent = transform;
        item.Deactivate();
        _freeItems.Add(item);
    }

    public void ReturnAllItems()
    {
        foreach (PoolItem item in _activeItems.ToArray())
        {
            if (item != null)
            {
                Push(item);
            }
        }
        _activeItems.Clear();
    }
}
