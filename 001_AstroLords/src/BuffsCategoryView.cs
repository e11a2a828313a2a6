/*
 * Fills one category row: the title and icon come from the StatisticsConfigInfo. The buffs are
 * then grouped by FullPredicate, and each group gets one BuffsView titled with that predicate's
 * localized description. No visibility filtering happens here; the caller passes buffs that are
 * already filtered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Domain;

public class BuffsCategoryView : MonoBehaviour
{
	[SerializeField] private UITable _table;
	[SerializeField] private BuffsView _oneDestinationBuffsViewPrefab;
	[SerializeField] private UILabel _title;
	[SerializeField] private UISprite _ico;

	private List<BuffsView> _items = new List<BuffsView>();

	public void Show(StatisticsConfigInfo buffType, IEnumerable<AstroLords.Buffs.BuffConfigAndDescriptorPair> buffs)
	{
		_oneDestinationBuffsViewPrefab.gameObject.SetActive(false);
		
		if (_title != null)
		{
			_title.text = buffType.LocalizedName;
		}

		if (_ico != null)
		{
			_ico.spriteName = buffType.picture;
			_ico.MakePixelPerfect();
		}

		if (_table != null)
		{
			_table.repositionNow = true;
		}

		// Buffs that share a FullPredicate, such as the same bonus coming from several sources,
		// are shown together in one BuffsView.
		Dictionary<string, List<AstroLords.Buffs.BuffConfigAndDescriptorPair>> buffsUsingSamePredicate =
			new Dictionary<string, List<AstroLords.Buffs.BuffConfigAndDescriptorPair>>();

		foreach (var buff in buffs)
		{
			if (!buffsUsingSamePredicate.ContainsKey(buff.Config.FullPredicate))
			{
				buffsUsingSamePredicate.Add(buff.Config.FullPredicate, new List<AstroLords.Buffs.BuffConfigAndDescriptorPair>());
			}

			buffsUsingSamePredicate[buff.Config.FullPredicate].Add(buff);
		}

		AppUtils.AdjustViewsCount(_items, _table.gameObject, _oneDestinationBuffsViewPrefab, buffsUsingSamePredicate.Count);

		int i = 0;
		foreach (var kvp in buffsUsingSamePredicate)
		{
			// Each list gets its first item when it is created, so index 0 is always present.
			string fullPredicate = kvp.Value[0].Config.FullPredicate;
			_items[i].Show(kvp.Value, AstroLords.Buffs.BuffConfig.GetLocalizedDescription(fullPredicate));
			i++;
		}
		
		// Repositions again, because the number of children has changed since the first request.
		if (_table != null)
		{
			_table.repositionNow = true;
		}
	}
}
