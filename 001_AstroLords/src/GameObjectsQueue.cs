/*
 * Pools instances of one prefab under a root object. Each pass calls getItem once per row, which
 * reuses earlier instances by position and creates a new child only when the pool runs out.
 * removeUnused then destroys the leftovers and rewinds the index for the next pass. After Clear
 * the list is null, so the queue can't be used again.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.Utilities;
using UnityEngine;

public class GameObjectsQueue
{
    private readonly GameObject _prefab;
    private readonly GameObject _rootObject;

    private List<GameObject> _reserve;
    private int _index;

    public GameObjectsQueue(GameObject rootObject, GameObject prefab)
    {
        _rootObject = rootObject;
        _prefab = prefab;
        _reserve = new List<GameObject>();
    }

    public void Clear()
    {
        _reserve.Clear();
        _reserve = null;
    }

    public GameObject getItem()
    {
        if (_index >= _reserve.Count)
        {
            _reserve.Add(NGUITools.AddChild(_rootObject, _prefab, false));
        }
        ++_index;
        return _reserve[_index - 1];
    }

    public string PrefabName
    {
        get
        {
            return _prefab.name;
        }
    }

    /// <summary>
    /// Deletes old unused items.
    /// </summary>
    public void removeUnused()
    {
        // E.g. with 5 pooled and 3 taken, indices 4 and 3 are destroyed and 3 remain.
        for (int i = _reserve.Count - 1; i >= _index; --i)
        {
            NGUITools.Destroy(_reserve[i]);
            _reserve.RemoveAt(i);
        }
        _index = 0;
    }
}
