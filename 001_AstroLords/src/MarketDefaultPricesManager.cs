/*
 * Remembers the last sale price per player, base and resource type in PlayerPrefs. When no price
 * is stored, it falls back to the market config's recommended price.
 */
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Player;

public static class MarketDefaultPricesManager {
    /// <summary>
    /// For example, base 42 and a type with value 7 give a key of the form MarketPrice_&lt;player
    /// name&gt;_42_7. So prices never mix across players, bases or types.
    /// </summary>
    private static string GetKey( long baseId, EntityType type ) {
        return string.Format( "MarketPrice_{0}_{1}_{2}", PlayerModel.CurrPlayerName, baseId, ( int )type );
    }

    /// <summary>
    /// The stored value is returned as it is, and SalePopUpData clamps it when it sets it as the
    /// current price.
    /// </summary>
    public static int GetDefaultPrice( long baseId, EntityType type ) {
        string key = MarketDefaultPricesManager.GetKey( baseId, type );
        if ( PlayerPrefs.HasKey( key ) ) {
            return PlayerPrefs.GetInt( key );
        }
        return MarketConfig.Instance.lotConfigs[ type ].recommendedPrice;
    }

    public static void SetDefaultPrice( long baseId, EntityType type, int price ) {
        string key = MarketDefaultPricesManager.GetKey( baseId, type );
        PlayerPrefs.SetInt( key, price );
    }
}
