/*
 * Shows a capacity value, either as text on a UILabel on the same object or, when there is none,
 * as a row of icons. DataHasChanged reads the list and the capacity from the data by the
 * configured field names, using 0 for null data or empty names. Init must run first so the label
 * is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Set capacity limit data to label or create icons, eg. used for report icons to report page
public class CapacityDataObserverBehaviour : BaseDataObserverBehaviour {
	[SerializeField] GameObject _prefabItem;
	[SerializeField] string _arrayDataName;
	[SerializeField] string _capacityDataName;
	[SerializeField] Vector2 _iconSize;
	[SerializeField] float _itemWidthOffset;
	[SerializeField] string _format;
	
	UILabel _lblCount;
	List<GameObject> _icons = new List <GameObject>();
	
	public override void Init() {
		_lblCount = GetComponent<UILabel>();
		
		base.Init();
	}
	
	public override void Dealloc() {
		_icons.Clear();
		_icons = null;
		_lblCount = null;
		
		base.Dealloc();
	}

	override protected void DataHasChanged(string key, object data) {
		base.DataHasChanged(key, data);

		int listCount = (null != data && !string.IsNullOrEmpty(_arrayDataName)) ? listCountByData(data) : 0;
		int capacity = (null != data && !string.IsNullOrEmpty(_capacityDataName)) ? ClassUtils.getValueByKeys<int>(data, _capacityDataName) : 0;

		if (null != _lblCount)
			setLabelData(capacity);
		else
			setPrefabData(capacity, listCount);
	}

	int listCountByData(object data) {
		// A field that is missing or not an IList counts as 0 items.
		var list = ClassUtils.getValueByObjectAndFieldName(data, _arrayDataName) as System.Collections.IList;
		return (null == list) ? 0 : list.Count;
	}
	
	void setLabelData(int capacity) {
		if (null == _lblCount) {
			return;
		}
		
		if (string.IsNullOrEmpty(_format)) {
			_lblCount.text = capacity.ToString();
			return;
		}
		
		// The format string goes through localization first and receives the capacity as {0}.
		_lblCount.text = string.Format(AstroLordsLocalization.insertFormattedText(_format), capacity);
	}
	
	void setPrefabData(int capacity, int listCount) {
		if (null == _prefabItem) {
			return;
		}
		
		// The loop runs to the larger of capacity and existing icons. Icons past a lowered
		// capacity are kept and hidden, and new ones are placed at i times the offset.
		for (int i=0; i<Math.Max(capacity, _icons.Count); ++i) {
			if (i >= _icons.Count) {
				GameObject newIcon = HangarFactory.Instance.createPrefab(_prefabItem, gameObject);
				newIcon.transform.localScale = _iconSize;
				GameObjectUtils.setLocalXPosition(newIcon, i * _itemWidthOffset);
				
				_icons.Add (newIcon);
			}
			
			// With capacity 5 and 2 items, icons 0 to 1 are opaque, 2 to 4 are at 0.2, and any
			// beyond 4 are invisible.
			float alpha = (i < listCount) ? 1.0f : 0.2f;
			alpha = (i >= capacity) ? 0.0f : alpha;
			NGUIUtils.setAlpha(_icons[i], alpha);
		}
	}
}
