/*
 * Shop product categories and permanent or dynamic sectors, plus a control interface that updates
 * the shop from command data and buys a lot.
 */
using Astrolords.Datatypes;

namespace AstroLords.Shop
{
	public enum ProductCategory
	{
		BASIC,
		UNIQUE,
		ALL_SHELLS,
		IMPROVE,
		ALL_COUNTABLES
	}

	public enum ShopSector
	{
		PERMANENT,
		DYNAMIC
	}

	public interface IShopModelControllable
	{
		void UpdateAllFromCommandData(CommandData data);

		void UpdateFromGetStoreSector (CommandData  data);

		void BuyItem(ShopLot lot);
	}
}
