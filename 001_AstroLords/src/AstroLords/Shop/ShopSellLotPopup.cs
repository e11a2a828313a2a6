/*
 * Shows the view for selling a lot to the shop. Show opens the prefab and calls Init. For
 * countable lots, the slider, the plus/minus buttons and the text input all write _quantityToSell;
 * UpdateSellCount clamps it to 1..Count and copies it back to the label, the preview count, the
 * slider and the price. Identifiable lots are sold one at a time. OK opens the spending
 * confirmation, and SellLot sends the request for the chosen quantity and currency.
 */
using System;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

namespace AstroLords.Shop
{
	public class ShopSellLotPopup : MonoBehaviour 
	{
		[SerializeField] private UILabel _title;
		[SerializeField] private UILabel _description;
		[SerializeField] private UILabel _buffs;
		[SerializeField] private GameObject _itemPrefabParent;
		[SerializeField] private GameObject _buffInfoParent;
		[SerializeField] private UILabel _price;
		[SerializeField] private UISprite _priceCurrency;
		[SerializeField] private UILabel _countToSell;
		[SerializeField] private GameObject _countableParent;
		[SerializeField] private UISlider _quantitySlider;
		[SerializeField] private PlusMinusBehaviourWithAcceleration _plusMinusButtons;
		[SerializeField] private StorageSlotView _countableItemPrefab;
		[SerializeField] private StorageSlotView _identifiableItemPrefab;
		
		private ShopCountableLot _countable;
		private ShopIdentifiableLot _identifyable;
		private ShopLot _lot;
		private StorageSlotView _itemView;
		/// <summary>
		/// Set while UpdateSellCount writes the slider value, so OnCountChanged ignores any slider
		/// notification from that write and does not recompute the quantity from the rounded slider
		/// position.
		/// </summary>
		private bool _programaticalChangesEnabled;
		/// <summary>
		/// Starts at 0; for countable lots Init sets it from the slider through OnCountChanged.
		/// </summary>
		private int _quantityToSell;

		public static void Show(ShopLot lot)
		{
			var popup = PopUpController.Instance.showPopUp("Shop/SellToShopPopup").GetComponent<ShopSellLotPopup>();
			popup.Init(lot);
		}
		
		public void Init(ShopLot lot)
		{
			_lot = lot;
			_countable = lot as ShopCountableLot;
			_identifyable = lot as ShopIdentifiableLot;

			_title.text = _lot.GetLocalizedName();
			_description.text = _lot.GetLocalizedDescription();

			AddItemSlot();
		
			if(_countable != null)
			{
				// ForceUpdate then OnCountChanged derive the first quantity from the slider's
				// current position.
				_plusMinusButtons.Subscribe(OnCountIncrease, OnCountDecrease);
				_quantitySlider.ForceUpdate();
				OnCountChanged();
				_countableParent.SetActive(true);
			}
			else
			{
				// Non-countable lots have a fixed single-item price, so the quantity controls are
				// hidden.
				UpdatePrices();
				_countableParent.SetActive(false);
			}

			if(_identifyable != null)
			{
				_buffs.text = _identifyable.GetLocalizedBuffs();
			}
			else
			{
				_buffs.text = string.Empty;
			}

			if(_buffInfoParent != null)
			{
				_buffInfoParent.SetActive(PriceIsBuffed(_lot));
			}
		}

