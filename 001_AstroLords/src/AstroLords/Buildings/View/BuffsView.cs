/*
 * Shows a list of buffs, one BuffView per visible buff, inside either a grid or a table, with an
 * optional title and total. The overload that takes bare configs wraps each one with a null
 * descriptor and passes no title.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Buffs;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Buildings.View
{
	public class BuffsView : MonoBehaviour
	{
		[SerializeField] private UIGrid _buffsGrid;
		[SerializeField] private UITable _buffsTable;
		[SerializeField] private BuffView _itemViewPrefab;
		[SerializeField] private UILabel _totalValue;
		[SerializeField] private UILabel _title;

		private List<BuffView> _items = new List<BuffView>();

		public void Show(List<AstroLords.Buffs.BuffConfig> buffs)
		{
			List<Buffs.BuffConfigAndDescriptorPair> descs = new List<BuffConfigAndDescriptorPair>();
			foreach (var buffConfig in buffs)
			{
				descs.Add(new BuffConfigAndDescriptorPair(buffConfig, null));
			}
			Show(descs, null);
		}
		
		public void Show(List<Buffs.BuffConfigAndDescriptorPair> buffs, string title)
		{
			_itemViewPrefab.gameObject.SetActive(false);

			// Counts the visible buffs first to size the view list. The fill loop then skips the
			// same hidden buffs, so that i stays in line with _items.
			int showedBuffsCount = 0;
			foreach (var buff in buffs)
			{
				if (AstroLordsLocalization.BuffIsVisible(buff.Config.FullPredicate))
					showedBuffsCount++;
			}
	
			// Uses the grid as the parent when it is assigned, and the table otherwise.
			AppUtils.AdjustViewsCount(_items, _buffsGrid != null ? _buffsGrid.gameObject : _buffsTable.gameObject, _itemViewPrefab, 
				showedBuffsCount);

			int i = 0;
			foreach (var buff in buffs)
			{
				if (!AstroLordsLocalization.BuffIsVisible(buff.Config.FullPredicate))
					continue;

				_items[i].Show(buff.Config, buff.Desc);
				i++;
			}

			// On mobile UI both containers use the delayed reposition; otherwise only the assigned
			// one is repositioned, the grid taking precedence.
			if (AppGlobalVariables.MobileUI)
			{
				_buffsGrid.RepositionAfterSmallDelay();
				_buffsTable.RepositionAfterSmallDelay();
			}
			else
			{
				if (_buffsGrid != null)
					_buffsGrid.Reposition();
				else
					_buffsTable.repositionNow = true;
			}

			if (_title != null)
			{
				// The title object is hidden when the title is null or empty.
				_title.gameObject.SetActive(!string.IsNullOrEmpty(title));
				_title.text = title;
			}

			if (_totalValue != null)
			{
				// The total is computed from the full list passed in, hidden buffs included.
				_totalValue.text = Buffs.BuffConfig.GetShownTotalValue(buffs);
			}
		}
	}
}
