/*
 * Tracks which replay slot in an NGUI table is expanded and repositions the table whenever a
 * slot's button tween finishes. Init must run after the slot children exist so their tweens report
 * back here. BattleRepeatSlot and ReplayView slots are tracked separately, each with at most one
 * open slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepeatBattleTableBehaviour : MonoBehaviour
{
    [SerializeField]
    List<GameObject> _slots;

    Transform mTransform;

    BattleRepeatSlot _currentOpenSlot;
	ReplayView _currentOpenSlot2;

    void Awake()
    {
        mTransform = gameObject.transform;
    }

    public void Init()
    {
        if (_slots == null)
            _slots = new List<GameObject>();
        _slots.Clear();

        // Each child is expected to have a "btn" child carrying a UIButtonTween; the tween is set
        // to call OnSlotTweenComplete on this object.
        for (int a = 0; a < mTransform.GetChildCount(); a++)
        {
            GameObject item = mTransform.GetChild(a).FindChild("btn").
                                         gameObject;
            _slots.Add(item);
            UIButtonTween tween = item.GetComponent<UIButtonTween>();
            tween.eventReceiver = gameObject;
            tween.callWhenFinished = "OnSlotTweenComplete";
        }
    }

    public void OnSlotClick(BattleRepeatSlot obj)
    {
        BattleRepeatSlot item = obj;

        // Clicking the current slot toggles it: TweenSlot(true) closes it if open, or opens it if
        // closed. It stays the current slot either way.
        if (_currentOpenSlot == item)
        {
            _currentOpenSlot.TweenSlot(true);
        }
        else
        {
            // A different slot opens before the previous one closes and becomes the current slot.
            item.TweenSlot(true);

            if (_currentOpenSlot != null)
                _currentOpenSlot.TweenSlot(false);

            _currentOpenSlot = item;
        }
    }
	
    public void OnSlotClick(ReplayView obj)
    {
        ReplayView item = obj;

        if (_currentOpenSlot2 == item)
        {
            _currentOpenSlot2.TweenSlot(true);
        }
        else
        {
            item.TweenSlot(true);

            if (_currentOpenSlot2 != null)
                _currentOpenSlot2.TweenSlot(false);

            _currentOpenSlot2 = item;
        }
    }

    public void OnSlotTweenComplete()
    {
        // Repositions the sibling UITable so rows below a slot move after it expands or collapses.
        gameObject.GetComponent<UITable>().Reposition();
    }
}
