/*
 * Groups the visible buffs by their statistics category name and shows one BuffsCategoryView per
 * category. After that it repositions the table and resets the scroll panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Domain;

public class BuffsCategoriesView : MonoBehaviour
{
	[SerializeField] private BuffsCategoryView _itemPrefab;
	[SerializeField] private UITable _table;
	[SerializeField] private UIDraggablePanel _panel;

	private List<BuffsCategoryView> _items = new List<BuffsCategoryView>();

	public void Show(IEnumerable<AstroLords.Buffs.BuffConfigAndDescriptorPair> buffs)
	{
		// Hides the template so that only the spawned copies are shown.
		_itemPrefab.gameObject.SetActive(false);
		
		var buffsByType = new Dictionary<string, List<AstroLords.Buffs.BuffConfigAndDescriptorPair>>();
	
		foreach (var buff in buffs)
		{
			// Hidden buffs are dropped before grouping, so a category that has only hidden buffs
			// gets no row.
			if (!AstroLordsLocalization.BuffIsVisible(buff.Config.FullPredicate))
				continue;
			
			if (!buffsByType.ContainsKey(buff.Config.statisticsCategory.name))
			{
				buffsByType.Add(buff.Config.statisticsCategory.name, new List<AstroLords.Buffs.BuffConfigAndDescriptorPair>());
			}
			
			buffsByType[buff.Config.statisticsCategory.name].Add(buff);
		}
		
		// Brings _items to one view per category, which makes the _items[i] indexing below line up
		// with the groups.
		AppUtils.AdjustViewsCount(_items, _table.gameObject, _itemPrefab, buffsByType.Count);

		int i = 0;
		foreach (var buffsByTypekvp in buffsByType)
		{
			// Every category name must be present in BuffTypeNameToType; a missing name makes the
			// dictionary indexer throw.
			_items[i].Show(StatisticsConfigInfo.BuffTypeNameToType[buffsByTypekvp.Key], buffsByTypekvp.Value);
			i++;
		}

		_table.repositionNow = true;
		
		if (_panel != null)
			_panel.ResetPosition();
	}
}
