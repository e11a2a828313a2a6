/*
 * Holds what every lot shares: id, entity type, whether it is shown in the shop, and the buffable
 * buy and sell prices that subclasses fill in. Create picks the countable or identifiable subclass
 * from command data, and the price helpers read the cached dictionaries and work out the discount
 * a player can apply.
 */
using UnityEngine;

namespace AstroLords.Shop {
/**
 * Full shop lot model
 */
public abstract class ShopLot
{
	public const string PriceBuffableName = "SHOP_PRICE";

	protected AstroLords.Buffs.BuffableDictionary _buyPrice;
	protected AstroLords.Buffs.BuffableDictionary _sellPrice;

	/// <summary>
	/// Lots parsed from command data are always shown in the shop; Id stays 0 without an id key,
	/// and type may arrive as an int enum value or as a name string.
	/// </summary>
	public ShopLot(Astrolords.Datatypes.CommandData data) {
		ShownInShop = true;


		if(data.ContainsKey("id")) {
			Id = data.GetLong("id");
		}


		object typeObj = data.GetRawValue("type");
		if(typeObj is int) {
			Type = (EntityType)((int)typeObj);
		}
		else {
			Type = Entity.NameToEntityType((string)typeObj);
		}
	}

	public ShopLot(long id, EntityType type, bool isInShop) {
		Id = id;
		Type = type;
		ShownInShop = isInShop;
	}

	#region Properties
	/**
	 * Equals -1 for countable lots (weapons, improves)
	 */
	public virtual long Id {
		get;
		private set;
	}

	public virtual EntityType Type {
		get;
		private set;
	}

	#endregion

	/**
	 * Explicit constructor for countable and identifiable lots
	 */
	public static ShopLot Create(Astrolords.Datatypes.CommandData data)
	{
		// Any quantity key, whatever its value, makes the lot countable.
		if(data.ContainsKey("quantity")) {
			return new ShopCountableLot(data);
		}
		return new ShopIdentifiableLot(data);
	}

    protected bool ShownInShop
    {
        get;
        private set;
    }
	
	public AstroLords.Domain.EntityContainer GetBuyFromShopPrice() {
		return _buyPrice.Value;
	}
	
	public AstroLords.Domain.EntityContainer GetSellToShopPrice() {
		return _sellPrice.Value;
	}

	public AstroLords.Domain.EntityContainer GetBuyFromShopPriceNoBuffs() {
		return _buyPrice.OriginalValue;
	}

	public AstroLords.Domain.EntityContainer GetSellToShopPriceNoBuffs() {
		return _sellPrice.OriginalValue;
	}

	public void GetBuyPriceAndDiscountWithCurrency(CurrencyType currency, out int discount, out int priceWithDiscount) {
		int nominalPrice = GetBuyFromShopPrice().GetPriceInCurrency(currency);
		GetBuyPriceAndDiscountWithCurrency(currency, nominalPrice, out discount, out priceWithDiscount);
	}

	public static void GetBuyPriceAndDiscountWithCurrency(CurrencyType currency, int nominalPrice, out int discount, out int priceWithDiscount)
    {
		int currency_count = AstroLords.Player.PlayerModel.CurrPlayer.EntitiesCount(ShopView2.GetDiscountTypeByCurrency(currency));

		// Discount is capped at half the nominal price, rounded down, and at the player's stock of
		// that currency's discount entity; nominal 25 with 30 owned gives discount 12 and price
		// 13, with 5 owned gives 5 and 20.
		discount = Mathf.Min(Mathf.FloorToInt(nominalPrice * 0.5f), currency_count);
		priceWithDiscount = nominalPrice - discount;
	}

	public System.Collections.Generic.List<CurrencyType> GetBuyFromShopAvailableCurrencies() {
		System.Collections.Generic.List<CurrencyType> result = new System.Collections.Generic.List<CurrencyType>();
		AstroLords.Domain.EntityContainer lot_price = GetBuyFromShopPrice();
		
		// Currencies are listed in the fixed order credits, deuterium, tritium, only where the
		// buffed price is positive; no positive amount yields an empty list.
		if(lot_price.Credits > 0) {
			result.Add(CurrencyType.CREDITS);
		}
		if(lot_price.Deuterium > 0) {
			result.Add(CurrencyType.DEUTERIUM);
		}
		if(lot_price.Tritium > 0) {
			result.Add(CurrencyType.TRITIUM);
		}
		
		return result;
	}


	public virtual string GetLocalizedName() {
		Debug.LogError("GetLocalizedName not implemented");
		return string.Empty;
	}

	public virtual string GetLocalizedDescription() {
		Debug.LogError("GetLocalizedDescription not implemented");
		return string.Empty;
	}

}
}