		/// <summary>
		/// Compares the sell price without buffs to the buffed one in the selected currency; e.g.
		/// 50 against 55 gives true and shows the buff info.
		/// </summary>
		public static bool PriceIsBuffed(ShopLot lot)
		{
			return lot.GetSellToShopPriceNoBuffs().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency) != lot.GetSellToShopPrice().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency);
		}

		public void OnBuffsInfoClick()
		{
			BuffableView.ShowInitialAndBuffedValue(_lot.GetSellToShopPriceNoBuffs().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency).ToString(),
												  _lot.GetSellToShopPrice().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency).ToString());
		}

		private void AddItemSlot()
		{
			if(_itemView != null)
			{
				Destroy(_itemView.gameObject);
			}
		
			var item = (StorageSlotView)ClassUtils.Instantiate(_countable != null ? _countableItemPrefab : _identifiableItemPrefab, false);
			item.transform.parent = _itemPrefabParent.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.Init(_lot, false, null, null);
			item.gameObject.collider.enabled = false;

			_itemView = item;
		}

		private void UpdatePrices()
		{
			int price;

			if(_countable != null)
			{
				// Countable price depends on the quantity, so it is recomputed after each count
				// change.
				price = _countable.GetSellToShopShopPrice(_quantityToSell).GetPriceInCurrency(ShopView2.Instance.SelectedCurrency);
			}
			else
			{
				price = _lot.GetSellToShopPrice().GetPriceInCurrency(ShopView2.Instance.SelectedCurrency);
			}

			_price.text = price.ToString();

			_priceCurrency.spriteName = AtlasManager.GetCurrencyPicName(ShopView2.Instance.SelectedCurrency, false);
			_priceCurrency.MakePixelPerfect();
		}

		/// <summary>
		/// On a parse failure TryParse sets the quantity to 0, and the clamp in UpdateSellCount
		/// then raises it to 1; e.g. "abc" becomes 1.
		/// </summary>
		public void OnInputSellCount(string sellCount)
		{
			if(_itemView == null)
			{
				return;
			}
		
			Int32.TryParse(sellCount, out _quantityToSell);
			UpdateSellCount();
		}
	
		/// <summary>
		/// Maps the slider's 0..1 value onto 1..Count: with Count 11 and value 0.5 the quantity is
		/// 1 + round(5) = 6.
		/// </summary>
		public void OnCountChanged()
		{
			if(_programaticalChangesEnabled)
			{
				return;
			}

			_quantityToSell = 1 + Mathf.RoundToInt(_quantitySlider.sliderValue * (_countable.Count - 1));
			UpdateSellCount();
		}

		/// <summary>
		/// Deltas may push past the range; UpdateSellCount clamps the result.
		/// </summary>
		public void OnCountIncrease(int delta)
		{
			_quantityToSell += delta;
			UpdateSellCount();
		}

		public void OnCountDecrease(int delta)
		{
			_quantityToSell -= delta;
			UpdateSellCount();
		}

		/// <summary>
		/// Deselects the input so its text can be overwritten. The preview shows what would remain,
		/// e.g. Count 10 and quantity 3 shows 7. The slider gets (quantity-1)/(Count-1), which is
		/// skipped when Count is 1 so it never divides by zero.
		/// </summary>
		private void UpdateSellCount()
		{
			if(_itemView == null)
			{
				return;
			}
			
			_quantityToSell = Mathf.Clamp(_quantityToSell, 1, _countable.Count);
			var input = _countToSell.GetComponent<UIInput>();
		
			if(input != null)
			{
				input.selected = false;
			}
			
			_countToSell.text = _quantityToSell.ToString();
			_itemView.SetCount(_countable.Count - _quantityToSell);
			_programaticalChangesEnabled = true;
			
			if(_countable.Count > 1)
			{
				_quantitySlider.sliderValue = (float)(_quantityToSell - 1) / (_countable.Count - 1);
			}

			_programaticalChangesEnabled = false;
			UpdatePrices();
		}

		public void OnSellAllPressed()
		{
			_quantitySlider.sliderValue = _countable.Count;
		}

		public void OnOkPressed()
		{
			// Countable lots price the chosen quantity; others use the single-item sell price.
			var price = _countable != null ? _countable.GetSellToShopShopPrice(_quantityToSell) : _lot.GetSellToShopPrice();
			SpendingConfirmationPopup.Show(SellLot, string.Format(AstroLordsLocalization.getValue("SHOP_CONFIRMAION_QUESTION_SELL"), _lot.GetLocalizedName()), price.GetPriceInCurrency(ShopView2.Instance.SelectedCurrency), ShopView2.Instance.SelectedCurrency);
		}

		/// <summary>
		/// Countable lots send type and quantity with id 0, an empty name and OnSellResponse as the
		/// handler. Identifiable lots send quantity 1, the lot's id and name, and no handler.
		/// </summary>
		public void SellLot(bool confirmed)
		{
			if(!confirmed)
			{
				return;
			}

			Close();
		
			if(_countable != null)
			{
				ShopController2.Instance.SendSellToShopItemRequest(ShopView2.Instance.ShownAsteroidId, _lot.Type, _quantityToSell, 0, string.Empty, ShopView2.Instance.SelectedCurrency, OnSellResponse);
			}
			else
			{
				ShopController2.Instance.SendSellToShopItemRequest(ShopView2.Instance.ShownAsteroidId, _lot.Type, 1, _lot.Id, _identifyable.Name, ShopView2.Instance.SelectedCurrency, null);
			}
		}

		/// <summary>
		/// Only shows a server error, if the response has one.
		/// </summary>
		private void OnSellResponse(CommandData responseData, CommandData requestData)
		{
			NetworkCommandsProcessor.ShowErrorIfExists(responseData);
		}

		public void Close()
		{
			PopUpController.Instance.closePopup();
		}
		
		public void ShowDiscountInfoPopup()
		{
			ShopView2.ShowDiscountInfoPopupStatic();
		}
	}
}
