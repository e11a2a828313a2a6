/*
 * Shows one shop section header for a single resource type on a given asteroid base: an icon, a
 * localized storage description and a "count/capacity" label. ShowResource must run first, because
 * it stores the type and asteroid id that UpdateValue and OnClick read. It reuses the base class's
 * price-buff display and hides the base title and slot-count label. Clicking opens a sell popup
 * for every unit the player holds on the asteroid the shop is showing.
 */
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Player;
using System;
using UnityEngine;

namespace AstroLords.Shop
{
	public class ShopResourceSeparatorView : ShopSeparatorView
	{
		[SerializeField]
		private UISprite _resourcePic;

		[SerializeField]
		private UILabel _countAndCap;

		[SerializeField]
		private UISprite _countBackground;

		[SerializeField]
		private UILabel _description;

		/// <summary>
		/// Set by ShowResource; until then UpdateValue and OnClick work with the default value.
		/// </summary>
		private EntityType _resourceType;

		private long _asteroidId;

		public EntityType Type
		{
			get
			{
				return _resourceType;
			}
		}

		public void ShowResource(EntityType resourceType, long asteroidId)
		{
			_resourceType = resourceType;
			_asteroidId = asteroidId;
			// Only Minibot and Microchip have a key; any other type logs an error and looks up
			// this empty key instead.
			string descriptionKey = string.Empty;
			switch (resourceType)
			{
			default:
				Debug.LogError(resourceType.ToString() + " doesnt have localization description for ShopResourceSeparatorView");
				break;
			case EntityType.Minibot:
				descriptionKey = "SHOP_MINIBOT_NUMBER_STORAGE";
				break;
			case EntityType.Microchip:
				descriptionKey = "SHOP_MICROCHIP_NUMBER_STORAGE";
				break;
			}
			_description.text = AstroLordsLocalization.getValue(descriptionKey);
			_resourcePic.spriteName = AtlasManager.GetEntityPicName(resourceType, true);
			// The inherited title and count label are hidden, since this header shows the icon,
			// description and count/capacity instead.
			_countLabel.gameObject.SetActive(false);
			_title.gameObject.SetActive(false);
			UpdateValue();
			InitBuyPriceBuffView();
		}

		public void UpdateValue()
		{
			BaseModel2 baseModel = PlayerModel.CurrPlayer.GetBaseModel(_asteroidId) as BaseModel2;
			int resourcesCount = baseModel.EntitiesCountOnBase(_resourceType);
			int storageCapacity = PlayerModel.CurrPlayer.GetBaseModel(_asteroidId).GetStorageCapacity(Entity.EntityTypeToCategory(_resourceType));
			// An overfull store is tinted with NGUI colour markup: 12 units with capacity 10 gives
			// "[FF9A9A]12[-]/10", while 8 with capacity 10 gives "8/10".
			string format = ((resourcesCount > storageCapacity) ? "[FF9A9A]{0}[-]/{1}" : "{0}/{1}");
			_countAndCap.text = string.Format(format, resourcesCount, storageCapacity);
			ShopSlotView.ScaleCountBackground(_countAndCap, _countBackground);
		}

		public void OnClick()
		{
			// Counts on ShopView2.Instance.ShownAsteroidId, not on the stored _asteroidId.
			int count = PlayerModel.CurrPlayer.EntitiesCount(_resourceType, ShopView2.Instance.ShownAsteroidId);
			// With nothing to sell, no popup opens.
			if (count != 0)
			{
				ShopCountableLot item = new ShopCountableLot(_resourceType, count, true);
				ShopSellLotPopup.Show(item);
			}
		}
	}
}
