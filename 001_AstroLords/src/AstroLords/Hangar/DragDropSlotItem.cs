/*
 * A hangar storage-slot item that the player can drag, click or double-click to open a transfer
 * window through the shared DragDropController. Init caches the transform and home position,
 * registers with the controller and then replays the Slot setter to fill in the visuals. Press,
 * drag and release arrive as NGUI input messages in that order. The first drag event lifts the
 * item under DragDropRoot.root and later events make it follow the pointer. Release runs Drop,
 * which picks the target window from the collider under the pointer and then puts the item back in
 * its original parent and position.
 */
using AstroLords.Domain;
using AstroLords.Tutorial;
using AstroLords;
using UnityEngine;

namespace AstroLords.Hangar
{
[RequireComponent(typeof(BoxCollider))]
public class DragDropSlotItem : BaseDataTypeObserverBehaviour<StorageSlot>, ITutorialDraggableItem
{
    [SerializeField] private GameObject _objColorCircle;
    [SerializeField] private GameObject _objHover;
    [SerializeField] private UISprite _weaponIcon;
    [SerializeField] private UILabel _lblWeaponCount;
    [SerializeField] private int _weaponSectorInd;
    private StorageSlot _slot;
    private Transform _mTrans;
    private bool _mIsDragging;
    private Transform _mParent;
    private Vector3 _sourcePosition;
    private DragDropController _dragDropController;
    [SerializeField] private GameObject _backgroundToStretch;
    
    public override void Init()
    {
        _mTrans = transform;
        // The collider is a trigger, so it receives pointer hits without taking part in physics.
        collider.isTrigger = true;
        // This position is the spot that Drop restores after every drag, so it must be read before
        // any reparenting.
        _sourcePosition = _mTrans.localPosition;
        // A UISprite on this object replaces the serialized _weaponIcon.
        if (GetComponent<UISprite>() != null)
        {
            _weaponIcon = GetComponent<UISprite>();
        }
        
        _dragDropController = HangarFacade.dragDropController;
        _dragDropController.RegisterSlotItem(this);
        SetWeaponCircleColor();
        base.Init ();
        
        if (Slot == null)
            return;
        
        // Assigning the current slot to itself reruns the setter so the label, icon and circle
        // match data that was already present before Init.
        Slot = Slot;
    }
    
    public UILabel LabelWeaponCount
    {
        set{ _lblWeaponCount = value; }
    }

    /// <summary>
    /// Setting the controller to null here makes later OnEnable and OnDisable calls skip
    /// registration.
    /// </summary>
    public override void Dealloc ()
    {
        _dragDropController.UnregisterSlotItem(this);
        _dragDropController = null;

        base.Dealloc();
    }

    /// <summary>
    /// With a slot, its quarter picks the colour entry; without one, the serialized
    /// _weaponSectorInd is used as it stands.
    /// </summary>
    void SetWeaponCircleColor()
    {
        if (_slot != null)
        {
            _weaponSectorInd = _slot.quarter;
        }
        NGUIUtils.setSpriteByName(_objColorCircle, HangarConstants.kQuarterColors[_weaponSectorInd]);
    }

    public StorageSlot Slot
    {
        get { return _slot; }
        set
        {
            _slot = value;
			
			// A null slot pauses the editor and leaves every visual untouched.
			if (_slot == null)
			{
				Debug.Break();
				return;
			}
            
            if (null != _lblWeaponCount)
            {
                // The count label's parent is hidden when the quantity is zero or less.
                _lblWeaponCount.transform.parent.gameObject.SetActive(_slot.quantity > 0);
                _lblWeaponCount.text = _slot.quantity.ToString();
				// Counts with two or more characters stretch the background to the text length
				// times the label's x scale; for example "12" with a scale of 20 gives 40, while a
				// single character always gives 30.
				if(_backgroundToStretch != null)
					GameObjectUtils.setXScale(_backgroundToStretch, _lblWeaponCount.text.Length > 1 ? _lblWeaponCount.text.Length * _lblWeaponCount.transform.localScale.x : 30f);
            }
            if (null == _weaponIcon)
                return;

            // The icon is visible only for a used slot, and its sprite and tutorial name are set
            // only in that case.
            _weaponIcon.enabled = _slot.isUsed;
            
            SetWeaponCircleColor();
            
            if (!_slot.isUsed)
                return;
            
            _weaponIcon.spriteName = _slot.icon;
            
            TutorialControl tutorialControl = GetComponent<TutorialControl>();
            if (tutorialControl != null)
            {
                tutorialControl.Name = Entity.EntityTypeToName(_slot.weaponType);
            }
        }
    }
    
    public GameObject ObjColorCircle
    {
        get { return _objColorCircle; }
        set{ _objColorCircle = value; }
    }
    
