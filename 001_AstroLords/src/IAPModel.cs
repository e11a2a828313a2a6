/*
 * Holds the store's product list sorted by how much deuterium each product grants, and notifies
 * observers when the list is replaced.
 */
using System.Collections.Generic;
using System.Linq;
using AstroLords.Configs;
using AstroLords.Observers;
using AstroLordsInterface;
using UnityEngine;

public class IAPModel : Observable, IIAPModelControllable
{
    static IAPModel _instance;
    
    IAPModel()
    {
        ProductList = new List<IAPProduct>();
    }

    /// <summary>
    /// Reachable only through IIAPModelControllable. The sort is ascending and stable, so amounts
    /// of 500, 100 and 1000 give the order 100, 500, 1000, and products with equal amounts keep
    /// their store order.
    /// </summary>
    void IIAPModelControllable.UpdateProducts(List<IAPProduct> products)
    {
        if (products == null)
            return;

        var iapConfig = ConfigController.Instance.getConfig<ConfigMobileInApp>();
        ProductList = LinqTools.Enumerable.ToList(from x in products
                                                  orderby iapConfig.GetDeuteriumAmount(x.productId)
                                                  select x);

        NotifyObservers ();
    }
    
    /// <summary>
    /// Created lazily on first access and never reset, so this getter never returns null.
    /// </summary>
    public static IAPModel Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new IAPModel();
            }
            return _instance;
        }
    }

    public List<IAPProduct> ProductList { get; private set; }

    public IAPProduct GetProductByProductId(string productIdentifier)
    {
        var result = from x in ProductList 
                     where x.productId == productIdentifier 
                     select x;

        // First throws InvalidOperationException when no product has the given id.
        return result.First();
    }
}
