/*
 * A captain's ship outside battle (hangar, captain popups) with its weapon slots and its minibots.
 * It watches the shown lord and refreshes on its changes; a click on slot i, or slot i's item dropped
 * on a container, goes to the callbacks given with the lord (the minibots as slot -1). GetSlotScreenPos
 * tells where slot i is on screen.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Observers;
using UnityEngine;

/// <summary>
/// SetObservedCaptain first unsubscribes from the previous lord, then stores the new lord and
/// callbacks, subscribes to the new lord and shows the view only when a lord is given. The slot
/// listeners are wired once, and each one reads the callback fields at the moment it fires, so a
/// later SetObservedCaptain redirects clicks and drops without rewiring anything. Hide and
/// OnDestroy both stop observing, so the lord keeps no reference to a hidden or destroyed view.
/// UpdateData reacts to any change of the lord only by toggling the view's visibility.
/// </summary>
public class ShipViewNotBattle : MonoBehaviour, IObserver
{
    [SerializeField]
    private List<DragDropContainer> _slots = new List<DragDropContainer>();
    [SerializeField]
    private DragDropContainer _minibots;

    private LordInfo _lord;
    private Action<DragDropContainer, int> _onDragItemDrop;
    private Action<int> _onShipShellsItemClicked;
    private bool _listenersAdded;

    public LordInfo ShownLord
    {
        get { return _lord; }
    }

    public void SetObservedCaptain(LordInfo lord)
    {
        SetObservedCaptain(lord, null, null);
    }

    public void SetObservedCaptain(LordInfo lord, Action<DragDropContainer, int> onDragItemDrop, Action<int> onShipShellsItemClicked)
    {
        // This has to run before _lord is overwritten, because StopObserving removes the observer
        // from the lord stored there and then clears it.
        StopObserving();
        _lord = lord;
        _onDragItemDrop = onDragItemDrop;
        _onShipShellsItemClicked = onShipShellsItemClicked;
        if (_lord != null)
        {
            _lord.AddObserver(this);
        }
        // With the one-argument overload both callbacks are null, so clicks and drops on the slots
        // do nothing.
        AddSlotListeners();
        gameObject.SetActive(_lord != null);
    }

    public void UpdateData(IObservable data)
    {
        gameObject.SetActive(_lord != null);
    }

    public void Hide()
    {
        StopObserving();
        gameObject.SetActive(false);
    }

    public Vector2 GetSlotScreenPos(int slotIndex)
    {
        // A bad index gives (+∞, +∞), a point outside any screen, for example index 5 when there
        // are 5 slots. Index -1 (the minibots) also gives this, because only _slots is checked.
        if (slotIndex < 0 || slotIndex >= _slots.Count || _slots[slotIndex] == null)
        {
            return new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        }
        Camera guiCamera = UICamera.mainCamera != null ? UICamera.mainCamera : UICamera.currentCamera;
        Vector3 position = _slots[slotIndex].transform.position;
        // Without any UI camera, the world position is returned unconverted.
        return guiCamera != null ? (Vector2)guiCamera.WorldToScreenPoint(position) : (Vector2)position;
    }

    private void StopObserving()
    {
        if (_lord != null)
        {
            _lord.RemoveObserver(this);
            _lord = null;
        }
    }

    private void AddSlotListeners()
    {
        if (_listenersAdded)
        {
            return;
        }
        _listenersAdded = true;
        // The loop starts at -1 so the minibots container is wired first, under index -1, and then
        // slots 0 to Count-1.
        for (int i = -1; i < _slots.Count; i++)
        {
            DragDropContainer slot = i < 0 ? _minibots : _slots[i];
            if (slot == null)
            {
                continue;
            }
            // This per-iteration copy gives each closure its own index instead of the shared loop
            // variable.
            int slotIndex = i;
            UIEventListener listener = UIEventListener.Get(slot.gameObject);
            listener.onClick += go =>
            {
                if (_onShipShellsItemClicked != null)
                {
                    _onShipShellsItemClicked(slotIndex);
                }
            };
            // The drop handler passes on the container the item landed on, together with this
            // slot's index.
            slot.GetComponent<DragDropItem>().OnDrop += target =>
            {
                if (_onDragItemDrop != null)
                {
                    _onDragItemDrop(target, slotIndex);
                }
            };
        }
    }

    private void OnDestroy()
    {
        StopObserving();
    }
}
