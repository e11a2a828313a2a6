/*
 * Nominal shop prices per unit, before buffs: {"prices": {"<entity name>": {"buy": {"<currency
 * entity name>": price}, "sell": {...}}}, "cards": {"<card name>": {"buy": {...}, "sell":
 * {...}}}}. A card's own price wins over the price of its entity type.
 */
using System;
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

public class ShopPricesConfig : BaseDataConfigInfo
{
    private class UnitPrices
    {
        public readonly Dictionary<EntityType, float> Buy;
        public readonly Dictionary<EntityType, float> Sell;

        public UnitPrices(CommandData data)
        {
            Buy = ConfigDataReader.ReadEntityMap(data, "buy", (map, name) => map.GetFloat(name));
            Sell = ConfigDataReader.ReadEntityMap(data, "sell", (map, name) => map.GetFloat(name));
        }
    }

    public static ShopPricesConfig Instance { get; private set; }

    private readonly Dictionary<EntityType, UnitPrices> _prices;
    private readonly Dictionary<string, UnitPrices> _cardPrices = new Dictionary<string, UnitPrices>();

    public ShopPricesConfig(CommandData data) : base(data)
    {
        Instance = this;
        _prices = ConfigDataReader.ReadEntityMap(data, "prices", (map, name) => new UnitPrices(map.GetCommandData(name)));
        if (data.ContainsKey("cards"))
        {
            CommandData cards = data.GetCommandData("cards");
            foreach (string name in cards.GetKeys())
            {
                _cardPrices[name] = new UnitPrices(cards.GetCommandData(name));
            }
        }
    }

    /// <summary>
    /// The price of count items of the type (or of the named card) when buying from the shop, or
    /// when selling to it; fractions are rounded up with roundUp and down otherwise. Unknown items
    /// cost nothing.
    /// </summary>
    public static EntityContainer GetPrice(EntityType type, int count, string name, bool buy, bool roundUp)
    {
        var quantities = new Dictionary<EntityType, int>();
        UnitPrices prices = null;
        if (Instance != null && (name == null || !Instance._cardPrices.TryGetValue(name, out prices)))
        {
            Instance._prices.TryGetValue(type, out prices);
        }
        if (prices != null)
        {
            foreach (var pair in buy ? prices.Buy : prices.Sell)
            {
                double total = (double)pair.Value * count;
                quantities[pair.Key] = (int)(roundUp ? Math.Ceiling(total) : Math.Floor(total));
            }
        }
        return new EntityContainer(quantities);
    }

    public static EntityContainer GetBuyFromShopPrice(ShopLotInfo lot)
    {
        return GetPrice(lot.LotType, lot.Count, lot.Name, true, true);
    }

    public static EntityContainer GetSellToShopPrice(SellSlotInfo slot)
    {
        return GetPrice(slot.SlotSubType, Math.Max(1, slot.Quantity), slot.SlotName, false, false);
    }
}
