/*
 * Pooled item that matches others by object name and shows or hides its GameObject when taken from
 * or returned to the pool.
 */
using UnityEngine;

public class PoolItemByName : PoolItem
{
	string _itemName;

	string PoolItemName
	{
		get
		{
			if(_itemName == null)
			{
				// Instantiate appends "(Clone)", so removing it lets copies match their prefab.
				// The name is cached on first use, so later renames are ignored.
				_itemName = gameObject.name.Replace("(Clone)", string.Empty);
			}
			return _itemName;
		}
	}

	public override void Activate()
	{
		// The object is made active before the base state changes.
		gameObject.SetActive(true);
		base.Activate();
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
		gameObject.SetActive(false);
		if(transform.parent == null)
		{
			Debug.Log("error");
		}
	}
	
	public override bool EqualsTo(PoolItem item)
	{
		PoolItemByName searchedItem = item as PoolItemByName;
		if (!searchedItem) return false;
		
		return searchedItem.PoolItemName == PoolItemName;
	}
}
