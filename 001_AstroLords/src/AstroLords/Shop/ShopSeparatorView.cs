/*
 * Lays out a shop section: a localized title, a "[n]" slot count and an optional price-buff badge,
 * with the given slot views placed under the header in rows. Two optional icon groups are turned
 * on only for the resource and unique-resource title keys. Every serialized view except the buff
 * view is null-checked, so a prefab may leave any of them out. Subclasses call
 * InitBuyPriceBuffView to refresh the badge.
 */
using AstroLords.Buffs;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Shop
{
	public class ShopSeparatorView : MonoBehaviour
	{
		[SerializeField]
		protected UILabel _title;

		[SerializeField]
		protected UILabel _countLabel;

		[SerializeField]
		private GameObject _posibleResourceIcons;

		[SerializeField]
		private GameObject _posibleUniqueResourceIcons;

		[SerializeField]
		private BuffView _priceBuffView;

		/// <summary>
		/// Number of slots per row before the layout wraps to the next row.
		/// </summary>
		[SerializeField]
		private int _slotsPerRow = 3;

		public void Init(string titleKey, List<StorageSlotView> slots)
		{
			if (_title != null)
			{
				_title.text = AstroLordsLocalization.getValue(titleKey);
			}
			if (_countLabel != null)
			{
				_countLabel.text = string.Format("[{0}]", slots.Count.ToString());
			}
			InitBuyPriceBuffView();
			// An empty list returns here, before layout and before the icon groups are toggled, so
			// those icons keep whatever state they had.
			if (slots.Count == 0)
			{
				return;
			}
			// Rows begin under the header, and its height is taken from this object's BoxCollider.
			float headerHeight = base.GetComponent<BoxCollider>().size.y;
			// Every slot is spaced by the first slot's size, so the slots are assumed to be of
			// equal size.
			Vector2 size = slots[0].Size;
			float x = 0f;
			float y = 0f - headerHeight;
			int column = 0;
			foreach (StorageSlotView slot in slots)
			{
				slot.transform.parent = base.transform;
				slot.transform.localScale = Vector3.one;
				slot.transform.localPosition = new Vector3(x, y, 0f);
				// With 3 per row, slot width w and header height h, slots 0 to 2 sit at x 0, w and
				// 2w on y = -h, and slot 3 wraps back to x 0 one slot height lower.
				column++;
				if (column < _slotsPerRow)
				{
					x += size.x;
					continue;
				}
				x = 0f;
				y -= size.y;
				column = 0;
			}
			if (_posibleUniqueResourceIcons != null)
			{
				_posibleUniqueResourceIcons.SetActive(titleKey == "SHOP_UNIQUE_RESOURCE_PRODUCTS");
			}
			if (_posibleResourceIcons != null)
			{
				_posibleResourceIcons.SetActive(titleKey == "SHOP_RESOURCE_PRODUCTS");
			}
		}

		protected void InitBuyPriceBuffView()
		{
			// The badge is optional. When no shop price buff exists it is hidden, otherwise it
			// shows that buff's config.
			if (!(_priceBuffView == null))
			{
				Buff existingPriceBuff = ShopView2.GetExistingPriceBuff();
				_priceBuffView.gameObject.SetActive(existingPriceBuff != null);
				if (existingPriceBuff != null)
				{
					_priceBuffView.Show(existingPriceBuff.Config);
				}
			}
		}
	}
}
