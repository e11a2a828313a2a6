/*
 * Popup that lists entity quantities from an EntityContainer. Show opens the popup prefab and
 * fills it. SetEntityContainer sizes a pool of entry views to the number of quantities and fills
 * them in the order the dictionary enumerates. It then sets the table columns if asked, toggles an
 * empty-state object and schedules a deferred reposition of the layout parent. The kind of entry
 * view is chosen by whether a countable prefab is assigned.
 */
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Shop;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityContainerView : MonoBehaviour
{
    [SerializeField]
    private StorageSlotView _countablePrefab;

    [SerializeField]
    private EntityContainerItemView _itemPrefab;

    [SerializeField]
    private UITable _countablesTable;

    [SerializeField]
    private UIGrid _countablesGrid;

    [SerializeField]
    private bool _twoColumnsTable;

    [SerializeField]
    private GameObject _emptyParent;

    private List<StorageSlotView> _shownCountables = new List<StorageSlotView>();

    private List<EntityContainerItemView> _shownItems = new List<EntityContainerItemView>();

    private IRepositionable ItemsParent
    {
        get
        {
            // If both a grid and a table are assigned, the grid is the layout parent.
            return (_countablesGrid != null) ? (IRepositionable)_countablesGrid : _countablesTable;
        }
    }

    private bool UseStorageSlotOrItemView
    {
        get
        {
            // When a countable prefab is assigned, StorageSlotView entries with shop lots are
            // used, and _itemPrefab is ignored. Otherwise EntityContainerItemView entries are
            // used.
            return _countablePrefab != null;
        }
    }

    public static void Show(EntityContainer container, Action<ShopLot> onItemPressed)
    {
        EntityContainerView component = PopUpController.Instance.showPopUp("General/CountablesPopup").GetComponent<EntityContainerView>();
        component.SetEntityContainer(container, onItemPressed);
    }

    public static void ShowWeapons(EntityContainer container)
    {
        EntityContainerView.Show(container, delegate (ShopLot presedItem)
        {
            // Every pressed lot opens weapon info for its type, tied to the current player's id.
            WeaponInfoPopup.Show(presedItem.Type, -1, -1, -1, false, PlayerModel.CurrPlayer.Id);
        });
    }

    public void SetEntityContainer(EntityContainer container, Action<ShopLot> onItemPressed)
    {
        if (this.UseStorageSlotOrItemView)
        {
            _countablePrefab.gameObject.SetActive(false);
            // The pool is sized to exactly Quantities.Count views, so the index in the loop below
            // stays in range.
            _shownCountables.AdjustViewsCount(ItemsParent.GetGameObject(), _countablePrefab, container.Quantities.Count, true, 0);
        }
        else
        {
            _itemPrefab.gameObject.SetActive(false);
            _shownItems.AdjustViewsCount(ItemsParent.GetGameObject(), _itemPrefab, container.Quantities.Count, true, 0);
        }
        int num = 0;
        // num walks the pooled views in step with the enumeration order of Quantities.
        foreach (KeyValuePair<EntityType, int> quantities in container.Quantities)
        {
            if (this.UseStorageSlotOrItemView)
            {
                ShopCountableLot lot = new ShopCountableLot(quantities.Key, quantities.Value, false);
                _shownCountables[num].Init(lot, false, null, onItemPressed);
            }
            else
            {
                _shownItems[num].Show(quantities.Key, quantities.Value);
            }
            num++;
        }
        if (_countablesTable != null && _twoColumnsTable)
        {
            // Columns are half the entry count, rounded up, so the entries fit in at most two
            // rows. For example, 5 entries give ceil(2.5) = 3 columns, and 0 entries give 0
            // columns.
            _countablesTable.columns = Mathf.CeilToInt((float)container.Quantities.Count * 0.5f);
        }
        if (_emptyParent != null)
        {
            // The empty placeholder is visible only when the container has no entries.
            _emptyParent.SetActive(container.Quantities.Count == 0);
        }
        // The reposition is deferred rather than run at once.
        MonoBehaviourInstance.RepositionAfterSmallDelay(this.ItemsParent);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
