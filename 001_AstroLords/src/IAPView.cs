/*
 * Shows the purchase popup as a scrolling table with one row for each product in IAPModel. The
 * popup observes the model from Init until Dealloc. A notification only sets a flag, and the next
 * Update rebuilds every row, so several changes in one frame cost a single rebuild. Each rebuild
 * destroys the old rows, clones the hidden prefab once per product in model order, and lays the
 * table out again.
 */
using System.Collections.Generic;
using AstroLords;
using AstroLords.Observers;
using UnityEngine;

public class IAPView : PopupNoParameters, IObserver
{
    #region Editor variables
    [SerializeField]
    private UITable _itemsTable;
    [SerializeField]
    private UIDraggablePanel _itemsPanel;
    [SerializeField]
    private IAPItemView _itemPrefab;
    #endregion
    
    bool _changesExist;
    List<IAPItemView> _items = new List<IAPItemView>();
    
    public void Close()
    {
        PopUpController.Instance.closePopup();
    }
    
    /// <summary>
    /// The prefab is hidden first so it never appears as a row, then the old rows are removed
    /// before the new ones are added.
    /// </summary>
    public void UpdateAll()
    {
        InitItems();
        RemoveItems();
        UpdateItems();
    }
    
    #region PopupNoParameters implementation
    public override void Init ()
    {
        base.Init ();
        // Registered before the first build, so any product update that arrives afterwards
        // triggers a rebuild.
        IAPModel.Instance.AddObserver (this);
        UpdateAll ();
    }
    
    public override void Dealloc()
    {
        // Unregistered before the base teardown, so the model stops notifying a closed popup.
        IAPModel.Instance.RemoveObserver(this);
        base.Dealloc();
    }
    #endregion
    
    #region IObserver implementation
    public void UpdateData (AstroLords.Observers.IObservable data)
    {
        _changesExist = true;
    }
    #endregion
    
    void Update()
    {
        if(_changesExist && IAPModel.Instance != null)
        {
            _changesExist = false;
            UpdateAll ();
        }
    }
    #region Init methods
    
    void InitItems()
    {
        if (_itemPrefab != null)
        {
            _itemPrefab.gameObject.SetActive (false);
        }
    }
    
    void UpdateItems()
    {
        if (IAPModel.Instance.ProductList == null)
            return;
        
        var index = 0;
        foreach (var val in IAPModel.Instance.ProductList) 
        {    
            // The clone is created as a child of the table and starts inactive, because the prefab
            // was hidden.
            var go = NGUITools.AddChild(_itemsTable.gameObject, _itemPrefab.gameObject, false);
            go.SetActive(true);
            var iapItem = go.GetComponent<IAPItemView>();
            // The index follows the model's sorted order, so the product with the smallest amount
            // gets the first icon.
            iapItem.Index = index;
            iapItem.Product = val;
            index ++;
            _items.Add(iapItem);
        }
        _itemsTable.Reposition ();
        _itemsTable.repositionNow = true;
        // Scrolls the panel back to its start after the layout change.
        _itemsPanel.ResetPosition ();
    }
    
    void RemoveItems()
    {
        foreach(var item in _items)
        {
            // Immediate destruction takes the rows out before the following Reposition, so the
            // layout no longer counts them.
            NGUITools.DestroyImmediate(item.gameObject);
        }
        
        _items.Clear();
        _itemsTable.Reposition();
        _itemsTable.repositionNow = true;
        _itemsPanel.ResetPosition ();
    }
    #endregion
    
    #region Dirty TapJoy Hack
    void OnTapJoyClicked()
    {
        // Opens the Tapjoy offer wall from the purchase popup.
        TapJoyController.Instance.ShowOffers();
    }
    #endregion
}
