/*
 * Shows a player's battle replays as a pooled list of slots in an NGUI table. When the observed
 * replay list changes, it sorts the list newest first and hides every slot. It then adds slots
 * until there is one per replay and rebuilds each slot from its replay, numbered from 1. The table
 * is repositioned once it has been rebuilt and again 0.3 seconds later.
 */
using Battle;
using AstroLords.Player;
using System.Collections.Generic;
using System;
using AstroLords.Services;
using UnityEngine;

public class BattleRepeatPanelBahaviour : BaseDataTypeObserverBehaviour<List<RepeatInfo>>
{
    [SerializeField]
    UITable _table;

    [SerializeField]
    BattleRepeatSlot _slotPrefab;

    [SerializeField]
    RepeatsType _type = RepeatsType.Saved;

    UIDraggablePanel _dragPanel;

    [SerializeField]
    List<BattleRepeatSlot> _allSlots;

    [SerializeField]
    WaitingArrowWithBlackout _waiting;

    List<RepeatInfo> info;

    void Awake()
    {

        _dragPanel = gameObject.GetComponent<UIDraggablePanel>();
    }

    public override void Init()
    {
        
        base.Init();
        if (_table != null)
            _table.repositionNow = true;
    }

    /// <summary>
    /// Sorts in descending date order because it compares y against x: a replay dated later than
    /// another sorts before it.
    /// </summary>
    int Comparsion(RepeatInfo x, RepeatInfo y)
    {
        return y.date.CompareTo(x.date);
    }

    protected override void DataHasChanged(string key, System.Collections.Generic.List<RepeatInfo> data)
    {
        _waiting.ShowWaiting();
        if (data == null)
            return;
        
        // Sorting is in place, so the caller's list is reordered as well. It must happen before
        // info is stored, because slots are built by index from info.
        data.Sort(Comparsion);
        info = data;
        // Every slot is hidden first. The rebuild below shows again only as many slots as there
        // are replays.
        TurnOffSlots();
        CheckItemsCount(data);
       
        if (_table != null)
            _table.repositionNow = true;
        
        _waiting.Hide();
    }

    void AddSlot(RepeatInfo data, int index)
    {
        // Instantiates the prefab as a child of the table and appends it to the pool. The pool
        // only grows; extra slots are hidden, never destroyed.
        BattleRepeatSlot item = NGUITools.AddChild(_table.gameObject,
                                                   _slotPrefab.gameObject,
                                                   false).GetComponent<BattleRepeatSlot>();

        _allSlots.Add(item);
    }

    void TurnOffSlots()
    {
        for (int a = 0; a < _allSlots.Count; a++)
        {
            _allSlots[a].gameObject.SetActive(false);
        }
    }

    public void CheckItemsCount(List<RepeatInfo> data)
    {
        if (data.Count < _allSlots.Count)
        {
            // When there are fewer replays than slots, the surplus slots are hidden. For example,
            // with 3 replays and 5 slots, slots 3 and 4 are switched off.
            for (int a = data.Count; a < _allSlots.Count; a++)
            {
                _allSlots[a].gameObject.SetActive(false);
            }
        }
        else if (data.Count > _allSlots.Count)
        {
            // When there are more replays than slots, slots are added until there is one per
            // replay, so RefreshSlots can index _allSlots by replay position.
            for (int a = _allSlots.Count; a < data.Count; a++)
            {
                AddSlot(data[a], a + 1);
            }
        }
        
        RefreshSlots();
        // The table helper is rebuilt after the slots exist, so it picks up the buttons of newly
        // added children.
        _table.gameObject.GetComponent<RepeatBattleTableBehaviour>().Init();
        
        // The delayed reposition lets the table lay out again after the slots have been built and
        // activated.
        Invoke("Reposition", 0.3f);
    }

    void Reposition()
    {
        _table.Reposition();
    }

    void RefreshSlots()
    {
        // Loops over the stored info, not a passed list, so DataHasChanged must set info before
        // this runs. Slot numbers start at 1.
        for (int a = 0; a < info.Count; a++)
        {
            _allSlots[a].gameObject.SetActive(true);
            _allSlots[a].Build(info[a], _table.GetComponent<RepeatBattleTableBehaviour>(), _type, a + 1);
            _allSlots[a].gameObject.name = "slot" + a.ToString();
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        _table.repositionNow = true;
    }

}
