/*
 * Models lots sold by quantity, built either from command data carrying a quantity key or directly
 * from a type and count with id -1. Each constructor sets Count before InitBuffable, because the
 * buy and sell prices are looked up for that count, and prices are built only for lots shown in
 * the shop. GetSellToShopShopPrice prices any other count on demand, and the localization methods
 * pick text by entity type.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Shop {
/**
 * Lot for weapons and improves
 */
public class ShopCountableLot: ShopLot {
	public ShopCountableLot(CommandData data) : base(data) {
		Count = data.GetInt("quantity");
		InitBuffable();
	}

	public ShopCountableLot(EntityType type, int count, bool isInShop) : base(-1, type, isInShop) {
		Count = count;
		InitBuffable();
	}

	public ShopCountableLot(EntityType type, int count, int additionalCount, bool isInShop) : base(-1, type, isInShop) {
		Count = count;
		AdditionalCount = additionalCount;
		InitBuffable();
	}
	
	#region Properties

	/**
	 * Count of weapons or improves
	 */
	public int Count {
		get;
		private set;
	}
	
	/// <summary>
	/// Set only by the four-argument constructor; it stays 0 otherwise and takes no part in pricing
	/// here.
	/// </summary>
	public int AdditionalCount {
        get;
        private set;
    }

	#endregion

	/// <summary>
	/// Private and non-virtual, so it is separate from the identifiable lot's InitBuffable; for
	/// lots not shown in the shop _buyPrice and _sellPrice stay unset, so prices should be read
	/// only from shown lots.
	/// </summary>
	private void InitBuffable() {
		if(!ShownInShop) {
			return;
		}

		AstroLords.Domain.EntityContainer nominal_shop_buy_price = ShopPricesConfig.GetPrice(Type, Count, null, true, true);
		AstroLords.Domain.EntityContainer nominal_shop_sell_price = ShopPricesConfig.GetPrice(Type, Count, null, false, true);

		// Both dictionaries start from the config price for Count and are tagged with the lot's
		// category, type and shop operation for buff matching.
		_buyPrice = new AstroLords.Buffs.BuffableDictionary(nominal_shop_buy_price.Quantities,
		                                                    PriceBuffableName,
		                                                    AstroLords.Player.PlayerModel.CurrPlayer.Id,
		                                                    new AstroLords.Buffs.PredicatesCollection()
		                                                    .AddLotCategory(Entity.EntityTypeToCategory(Type))
		                                                    .AddLotType(Type)
		                                                    .AddShopOperation(ShopController2.ShopOperation.BUY_FROM_SHOP));
		_sellPrice = new AstroLords.Buffs.BuffableDictionary(nominal_shop_sell_price.Quantities,
		                                                     PriceBuffableName,
		                                                     AstroLords.Player.PlayerModel.CurrPlayer.Id,
		                                                     new AstroLords.Buffs.PredicatesCollection()
		                                                     .AddLotCategory(Entity.EntityTypeToCategory(Type))
		                                                     .AddLotType(Type)
		                                                     .AddShopOperation(ShopController2.ShopOperation.SALE_TO_SHOP));
	}

    /// <summary>
    /// Builds a temporary buffed sell price for the given count instead of Count, with the last
    /// config flag false unlike the cached prices, reads its Value, then calls Destroy before
    /// returning.
    /// </summary>
    public AstroLords.Domain.EntityContainer GetSellToShopShopPrice(int count) {
		AstroLords.Buffs.BuffableDictionary tmp_buffable_dictionary 
			= new AstroLords.Buffs.BuffableDictionary(ShopPricesConfig.GetPrice(Type, count, null, false, false).Quantities,
			                                          PriceBuffableName,
			                                          AstroLords.Player.PlayerModel.CurrPlayer.Id,
 		                                              new AstroLords.Buffs.PredicatesCollection()
			                                          .AddLotCategory(Entity.EntityTypeToCategory(Type))
			                                          .AddLotType(Type)
			                                          .AddShopOperation(ShopController2.ShopOperation.SALE_TO_SHOP));
		AstroLords.Domain.EntityContainer price = tmp_buffable_dictionary.Value;
		tmp_buffable_dictionary.Destroy();
		return price;
    }

	public override string GetLocalizedName() {
		return AstroLordsLocalization.GetCountableTitle(Type);
	}
	
	public override string GetLocalizedDescription() {
		// Shell-category lots take their description from the weapon visualization config; every
		// other type formats the WEAPONS_{0}_DESCRIPTION key with the type name.
		if(Entity.EntityTypeToCategory(Type) == EntityCategory.Shell) {
			return WeaponVisualizationConfig.GetWeaponDescription
				(Type, -1, -1, false, AstroLords.Player.PlayerModel.CurrPlayer.Id, null);
		}
		return AstroLordsLocalization.getFormat("WEAPONS_{0}_DESCRIPTION", Entity.EntityTypeToName(Type));
	}
}
}
