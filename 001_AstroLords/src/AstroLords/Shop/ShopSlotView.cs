/*
 * A storage slot view that switches between showing a lot's buy price in a chosen currency and
 * showing the sell label in the player's storage. The currency argument decides which of the two
 * is active, while the boolean only toggles quest card activation.
 */
using AstroLords.Player;
using UnityEngine;
using System;
using AstroLords.Buffs;
using AstroLords.Tutorial;

namespace AstroLords.Shop {
public class ShopSlotView : StorageSlotView {
	[SerializeField] private SlotPriceView _priceView;
	[SerializeField] private UILabel _sellItemText;
    
	private CurrencyType _priceCurrency;

	private const int _minCountBackgroundWidth = 50;

	public override void Init(ShopLot lot, bool draggingEnabled, Action<DragDropContainer, ShopLot> onDragDrop, Action<ShopLot> onClick) {
		base.Init(lot, draggingEnabled, onDragDrop, onClick);

		// Init starts in storage mode and then hides the sell text whether or not the type can be
		// sold.
		ShowInUserStorage();

		if(_sellItemText != null) {
			_sellItemText.gameObject.SetActive(false);
		}
	}
	
	public void ShowSellingInShop(CurrencyType currency) {
		ShowSellingInShop(true, currency);
	}
    
	public void ShowInUserStorage() {
		ShowSellingInShop(false, CurrencyType.NONE);
	}
    
    public void ShowSellingInShop(bool isSellingOrInPlayerStorage, CurrencyType currency) {
		_priceCurrency = currency;
		
		if(currency != CurrencyType.NONE) {
			if(_priceView != null) {
				_priceView.gameObject.SetActive(true);
				_priceView.ShowPrice(_priceCurrency, 
				                     _lot.GetBuyFromShopPrice().GetPriceInCurrency(_priceCurrency),
				                     _lot.GetBuyFromShopPriceNoBuffs().GetPriceInCurrency(_priceCurrency));
			}

			if(_sellItemText != null) {
				_sellItemText.gameObject.SetActive(false);
			}
		}
		else {
			if(_sellItemText != null) {
				_sellItemText.gameObject.SetActive(ShopController2.CanBeSoldInShop(_lot.Type));
			}
			if(_priceView != null) {
				_priceView.gameObject.SetActive(false);
			}
		}

		// Quest cards can be activated only when the flag is false, which is the storage path; the
		// shop path passes true.
		if(_lot.Type == EntityType.QuestCard
		   && _questCardView != null) {
			_questCardView.SetActivateEnabled(!isSellingOrInPlayerStorage);
		}

    }

	public static void ScaleCountBackground(UILabel countLabel,  UISprite countBackground) {
		if(countBackground != null) {
			const int horizontal_offset = 10;
			// Width is the label width times its x scale, truncated, plus 10, never below 50; 3.2
			// times 12 gives 38, plus 10 is 48, clamped to 50.
			int letters_width = (int)(countLabel.relativeSize.x * countLabel.transform.localScale.x);
			int width = letters_width + horizontal_offset;
			countBackground.transform.localScale = new Vector3(Mathf.Max(_minCountBackgroundWidth, width),
			                                                       countBackground.transform.localScale.y,
			                                                       1);
		}
	}
}
}
