// Stands in for Prime31's In-App Billing combo for Google Play (IAP, IAPProduct, GoogleIABManager, GooglePurchase): the store lists the products asked for, and every purchase is cancelled unpaid.
using System;
using System.Collections.Generic;

public class IAPProduct
{
    public string productId;
    public string description;
    public string formattedPrice;

    public override string ToString()
    {
        return string.Format("<IAPProduct> productId: {0}, description: {1}, formattedPrice: {2}", productId, description, formattedPrice);
    }
}

public class GooglePurchase
{
    public string originalJson;
    public string signature;

    public override string ToString()
    {
        return string.Format("<GooglePurchase> originalJson: {0}, signature: {1}", originalJson, signature);
    }

    public string ToString2()
    {
        return originalJson;
    }

    public string ToString3()
    {
        return signature;
    }
}

public static class GoogleIABManager
{
    // Google Play's BILLING_RESPONSE_RESULT_USER_CANCELED.
    internal const int UserCanceled = 1;

    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;

    internal static void purchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error, response);
        }
    }
}

public static class IAP
{
    public static void init(string androidPublicKey)
    {
    }

    // The store answers each sku asked for with a product of that id.
    public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
    {
        var products = new List<IAPProduct>();
        foreach (string sku in androidSkus)
        {
            products.Add(new IAPProduct { productId = sku, description = sku });
        }
        if (completionHandler != null)
        {
            completionHandler(products);
        }
    }

    // The purchase flow is cancelled before payment.
    public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
    {
        const string error = "User canceled.";
        GoogleIABManager.purchaseFailed(error, GoogleIABManager.UserCanceled);
        if (completionHandler != null)
        {
            completionHandler(false, error);
        }
    }
}
