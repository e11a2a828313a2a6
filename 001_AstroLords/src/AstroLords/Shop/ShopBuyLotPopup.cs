/*
 * Shows the confirmation view for buying one shop lot. Show opens the popup prefab and calls Init,
 * which fills the currency combobox, the prices, a preview slot and the texts. The chosen currency
 * is kept on ShopView2.Instance.SelectedCurrency, so it is shared with the shop view; changing it
 * here writes it back and recomputes the prices. OK checks inventory capacity, then opens
 * SpendingConfirmationPopup with BuyLot as the callback. BuyLot closes the popup and sends the buy
 * request.
 */
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;


namespace AstroLords.Shop
{
	/// <summary>
	/// Gets its lot through Init, called from Show; this class overrides no data-change handler of
	/// its base.
	/// </summary>
	public class ShopBuyLotPopup : BaseDataTypeObserverBehaviour<ShopLot> 
	{
		[SerializeField] private UILabel _title;
		[SerializeField] private UILabel _description;
		[SerializeField] private UILabel _buffs;
		[SerializeField] private UIDraggablePanel _descriptionDraggable;
		[SerializeField] private GameObject _itemPrefabParent;
		[SerializeField] private UILabel _nominalPrice;
		[SerializeField] private UILabel _buffedPrice;
		[SerializeField] private GameObject _buffedParent;
		[SerializeField] private UILabel _discount;
		[SerializeField] private UILabel _priceWithDiscount;
		[SerializeField] private CurrencySelectionCombobox _currencySelection;
		[SerializeField] private UISprite _currencyIcon;
		[SerializeField] private UISprite _currencyIcon2;
		[SerializeField] private UISprite _confirmBack;
		[SerializeField] private StorageSlotView _countableItemPrefab;
		[SerializeField] private StorageSlotView _identifiableItemPrefab;

		/// <summary>
		/// Transform of the current preview slot, kept so AddItemSlot can destroy it before making
		/// a new one and slots don't pile up.
		/// </summary>
		private Transform _itemInfo;
		private ShopLot _lot;

		/// <summary>
		/// Init must run straight after showPopUp, because every price and text method here reads
		/// _lot.
		/// </summary>
		public static void Show(ShopLot lot)
		{
			var popup = PopUpController.Instance.showPopUp("Shop/BuyItemFromShopPopup").GetComponent<ShopBuyLotPopup>();
			popup.Init(lot);
		}

		private void Init(ShopLot lot)
		{
			_lot = lot;

			// The combobox is optional in the prefab; it starts from the shop's current currency
			// and offers only the currencies this lot can be bought with.
			if(_currencySelection != null)
			{
				_currencySelection.Init(ShopView2.Instance.SelectedCurrency, _lot.GetBuyFromShopAvailableCurrencies());
			}

			UpdatePrices();
			AddItemSlot();

			_title.text = _lot.GetLocalizedName();
			_description.text = _lot.GetLocalizedDescription();

			// Only identifiable lots carry buff text; other lots clear the label so no earlier
			// text stays in it.
			var identifiable = _lot as ShopIdentifiableLot;

			if(identifiable != null)
			{
				_buffs.text = identifiable.GetLocalizedBuffs();
			}
			else
			{
				_buffs.text = string.Empty;
			}

			if(_descriptionDraggable != null)
			{
				_descriptionDraggable.ResetPosition();
			}
		}

		private void AddItemSlot()
		{
			if(_itemInfo != null)
			{
				Destroy(_itemInfo.gameObject);
			}

			// Countable lots get the countable slot prefab and every other lot the identifiable
			// one.
			var isCountable = (_lot as ShopCountableLot) != null;

			var item = (StorageSlotView)ClassUtils.Instantiate(isCountable ? _countableItemPrefab : _identifiableItemPrefab, false);
			item.transform.parent = _itemPrefabParent.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.Init(_lot, false, null, null);
			// Turning the collider off keeps the preview from reacting to clicks.
			item.gameObject.collider.enabled = false;

			_itemInfo = item.transform;

			var shopSlotView = item as ShopSlotView;

			if(shopSlotView != null)
			{
				shopSlotView.ShowSellingInShop(CurrencyType.NONE);
			}
		}

