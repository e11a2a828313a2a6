/*
 * Top control panel of the base screen: shows the avatar and ownership of the shown base, the
 * server time, a local clock and alerts for the player's expiring asteroids, and hosts the
 * handlers of its menu buttons. Setup happens one frame after Start, when it subscribes to the
 * once-a-second timer and the shown-base change event and runs both refreshes once; OnDestroy
 * removes the subscriptions. The clock and the expiration alert are refreshed every frame in
 * Update, the server time once a second. Payment handlers branch on platform and distribution
 * flags, with the Steam paths obtaining an auth token before opening a payment URL.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.UI.Rating;
using Astrolords.Datatypes;
using AstroLords.AccountSettings;
using AstroLords.Base;
using AstroLords.InternalMail;
using AstroLords.Quests;
using Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using AstroLords.Premium;
using Assets.Scripts.Utilities;
using UnityEngine;

[System.Obsolete]
public class ControlPanel : MonoBehaviour
{
    public const string UnknownCount = "???";

    [SerializeField] private UILabel _clockLable;

    [SerializeField]
    private AvatarView _avatar;

    [SerializeField]
    private GameObject _currPlayerShown;
    [SerializeField]
    private GameObject _otherPlayerShown;
    [SerializeField]
    private UILabel _accessLevelLabel;

    [SerializeField]
    private WaitingArrowWithBlackout _avatarWaiting;

    [SerializeField]
    private GameObject _encyclopediaParent;
    [SerializeField]
    private bool _fixingNGUIAnchors;

    [SerializeField]
    private UILabel _time;

    [SerializeField]
    private UILabel _asteroidExpirationLabel;
    [SerializeField]
    private GameObject _asteroidExpirationAlert;

   
    void Start()
    {

        // Setup is postponed one frame; it first records the moment the base became visible and
        // writes the performance log.
        MonoBehaviourInstance.ExecuteAtNextFrame
        (
            () =>
            {                
                ProblemLoggerController.PerformanceLogAddTimestamp("Base shown (ControlPanel.Start next frame)");
                ProblemLoggerController.PerformanceLogWrite();
                if (_encyclopediaParent != null)
                {
                    // The encyclopedia entry shows only when a wiki URL is configured.
                    _encyclopediaParent.SetActive(!string.IsNullOrEmpty(ConfigMaster.WikiURL));
                }
                
                Assets.Scripts.Utilities.SingleTimer.Instance.OnceASecond += Timer_OnceASecond;

                // The refresh runs once before subscribing so the first view is filled even if the
                // event never fires.
                OnShownBaseChanged();
                AstroLords.Player.BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;
                              
                if(_fixingNGUIAnchors)
                {
                    AppUtils.StartFixingNGUIAnchors(transform);
                }
                ShowResources();
            }
        );
    }

    /// <summary>
    /// In the base scene the avatar follows the player whose base is shown, elsewhere the logged-in
    /// player; an empty name leaves the avatar as it was.
    /// </summary>
    private void SetAvatar()
    {
        if (_avatar != null)
        {
            var userNickName = Scene.CurrentSceneName == "base"
                ? AstroLords.Player.BaseView2.ShownPlayer.Name
                : AstroLords.Player.PlayerModel.CurrPlayerName;
            
            if(String.IsNullOrEmpty(userNickName))
                return;
            
            _avatar.SetUser(userNickName);
        }
    }

    /// <summary>
    /// Removes the handlers from the static sources so they do not call into a destroyed panel.
    /// </summary>
    void OnDestroy()
    {                
        Assets.Scripts.Utilities.SingleTimer.Instance.OnceASecond -= Timer_OnceASecond;
        PlayerShortInfoManager.OnOwnAvatarChanged -= SetAvatar;
        AstroLords.Player.BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;
    }

    private void OnShownBaseChanged()
    {
        SetAvatar();
        // Ownership is decided by player id; the two GameObjects are always toggled opposite to
        // each other.
        bool isOwn = AstroLords.Player.BaseView2.ShownPlayer.Id == AstroLords.Player.PlayerModel.CurrPlayer.Id;
        if (_currPlayerShown != null)
        {
            _currPlayerShown.SetActive(isOwn);
        }
        if (_otherPlayerShown != null)
        {
            _otherPlayerShown.SetActive(!isOwn);
        }
        if (_accessLevelLabel != null)
        {
            // Shows the access level's numeric enum value, not its name.
            _accessLevelLabel.text = ((int)AstroLords.Player.BaseView2.ShownBase.AccessLevel).ToString();
        }
    }
#region button actions
    private void OnShopButtonClick(GameObject sender)
    {
        AstroLords.Shop.ShopView2.Show();
    }

    private void OnScienceButtonClick(GameObject go)
    {
        ScienceViewPopup.Show();
    }
    
    public static void onAuctionButtonClick(GameObject gameObject)
    {
        // The auction popup is gated on ScienceService reporting the "auction" science as studied;
        // otherwise a localized alert says it is not enabled.
        if(!AstroLords.Services.BaseService<AstroLords.Services.ScienceService>.instance.Storage.IsScienceStudied("auction", 1))
        {
            PopUpController.Instance.showAlertWithMessageKey("AUCTION_NOT_ENABLED");
            return;
        }
        PopUpController.Instance.showPopUp("Auction/AuctionPopup");
    }

    private void OnDiplomacyButtonClick(GameObject go)
    {
        DiplomacyPopup.Show();
    }

    private void OnInternalMailButtonClick(GameObject go)
    {
        MailPopupView.Show();
    }

    private void OnMissionsButtonClick(GameObject go)
    {
        MissionsPopup.Show();
    }

    /// <summary>
    /// Instance counterpart that opens AuctionView directly, without the science check.
    /// </summary>
    public void OnAuctionButtonClick(GameObject gameObject)
    {
        AuctionView.Show();
    }

    /// <summary>
    /// Parameterless wrapper so the static ShowSettings can be wired where no sender is passed.
    /// </summary>
    public void OnSettingsButtonClicked()
	{
	   ShowSettings(null);
	}

	public static void ShowSettings(GameObject sender)
	{
	   GraphicsSettingBehaviour.Show();
	}

    private void OnRatingButtonClick(GameObject go)
    {
        RatingView.Show(null);
    }

    private void OnNotImplementedButtonClicked(GameObject go)
    {
        PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.FeatureInDevelopment);
    }

    /// <summary>
    /// Does nothing, not even the quest notification, when no wiki URL is configured. Low-memory
    /// devices get the external browser instead of the in-app web view; either way the quests
    /// controller is told the wiki was opened.
    /// </summary>
    public static void OnWikiClicked(GameObject go)
    {
        if (string.IsNullOrEmpty(ConfigMaster.WikiURL))
        {
            return;
        }

        if(QualityResourcesController.LowOnMemory)
        {
            Application.OpenURL(ConfigMaster.WikiURL);
        }
        else
        {
            EtceteraAndroid.showWebView(ConfigMaster.WikiURL);
        }
        
        QuestsController.Instance.OnWikiClicked();
    }

    private void OnSellTritiumButtonClicked(GameObject go)
    {
        PaymentMethodSelection.Show();
    }
    
    public void OnBuyDeuteriumButtonClicked()
    {
       ShowBuyDeuterium();
    }
    
    /// <summary>
    /// Chooses the purchase flow in order: smartphone or tablet builds get the in-app purchase
    /// popup, Unity web players the payments frame, every other platform OpenPaymentURL.
    /// </summary>
    public static void ShowBuyDeuterium()
    {
        if (AppGlobalVariables.ForSmartphones || AppGlobalVariables.ForTablets)
        {
            PopUpController.Instance.showPopUp("DeuteriumExchangeGUI/IAPPopup");
        }
        else if (Application.platform == RuntimePlatform.OSXWebPlayer ||
                 Application.platform == RuntimePlatform.WindowsWebPlayer)
        {
            FrameController.Instance.OpenPaymentsFrame();
        }
        else
        {
            OpenPaymentURL();
        }
    }

    private static void OpenPaymentURL()
    {
        // The Bisbog flag is checked before the Steam flag, so a build with both takes the
        // login-request path answered in OnAuthTypesReceivedForSteam.
        if (AppGlobalVariables.ForBisbog)
        {
            AccountSettingsController.SendGetLoginRequestForSteam(OnAuthTypesReceivedForSteam);
        }
        else
        {
            string url = string.Empty;
            
            if (AppGlobalVariables.ForSteam)
            {
                // Read before the asynchronous call; the callback formats it with the renewed
                // Steam token as the only argument.
                string paymentURL = ConfigMaster.PaymentSteamURL;
                // The waiting popup covers the renewal and is hidden in the callback on both
                // success and failure.
                WaitingTimerPopup.Show();
                // Renew the auth token and when done, open the payment window
                SteamController.Instance.RenewAuthToken((bool success) =>
                    {
                        WaitingTimerPopup.Hide();
                        if (!success)
                        {
                            PopUpController.Instance.showAlertWithMessageKey("RENEW_STEAM_AUTH_TOKEN_FAILED");
                            return;
                        }

                        Debug.Log("Paying with steam auth token");

                        url = string.Format(paymentURL, AppGlobalVariables.AuthTokenSteam);
                        SteamController.Instance.OpenUrl(url);
                    });

                // Returning here keeps the generic payment URL from opening while the renewal is
                // still pending.
                return;
            }

            // Default path for builds that are neither Bisbog nor Steam.
            url = ConfigMaster.PaymentURL;
            URLTools.OpenURL(url);
        }
    }

    /// <summary>
    /// The identity for the current AuthType must be in the response, since the dictionary indexer
    /// throws KeyNotFoundException otherwise. An identity containing "stm_" opens the Steam payment
    /// URL filled with the lower-cased client language and the Bisbog auth token; any other
    /// identity falls back to the generic payment URL.
    /// </summary>
    private static void OnAuthTypesReceivedForSteam(CommandData responseData, CommandData requestData)
    {
        Dictionary<AuthType, string> identities = ParceAuthTypeReceive(responseData);
        string auth_token = identities[AppGlobalVariables.authType];
        Debug.Log("Auth identity received");

        if (auth_token.Contains("stm_"))
        {
            string paymentSteamURL = ConfigMaster.PaymentSteamURL;
            string url = string.Format(paymentSteamURL, AppGlobalVariables.ClientLanguage.ToLower(), AppGlobalVariables.AuthTokenBisbog);
            Debug.Log("Opening steam payment URL");
            
            URLTools.OpenURL(url);
        }
        else
        {
            URLTools.OpenURL(ConfigMaster.PaymentURL);
        }
    }

    /// <summary>
    /// Maps response keys to AuthType values, e.g. "IFA" to DEVICE, "BISBOG" to LAUNCHER and
    /// "APPLE" to APPLE_GAMECENTER; keys missing from the response are left out. Each key is
    /// checked once, so Add never meets a duplicate.
    /// </summary>
    private static Dictionary<AuthType, string> ParceAuthTypeReceive(CommandData responseData)
    {
        Dictionary<AuthType, string> identities = new Dictionary<AuthType, string>();

        if (responseData.ContainsKey("login"))
        {
            identities.Add(AuthType.LOGIN, responseData.GetString("login"));
        }
        if (responseData.ContainsKey("FACEBOOK"))
        {
            identities.Add(AuthType.FACEBOOK, responseData.GetString("FACEBOOK"));
        }
        if (responseData.ContainsKey("GOOGLE"))
        {
            identities.Add(AuthType.GOOGLE, responseData.GetString("GOOGLE"));
        }
        if (responseData.ContainsKey("APPLE"))
        {
            identities.Add(AuthType.APPLE_GAMECENTER, responseData.GetString("APPLE"));
        }
        if (responseData.ContainsKey("VK"))
        {
            identities.Add(AuthType.VK, responseData.GetString("VK"));
        }
        if (responseData.ContainsKey("TWITTER"))
        {
            identities.Add(AuthType.TWITTER, responseData.GetString("TWITTER"));
        }
        if (responseData.ContainsKey("IFA"))
        {
            identities.Add(AuthType.DEVICE, responseData.GetString("IFA"));
        }
        if (responseData.ContainsKey("BISBOG"))
        {
            identities.Add(AuthType.LAUNCHER, responseData.GetString("BISBOG"));
        }
        if (responseData.ContainsKey("IPLAYER"))
        {
            identities.Add(AuthType.IPLAYER, responseData.GetString("IPLAYER"));
        }
        if (responseData.ContainsKey("GAME_XP"))
        {
            identities.Add(AuthType.GAMEXP, responseData.GetString("GAME_XP"));
        }

        return identities;
    }

    /// <summary>
    /// iPhone and Android show the URL in a web view, web players open the withdrawal frame and
    /// other platforms open the URL externally.
    /// </summary>
    public static void OnWithdrawTritiumButtonClicked()
    {
        string url = ConfigMaster.WithdrawTritiumURL;

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            EtceteraAndroid.showWebView(url);
        }
        else if (Application.platform == RuntimePlatform.OSXWebPlayer ||
                 Application.platform == RuntimePlatform.WindowsWebPlayer)
        {
            FrameController.OpenWithdrawTritiumFrame();
        }
        else
        {
            URLTools.OpenURL(url);
        }
    }
    #endregion

    void Timer_OnceASecond()
    {        
        ShowResources();
    }

    /// <summary>
    /// Runs at setup and then once a second; skipped while no base is shown or a battle has been
    /// entered, leaving the last server time on the label.
    /// </summary>
    void ShowResources()
    {
        if(AstroLords.Player.BaseView2.ShownBase == null || BattleClient.BattleEntered)
            return;

        if (_time != null)
        {
            _time.text = AppGlobalVariables.ServerTick.ToTimeString();
        }
    }

    /// <summary>
    /// Updates the asteroid expiration alert and the clock
    /// </summary>
    void Update()
    {
        UpdateAsteroidExpirationLabel();
        UpdateClock();
    }

    private void UpdateClock()
    {
        if (_clockLable != null)
        {
            // 24-hour format, refreshed each frame from ShownTime.
            _clockLable.text = AppGlobalVariables.ShownTime.ToString("HH:mm:ss");
        }
    }

    /// <summary>
    /// Builds one alert line per expiring base and shows the alert only when at least one line
    /// exists.
    /// </summary>
    private void UpdateAsteroidExpirationLabel()
    {
        if (_asteroidExpirationLabel == null || AstroLords.Player.BaseView2.ShownPlayer == null)
        {
            return;
        }

        GameObject asteroidExpirationLabelParent = _asteroidExpirationLabel.transform.parent.gameObject;
        string alertText = string.Empty;
        // All of the player's bases are scanned only while the player's own base is shown;
        // otherwise alertText stays empty and the alert is hidden.
        if (AstroLords.Player.BaseView2.IsPlayersBase)
        {
            foreach (IReadonlyBaseModel baseModel in AstroLords.Player.BaseView2.ShownPlayer.Bases)
            {
                // A zero ExpirationTime is skipped, so such bases never raise an alert.
                if (baseModel.ExpirationTime == 0)
                {
                    continue;
                }
                long diff = baseModel.ExpirationTime - AppGlobalVariables.ServerTick;
                // Example: with an interval of 100 and ExpirationTime 40 ticks after ServerTick,
                // diff is 40 and a line is added; a base already past its time gives a negative
                // diff and is listed too.
                if (diff < Assets.Scripts.Clean.Configuration.BasesConfig.Instance.LifetimeExpireUINotificationInterval)
                {
                    string text = AstroLordsLocalization.getValue("GAME_ASTEROID_EXPIRATION_TOP_PANEL_ALERT");
                    // Every line after the first is preceded by a newline.
                    if (!string.IsNullOrEmpty(alertText))
                    {
                        alertText += "\n";
                    }
                    string expTime = diff.ToDayHourMinutesSecondsString(3);
                    // The localized template receives the base name and the remaining time string
                    // as its two arguments.
                    alertText += string.Format(text, baseModel.Name, expTime);
                }
            }
        }
            
        if (!string.IsNullOrEmpty(alertText))
        {
            _asteroidExpirationAlert.SetActive(true);
            _asteroidExpirationLabel.text = alertText;
        }
        else
        {
            _asteroidExpirationAlert.SetActive(false);
        }
    }
    
    public void OnPremiumPressed()
    {
        PremiumServicesView.Show();
    }
}
