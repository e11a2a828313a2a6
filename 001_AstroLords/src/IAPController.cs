/*
 * Drives Google Play consumable purchases from the start of a purchase to confirmation by the game
 * server. MakePurchase records the player name, shows a waiting popup and asks the store to buy,
 * and the store answers through the GoogleIABManager events hooked up in Start. A successful
 * purchase is posted to the server's validation URL with its receipt and signature. The
 * WaitForRequest coroutine then reads the server's JSON reply, shows either the granted amount or
 * an error, hides the popup and clears isIAPActive. Product data is requested each time the config
 * download completes, and the returned list goes to IAPModel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using Assets.Scripts.Base.Logic;
using AstroLords.Configs;
using AstroLordsInterface;
using AstroLords.Player;
using UnityEngine;

public class IAPController : MonoBehaviour {

#region NEW
    private const string AndroidPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    private static string savedName = string.Empty;
    
    public static IAPController Instance { get; private set; }

    /// <summary>
    /// Keeps one live controller: a newer instance destroys the older one's game object, takes its
    /// place and survives scene loads.
    /// </summary>
    public void Awake() {
        if(Instance != null) {
            Destroy(Instance.gameObject);
            Instance = null;
        }
        Instance = this;
        DontDestroyOnLoad(Instance.gameObject);
    }

    /// <summary>
    /// Exposes the model through its control interface, the only way to reach IAPModel's explicit
    /// UpdateProducts.
    /// </summary>
    static IIAPModelControllable InAppPurchase
    {
        get { return IAPModel.Instance; }
    }

    public void Start()
    {     
        IAP.init (AndroidPublicKey);
        // Purchase results are handled only through these events, not through the callback passed
        // in MakePurchase.
        GoogleIABManager.purchaseSucceededEvent += OnAndroidPurchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent += OnAndroidPurchaseFailed;
    }  

    /// <summary>
    /// Reinitialises the store and detaches both purchase handlers, so later store results are not
    /// validated until the handlers are attached again.
    /// </summary>
    public void LogoutOnLoginScene() {
        IAP.init (AndroidPublicKey);
        GoogleIABManager.purchaseSucceededEvent -= OnAndroidPurchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent -= OnAndroidPurchaseFailed;
    }

    /// <summary>
    /// True from MakePurchase until the store reports a failure or the server reply has been
    /// handled.
    /// </summary>
    public bool isIAPActive = false;
                
    void OnEnable()
    {
        Debug.Log("IAPController::OnEnable");
        // Product data is fetched each time the config finishes downloading, because the product
        // ids are read from that config.
        ConfigController.Instance.OnDownloadConfigCompleteEvent += RequestProductData;
    }

    void OnDisable()
    {
        Debug.Log("IAPController::OnDisable");
        ConfigController.Instance.OnDownloadConfigCompleteEvent -= RequestProductData;
    }
    
    public static void RequestProductData()
    {
        var iapConfig = ConfigController.Instance.getConfig<ConfigMobileInApp>();
        string[] productIdentifiersAll = iapConfig.GetProductIds();
        // Both arguments receive the same configured id list, and only this one is checked for
        // null before the request.
        string[] androidProductIdentifiersAll = iapConfig.GetProductIds();

        if (androidProductIdentifiersAll == null)
            return;

        IAP.requestProductData(productIdentifiersAll, androidProductIdentifiersAll, (List<IAPProduct> productList) => {
            Debug.Log("!!!!!Product list received!!!!!");
            if (productList != null) foreach (var product in productList) Debug.Log(product.ToString());
            // A null list leaves the model's current products unchanged.
            if (productList != null) InAppPurchase.UpdateProducts(productList);
        });
    }
    
    #region purchase

    public static void MakePurchase(string productId)
    {
        Debug.Log("purchasing product");
        // The name is captured now because the validation request is built later, from the store's
        // success event.
        savedName = PlayerModel.CurrPlayer.Name;
        Instance.isIAPActive = true;
        // Hidden again in OnAndroidPurchaseFailed, or once the server reply arrives in
        // WaitForRequest.
        WaitingTimerPopup.Show ();
        // This callback only logs; granting and error messages come from the event handlers and
        // the validation coroutine.
        IAP.purchaseConsumableProduct(productId, (bool didSucceed, string message) => 
                                      {
            Debug.Log ("purchasing product " + productId + " result: " + didSucceed);            
        });
    }        
    
    static void OnAndroidPurchaseSuccessful(GooglePurchase transaction)
    {
        Debug.Log("IAP successful.");
        ValidateGooglePurchase(transaction);
    }
    
    static void OnAndroidPurchaseFailed(string error, int responce)
    {
        Debug.Log ("google iap failed");
        WaitingTimerPopup.Hide ();
        // The store's error text is used as a localized message key.
        PopUpController.Instance.showLocalizedMessage (error);
        Instance.isIAPActive = false;
    }

    #region purchase validation

    static void ValidateGooglePurchase(GooglePurchase transaction)
    {
        Debug.Log(" " + transaction.ToString());
        Debug.Log("! " + transaction.ToString2());
        Debug.Log("!! " + transaction.ToString3());
        string url = ConfigMaster.GoogleIAPURL;
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("name", savedName);
        // The receipt JSON is Base64-encoded before posting, while the signature is sent as given.
        wwwForm.AddField("json", Base64Encode(transaction.originalJson));
        wwwForm.AddField("signature", transaction.signature);
        WWW www = new WWW(url, wwwForm);
        // A static method cannot start a coroutine itself, so the singleton runs it.
        Instance.StartCoroutine(WaitForRequest(www));
    }
    
    /// <summary>
    /// Encodes the UTF-8 bytes of the text, so "hi" becomes "aGk=".
    /// </summary>
    public static string Base64Encode(string plainText) {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }
			
	static IEnumerator WaitForRequest(WWW www)
	{
		// Suspends until the HTTP request finishes, whether it succeeds or fails.
		yield return www;

		// check for errors
        string error = www.error;        
        // The waiting popup closes before any branch runs, and every outcome then shows an alert
        // in its place.
        WaitingTimerPopup.Hide ();
        if (string.IsNullOrEmpty(error))
		{
            Debug.Log ("WWW Ok!: " + www.text);
            string json = www.text;

            CommandData result = null;
            result = CommandDataConverter.FromJsonStringToCommandData(json, "parsing iap ");

            // A reply without "pid" is treated as a failure, and its "error" value is shown.
            if (result.ContainsKey("pid"))
            {
                string productId = result.GetString("pid");
                bool success = result.GetBool("result");

                if (success)
                {
                    int deuteriumAmount = result.GetInt("value");
                    // The alert and the storage sync are deferred until BaseModel.LoggedIn is
                    // true. With a value of 500 the message reads as the IAP_SUCCESS_1 text, then
                    // 500, then the IAP_SUCCESS_2 text.
                    GameController.ExecuteAfterConditionSatisfied(() => BaseModel.LoggedIn, () =>
                                                                  {
                        PopUpController.Instance.showAlertWithMessageKey(string.Format("{0} {1} {2}", AstroLordsLocalization.getValue("IAP_SUCCESS_1"), deuteriumAmount, AstroLordsLocalization.getValue("IAP_SUCCESS_2")));
                        SyncCommand.SendUpdateUserStorage(null);
                    });
                }
                else
                {
                    string err = result.GetString("error");
                    PopUpController.Instance.showAlertWithMessageKey(err);
                }
            }
            else
            {
                string err = result.GetString("error");
                PopUpController.Instance.showAlertWithMessageKey(err);
            }
        }
        else
		{
			PopUpController.Instance.showAlertWithMessageKey(error);
		}
        
        // Reached after every branch, network errors included, and clears the flag set in
        // MakePurchase.
        Instance.isIAPActive = false;
		
	}
    #endregion

    #endregion

#endregion
    
}
