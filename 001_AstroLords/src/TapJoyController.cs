/*
 * Connects to Tapjoy once per run, opens its offer wall for the current player and tells the
 * player how much deuterium the wall earned. Plugin callbacks are attached only while the
 * component is enabled. Opening any view records the player's deuterium count. Closing the offer
 * wall subscribes OnLoadBases, which compares the count after the bases reload against that record
 * and shows an alert when there is a gain.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using AstroLords.Player;
using UnityEngine;

public class TapJoyController : MonoBehaviour
{
    /// <summary>
    /// Static, so a controller that replaces an earlier one does not connect again.
    /// </summary>
    private static bool _isInitialized = false;

    public static TapJoyController Instance { get; private set; }
    
    void Awake()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    
	// Use this for initialization
	void Start () {
        Init();
	}
	
    void OnEnable()
    {
        TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
        TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
        TapjoyPlugin.viewOpened += HandleViewOpened;
        TapjoyPlugin.viewClosed += HandleViewClosed;
        TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
    }

    void OnDisable()
    {
        TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
        TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;
        TapjoyPlugin.viewOpened -= HandleViewOpened;
        TapjoyPlugin.viewClosed -= HandleViewClosed;
        TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;
    }

    /// <summary>
    /// Sends the connect request at most once per process.
    /// </summary>
    void Init()
    {
        if (_isInitialized)
        {
            return;
        }
        CallTapJoyInit();
        _isInitialized = true;
    }

    void CallTapJoyInit()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Attaches the current thread to the Java VM before the plugin makes its Android
            // calls.
            AndroidJNI.AttachCurrentThread();
        }

        TapjoyPlugin.EnableLogging(true);
        
        if(Application.platform == RuntimePlatform.Android)
        {
            Debug.Log(AppGlobalVariables.TapJoyAppId);
            TapjoyPlugin.RequestTapjoyConnect(AppGlobalVariables.TapJoyAppId, AppGlobalVariables.TapJoyAppSecretKey);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {            
            Dictionary<string, string> flags = new Dictionary<string, string>();
            // On iOS the connect call also receives a dictionary of option flags.
            flags.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");            
            TapjoyPlugin.RequestTapjoyConnect(AppGlobalVariables.TapJoyAppId, AppGlobalVariables.TapJoyAppSecretKey, flags);
        }
    }

    public void HandleTapjoyConnectSuccess() 
    {
        Debug.Log("C#: HandleTapjoyConnectSuccess");
    }

    public void HandleTapjoyConnectFailed() 
    {
        PopUpController.Instance.showAlertWithMessageKey("TAPJOY_FAILED");
        Debug.Log("C#: HandleTapjoyConnectFailed");
    }
    
    public void HandleShowOffersFailed() {
        PopUpController.Instance.showAlertWithMessageKey("TAPJOY_FAILED");
        Debug.Log("C#: HandleShowOffersFailed");
    }

    public void HandleViewOpened(TapjoyViewType viewType) 
    {
        Debug.Log("C#: HandleViewOpened of view type " + viewType);
        // Taken whenever any view opens, this count is the baseline that OnLoadBases compares
        // against.
        prevDeuteriumAmount = PlayerModel.CurrPlayer != null ? PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) : 0;
        Debug.Log("prevDeuteriumAmount = " + prevDeuteriumAmount);
        isTapJoyActive = true;
    }

    public void HandleViewClosed(TapjoyViewType viewType) 
    {
        Debug.Log("C#: HandleViewClosed of view type " + viewType);
        
        if (viewType == TapjoyViewType.OFFERWALL)
        {
            // Removing the handler before adding it keeps a single subscription, even after the
            // offer wall has closed several times.
            BaseModel.OnLoadBases -= OnLoadBases;
            BaseModel.OnLoadBases += OnLoadBases;
        }

        isTapJoyActive = false;
    }

    public bool isTapJoyActive;
    private int prevDeuteriumAmount;

    void OnLoadBases()
    {
        BaseModel.OnLoadBases -= OnLoadBases;
        var curDeuteriumAmount = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);
        // For example, 200 before and 350 after gives a gain of 150, while zero or a loss shows
        // nothing.
        var gainedDeuteriumAmount = curDeuteriumAmount - prevDeuteriumAmount;
        Debug.Log("TapJoyController::OnLoadBases - " + prevDeuteriumAmount + " -> " + curDeuteriumAmount);
        
        if (gainedDeuteriumAmount > 0)
        {
            // Deferred until BaseModel.LoggedIn is true.
            GameController.ExecuteAfterConditionSatisfied(() => BaseModel.LoggedIn, () => 
                                                          {
                PopUpController.Instance.showAlertWithMessageKey(string.Format("{0} {1} {2}", AstroLordsLocalization.getValue("IAP_SUCCESS_3"), gainedDeuteriumAmount, AstroLordsLocalization.getValue("IAP_SUCCESS_4")));
            });
        }
    }

    public void ShowOffers()
    {
        // A missing player, or a name shorter than 3 or longer than 12 characters, is reported to
        // the developers, but the offer wall is still requested.
        if(PlayerModel.CurrPlayer == null || PlayerModel.CurrPlayer.Name.Length < 3 || PlayerModel.CurrPlayer.Name.Length > 12) // Max allowed user name length is 12 characters.
        {
            string sNickName = string.Empty;
            if (PlayerModel.CurrPlayer == null)
                sNickName = "null";
            else
                sNickName = PlayerModel.CurrPlayer.Name;
            ProblemLoggerController.SendToDevelopers("tapjoy problem", "tapjoy problem bad name   " + sNickName);
        }
        // Tapjoy identifies the user by the player's name.
        if (PlayerModel.CurrPlayer != null)
            TapjoyPlugin.SetUserID(PlayerModel.CurrPlayer.Name);
        TapjoyPlugin.ShowOffers();
    }
}