    public float Alpha
    {
        set{NGUIUtils.setAlpha(_objHover, value); }
    }

    protected override void DataHasChanged (string key, StorageSlot data)
    {
        base.DataHasChanged (key, data);

		if (data == null)
			return;
        
        Slot = data;
    }

    #region Engine Methods

    public override void OnEnable()
    {
        base.OnEnable();
        // Before Init has run, the controller is still null, so enabling or disabling the item
        // does not touch it.
        if (null == _dragDropController)
            return;
        _dragDropController.RegisterSlotItem(this);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (null == _dragDropController)
            return;
        _dragDropController.UnregisterSlotItem(this);
    }
    
	
    #endregion

    private void UpdateTable()
    {
        UITable table = NGUITools.FindInParents<UITable>(gameObject);
        if (table != null)
        {
            table.repositionNow = true;
        }
    }

    private void Drop()
    {
        // If the item was never lifted under the drag root, no drag took place, and the controller
        // is called with two nulls instead.
        if (_mTrans.parent != DragDropRoot.root)
        {
            _dragDropController.ShowCertainTargetTransactionWindow(null, null);
            return;
        }
        
        // UICamera.lastHit comes from the release, when this item's collider is off, so it holds
        // whatever lies under the pointer.
        Collider collider = UICamera.lastHit.collider;
        DragDropSlotItem lastItem = collider != null ? collider.gameObject.GetComponent<DragDropSlotItem>() : null;
        DragDropAutomaticSlotItem automaticThisItem = collider != null ? collider.gameObject.GetComponent<DragDropAutomaticSlotItem>() : null;
        
        // Dropping onto an automatic slot opens the automatic window; any other target, including
        // nothing, opens the certain-target window with lastItem, which may be null.
        if (automaticThisItem != null)
        {
            _dragDropController.ShowAutomaticTargetTransactionWindow(this);
        }
        else
        {
            _dragDropController.ShowCertainTargetTransactionWindow(this, lastItem);
        }

        // The item always returns to its saved parent and home position; any transfer is handled
        // by the window that was just opened.
        _mTrans.parent = _mParent;
        _mTrans.localPosition = _sourcePosition;
        OnParentChanged();
        UpdateTable();
        
        BroadcastMessage("CheckParent", null, SendMessageOptions.DontRequireReceiver);        
        TutorialControl tutorialControl = GetComponent<TutorialControl>();
        if (tutorialControl != null)
        {
            tutorialControl.AddToModel();
        }
    }

    private void OnParentChanged()
    {
        NGUITools.MarkParentAsChanged(gameObject);
        // Deactivating and then reactivating the icon runs its enable handling again under the new
        // parent.
        _weaponIcon.gameObject.SetActive(false);
        _weaponIcon.gameObject.SetActive(true);
    }
    #region Input Methods

    private void OnDrag(Vector2 delta)
    {
        if (!_mIsDragging)
        {
            // The controller can refuse a drag, and then the item stays where it is.
            if (!_dragDropController.StartDrag(this))
                return;
            if (!_mIsDragging)
            {
                TutorialControl tutorialControl = GetComponent<TutorialControl>();
                if (tutorialControl != null)
                {
                    tutorialControl.RemoveFromModel();
                }
            }
            _mIsDragging = true;
            _mParent = _mTrans.parent;
            // During a drag the item sits under the shared drag root, and the old parent is kept
            // in _mParent for Drop.
            _mTrans.parent = DragDropRoot.root;
            OnParentChanged();
            Vector3 deltaLocalPosition = _mTrans.localPosition;
            // Z is cleared so that the lifted item sits in the drag root's plane.
            deltaLocalPosition.z = 0;
            _mTrans.localPosition = deltaLocalPosition;
            _mTrans.BroadcastMessage("CheckParent", null, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // Each later drag event moves the item to the pointer's world position from the hangar
            // UI camera and keeps its current z.
            Vector3 trans = 
                HangarFacade.view.uiCamera.ScreenToWorldPoint(
                    AstroInput.mousePosition);
            trans.z = _mTrans.position.z;
            _mTrans.position = trans;
        }
    }

    private void OnPress(bool isPressed)
    {
        // Every press or release clears the drag flag, so the next drag starts a fresh lift.
        _mIsDragging = false;
        Collider collider = base.collider;
        if (collider != null)
        {
            // The collider is off while the item is held and back on after release.
            collider.enabled = !isPressed;
        }

        if (!isPressed)
        {
            Drop();
        }
    }
    
    /// <summary>
    /// A double-click and a single click both open the automatic transfer window.
    /// </summary>
    private void OnDoubleClick()
    {
        _dragDropController.ShowAutomaticTargetTransactionWindow(this);
    }

    private void OnClick()
    {
        _dragDropController.ShowAutomaticTargetTransactionWindow(this);
    }
    
    #endregion
}
}