		/// <summary>
		/// Computes three figures in the selected currency: the price without buffs, the buffed
		/// price, and the discount with the discounted price. The buffed row appears only when the
		/// first two differ, e.g. 100 against 90 shows it and 100 against 100 hides it.
		/// </summary>
		private void UpdatePrices()
		{
			int discount;
			int priceWithDiscount;
			var nominalPrice = _lot.GetBuyFromShopPriceNoBuffs().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency);
			var buffedPrice = _lot.GetBuyFromShopPrice().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency);

			_lot.GetBuyPriceAndDiscountWithCurrency(ShopView2.Instance.SelectedCurrency, out discount, out priceWithDiscount);
			
			if(_nominalPrice != null)
			{
				_nominalPrice.text = nominalPrice.ToString();
			}
			
			if(_buffedParent != null)
			{
				_buffedParent.SetActive(nominalPrice != buffedPrice);
			}
			
			if(_buffedPrice != null)
			{
				_buffedPrice.text = buffedPrice.ToString();
			}

			_discount.text = discount.ToString();
			_priceWithDiscount.text = priceWithDiscount.ToString();

			_currencyIcon.spriteName = AtlasManager.GetCurrencyPicName(ShopView2.Instance.SelectedCurrency, false);
			_currencyIcon.MakePixelPerfect();
		
			if(_currencyIcon2 != null)
			{
				_currencyIcon2.spriteName = AtlasManager.GetCurrencyPicName(ShopView2.Instance.SelectedCurrency, false);
				_currencyIcon2.MakePixelPerfect();
			}

			// Currencies other than the three listed leave the confirm background colour as it
			// was.
			switch(ShopView2.Instance.SelectedCurrency)
			{
			case CurrencyType.DEUTERIUM:
				_confirmBack.color = AppGlobalConstants.DeuteriumColor;
				break;
			case CurrencyType.CREDITS:
				_confirmBack.color = Color.green;
				break;
			case CurrencyType.TRITIUM:
				_confirmBack.color = AppGlobalConstants.TritiumColor;
				break;
			}
		}

		/// <summary>
		/// Writing the selection back to ShopView2 makes the shop and later popups use the same
		/// currency.
		/// </summary>
		public void OnCurrencyChanged()
		{
			ShopView2.Instance.SelectedCurrency = _currencySelection.SelectedCurrency;
			UpdatePrices();
		}

		public void OnOkPressed()
		{
			// For identifiable lots, a full inventory (item count at or above capacity) shows an
			// alert and stops before the confirmation opens.
			if(_lot is ShopIdentifiableLot && PlayerModel.CurrPlayer.CurrInventoryItemsCount >= PlayerModel.CurrPlayer.CurrCardsCapacity)
			{
				PopUpController.Instance.showAlertWithMessageKey("SHOP_IDENTIFIABLES_CAPACITY_FULL");
				return;
			}

			int discount;
			int priceWithDiscount;
			// The price is recomputed here with the current currency, so the confirmation shows
			// the same discounted figure as the label.
			_lot.GetBuyPriceAndDiscountWithCurrency(ShopView2.Instance.SelectedCurrency, out discount, out priceWithDiscount);
			SpendingConfirmationPopup.Show(BuyLot, string.Format(AstroLordsLocalization.getValue("SHOP_CONFIRMAION_QUESTION_BUY"), _lot.GetLocalizedName()), priceWithDiscount, ShopView2.Instance.SelectedCurrency);
		}

		/// <summary>
		/// Confirmation callback; false means the player cancelled. The popup closes before the
		/// request is sent, and no response handler is passed.
		/// </summary>
		public void BuyLot(bool confirm)
		{
			if(!confirm)
			{
				return;
			}

			Close();

			ShopController2.Instance.SendBuyFromShopItemRequest(_lot, ShopView2.Instance.ShownAsteroidId, ShopView2.Instance.SelectedCurrency, null);
		}

		/// <summary>
		/// Besides closing, asks ShopView2 to refresh through UpdateAfterDragging.
		/// </summary>
		public void Close()
		{
			PopUpController.Instance.closePopup();
			ShopView2.Instance.UpdateAfterDragging();
		}

		public void ShowDiscountInfoPopup()
		{
			ShopView2.ShowDiscountInfoPopupStatic();
		}
	}
}
