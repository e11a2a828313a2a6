/*
 * Turns the server's shop data into six lists of offers: a permanent list and a dynamic list for
 * each of the basic, unique and improve categories. ShopInfo.ApplyCommandData clears all six
 * lists. For each category it then picks that category's list pair through GetCategoryArrays and
 * passes the category's sector array to ApplySectorData. ApplySectorData sends each sector's lots
 * to either the permanent or the dynamic list. Each lot becomes a ShopLotInfo, which parses its
 * own fields and then looks up its purchase price, while ShopPriceInfo holds a single price read
 * from a "price" entry.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Commands;
using AstroLords.Shop;

namespace AstroLords.Domain
{
    public class ShopInfo : ICommandAdapter
    {
        /// <summary>
        /// Each category keeps two lists, and only ApplySectorData fills them: a lot goes to the
        /// permanent list when its sector number is 1, and to the dynamic list otherwise.
        /// </summary>
        public List<ShopLotInfo> basicsPermanent;
        public List<ShopLotInfo> basicsDynamic;
        public List<ShopLotInfo> uniquePermanent;
        public List<ShopLotInfo> uniqueDynamic;
        public List<ShopLotInfo> improvesPermanent;
        public List<ShopLotInfo> improvesDynamic;
		
        public ShopInfo()
        {
            basicsPermanent = new List<ShopLotInfo>();
            basicsDynamic = new List<ShopLotInfo>();
            uniquePermanent = new List<ShopLotInfo>();
            uniqueDynamic = new List<ShopLotInfo>();
            improvesPermanent = new List<ShopLotInfo>();
            improvesDynamic = new List<ShopLotInfo>();
        }

        #region ICommandAdapter implementation

        public void ApplyCommandData(CommandData data)
        {
            // All six lists are cleared first because ApplySectorData only appends; without this
            // step, a second update would duplicate every lot.
            basicsPermanent.Clear();
            basicsDynamic.Clear();
            uniquePermanent.Clear();
            uniqueDynamic.Clear();
            improvesPermanent.Clear();
            improvesDynamic.Clear();

            CommandData shopData = data.GetCommandData("shop");

            List<ShopLotInfo> targetPermanent;
            List<ShopLotInfo> targetDynamic;

            GetCategoryArrays(ProductCategory.BASIC, out targetPermanent, out targetDynamic);
            ApplySectorData(shopData.GetArray("basics"), targetPermanent, targetDynamic);

            GetCategoryArrays(ProductCategory.UNIQUE, out targetPermanent, out targetDynamic);
            ApplySectorData(shopData.GetArray("unique"), targetPermanent, targetDynamic);

            GetCategoryArrays(ProductCategory.IMPROVE, out targetPermanent, out targetDynamic);
            ApplySectorData(shopData.GetArray("improves"), targetPermanent, targetDynamic);
        }

        /// <summary>
        /// Any category other than UNIQUE and IMPROVE maps to the basics pair, so both out
        /// parameters are always assigned.
        /// </summary>
        private void GetCategoryArrays(ProductCategory categories, out List<ShopLotInfo> permanent, out List<ShopLotInfo> dynamic)
        {
            switch(categories)
            {
            case ProductCategory.BASIC:
                permanent = basicsPermanent;
                dynamic = basicsDynamic;
                break;
            case ProductCategory.UNIQUE:
                permanent = uniquePermanent;
                dynamic = uniqueDynamic;
                break;
            case ProductCategory.IMPROVE:
                permanent = improvesPermanent;
                dynamic = improvesDynamic;
                break;
            default:
                permanent = basicsPermanent;
                dynamic = basicsDynamic;
                break;
            }
        }

        /// <summary>
        /// Refreshes one category only: its two lists are cleared and refilled, and the other
        /// categories keep their lots.
        /// </summary>
        public void ApplySectorData(ArrayList lotsSectorData, ProductCategory category)
        {
            List<ShopLotInfo> permanent;
            List<ShopLotInfo> dynamic;
            GetCategoryArrays(category, out permanent, out dynamic);

            permanent.Clear();
            dynamic.Clear();

            ApplySectorData(lotsSectorData, permanent, dynamic);
        }

        private void ApplySectorData(ArrayList lotsSectorData, List<ShopLotInfo> permanent, List<ShopLotInfo> dynamic)
        {
            foreach (CommandData sectorData in lotsSectorData)
            {
                // Sector number 1 means permanent; any other value, such as 0 or 2, sends the
                // sector's lots to the dynamic list.
                var sector = (sectorData.GetInt("sector") == 1) ? ShopSector.PERMANENT : ShopSector.DYNAMIC;
                ArrayList lotsData = sectorData.GetArray("lots");

                List<ShopLotInfo> targetArray = (sector == ShopSector.PERMANENT) ? permanent : dynamic;
                foreach (CommandData lotData in lotsData)
                {
                    targetArray.Add(new ShopLotInfo(lotData));
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// One offer built from one lot entry. When optional keys are missing it falls back to
    /// defaults: an empty name, no buffs, time 0 and count 1.
    /// </summary>
    public sealed class ShopLotInfo
    {
        public int Id;
        public EntityType LotType;
        public EntityCategory LotCategory;
        public string SubType;
        public List<BuffInfo> Buffs;
        public long Time;
        public string Name;
        public int Count;
        public EntityContainer Price;

        public ShopLotInfo()
        {
            Buffs = new List<BuffInfo>();
        }

        public ShopLotInfo(CommandData lotData) : this()
        {
            Id = lotData.GetInt("id");
            LotType = Entity.NameToEntityType(lotData.GetString("type"));
            LotCategory = Entity.EntityTypeToCategory(LotType);

            if(lotData.ContainsKey("name"))
                Name = lotData.GetString("name");
            else
                Name = string.Empty;

            if(lotData.ContainsKey("buffs"))
            {
                foreach (CommandData buffData in lotData.GetArray("buffs"))
                {
                    this.Buffs.Add(new BuffInfo(buffData));
                }
            }

            Time = lotData.ContainsKey("time") ? lotData.GetInt("time") : 0;

            if(LotType == EntityType.Contract)
            {
                // For contracts, the lot name replaces any time from the data, in milliseconds;
                // for example, HOUR gives 60*60*1000 = 3,600,000. MONTH's product, 2,592,000,000,
                // exceeds the int range, so its first factor is a long literal; WEEK's 604,800,000
                // still fits in an int.
                if (Name == "HOUR") Time = 60 * 60 * 1000;
                if (Name == "DAY") Time = 60 * 60 * 24 * 1000;
                if (Name == "WEEK") Time = 60 * 60 * 24 * 7 * 1000;
                if (Name == "MONTH") Time = 60L * 60 * 24 * 30 * 1000;
            }

            Count = lotData.ContainsKey("quantity") ? lotData.GetInt("quantity") : 1;

            // The price is looked up last, after every other field is set, and this lot is passed
            // to the lookup.
            Price = ShopPricesConfig.GetBuyFromShopPrice(this);
        }

        public string GetFormatedDelayTime
        {
            get
            {
                // Formats Time through the ToDayHourMinutesSecondsString extension, passing the
                // argument 3.
                return Time.ToDayHourMinutesSecondsString(3);
            }
        }
    }

    /// <summary>
    /// Holds one price; ApplyCommandData replaces it with a new container built from the "price"
    /// entry.
    /// </summary>
    public class ShopPriceInfo : ICommandAdapter
    {
        public EntityContainer price;

        public ShopPriceInfo()
        {
        }

        #region ICommandAdapter implementation

        public void ApplyCommandData(CommandData data)
        {
            price = new EntityContainer(data.GetCommandData("price"));
        }

        #endregion
    }
}
