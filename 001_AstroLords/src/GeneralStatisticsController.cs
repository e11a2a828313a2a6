/*
 * Fills a table with one category slot per StatInfo and registers each slot's toggle item with the
 * table's ProfileToggleContainer. The last data passed to Build is kept, so enabling the object
 * again rebuilds the table.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;

public class GeneralStatisticsController : MonoBehaviour
{
    [SerializeField]
    private ProfileCategorySlot _categoryPrefab;
    [SerializeField]
    private UITable _table;

    private List<StatInfo> _data;

    private ProfileToggleContainer _toggleContainer;

    public void OnEnable()
    {
        // Rebuilds only if Build has already supplied data; before that, enabling does nothing.
        if (_data != null)
        {
            Build(_data);
        }
    }

	void Start () 
    {
        _toggleContainer = _table.gameObject.GetComponent<ProfileToggleContainer>();
	}

    public void Build(List<StatInfo> data)
    {
        _data = data;
        // OnEnable runs before Start and may call Build, so the container is looked up here as
        // well.
        if(_toggleContainer ==null)
        {
            _toggleContainer =_table.gameObject.GetComponent<ProfileToggleContainer>();
        }
        ClearTable();
        CreateElements(data);
        _table.repositionNow = true;
    }

    private void CreateElements(List<StatInfo> data)
    {
        // The container's list is reset so it holds only the toggles of the slots created now.
        _toggleContainer.AllSlots.Clear();

        for (int i = 0; i < data.Count; i++)
        {
            ProfileCategorySlot slot = NGUITools.AddChild(_table.gameObject, _categoryPrefab.gameObject, false).GetComponent<ProfileCategorySlot>();
            slot.Build(data[i], _table.gameObject);
            _toggleContainer.AllSlots.Add(slot.ToggleItem);
        }
    }

    private void ClearTable()
    {
        // Destroy is deferred to the end of the frame, so the child count does not shrink while
        // this loop runs.
        for (int i = 0; i < _table.gameObject.transform.GetChildCount(); i++)
        {
            Destroy(_table.gameObject.transform.GetChild(i).gameObject);
        }
    }
}
