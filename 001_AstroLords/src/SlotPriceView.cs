/*
 * Shows one currency price on a slot: the unbuffed amount in the main label and, when buffs change
 * it, the buffed amount in a separate discount block.
 */
using AstroLords.Buffs;
using UnityEngine;

/**
 * Visual model of price - currency type and count of currency
 * Can handle discounts
 */
public class SlotPriceView : MonoBehaviour {

	[SerializeField] private UISprite _currencyPic;
	[SerializeField] private UILabel _currencyPrice;
	[SerializeField] private UISprite _notAvailablePriceBlackout;

	[SerializeField] private GameObject _buffDiscountParent;
	[SerializeField] private UILabel _buffDiscountLabel;
	[SerializeField] private UILabel _buffedPriceLabel;
    
    public void ShowPrice(CurrencyType currency, int price, int priceWithoutBuffs) {
        _currencyPic.spriteName = AtlasManager.GetCurrencyPicName(currency, false);
        _currencyPic.MakePixelPerfect();
        // A buffed price of zero or less shows the not-available text and blackout instead of any
        // amount.
        if(price > 0) {
            _currencyPrice.text = priceWithoutBuffs.ToString();
            _notAvailablePriceBlackout.gameObject.SetActive(false);
        }
        else {
            _currencyPrice.text = AstroLordsLocalization.getValue("SHOP_PRICE_NA");
            _notAvailablePriceBlackout.gameObject.SetActive(true);
        }

		if(_buffDiscountParent != null) {
			// Price 80 with 100 unbuffed keeps 100 in the main label and shows 80 in both discount
			// labels; equal values hide the block.
			if(price == priceWithoutBuffs) {
				_buffDiscountParent.SetActive(false);
			}
			else {
				_buffDiscountParent.SetActive(true);
				if(_buffDiscountLabel != null) {
					_buffDiscountLabel.text = AstroLordsLocalization.getValue("SHOP_BUFFED_PRICE") + price.ToString();
				}
				if(_buffedPriceLabel != null) {
					_buffedPriceLabel.text = price.ToString();
				}
			}
		}
    }
    
    public void OnNotAvailableCurrencyPressed() {
		PopUpController.Instance.showAlertWithMessageKey("SHOP_PRICE_NA_MESSAGE");
    }
}
