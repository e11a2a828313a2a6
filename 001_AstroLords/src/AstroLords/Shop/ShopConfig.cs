/*
 * Shop settings: how often the assortment renews (milliseconds) and what renewing it at once costs
 * per tab ({"updateShopItemsPrices": {"<ProductCategory>": {price}}}).
 */
using System.Collections.Generic;
using AstroLords.Configs;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Shop
{
    public class ShopConfig : BaseDataConfigInfo
    {
        public static ShopConfig Instance { get; private set; }

        public readonly long AssortmentUpdateInterval;
        private readonly Dictionary<ProductCategory, EntityContainer> _updateShopItemsPrices;

        public ShopConfig(CommandData data) : base(data)
        {
            // Each config built here replaces the static instance, so readers always get the most
            // recently loaded one.
            Instance = this;
            AssortmentUpdateInterval = data.GetLong("AssortmentUpdateInterval");
            // Each category key under "updateShopItemsPrices" becomes an EntityContainer built
            // from that key's child data.
            _updateShopItemsPrices = ConfigDataReader.ReadEnumMap<ProductCategory, EntityContainer>(data, "updateShopItemsPrices",
                (map, name) => new EntityContainer(map.GetCommandData(name)));
        }

        public EntityContainer GetUpdateShopItemsPrice(ProductCategory category)
        {
            EntityContainer price;
            // A category without a configured price gets a fresh empty container instead of null,
            // so callers need no null check; a new one is made on each call.
            return _updateShopItemsPrices.TryGetValue(category, out price) ? price : new EntityContainer(new Dictionary<EntityType, int>());
        }
    }
}
