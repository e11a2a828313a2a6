/*
 * Renders a mission list. For each mission it takes a pooled row from the queue whose prefab
 * matches that mission's filter type and result status, then trims every pool and asks the layout
 * to refresh. Init builds one GameObjectsQueue per configured MissionPrefab, all parented to this
 * object, and Dealloc clears them. Each rebuild also unchecks every child checkbox, which
 * SelectAllCheckboxInMissions can later set in bulk.
 */
using System.Collections.Generic;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

/// <summary>
/// Updates MissionData ListItems.
/// </summary>
public class MissionDataListObserverBehaviour : BaseRecursiveDataTypeObserverBehaviour<List<MissionInfo>>
{
    [SerializeField]
    private MissionPrefab[] _prefabItems;

    private Dictionary<string, GameObjectsQueue> _map;

    public override void Init()
    {
        _map = new Dictionary<string, GameObjectsQueue>();
        foreach (MissionPrefab prefab in _prefabItems)
        {
            // Dictionary.Add throws if two configured prefabs share a key, so each filter type and
            // result status pair may appear only once.
            _map.Add(prefab.key, new GameObjectsQueue(gameObject, prefab.prefab));
        }

        base.Init();
    }

    public override void Dealloc()
    {
        foreach (GameObjectsQueue queue in _map.Values)
        {
            queue.Clear();
        }
        _map.Clear();
        _map = null;

        base.Dealloc();
    }

    // Called when data has changed.
    protected override void DataHasChanged(string key, List<MissionInfo> missions)
    {
        base.DataHasChanged(key, missions);

        // A null list leaves the existing rows and pool positions untouched.
        if (missions == null)
        {
            return;
        }

        for (int i = 0; i != missions.Count; ++i)
        {
            key = MissionPrefab.keyByMission(missions[i]);
            // Missions with no matching prefab are logged and get no row.
            if (!_map.ContainsKey(key))
            {
                UnityEngine.Debug.Log(string.Format("key : {0} not exist", key));
                continue;
            }
            GameObject instance = _map[key].getItem();
            // Rows are named with a three-digit index and the prefab name, e.g. index 7 gives "007
            // " followed by the prefab name, so names follow list order.
            instance.name = string.Format("{0:000} {1}", i, _map[key].PrefabName);
            SetValueToListener(missions[i], instance);
        }

        // Trimming also rewinds each pool, so the next rebuild reuses rows from the start instead
        // of adding more.
        foreach (GameObjectsQueue queue in _map.Values)
        {
            queue.removeUnused();
        }
        // Layout messages go to ancestors and to this object; receivers are optional.
        SendMessageUpwards("Reposition", SendMessageOptions.DontRequireReceiver);
        SendMessage("Reposition", SendMessageOptions.DontRequireReceiver);
        SendMessage("ScrollUp", SendMessageOptions.DontRequireReceiver);

        AppGlobalVariables.getUIStrategy.handleMissionsPanel(gameObject);

        var checkboxes = gameObject.GetComponentsInChildren<UICheckbox>();

        foreach (var item in checkboxes)
        {
            item.isChecked = false;
        }
    }

    public void SelectAllCheckboxInMissions(bool isSelected)
    {
        UnityEngine.Debug.Log("STATE " + isSelected);

        if (isSelected)
        {
            var checkboxes = gameObject.GetComponentsInChildren<UICheckbox>();

            foreach (var item in checkboxes)
            {
                item.isChecked = true;
            }
        }
        else
        {
            var checkboxes = gameObject.GetComponentsInChildren<UICheckbox>();

            foreach (var item in checkboxes)
            {
                item.isChecked = false;
            }
        }
    }
}
