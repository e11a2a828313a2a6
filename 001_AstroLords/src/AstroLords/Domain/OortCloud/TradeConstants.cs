/*
 * String constants for the Oort market: message keys for trade limits and errors, a format for
 * entity title keys, and paths of the buy, sell and auto-purchase popups. Each key constant's
 * value equals its own name, so the key can be found by searching for either.
 */
namespace AstroLords.Domain.OortCloud
{
	public static class TradeConstants
	{
		public const string OORT_TRADE_NO_SALES_LABEL = "OORT_TRADE_NO_SALES_LABEL";

		public const string OORT_TRADE_NO_AUTOPURCHASES_LABEL = "OORT_TRADE_NO_AUTOPURCHASES_LABEL";

		public const string OORT_TRADE_SELLING_OVERLIMIT_LABEL = "OORT_TRADE_SELLING_OVERLIMIT_LABEL";

		public const string OORT_TRADE_AUTOPURCHASE_OVERLIMIT_LABEL = "OORT_TRADE_AUTOPURCHASE_OVERLIMIT_LABEL";

		public const string OORT_TRADE_EXTRA_LOTS_OVERLIMIT_LABEL = "OORT_TRADE_EXTRA_LOTS_OVERLIMIT_LABEL";

		public const string INVALID_MARKET_LOT_QUANTITY = "INVALID_MARKET_LOT_QUANTITY";
		public const string MARKET_LOT_NOT_FOUND = "MARKET_LOT_NOT_FOUND";
		public const string MARKET_DISABLED = "MARKET_DISABLED";
		public const string STARBASE_DISABLED = "STARBASE_DISABLED";
		public const string NOT_ENOUGH_RESOURCES_FOR_TAX = "NOT_ENOUGH_RESOURCES_FOR_TAX";
		public const string MARKET_CAPACITY_OVERLIMIT = "MARKET_CAPACITY_OVERLIMIT";
		public const string AUTO_PURCHASE_SLOT_NOT_FOUND = "AUTO_PURCHASE_SLOT_NOT_FOUND";
		public const string CHOOSE_DESIRED_QUANTITY_MESSAGE = "CHOOSE_DESIRED_QUANTITY_MESSAGE";

		/// <summary>
		/// Used as a format string, so the argument 42 gives weapons_42_TITLE.
		/// </summary>
		public const string ENTITY_TITLE_LOCALIZATION_FORMAT = "weapons_{0}_TITLE";

		/// <summary>
		/// Popup paths are relative, and each one sits under the Market folder.
		/// </summary>
		public const string PURCHASE_POPUP = "Market/MarketBuyPopup";
		public const string SALE_POPUP = "Market/MarketSellPopup";
		public const string AUTO_PURCHASE_POPUP = "Market/MarketAutopurchasePopup";
	}
}
