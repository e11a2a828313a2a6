/*
 * A list of info rows about the shown base, one BuildingBuffView per row, rebuilt by Load.
 * Subclasses decide what the rows hold; this class makes and clears them.
 */
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using UnityEngine;

public abstract class FilteredPanel : MonoBehaviour
{
    [SerializeField]
    protected BuildingBuffView _itemPrefab;

    /// <summary>
    /// The table around the panel, laid out again once the rows are made.
    /// </summary>
    [SerializeField]
    protected TableRefresh _tableRefresh;

    private readonly List<BuildingBuffView> _items = new List<BuildingBuffView>();

    protected IList<BuildingBuffView> Items
    {
        get { return _items; }
    }

    public abstract void Load();

    public void ClearItems()
    {
        foreach (BuildingBuffView item in _items)
        {
            if (item != null)
            {
                item.gameObject.SetActive(false);
                Destroy(item.gameObject);
            }
        }
        _items.Clear();
    }

    /// <summary>
    /// Adds a row under this object: the source, its description, an order text and the value.
    /// </summary>
    protected BuildingBuffView SpawnPanel(BuffableDescriptor descriptor, string description, string orderValue, string value)
    {
        GameObject row = NGUITools.AddChild(gameObject, _itemPrefab.gameObject);
        row.name = _items.Count.ToString("D3");
        row.SetActive(true);
        BuildingBuffView item = row.GetComponent<BuildingBuffView>();
        item.Show(descriptor, description, orderValue, value, null, null);
        _items.Add(item);
        return item;
    }
}
