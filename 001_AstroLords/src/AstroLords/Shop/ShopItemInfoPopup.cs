/*
 * Shows read-only information about a shop lot. Static helpers either take a lot or build one
 * (countable, quest or contract) and open "Shop/ShopItemInfoPopup" with it as data. DataHasChanged
 * receives that lot, records the static Instance, rebuilds the preview slot, fills the texts and
 * decides which navigation buttons to show. OpenShop and OpenMarket close popups and then go to
 * the shop or market.
 */
using System;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Shop
{
	public class ShopItemInfoPopup : BaseDataTypeObserverBehaviour<ShopLot> 
	{
		[SerializeField] private UILabel _title;
		[SerializeField] private UILabel _description;
		[SerializeField] private UILabel _buffs;
		[SerializeField] private GameObject _itemPrefabParent;
		[SerializeField] private StorageSlotView _countableItemPrefab;
		[SerializeField] private StorageSlotView _identifiableItemPrefab;
		[SerializeField] private GameObject _openShopButton;
		[SerializeField] private GameObject _openMarketButton;
		[SerializeField] private GameObject _noButtonsParent;
		
		private Transform _itemInfo;
		private ShopLot _lot;

		
		/// <summary>
		/// Points to the popup that last received data; nothing in this class clears it.
		/// </summary>
		public static ShopItemInfoPopup Instance
		{
			get;
			private set;
		}
	
		/// <summary>
		/// Receives the ShopLot passed with the popup and rebuilds the whole view from it, so each
		/// new lot fully replaces the previous one.
		/// </summary>
		protected override void DataHasChanged(string key, ShopLot data)
		{
			Instance = this;

			_lot = data;
			transform.localScale = Vector3.one;
			
			AddItemSlot();

			_title.text = _lot.GetLocalizedName();
			_description.text = _lot.GetLocalizedDescription();
		
			var identifiable = _lot as ShopIdentifiableLot;

			if(identifiable != null)
			{
				_buffs.text = identifiable.GetLocalizedBuffs();
			}
			else
			{
				_buffs.text = string.Empty;
			}

			// True only for non-identifiable lots whose type is not Deuterium, Tritium or one of
			// the three discount types; a countable Deuterium lot gives false and shows no
			// buttons.
			var isNotEntity = identifiable == null && _lot.Type != EntityType.Deuterium && _lot.Type != EntityType.Tritium && _lot.Type != EntityType.TritiumDiscount && 
				_lot.Type != EntityType.DeuteriumDiscount && _lot.Type != EntityType.CreditsDiscount;

			var buttonsAvaliable = false;

			// In battle both buttons are hidden and buttonsAvaliable stays false, so
			// _noButtonsParent is shown.
			if(BattleClient.BattleEntered)
			{
				_openShopButton.SetActive(false);
				_openMarketButton.SetActive(false);
			}
			else
			{
				_openShopButton.SetActive(isNotEntity);
				// The market button also needs the lot's category to be something other than
				// People.
				_openMarketButton.SetActive(isNotEntity && Entity.EntityTypeToCategory(_lot.Type) != EntityCategory.People);

				buttonsAvaliable = isNotEntity;
			}

			if(_noButtonsParent != null)
			{
				_noButtonsParent.SetActive(!buttonsAvaliable);
			}
		}

		private void AddItemSlot()
		{
			if(_itemInfo != null)
			{
				Destroy(_itemInfo.gameObject);
			}
			
			// Countable lots use the countable prefab, all others the identifiable one; unlike the
			// buy and sell popups, the collider stays on.
			var isCountable = (_lot as ShopCountableLot) != null;
	
			var item = (StorageSlotView)ClassUtils.Instantiate(isCountable ? _countableItemPrefab : _identifiableItemPrefab, false);
			item.transform.parent = _itemPrefabParent.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.Init(_lot, false, null, null);

			_itemInfo = item.transform;
		}

		public void Close()
		{
			PopUpController.Instance.closePopup();
		}

		/// <summary>
		/// Sends countable lots to ShowEnumerableInfo and casts every other lot to
		/// ShopIdentifiableLot.
		/// </summary>
		public static void ShowInfoPopup(ShopLot lot)
		{
			if(lot is ShopCountableLot)
			{
				ShowEnumerableInfo(lot as ShopCountableLot);
			}
			else
			{
				ShowIdentifiableInfo(lot as ShopIdentifiableLot);
			}
		}

		/// <summary>
		/// Wraps a bare type and count in a ShopCountableLot so it can be shown like a shop lot.
		/// </summary>
		public static void ShowEnumerableInfo(EntityType type, int count)
		{
			ShopLot lot = new ShopCountableLot(type, count, false);
			PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
		}
	
		public static void ShowEnumerableInfo(ShopCountableLot lot)
		{
			PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
		}
	
		public static void ShowIdentifiableInfo(ShopIdentifiableLot lot)
		{
			PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
		}

		public static void ShowQuestInfo(int id, string name)
		{
			ShopLot lot = new ShopQuestLot(id, name, false);
			PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
		}

		public static void ShowContractInfoInfo(EntityType type, string name, long remainingDuration)
		{
			// Builds an identifiable lot with id 0 that carries the remaining duration.
			ShopLot lot = new ShopIdentifiableLot(0, type, name, remainingDuration, false);
			PopUpController.Instance.showPopUpWithData("Shop/ShopItemInfoPopup", lot);
		}

		private void OpenShop()
		{
			PopUpController.Instance.closePopup();
			ShopView2.Show();
		}

		/// <summary>
		/// Closes popups one by one and then all of them, and opens the market only after a 0.5
		/// second delay through ExecuteAfterDelay.
		/// </summary>
		private void OpenMarket()
		{
			PopUpController.Instance.closePopup();
			PopUpController.Instance.closePopup();
			PopUpController.Instance.closePopup();
			PopUpController.Instance.closePopup();
			PopUpController.Instance.closeAllPopups();

			MonoBehaviourInstance.ExecuteAfterDelay(0.5f, () => {
				BuildingPopup.OpenMarket();
			});
		}
	}
}
