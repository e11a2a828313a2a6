/*
 * Loads in-app product tables for three stores from the google, ios and steam sub-records, each
 * mapping a product id to its deuterium amount, price and quest name. The tables are static, so
 * each construction replaces them for all instances, and the constructor also sets Instance.
 * Product ids are taken from the ios table, while SKUs, deuterium amounts and prices come from the
 * google table; the steam table is filled but nothing in this class reads it.
 */
using AstroLords.Domain;
using Astrolords.Datatypes;
using System;
using System.Collections.Generic;

public class ConfigMobileInApp : BaseDataConfigInfo
{
    public static ConfigMobileInApp Instance
    {
        get;
        private set;
    }

    private static Dictionary<string, ProductDescription> GoogleProducts;
    private static Dictionary<string, ProductDescription> AppleProducts;
    private static Dictionary<string, ProductDescription> SteamProducts;

    public ConfigMobileInApp(Astrolords.Datatypes.CommandData data) : base(data)
    {
        Instance = this;
        GoogleProducts = ReadProducts("google",data);
        AppleProducts = ReadProducts("ios", data);
        SteamProducts = ReadProducts("steam", data);
    }

    /// <summary>
    /// Builds one table for the named store record, with one entry per product key.
    /// </summary>
    private static Dictionary<string, ProductDescription> ReadProducts(string name,Astrolords.Datatypes.CommandData data)
    {
        Dictionary<string, ProductDescription> products = new Dictionary<string, ProductDescription>();
        CommandData productsData = data.GetCommandData(name);
        foreach (string product_id in productsData.GetKeys())
        {
            products.Add(product_id, new ProductDescription(productsData.GetCommandData(product_id)));
        }
        return products;
    }

    public string[] GetProductIds()
    {
        System.Collections.ArrayList result = ClassExtensions.ToArrayList(AppleProducts.Keys);
        return (string[])result.ToArray(typeof(string));
    }

    public string[] GetProductSkus()
    {
        System.Collections.ArrayList result = ClassExtensions.ToArrayList(GoogleProducts.Keys);
        return (string[])result.ToArray(typeof(string));
    }


    /// <summary>
    /// Indexing the google table throws KeyNotFoundException for an id it does not contain;
    /// GetPriceInDollars works the same way.
    /// </summary>
    public int GetDeuteriumAmount(string product_id)
    {
        return GoogleProducts[product_id].DeuteriumCount;
    }

    public float GetPriceInDollars(string product_id)
    {
        return GoogleProducts[product_id].Price;
    }

}

public class ProductDescription
{
    public readonly int DeuteriumCount;
    public readonly String QuestName;
    public readonly float Price;
    /// <summary>
    /// Missing keys default to 0 deuterium, a price of 0 and an empty quest name.
    /// </summary>
    public ProductDescription(CommandData data)
    {
        DeuteriumCount = data.GetInt("deuterium", 0);
        Price = data.GetFloat("price", 0);
        QuestName = data.GetString("quest", String.Empty); 
    }
}
