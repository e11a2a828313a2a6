/*
 * Runs the login screen: it wires the UI buttons and the social-network callbacks, and turns each
 * chosen sign-in route into a pending "should be sent" flag. Update polls every frame; once all
 * configs and base configs are downloaded, it sends each pending request whose matching "sent"
 * flag is still false, so a route sends at most once until SetLoginStartState clears the flags.
 * Replies come back through NetworkCommandsProcessor events. OnLogin marks the login as received
 * and OnServerReady keeps the server-ready reply; once both have arrived, the start scene loads
 * and its callback hands the kept reply to BaseModel. Registration sends the ordinary login
 * command with autoCreate set, and its replies go through OnRegister. Most state is static so it
 * outlives the scene object, while Instance points at the live component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using AstroLords.Buffs;
using AstroLords.Configs;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Client;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Clean.ConfigRefactor;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class LoginClient : MonoBehaviour
{
    /// <summary>
    /// Name of the scene loaded once both the server-ready and the login replies have arrived. It
    /// is public and static, so it can be set from outside before that load happens.
    /// </summary>
    public static string SceneToStart = "base";
    /// <summary>
    /// Set in Awake, and cleared in OnDestroy and just before the start scene loads. Most static
    /// handlers check it for null before touching UI, because server and social callbacks can
    /// arrive while no login screen exists.
    /// </summary>
    public static LoginClient Instance;
    /// <summary>
    /// The credential and registration fields are static, so they survive a reload of the scene.
    /// _username and _password are filled from encrypted prefs, from the login inputs when
    /// SendLogin reads them, or from the registration form.
    /// </summary>
    private static string _email = string.Empty;
    private static string _nickname = string.Empty;
    private static bool _rememberMe = true;
    private static string _username = string.Empty;
    private static string _password = string.Empty;
    [SerializeField]
    private GUIText _errorLable;

    [SerializeField]
    private UILabel _loginLabel;
    [SerializeField]
    private UILabel _passwordLabel;

    [SerializeField]
    private UIEventListener _languageRuButton;
    [SerializeField]
    private UIEventListener _languageEnButton;
    [SerializeField]
    private UIEventListener _languageTrButton;
    [SerializeField]
    private TwoButtonsOrOneInCenter _languagesButtons;

    [SerializeField]
    private UICheckbox _rememberMeCheckbox;

    [SerializeField]
    private UILabel _serverInfoLable;
    [SerializeField]
    private UILabel _tcpConnectionStateLabel;

    [SerializeField]
    private UILabel _downloadedConfigsCountLabel;

    [SerializeField]
    private GameObject _loginContent;
    [SerializeField]
    private GameObject _loadingContent;
    [SerializeField]
    private GameObject _lightSpeedParticles;
    [SerializeField]
    private GameObject _asteroid;
    [SerializeField]
    private UILabel _loadingLabel;
    [SerializeField]
    private Transform _asteroidProgress;
    [SerializeField]
    private GameObject _engLogo;
    [SerializeField]
    private GameObject _rusLogo;
    [SerializeField]
    private UIInput _loginInput;
    [SerializeField]
    private UIInput _passwordInput;

    [SerializeField]
    private UIEventListener _loginViaFacebook;
    [SerializeField]
    private UIEventListener _loginViaTwitter;
    [SerializeField]
    private UIEventListener _loginViaGoogle;
    [SerializeField]
    private UIEventListener _loginViaVKButton;
    [SerializeField]
    private UIEventListener _loginViaApple;
    [SerializeField]
    private UIEventListener _loginViaDeviceId;

    [SerializeField]
    private UIButtonTween _cancelSocialButton;

    [SerializeField]
    private UIEventListener _privacyButton;
    [SerializeField]
    private UIEventListener _supportButton;
    [SerializeField]
    private Transform _footer;

    [SerializeField]
    private Transform _loginPopup;

    [SerializeField]
    private UIInput _registrationLoginInput;
    [SerializeField]
    private UIInput _registrationPasswordInput;
    [SerializeField]
    private UIInput _registrationEmailInput;
    [SerializeField]
    private UIInput _registrationNicknameInput;
    [SerializeField]
    private UIEventListener _registerButton;
    [SerializeField]
    private UIButtonTween _cancelRegistrationButton;

    [SerializeField]
    private GameObject _loginViaSocial;
    [SerializeField]
    private GameObject _webLoginViaSocial;

    [SerializeField]
    private GameObject _loginSceneParent;
    [SerializeField]
    private GameObject _utilSceneParent;

    /// <summary>
    /// Read only by ProcessConfigsDownload. That method clears it on first use, so a true value
    /// causes at most one debug pause.
    /// </summary>
    private static bool _debugPauseEnabled;

    /// <summary>
    /// Tells OnServerReady whether a successful reply should lead to loading the start scene
    /// (Login) or to logging in with a new account (Registration). It returns to None on failure,
    /// before the scene loads, and in SetLoginStartState.
    /// </summary>
    private static LoginClientState _loginClientState;

    /// <summary>
    /// The number of completed token polls after which GetFacebookToken, GetTwitterToken and
    /// GetVKToken give up, show an alert and stop polling.
    /// </summary>
    private int socialLoginTimeout = 60;

    private static string _facebookAccessToken;
    private static string _twitterToken;
    private static string _twitterTokenSecret;
    private static string _googleTokenSecret;
    private static string _deviceIdentifier;

    private static string _steamToken;

    /// <summary>
    /// These receipt flags gate the next step. A scene load needs both _serverReadyReceived and
    /// _onLoginReceived, and the re-login after registration needs both _serverReadyReceived and
    /// _onRegisterReceived. SetLoginStartState clears all three.
    /// </summary>
    private static bool _serverReadyReceived;
    private static bool _onLoginReceived;
    private static bool _onRegisterReceived;
    /// <summary>
    /// Each route uses a pair of flags. The "ShouldBeSent" flag is set by a button or callback, and
    /// the "Sent" flag is set by the matching Send method just before it sends. Update sends when
    /// the first is true and the second is false. A Send method that returns early leaves "Sent"
    /// false, so it is tried again on the next frame.
    /// </summary>
    private static bool _loginSent;
    private static bool _loginShouldBeSent;
    /// <summary>
    /// When set, Update switches from the login scene root to the utility scene root instead of
    /// sending the login, and it returns early on every such frame.
    /// </summary>
    private static bool _readConfigsAndLoadScene;

    private static bool _loginViaLoginSent;
    private static bool _loginViaLoginShouldBeSent;
    private static bool _loginViaPlayerNameSent;
    private static bool _loginViaPlayerNameShouldBeSent;
    private static bool _loginViaFacebookSent;
    private static bool _loginViaFacebookShouldBeSent;
    private static bool _loginViaTwitterSent;
    private static bool _loginViaTwitterShouldBeSent;
    private static bool _loginViaGoogleSent;
    private static bool _loginViaGoogleShouldBeSent;
    private static bool _loginViaDeviceIdSent;
    private static bool _loginViaDeviceIdShouldBeSent;
    private static bool _loginViaWebSent;
    private static bool _loginViaWebShouldBeSent;
    private static bool _loginSteamSent;
    private static bool _loginSteamShouldBeSent;
    /// <summary>
    /// Reset in Awake and set only after ProcessConfigsDownload has waited one frame, so readers
    /// see true only once downloading has actually started.
    /// </summary>
    private static bool _configsDownloadingStarted;
    public static bool ConfigsDownloadingStarted { get { return _configsDownloadingStarted; } }

    /// <summary>
    /// _loginViaLauncher, _loginViaLauncherForNorvivel and _loginViaVK serve as the "sent" halves
    /// of the launcher and VK flag pairs.
    /// </summary>
    private static bool _loginViaLauncher;
    private static bool _loginViaLauncherShouldBeSentForEvvitra;
    private static bool _loginViaLauncherForNorvivel;
    private static bool _loginViaLauncherShouldBeSentForNorviVel;

    private static bool _loginViaVK;
    private static bool _loginViaVKShouldBeSend;

    /// <summary>
    /// When true, Awake skips the SettingsController check that can abort the rest of the setup.
    /// </summary>
    [SerializeField]
    private bool _utilsScene;

    [SerializeField]
    private GameObject _loginViaSocialMasterConfigHideable;

    [SerializeField]
    private List<GameObject> _loginViaVKMasterConfigHideable;

    [SerializeField]
    private List<GameObject> _loginViaTwitterMasterConfigHideable;

    [SerializeField]
    private List<GameObject> _loginViaFacebookMasterConfigHideable;

    [SerializeField]
    private List<GameObject> _loginViaGooglePlusMasterConfigHideable;

    [SerializeField]
    private List<UITable> _socialButtonsTables;

    /// <summary>
    /// Raised in Awake after localization is initialised and before the quality resources and debug
    /// panel are initialised.
    /// </summary>
    public static event System.Action OnInited;

    /// <summary>
    /// Set by LoginViaWebInterface. WaitWebResponce checks it after its delay to decide whether to
    /// show an alert or the login form.
    /// </summary>
    private static bool HaveWebRespond;
    private static bool _wasLoaded;
    /// <summary>
    /// True only while ShowUsernamePassword writes to the UI. If writing the checkbox fires
    /// OnRememberCheckboxChecked, OnLoginPassRememberInput returns without reading the inputs or
    /// saving.
    /// </summary>
    private bool _programmaticalChange;
    /// <summary>
    /// Records the route last chosen. AuthViaLoginPassConfirmed, LoginViaWebInterface and
    /// SendLoginViaLauncher set it, and Reset returns it to NotSelected.
    /// </summary>
    private static ReconnectLoginType _reconnectType = ReconnectLoginType.NotSelected;
    //webloggining
    private string uniqSocialId;
    private string waitTokenUrl;
    /// <summary>
    /// Shared by all three token pollers and reset to zero on timeout or on a usable reply. One
    /// route's count therefore carries into another if both poll at once.
    /// </summary>
    private int waitTokenCount = 0;
    private WebLoginModel webLogin;
    private static string _clientId;
    private static bool loginViaWebWasSelected;

    /// <summary>
    /// Filled by LoginViaLogin and LoginViaPlayerName, then read by the matching SendGameMaster
    /// methods once Update sends them.
    /// </summary>
    private static string _gameMasterLogin;
    private static int _gameMasterLoginType;
    private static string _gameMasterPlayerName;

    /// <summary>
    /// Taken from the "created" field of social and Steam login replies. When true, OnServerReady
    /// asks the server to activate the external invite award for the current authType.
    /// </summary>
    private static bool created;
    /// <summary>
    /// True from SendRegister until the cancel-registration tween finishes or
    /// SendServerReadyAfterLogin consumes it. While true, SendLogin keeps the registration
    /// credentials instead of reading the login inputs, and the create option is passed to the
    /// login command.
    /// </summary>
    private bool autoCreate;
    private static bool _loginStarted;

    /// <summary>
    /// Holds the successful server-ready reply from OnServerReady until OnStartSceneLoaded consumes
    /// and clears it.
    /// </summary>
    public static CommandData ServerReadyData;
    private string LauncherToken;

    private static string _vkAccessToken;

    private static UIEventListener.VoidDelegate _reservedClickHandler;
    private static UIEventListener.VoidDelegate _reservedSecondClickHandler;

    private void Awake()
    {
        ProblemLoggerController.Init();
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginClient.Awake");
        Debug.Log("LoginClient.Awake");
        QualityResourcesController.OnLoginLoaded();
        NetworkDelayStatisticsLogger.OnLoginSceneLoaded();

        // SettingsController may cancel the rest of Awake. In that case the method returns before
        // Instance is set and before any handler is wired, so this component does nothing further.
        if (!_utilsScene)
        {
            var shouldCancelThis = SettingsController.OnLoginSceneLoaded();
            if (shouldCancelThis) return;
        }

        PopUpController.Instance.PopupsInitedNotBetweenScene = true;

        if (AppGlobalVariables.ForEvvitra)
        {
            GetLanguageFromParametr();
        }

        ConfigController.Instance.InitEmbeddedConfigs();
        Instance = this;
        // The Russian, Turkish, VK and device-id listeners are optional and null-checked. The
        // English button and the Facebook, Twitter, Google and Apple listeners are used without a
        // check, so the scene must assign them.
        if (_languageRuButton != null)
        {
            _languageRuButton.onClick += PlayInRussianLanguageSelected;
        }
        _languageEnButton.onClick += OnPlayInEnglishButtonPressed;

        if (_languageTrButton != null)
        {
            _languageTrButton.onClick += PlayInTurkishLanguageSelected;
        }
        _loginViaFacebook.onClick += LoginViaFacebookSelected;
        _loginViaTwitter.onClick += LoginViaTwitterSelected;
        _loginViaGoogle.onClick += LoginViaGoogleSelected;
        if (_loginViaVKButton != null)
        {
            _loginViaVKButton.onClick += LoginViaVKSelected;
        }

        _loginViaApple.onClick += LoginViaAppleSelected;
        if (_loginViaDeviceId != null)
        {
            _loginViaDeviceId.onClick += LoginViaDeviceIdSelected;
        }

        if (_privacyButton != null)
        {
            _privacyButton.onClick += delegate
            {
                URLTools.OpenURL(ConfigMaster.PrivacyPolicyURL);
            };
        }

        if (_supportButton != null)
        {
            _supportButton.onClick += go =>
            {
                EtceteraAndroid.showWebView(ConfigMaster.SupportURL);
            };
        }

        // Phones and tablets show the native social row, the register button and the device-id
        // button, and hide the web social row. Every other platform does the reverse, with null
        // checks on each object.
        if (AppGlobalVariables.ForSmartphones ||
            AppGlobalVariables.ForTablets)
        {
            _loginViaSocial.SetActive(true);
            _registerButton.gameObject.SetActive(true);
            _loginViaDeviceId.gameObject.SetActive(true);
            _webLoginViaSocial.SetActive(false);
        }
        else
        {
            if (_loginViaDeviceId != null)
            {
                _loginViaDeviceId.gameObject.SetActive(false);
            }

            if (_loginViaSocial != null)
            {
                _loginViaSocial.SetActive(false);
            }

            if (_webLoginViaSocial != null)
            {
                _webLoginViaSocial.SetActive(true);
            }
        }

        _registerButton.onClick += RegisterSelected;
        _cancelRegistrationButton.onFinished += this.OnCancellRegisterCall;

        // These subscriptions are removed in OnDestroy. The AutoClose handler is removed in
        // OnDisable, and the master-config handler removes itself.
        FacebookController.LoginSuccessfulEvent += OnLoginViaFacebookSuccessful;
        FacebookController.LoginCancelledEvent += OnLoginViaFacebookCancelled;
        SteamController.LoginSuccessfulEvent += OnLoginViaSteamSuccessful;
        SteamController.LoginFalledEvent += OnLoginViaSteamCancelled;
        TwitterController.LoginSuccessfulEvent += OnLoginViaTwitterSuccessful;
        PlayGameServicesContoller.OnAuthSuccesfullOrFailed += OnAuthViaGoogleSuccessfulOrFailed;
        // The credentials are loaded before they are shown. LoadUsernamePassword reads prefs only
        // once per process, so later scene loads show the static values from memory.
        LoadUsernamePassword();
        ShowUsernamePassword();

        NetworkCommandsProcessor.Instance.OnLogin += OnLogin;
        NetworkCommandsProcessor.Instance.OnRegister += OnRegister;
        NetworkCommandsProcessor.Instance.OnServerReady += OnServerReady;
        NetworkCommandsProcessor.Instance.OnActivateExternalInviteAward += OnActivateExternalInviteAward;
        _configsDownloadingStarted = false;

        ShowPlayButtonForLanguage();
        SetLoginStartState();

        _serverInfoLable.text = "Server: " + AppGlobalVariables.ResolvedIp + " (" + AppGlobalVariables.ResolvedIp +
                                ":" + AppGlobalVariables.Port + ")";
        _tcpConnectionStateLabel.text = "Tcp Connection State: " + NetworkClient.Instance.IsConnected;

        Buff.Init();

        NetworkClient.EnableNetworkUpdate();
        AutoClose.CloseAllertEvent += AutoCloseOnCloseAllertEvent;

        Localization.InitLocalizationInstance();

        if (OnInited != null) OnInited();

        QualityResourcesController.Init();

        DebugPanel.Init(false);

        // The loading view's smoothed progress is recreated and the emulated download progress is
        // zeroed, so each login scene load starts the bar over.
        LoadingSceneView._visualProgress = new IndissolubleNumber(1.22f, 0, 0.01f);
        _emulatedConfigsDownloadProgress = 0f;

        // Only "RU" shows the Russian logo; every other language, including "TR", shows the
        // English one.
        if (_rusLogo != null)
        {
            _rusLogo.SetActive(AppGlobalVariables.ClientLanguage == "RU");
        }
        if (_engLogo != null)
        {
            _engLogo.SetActive(AppGlobalVariables.ClientLanguage != "RU");
        }
        // Social buttons stay hidden until the master config has been parsed.
        // OnMasterConfigDownloaded then shows each group according to its config flag.
        InitSocialNetworkHiding();
        ConfigMaster.OnMasterConfigParsed += OnMasterConfigDownloaded;

        LoginController.OnLoginSceneLoaded();
    }

    /// <summary>
    /// Deactivates every social group. It then asks each button table to reposition, so the layout
    /// closes the gaps left by the hidden buttons.
    /// </summary>
    private void InitSocialNetworkHiding()
    {
        if (_loginViaSocialMasterConfigHideable != null)
        {
            _loginViaSocialMasterConfigHideable.SetActive(false);
        }
        if (_loginViaVKMasterConfigHideable != null)
        {
            foreach (var goToHide in _loginViaVKMasterConfigHideable)
            {
                goToHide.SetActive(false);
            }
        }
        if (_loginViaTwitterMasterConfigHideable != null)
        {
            foreach (var goToHide in _loginViaTwitterMasterConfigHideable)
            {
                goToHide.SetActive(false);
            }
        }
        if (_loginViaFacebookMasterConfigHideable != null)
        {
            foreach (var goToHide in _loginViaFacebookMasterConfigHideable)
            {
                goToHide.SetActive(false);
            }
        }
        if (_loginViaGooglePlusMasterConfigHideable != null)
        {
            foreach (var goToHide in _loginViaGooglePlusMasterConfigHideable)
            {
                goToHide.SetActive(false);
            }
        }
        if (_socialButtonsTables != null)
        {
            foreach (var uiTable in _socialButtonsTables)
            {
                uiTable.repositionNow = true;
            }
        }
    }

    /// <summary>
    /// Each group's visibility follows its own ConfigMaster flag. For example, with
    /// SocialVKLoginEnabled false and SocialFacebookLoginEnabled true, only the Facebook entries
    /// appear. Null list entries are skipped.
    /// </summary>
    private void UnhideSocialNetworksButtons()
    {
        if (_loginViaSocialMasterConfigHideable != null)
        {
            _loginViaSocialMasterConfigHideable.SetActive(ConfigMaster.SocialLoginEnabled);
        }
        if (_loginViaVKMasterConfigHideable != null)
        {
            foreach (var goToHide in _loginViaVKMasterConfigHideable)
            {
                if (goToHide != null)
                {
                    goToHide.SetActive(ConfigMaster.SocialVKLoginEnabled);
                }
            }
        }
        if (_loginViaTwitterMasterConfigHideable != null)
        {
            foreach (var goToHide in _loginViaTwitterMasterConfigHideable)
            {
                if (goToHide != null)
                {
                    goToHide.SetActive(ConfigMaster.SocialTwitterLoginEnabled);
                }
            }
        }
        if (_loginViaFacebookMasterConfigHideable != null)
        {
            foreach (var goToHide in _loginViaFacebookMasterConfigHideable)
            {
                if (goToHide != null)
                {
                    goToHide.SetActive(ConfigMaster.SocialFacebookLoginEnabled);
                }
            }
        }
        if (_loginViaGooglePlusMasterConfigHideable != null)
        {
            foreach (var goToHide in _loginViaGooglePlusMasterConfigHideable)
            {
                if (goToHide != null)
                {
                    goToHide.SetActive(ConfigMaster.SocialGooglePlusLoginEnabled);
                }
            }
        }
    }
    /// <summary>
    /// Unsubscribes before showing the buttons, so a later parse of the master config does not run
    /// this again.
    /// </summary>
    private void OnMasterConfigDownloaded()
    {
        ConfigMaster.OnMasterConfigParsed -= OnMasterConfigDownloaded;
        UnhideSocialNetworksButtons();
    }

    private void GetLanguageFromParametr()
    {
    }

    /// <summary>
    /// Passes one flag for English and one for Russian. With "TR" both are false, and the Turkish
    /// button is handled in SetLoginStartState.
    /// </summary>
    private void ShowPlayButtonForLanguage()
    {
        if (_languagesButtons != null)
        {
            _languagesButtons.SetVisible(AppGlobalVariables.ClientLanguage == "EN", AppGlobalVariables.ClientLanguage == "RU");
        }
    }

    /// <summary>
    /// Web builds wait 15 seconds and then alert if no web reply has arrived. Other builds wait 5
    /// seconds and then show the login form.
    /// </summary>
    private IEnumerator WaitWebResponce()
    {
        if (AppGlobalVariables.ForEvvitra || AppGlobalVariables.ForNorviVel || AppGlobalVariables.ForZenteNex || AppGlobalVariables.ForVKweb || AppGlobalVariables.ForOKweb)
        {
            yield return new WaitForSeconds(15f);
            if (!HaveWebRespond)
            {
                PopUpController.Instance.showAlertWithMessageKey("NOT_CONNECTED_TRY_RELOAD");
            }
        }
        else
        {
            yield return new WaitForSeconds(5f);
            if (!HaveWebRespond)
            {
                TurnOnLoginForm();
            }
        }
    }

    private void TurnOffLoginForm()
    {
        _loginPopup.gameObject.SetActive(false);
    }

    private void TurnOnLoginForm()
    {
        _loginPopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the screen to a fresh state by clearing every "sent" flag, every receipt flag and
    /// every pending flag, and setting the state to None. It also shows the loading content, so
    /// callers that want the login form back call SwitchContent(false) afterwards, as SendLogin
    /// does.
    /// </summary>
    private static void SetLoginStartState()
    {
        _loginSent = false;
        _loginViaLoginSent = false;
        _loginViaPlayerNameSent = false;
        _loginViaFacebookSent = false;
        _loginSteamSent = false;
        _loginViaTwitterSent = false;
        _loginViaGoogleSent = false;
        _loginViaDeviceIdSent = false;
        _loginViaWebSent = false;
        loginViaWebWasSelected = false;
        _loginViaLauncher = false;
        _loginViaLauncherForNorvivel = false;
        _loginViaVK = false;
        _loginStarted = false;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }

        _serverReadyReceived = false;
        _onLoginReceived = false;
        _onRegisterReceived = false;
        if (Instance != null)
        {
            Instance.ShowPlayButtonForLanguage();
            // Placement depends on platform and language. The Evvitra build centres the English
            // button and moves the device-id button into the footer, and "TR" does the same with
            // the Turkish button. All others centre the Russian button and place the device-id
            // button inside the login popup.
            if (AppGlobalVariables.ForEvvitra)
            {
                GameObjectUtils.setLocalXPosition(Instance._languageEnButton.transform, 0.0f);

                Instance._loginViaDeviceId.transform.parent = Instance._footer;
                Instance._loginViaDeviceId.transform.localPosition = new Vector3(-283, 122, 0);
            }
            else if (AppGlobalVariables.ClientLanguage == "TR")
            {
                if (Instance._languageTrButton != null)
                {
                    Instance._languageTrButton.gameObject.SetActive(true);
                    GameObjectUtils.setLocalXPosition(Instance._languageTrButton.transform, 0.0f);
                }

                Instance._loginViaDeviceId.transform.parent = Instance._footer;
                Instance._loginViaDeviceId.transform.localPosition = new Vector3(-283, 122, 0);
            }
            else
            {
                if (Instance._languageRuButton != null)
                {
                    GameObjectUtils.setLocalXPosition(Instance._languageRuButton.transform, 0.0f);
                }
                if (Instance._loginViaDeviceId != null)
                {
                    Instance._loginViaDeviceId.transform.parent = Instance._loginPopup;
                    Instance._loginViaDeviceId.transform.localPosition = new Vector3(0, -200, 0);
                }
            }
        }

        // This line uses Instance without a null check, so Steam builds require the component to
        // exist when this method runs.
        if (AppGlobalVariables.ForSteam)
        {
            Instance.TurnOffLoginForm();
        }

        _loginShouldBeSent = false;
        _loginViaLoginShouldBeSent = false;
        _loginViaPlayerNameShouldBeSent = false;
        _loginViaFacebookShouldBeSent = false;
        _loginSteamShouldBeSent = false;
        _loginViaTwitterShouldBeSent = false;
        _loginViaGoogleShouldBeSent = false;
        _loginViaDeviceIdShouldBeSent = false;
        _loginViaWebShouldBeSent = false;
        _loginViaLauncherShouldBeSentForEvvitra = false;
        _loginViaLauncherShouldBeSentForNorviVel = false;
        _loginViaVKShouldBeSend = false;
        _loginClientState = LoginClientState.None;
    }

    void OnDisable()
    {
        AutoClose.CloseAllertEvent -= AutoCloseOnCloseAllertEvent;
    }

    /// <summary>
    /// Instance is cleared first, so static callbacks that arrive afterwards skip their UI work.
    /// Every event subscribed in Awake is removed here, except AutoClose, which OnDisable handles,
    /// and ConfigMaster, which removes itself.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        NetworkCommandsProcessor.Instance.OnLogin -= OnLogin;
        NetworkCommandsProcessor.Instance.OnRegister -= OnRegister;
        NetworkCommandsProcessor.Instance.OnServerReady -= OnServerReady;
        NetworkCommandsProcessor.Instance.OnActivateExternalInviteAward -= OnActivateExternalInviteAward;

        FacebookController.LoginSuccessfulEvent -= OnLoginViaFacebookSuccessful;
        FacebookController.LoginCancelledEvent -= OnLoginViaFacebookCancelled;
        TwitterController.LoginSuccessfulEvent -= OnLoginViaTwitterSuccessful;
        PlayGameServicesContoller.OnAuthSuccesfullOrFailed -= OnAuthViaGoogleSuccessfulOrFailed;
        SteamController.LoginSuccessfulEvent -= OnLoginViaSteamSuccessful;
        SteamController.LoginFalledEvent -= OnLoginViaSteamCancelled;
    }

    /// <summary>
    /// Runs once per process, guarded by _wasLoaded. It overwrites the plain "username" and
    /// "password" prefs, then reads the encrypted values, passing the device unique identifier as
    /// the key argument. _rememberMe is forced on whatever was saved before.
    /// </summary>
    private static void LoadUsernamePassword()
    {
        if (_wasLoaded)
        {
            return;
        }
        #region Fix context names
        PlayerPrefs.SetString("username", "hidden");
        PlayerPrefs.SetString("password", "hidden");
        #endregion
        _wasLoaded = true;

        _username = PlayerPrefsX.GetEncryptedString("overlayMask", SystemInfo.deviceUniqueIdentifier);
        _password = PlayerPrefsX.GetEncryptedString("intensity", SystemInfo.deviceUniqueIdentifier);

        _rememberMe = true;
    }

    private void ShowUsernamePassword()
    {
        _programmaticalChange = true;

        _loginLabel.text = _username;
        _passwordLabel.text = _password;

        _rememberMeCheckbox.isChecked = _rememberMe;

        _programmaticalChange = false;
    }

    /// <summary>
    /// Writes only when remember-me is on. Turning it off stops further saves but leaves the values
    /// already stored.
    /// </summary>
    private static void SaveLoginPassword()
    {
        if (_rememberMe)
        {
            PlayerPrefsX.SetEncryptedString("overlayMask", _username, SystemInfo.deviceUniqueIdentifier);
            PlayerPrefsX.SetEncryptedString("intensity", _password, SystemInfo.deviceUniqueIdentifier);
        }
    }

    /// <summary>
    /// Copies the checkbox state and both inputs into the static fields, then saves them if
    /// remember-me is on.
    /// </summary>
    void OnLoginPassRememberInput()
    {
        if (_programmaticalChange) return;

        _rememberMe = _rememberMeCheckbox.isChecked;
        _username = _loginInput.text;
        _password = _passwordInput.text;

        SaveLoginPassword();
    }

    public void OnRememberCheckboxChecked()
    {
        OnLoginPassRememberInput();
    }

    void Update()
    {
        // Every send waits until both config sets have downloaded. Each send method also checks
        // VersionController through CheckIfGameCanBeStarted; if that check fails, the "sent" flag
        // stays false and the send is tried again every frame.
        if (ConfigController.Instance.IsDownloadedAllConfigs && BasesConfig.Instance.IsDownloadedAllConfigs)
        {
            if (!_loginSent && _loginShouldBeSent)
            {
                // In the read-configs-only mode, the early return also skips the pending routes
                // below it, the password masking, the progress update and the paste handling for
                // that frame.
                if (_readConfigsAndLoadScene)
                {
                    _loginSceneParent.SetActive(false);
                    _utilSceneParent.SetActive(true);
                    return;
                }
                else
                {
                    SendLogin();
                }
            }
            if (!_loginViaLoginSent && _loginViaLoginShouldBeSent)
            {
                SendGameMasterLoginViaLogin();
            }
            if (!_loginViaPlayerNameSent && _loginViaPlayerNameShouldBeSent)
            {
                SendGameMasterLoginViaPlayerName();
            }
            if (!_loginViaFacebookSent && _loginViaFacebookShouldBeSent)
            {
                SendLoginViaFacebook();
            }
            if (!_loginSteamSent && _loginSteamShouldBeSent)
            {
                this.SendLoginViaSteam();
            }
            if (!_loginViaTwitterSent && _loginViaTwitterShouldBeSent)
            {
                SendLoginViaTwitter();
            }
            if (!_loginViaGoogleSent && _loginViaGoogleShouldBeSent)
            {
                SendLoginViaGoogle();
            }
            if (!_loginViaDeviceIdSent && _loginViaDeviceIdShouldBeSent)
            {
                SendLoginViaDeviceId();
            }
            if (!_loginViaWebSent && _loginViaWebShouldBeSent)
            {
                SendLoginViaWeb();
            }
            if (!_loginViaLauncher && _loginViaLauncherShouldBeSentForEvvitra)
            {
                SendLoginViaLauncher();
            }
            if (!_loginViaLauncherForNorvivel && _loginViaLauncherShouldBeSentForNorviVel)
            {
                SendLoginViaLauncherNorviVel();
            }
            if (!_loginViaVK && _loginViaVKShouldBeSend)
            {
                SendLoginViaVK();
            }
        }

        // Forces the password label back into masked mode every frame.
        if (!_passwordLabel.password)
        {
            _passwordLabel.password = true;
        }

        // The progress bar updates only after StartDownloadingConfigs has marked the login as
        // started.
        if (_loginStarted)
        {
            UpdateProgress();
        }
        // Control or Command together with V pastes the clipboard into whichever of the two inputs
        // is selected, and mirrors it into that input's label.
        if ((AstroInput.GetKey(KeyCode.LeftControl) && AstroInput.GetKeyDown(KeyCode.V)) ||
            (AstroInput.GetKey(KeyCode.RightControl) && AstroInput.GetKeyDown(KeyCode.V)) ||
            (AstroInput.GetKey(KeyCode.LeftApple) && AstroInput.GetKeyDown(KeyCode.V)) ||
            (AstroInput.GetKey(KeyCode.RightApple) && AstroInput.GetKeyDown(KeyCode.V)))
        {
            if (_loginInput.selected)
            {
                _loginInput.text = Clipboard.Value;
                _loginLabel.text = Clipboard.Value;
            }
            if (_passwordInput.selected)
            {
                _passwordInput.text = Clipboard.Value;
                _passwordLabel.text = Clipboard.Value;
            }
        }
    }

    private void OnSubmitPasswordOrLogin(string text)
    {
    }

    void PlayInRussianLanguageSelected(GameObject sender)
    {
        AppGlobalVariables.ClientLanguage = "RU";

        AuthViaLoginPassConfirmed();
    }

    /// <summary>
    /// Goes through the Russian route, so the switch to the utility scene happens only if
    /// confirmation queues the login. That needs at least three characters in the login input and a
    /// downloaded master config.
    /// </summary>
    public void ReadConfigsAndLoadScene()
    {
        _readConfigsAndLoadScene = true;
        PlayInRussianLanguageSelected(null);
    }

    public static void StartAuthViaLoginPass()
    {
        if (Instance != null)
        {
            Instance.SwitchContent(false);
        }
    }

    /// <summary>
    /// If the client is connected but the master config has not downloaded, it shows the loading
    /// view and returns without queuing anything. A login shorter than three characters, such as
    /// "ab", raises an alert instead. The reconnect type is EnglishButton whichever language button
    /// led here.
    /// </summary>
    private static void AuthViaLoginPassConfirmed()
    {
        _reconnectType = ReconnectLoginType.EnglishButton;

        if (!NetworkClient.Instance.ConfigMasterWasDownloaded && NetworkClient.Instance.IsConnected)
        {
            if (Instance != null)
            {
                Instance.SwitchContent(true);
            }
            return;
        }

        if (Instance._loginInput.text.Length < 3)
        {
            PopUpController.Instance.showAlertWithMessageKey("INVALID_PARAMETER");
            return;
        }

        _loginShouldBeSent = true;

        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    void OnPlayInEnglishButtonPressed(GameObject sender)
    {
        AppGlobalVariables.ClientLanguage = "EN";
        AuthViaLoginPassConfirmed();
    }

    static void PlayInTurkishLanguageSelected(GameObject sender)
    {
        AppGlobalVariables.ClientLanguage = "TR";
        AuthViaLoginPassConfirmed();
    }

    public static void Reset()
    {
        _reconnectType = ReconnectLoginType.NotSelected;
    }

    private void LoginViaFacebookSelected(GameObject sender)
    {
        UnityEngine.Debug.Log("LoginViaFacebookSelected");

        FacebookController.Instance.Login();
    }
    /// <summary>
    /// Each call issues a new request to waitTokenUrl and starts its own coroutine, so overlapping
    /// polls each count toward the timeout when they finish.
    /// </summary>
    private void WaitFacebookToken()
    {
        WWW www = new WWW(waitTokenUrl);
        StartCoroutine(GetFacebookToken(www, uniqSocialId));
    }

    /// <summary>
    /// The count rises once per finished request. At socialLoginTimeout it resets, alerts and stops
    /// polling, but the code does not return there: a reply with text in the same call still goes
    /// on to log in. A usable reply is JSON whose "token" field feeds the normal success handler.
    /// </summary>
    private IEnumerator GetFacebookToken(WWW www, string uniq)
    {
        yield return www;
        waitTokenCount++;
        if (waitTokenCount >= socialLoginTimeout)
        {
            waitTokenCount = 0;
            WaitingTimerPopup.Hide();
            PopUpController.Instance.showAlertWithMessageKey("NO_FACEBOOK_TOKEN");
            SingleTimer.Instance.OnceASecond -= WaitFacebookToken;
        }
        if (www.error.IsNullOrEmpty())
        {
            if (!www.text.IsNullOrEmpty())
            {
                waitTokenCount = 0;
                WaitingTimerPopup.Hide();
                Debug.Log("Facebook token response received");
                SingleTimer.Instance.OnceASecond -= WaitFacebookToken;
                CommandData responce = CommandDataConverter.FromJsonStringToCommandData(www.text, "parsing token");
                OnLoginViaFacebookSuccessful(responce.GetString("token"));
            }
            else
                Debug.Log("NULL OR EMPTY");
        }
    }

    private string ReturnUniqId()
    {
        return string.Empty;
    }
    /// <summary>
    /// Builds one message by appending the title of each invalid field after two spaces. For
    /// example, an email of "ab" adds the email title because it has no "@". The whole text is
    /// passed to the alert as a message key.
    /// </summary>
    private void RegisterSelected(GameObject sender)
    {
        if (!CheckRegisterData())
        {
            string error = AstroLordsLocalization.getValue("REGISTRATION_INVALID_DATA");
            if (_registrationLoginInput.text.Length < 1)
            {
                error = error + "  " + AstroLordsLocalization.getValue("REGISTRATION_LOGIN_TITLE");
            }
            if (_registrationPasswordInput.text.Length < 1)
            {
                error = error + "  " + AstroLordsLocalization.getValue("REGISTRATION_LOGIN_PASSWORD_TITLE");
            }
            if ((_registrationEmailInput.text.Contains("@") == false) || (_registrationEmailInput.text.Length < 3))
            {
                error = error + "  " + AstroLordsLocalization.getValue("REGISTRATION_LOGIN_EMAIL_TITLE");
            }
            if (_registrationNicknameInput.text.Length < 1)
            {
                error = error + "  " + AstroLordsLocalization.getValue("REGISTRATION_LOGIN_NICKNAME_TITLE");
            }

            PopUpController.Instance.showAlertWithMessageKey(error);

            return;
        }

        SendRegister();
    }
    /// <summary>
    /// A form passes only if login, password and nickname are non-empty and the email contains "@"
    /// with at least three characters, so "a@b" passes.
    /// </summary>
    private bool CheckRegisterData()
    {
        if (_registrationLoginInput.text.Length < 1 || _registrationPasswordInput.text.Length < 1 ||
            _registrationEmailInput.text.Contains("@") == false || _registrationEmailInput.text.Length < 3 ||
            _registrationNicknameInput.text.Length < 1)
        {
            return false;
        }
        return true;
    }

    private void LoginViaTwitterSelected(GameObject sender)
    {
        Debug.Log("TRY LOGIN VIA TWITTER");
        TwitterController.Instance.Login();
    }

    private void WaitTwitterToken()
    {
        WWW www = new WWW(waitTokenUrl);
        StartCoroutine(GetTwitterToken(www, uniqSocialId));
    }

    /// <summary>
    /// Works like GetFacebookToken, but the reply must supply both "token" and "secret", and both
    /// are handed to the Twitter success handler.
    /// </summary>
    private IEnumerator GetTwitterToken(WWW www, string uniq)
    {
        yield return www;
        waitTokenCount++;
        if (waitTokenCount >= socialLoginTimeout)
        {
            waitTokenCount = 0;
            WaitingTimerPopup.Hide();
            PopUpController.Instance.showAlertWithMessageKey("NO_TWITTER_TOKEN");
            SingleTimer.Instance.OnceASecond -= WaitTwitterToken;
        }
        if (www.error.IsNullOrEmpty())
        {
            if (!www.text.IsNullOrEmpty())
            {
                waitTokenCount = 0;
                WaitingTimerPopup.Hide();
                Debug.Log("Twitter token response received");
                SingleTimer.Instance.OnceASecond -= WaitTwitterToken;
                CommandData responce = CommandDataConverter.FromJsonStringToCommandData(www.text, "parsing token");
                OnLoginViaTwitterSuccessful(responce.GetString("token"), responce.GetString("secret"));
            }
            else
                Debug.Log("NULL OR EMPTY");
        }
    }

    /// <summary>
    /// The waiting popup shown here is hidden in OnAuthViaGoogleSuccessfulOrFailed whatever the
    /// outcome.
    /// </summary>
    private void LoginViaGoogleSelected(GameObject sender)
    {
        Debug.Log("LoginClient.LoginViaGoogleSelected");
        WaitingTimerPopup.Show();
        PlayGameServicesContoller.Instance.Login();
    }

    private void LoginViaVKSelected(GameObject sender)
    {
        VKController.Instance.Loggin(OnLoginViaVKSuccessful);
    }

    private void WaitVKToken()
    {
        WWW www = new WWW(waitTokenUrl);
        StartCoroutine(GetVKToken(www, uniqSocialId));
    }

    private IEnumerator GetVKToken(WWW www, string uniq)
    {
        yield return www;
        waitTokenCount++;
        if (waitTokenCount >= socialLoginTimeout)
        {
            waitTokenCount = 0;
            WaitingTimerPopup.Hide();
            PopUpController.Instance.showAlertWithMessageKey("NO_VK_TOKEN");
            SingleTimer.Instance.OnceASecond -= WaitVKToken;
        }
        if (www.error.IsNullOrEmpty())
        {
            if (!www.text.IsNullOrEmpty())
            {
                waitTokenCount = 0;
                WaitingTimerPopup.Hide();
                Debug.Log("VK token response received");
                SingleTimer.Instance.OnceASecond -= WaitVKToken;
                CommandData responce = CommandDataConverter.FromJsonStringToCommandData(www.text, "parsing token");
                OnLoginViaVKSuccessful(responce.GetString("token"));
            }
            else
                Debug.Log("NULL OR EMPTY");
        }
    }

    private void LoginViaAppleSelected(GameObject sender)
    {
    }

    /// <summary>
    /// An empty device identifier is logged and stops the route. Otherwise the login is queued and
    /// the loading view is shown.
    /// </summary>
    private void LoginViaDeviceIdSelected(GameObject sender)
    {
        _deviceIdentifier = SystemInfo.deviceUniqueIdentifier;

        if (string.IsNullOrEmpty(_deviceIdentifier))
        {
            Debug.LogError("Couldn't retrieve device identifier.");
            return;
        }

        Debug.Log("Device identifier: " + _deviceIdentifier);
        _loginViaDeviceIdShouldBeSent = true;
        SwitchContent(true);
    }
    /// <summary>
    /// Plays every UIButtonTween on the cancel-social button forward, then queues the Facebook
    /// login and shows the loading view. Both UI steps are skipped when no login screen exists, but
    /// the login is still queued.
    /// </summary>
    private static void OnLoginViaFacebookSuccessful(string accessToken)
    {
        Debug.Log("OnLoginViaFacebookSuccessful");
        _facebookAccessToken = accessToken;
        if (Instance != null)
        {

            UIButtonTween[] uibuttonTweeners = Instance._cancelSocialButton.GetComponents<UIButtonTween>();
            foreach (var un in uibuttonTweeners)
            {
                un.Play(true);
            }
        }
        _loginViaFacebookShouldBeSent = true;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    /// <summary>
    /// Clearing the token makes SendLoginViaFacebook return early even if a Facebook login was
    /// already queued.
    /// </summary>
    private static void OnLoginViaFacebookCancelled()
    {
        Debug.Log("OnLoginViaFacebookCancelled");
        if (Instance != null)
        {
            UIButtonTween[] uibuttonTweeners = Instance._cancelSocialButton.GetComponents<UIButtonTween>();
            foreach (var un in uibuttonTweeners)
            {
                un.Play(true);
            }
        }
        _facebookAccessToken = null;
    }

    private static void OnLoginViaTwitterSuccessful(string token, string tokenSecret)
    {
        _twitterToken = token;
        _twitterTokenSecret = tokenSecret;
        if (Instance != null)
        {
            UIButtonTween[] uibuttonTweeners = Instance._cancelSocialButton.GetComponents<UIButtonTween>();
            foreach (var un in uibuttonTweeners)
            {
                un.Play(true);
            }
        }
        _loginViaTwitterShouldBeSent = true;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    /// <summary>
    /// A null or empty token counts as failure: the popup is hidden and nothing is queued.
    /// </summary>
    private static void OnAuthViaGoogleSuccessfulOrFailed(string token)
    {
        Debug.Log("LoginClient.OnAuthViaGoogleSuccessfulOrFailed");
        WaitingTimerPopup.Hide();

        if (string.IsNullOrEmpty(token))
        {
            return;
        }

        _googleTokenSecret = token;
        if (Instance != null)
        {
            UIButtonTween[] uiButtonTweeners = Instance._cancelSocialButton.GetComponents<UIButtonTween>();
            foreach (var un in uiButtonTweeners)
            {
                un.Play(true);
            }
        }
        Debug.Log("_loginViaGoogleShouldBeSent = true");
        _loginViaGoogleShouldBeSent = true;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    public void StartGameFromWeb()
    {
    }

    /// <summary>
    /// Parses a JSON string into a WebLoginModel. A non-zero UserId is passed to analytics. An
    /// empty ClientId discards the model and passes null, which LoginViaWebInterface treats as no
    /// login.
    /// </summary>
    public void GetClientIdForGameResponce(string data)
    {
        CommandData responce = CommandDataConverter.FromJsonStringToCommandData(data, "parsing response from web site");
        webLogin = new WebLoginModel(responce);
        if (webLogin.UserId != 0)
        {
            GoogleAnalytics.Instance.SetUserId(webLogin.UserId);
            Debug.Log("We have responce with client id: " + webLogin.ClientId + " with language: " + webLogin.ChoiceLanguage + " login: " + webLogin.Login + " userid lenght: " + webLogin.UserId.ToString().Length);
        }
        else
        {
            Debug.Log("WE HAVE USERID = 0 " + data.ToString());
        }

        if (webLogin.ClientId != string.Empty)
        {
            LoginViaWebInterface(webLogin);
        }
        else
        {
            webLogin = null;
            LoginViaWebInterface(null);
        }
    }

    /// <summary>
    /// Marks that the web side has replied. If the client is not connected, it only shows the
    /// loading view and records the choice. A null model or a ClientId of "0" alerts on the Evvitra
    /// build and otherwise calls the page's "disableCloseConfirm". A "0" still goes on to queue a
    /// login, while null stops here.
    /// </summary>
    void LoginViaWebInterface(WebLoginModel webLogin)
    {
        HaveWebRespond = true;
        _reconnectType = ReconnectLoginType.ViaWebInterface;
        if (!NetworkClient.Instance.IsConnected)
        {
            SwitchContent(true);
            loginViaWebWasSelected = true;
            return;
        }

        if (webLogin == null || webLogin.ClientId == "0")
        {
            if (AppGlobalVariables.ForEvvitra)
            {
                PopUpController.Instance.showAlertWithMessageKey("NOT_CONNECTED_TRY_RELOAD");
            }
            else
            {
                Application.ExternalCall("disableCloseConfirm");

            }
        }

        if (webLogin == null)
        {
            return;
        }

        _loginViaWebShouldBeSent = true;

        Debug.Log(webLogin.ClientId);
        _clientId = webLogin.ClientId;
        AppGlobalVariables.ClientLanguage = webLogin.ChoiceLanguage;
        // The web route fills the login input from the model and empties the password input. The
        // language comes from the model as well.
        _loginInput.text = webLogin.Login;
        _passwordInput.text = string.Empty;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    /// <summary>
    /// Queues a SwitchToUserByItsLogin request with the given login and type, which Update sends
    /// once configs are ready.
    /// </summary>
    public static void LoginViaLogin(string login, int loginType)
    {
        _loginViaLoginShouldBeSent = true;
        _gameMasterLogin = login;
        _gameMasterLoginType = loginType;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    public static void LoginViaPlayerName(string playerName)
    {
        _loginViaPlayerNameShouldBeSent = true;
        _gameMasterPlayerName = playerName;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    /// <summary>
    /// The reply handler only checks for an error, so a successful switch is reported through the
    /// OnLogin event.
    /// </summary>
    public void SendGameMasterLoginViaLogin()
    {
        _loginClientState = LoginClientState.Login;
        _loginViaLoginSent = true;
        CommandData commandData = new CommandData(ServerCommand.SwitchToUserByItsLogin);
        commandData.SetString("login", _gameMasterLogin);
        commandData.SetInt("type", _gameMasterLoginType);
        AppGlobalVariables.authType = AuthType.LOGIN;
        NetworkCommandsProcessor.SendToServer(commandData, OnLoginWithoutPassword);
    }

    public void SendGameMasterLoginViaPlayerName()
    {
        _loginClientState = LoginClientState.Login;
        _loginViaPlayerNameSent = true;
        CommandData commandData = new CommandData(ServerCommand.SwitchToUserByItsName);
        commandData.SetString("username", _gameMasterPlayerName);
        AppGlobalVariables.authType = AuthType.LOGIN;
        NetworkCommandsProcessor.SendToServer(commandData, OnLoginWithoutPassword);
    }

    private void OnLoginWithoutPassword(CommandData responseData, CommandData requestData)
    {
        if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(responseData)))
        {
            return;
        }
    }

    /// <summary>
    /// The username after spaces are removed. It is set before the LoginAllowed check, so it also
    /// holds logins that are refused.
    /// </summary>
    public static string LastEnteredLogin { get; private set; }

    void SendLogin()
    {
        _loginClientState = LoginClientState.Login;

        if (!CheckIfGameCanBeStarted())
        {
            return;
        }

        _loginSent = true;

        // During registration the static credentials from SendRegister are kept. Otherwise both
        // come from the inputs, with spaces removed from the password.
        if (!autoCreate)
        {
            _username = _loginInput.text;

            _password = _passwordInput.text.Replace(" ", string.Empty);
        }

        // Spaces are removed from every username, so " my name " becomes "myname".
        _username = _username.Replace(" ", string.Empty);
        LastEnteredLogin = _username;

        _errorLable.text = string.Empty;
        AppGlobalVariables.authType = AuthType.LOGIN;
        // A refused login resets all flags and goes back to the login form. The literal text is
        // used as the alert's message key.
        if (!ConfigMaster.LoginAllowed(_username))
        {
            PopUpController.Instance.showAlertWithMessageKey("Login is not allowed");
            SetLoginStartState();
            SwitchContent(false);
            return;
        }

        // Credentials are saved only after the command is handed to the processor, and only when
        // remember-me is on.
        NetworkCommandsProcessor.SendToServer(NetworkCommandsProcessor.GetSendLoginCommand(_username, _password, autoCreate));
        SaveLoginPassword();
    }

    void SendLoginViaFacebook()
    {
        Debug.Log("SendLoginViaFacebook 1");
        _loginClientState = LoginClientState.Login;
        if (!CheckIfGameCanBeStarted())
        {
            return;
        }
        Debug.Log("SendLoginViaFacebook 2");
        // A null token returns before the "sent" flag is set, so Update calls this again every
        // frame while the route stays queued.
        if (_facebookAccessToken == null)
        {
            return;
        }
        Debug.Log("SendLoginViaFacebook 3");
        _loginViaFacebookSent = true;
        AppGlobalVariables.authType = AuthType.FACEBOOK;
        NetworkCommandsProcessor.Instance.SendLoginViaFacebook(_facebookAccessToken, OnSendLoginViaFacebookResponce);
    }

    private void OnSendLoginViaFacebookResponce(CommandData responseData, CommandData requestData)
    {
        created = responseData.GetBool("created");
    }

    /// <summary>
    /// Unlike the Facebook and Twitter routes, this one sends _steamToken without checking it for
    /// null.
    /// </summary>
    void SendLoginViaSteam()
    {
        _loginClientState = LoginClientState.Login;
        if (!CheckIfGameCanBeStarted())
        {
            return;
        }
        _loginSteamSent = true;
        AppGlobalVariables.authType = AuthType.STEAM;
        NetworkCommandsProcessor.Instance.SendLoginViaSteam(_steamToken, AppGlobalVariables.authType,OnSendLoginViaSteamResponce);
    }

    /// <summary>
    /// The "created" field is read only from a successful reply.
    /// </summary>
    private void OnSendLoginViaSteamResponce(CommandData responseData, CommandData requestData)
    {
        if (!responseData.GetBool("success"))
        {
            return;
        }
        created = responseData.GetBool("created");
    }


    private static void OnLoginViaSteamSuccessful(string accessToken)
    {
        _steamToken = accessToken;
        if (Instance != null)
        {

            UIButtonTween[] uibuttonTweeners = Instance._cancelSocialButton.GetComponents<UIButtonTween>();
            foreach (var un in uibuttonTweeners)
            {
                un.Play(true);
            }
        }
        _loginSteamShouldBeSent = true;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    private static void OnLoginViaSteamCancelled(string error)
    {
        if (Instance != null)
        {
            UIButtonTween[] uibuttonTweeners = Instance._cancelSocialButton.GetComponents<UIButtonTween>();
            foreach (var un in uibuttonTweeners)
            {
                un.Play(true);
            }
        }
        _steamToken = null;
    }

    void SendLoginViaTwitter()
    {
        Debug.Log("Token: " + PlayerPrefs.GetString("kLoggedInUser"));
        _loginClientState = LoginClientState.Login;
        if (!CheckIfGameCanBeStarted())
        {
            return;
        }
        // Both the token and the secret must be present; otherwise the method returns and Update
        // retries it every frame.
        if (_twitterToken == null || _twitterTokenSecret == null)
        {
            return;
        }
        _loginViaTwitterSent = true;
        AppGlobalVariables.authType = AuthType.TWITTER;
        NetworkCommandsProcessor.Instance.SendLoginViaTwitter(_twitterToken, _twitterTokenSecret, OnSendLoginViaTwitterResponce);
    }

    private void OnSendLoginViaTwitterResponce(CommandData responseData, CommandData requestData)
    {
        created = responseData.GetBool("created");
    }

    void SendLoginViaGoogle()
    {
        Debug.Log("LoginClient.SendLoginViaGoogle");

        _loginClientState = LoginClientState.Login;

        if (!CheckIfGameCanBeStarted())
        {
            return;
        }

        _loginViaGoogleSent = true;
        AppGlobalVariables.authType = AuthType.GOOGLE;
        NetworkCommandsProcessor.Instance.SendLoginViaGoogle(_googleTokenSecret, AppGlobalVariables.authType, OnSendLoginViaGoogleResponce);
    }

    private void OnSendLoginViaGoogleResponce(CommandData responseData, CommandData requestData)
    {
        Debug.Log("LoginClient.OnSendLoginViaGoogleResponce");

        created = responseData.GetBool("created");
    }

    /// <summary>
    /// No reply callback is passed, so the outcome arrives only through the OnLogin event.
    /// </summary>
    void SendLoginViaDeviceId()
    {
        _loginClientState = LoginClientState.Login;

        if (!CheckIfGameCanBeStarted())
        {
            return;
        }
        if (_deviceIdentifier == null)
        {
            return;
        }
        _loginViaDeviceIdSent = true;
        AppGlobalVariables.authType = AuthType.DEVICE;
        NetworkCommandsProcessor.Instance.SendLoginViaDeviceId(_deviceIdentifier, AuthType.DEVICE);
    }

    /// <summary>
    /// Validation has already been done by RegisterSelected. This method copies the form into the
    /// static fields, with spaces removed from the password, and queues the ordinary login with
    /// autoCreate set.
    /// </summary>
    void SendRegister()
    {
        autoCreate = true;
        _loginClientState = LoginClientState.Registration;
        _username = _registrationLoginInput.text;
        _password = _registrationPasswordInput.text.Replace(" ", string.Empty);
        _email = _registrationEmailInput.text;
        _nickname = _registrationNicknameInput.text;
        _loginShouldBeSent = true;
        SwitchContent(true);
    }

    void OnCancellRegisterCall(UITweener tween)
    {
        autoCreate = false;
    }

    /// <summary>
    /// The web route sends the ClientId kept by LoginViaWebInterface. A refused reply opens an
    /// agree popup with the server's error text.
    /// </summary>
    void SendLoginViaWeb()
    {
        _loginClientState = LoginClientState.Login;

        if (!CheckIfGameCanBeStarted())
        {
            return;
        }

        _loginViaWebSent = true;
        NetworkCommandsProcessor.Instance.SendLoginViaWeb(_clientId, OnSendLoginViaWebResponce);
    }

    void OnSendLoginViaWebResponce(CommandData responseData, CommandData requestData)
    {
        if (!responseData.GetBool("success"))
        {
            AgreePopUP.Show(ReloadWebClient, responseData.GetString("error"));
            return;
        }
    }

    void ReloadWebClient(bool agree)
    {
    }

    /// <summary>
    /// Any login reply clears the pending flags of the regular, social, web, launcher and VK
    /// routes, so Update sends no more of them. LoginController is told the result on every path
    /// except the NorviVel failure, which returns early to offer the launch point.
    /// </summary>
    static void OnLogin(CommandData data)
    {
        Debug.Log("LoginClient.OnLogin");
        _loginShouldBeSent = false;
        _loginViaFacebookShouldBeSent = false;
        _loginSteamShouldBeSent = false;
        _loginViaTwitterShouldBeSent = false;
        _loginViaGoogleShouldBeSent = false;
        _loginViaDeviceIdShouldBeSent = false;
        _loginViaWebShouldBeSent = false;
        _loginViaLauncherShouldBeSentForEvvitra = false;
        _loginViaLauncherShouldBeSentForNorviVel = false;
        _loginViaVKShouldBeSend = false;

        bool success = data.GetBool("success");
        string error = NetworkCommandsProcessor.GetError(data);
        // On success the client role and id are read from the reply, and the progress is
        // refreshed.
        if (success)
        {
            _onLoginReceived = true;
            BaseModel.DeserializeClientRoleAndId(data);
            UpdateProgress();
        }
        else
        {
            Debug.Log("***************LOGIN ERROR*****************");
            if (AppGlobalVariables.ForNorviVel)
            {
                AgreePopUP.Show(Instance.OpenNorvivelLaunchPoint, AstroLordsLocalization.getValue(error));
                return;
            }
            else if (!AppGlobalVariables.ForSteam)
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
            }
            else
            {
                SteamController.Instance.GetAuthKeyAfterInitialized();
            }
            SetLoginStartState();
        }
        LoginController.OnLoggingInFinished(success, error);
    }

    /// <summary>
    /// Builds the server-ready command. After a registration it adds the email and nickname and
    /// clears autoCreate, so only the first request carries them. The callback receives true and an
    /// empty error when the reply has no error. Instance must not be null here.
    /// </summary>
    public static void SendServerReadyAfterLogin(Action<bool, string> onResponse)
    {
        CommandData commandData = NetworkCommandsProcessor.GetSendServerReadyCommand();
        if (Instance.autoCreate)
        {
            commandData.SetString("email", _email);
            commandData.SetString("name", _nickname);
            Instance.autoCreate = false;
        }
        NetworkCommandsProcessor.SendToServer(commandData, (responseData, requestData) =>
        {
            string error = NetworkCommandsProcessor.GetError(responseData);
            if (onResponse != null)
            {
                onResponse.Invoke(string.IsNullOrEmpty(error), error);
            }
        });
    }

    /// <summary>
    /// A successful registration tries the follow-up login, which waits until the server-ready
    /// reply has also arrived.
    /// </summary>
    static void OnRegister(CommandData data)
    {
        if (data.GetBool("success"))
        {
            _onRegisterReceived = true;
            LoginIfServerReadyAndRegisterReceived();
        }
        else
        {
            _loginClientState = LoginClientState.None;
            PopUpController.Instance.showAlertWithMessageKey(data.GetString("error"));
        }
    }

    static void OnServerReady(CommandData data)
    {
        // A successful reply is handled according to the current state. Login keeps the reply,
        // refreshes the progress and tries the scene load. Registration tries the follow-up login.
        // With None, only the receipt flag is set.
        if (data.GetBool("success"))
        {
            _serverReadyReceived = true;
            if (created)
            {
                NetworkCommandsProcessor.Instance.ActivateExternalInviteAward(AppGlobalVariables.authType);
            }
            if (_loginClientState == LoginClientState.Login)
            {
                ServerReadyData = data;
                UpdateProgress();
                LoadSceneIfServerReadyAndLoginReceived();
            }
            else
            if (_loginClientState == LoginClientState.Registration)
            {
                LoginIfServerReadyAndRegisterReceived();
            }
        }
        else
        {
            _loginClientState = LoginClientState.None;
            string error = NetworkCommandsProcessor.GetError(data);
            PopUpController.Instance.showAlertWithMessageKey(error);
        }
    }

    static void StartDemoBattleResponce(CommandData responseData, CommandData requestData)
    {
        if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
        {
            return;
        }
    }

    void OnActivateExternalInviteAward(CommandData data)
    {
        Debug.Log("OnActivateExternalInviteAward: "+data.ToJson());
    }

    /// <summary>
    /// Marks the login as started, so Update refreshes the progress. The coroutine runs on
    /// MonoBehaviourInstance rather than on this component, so it does not stop if this component
    /// is disabled or destroyed. Instance must be set.
    /// </summary>
    public static void StartDownloadingConfigs()
    {
        ConfigController.Instance.SetConfigStructs();
        _loginStarted = true;
        MonoBehaviourInstance.Instance.StartCoroutine(Instance.ProcessConfigsDownload());
    }

    /// <summary>
    /// Grows by deltaTime/120 on each UpdateProgress call, which is about 120 seconds to reach 1 at
    /// one call per frame. It is never allowed to fall below the zip loader's real progress.
    /// </summary>
    private static float _emulatedConfigsDownloadProgress = 0f;

    /// <summary>
    /// Asserts that the config version is known, then waits until the end of the frame before
    /// marking the download as started and starting it.
    /// </summary>
    private IEnumerator ProcessConfigsDownload()
    {
        AppUtils.Assert(!ConfigController.ActualConfigVersionUnknown, "Cant download configs while ActualConfigVersionUnknown");
        Debug.Log("Start configs downloading");
        yield return new WaitForEndOfFrame();
        _configsDownloadingStarted = true;
        ConfigController.Instance.DownloadConfigs();

        if (_debugPauseEnabled)
        {
            _debugPauseEnabled = false;
            yield return new WaitForSeconds(0.3f);
            Debug.Log("SHOWING IOS ALERT");
            MonoBehaviourInstance.DebugPause();
        }
    }

    /// <summary>
    /// Opens a read stream to a fixed web address and treats any exception as no connection. The
    /// call blocks the calling thread until the request succeeds or fails.
    /// </summary>
    private bool CheckIfConnectionAllRight()
    {
        WebClient client = null;
        System.IO.Stream stream = null;

        try
        {
            client = new WebClient();
            stream = client.OpenRead("http://www.google.ru");
            return true;
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            if (client != null) client.Dispose();
            if (stream != null) stream.Dispose();
        }
    }

    /// <summary>
    /// Callable from static handlers when no screen exists, in which case only the emulated
    /// progress advances. For example, real progress 0.4 and emulated 0.3 raise emulated to 0.4, so
    /// the total becomes 0.4 × 0.5 = 0.2. The smoothed value is only ever pushed upward, and at 0.2
    /// the label reads "20%".
    /// </summary>
    private static void UpdateProgress()
    {
        int configsDownloaded = ConfigController.Instance.DownloadedConfigsCount() + BasesConfig.Instance.DownloadedConfigsCount();
        int allDownloadable = ConfigController.LocalizationConfigAssetsToDownload.Count + ConfigController.CommonConfigAssetsToDownload.Count +
            BasesConfig.ConfigAssetsToDownload.Count;
        _emulatedConfigsDownloadProgress += Time.deltaTime / 120f;
        if (_emulatedConfigsDownloadProgress < ConfigZipLoader.TotalProgress)
        {
            _emulatedConfigsDownloadProgress = ConfigZipLoader.TotalProgress;
        }

        var progress = Mathf.Max(ConfigZipLoader.TotalProgress, _emulatedConfigsDownloadProgress);

        if (configsDownloaded > 0)
        {
            if (Instance != null)
            {
                Instance._downloadedConfigsCountLabel.text = "Downloaded Configs: " + configsDownloaded + " / " + allDownloadable;
            }
        }

        if (Instance != null)
        {
            LoadingSceneView.TotalProgress = Mathf.Clamp01(progress) * 0.5f;
            if (LoadingSceneView.TotalProgress > LoadingSceneView._visualProgress.FloatValue)
            {
                LoadingSceneView._visualProgress.SetTargetValue(LoadingSceneView.TotalProgress);
            }
            LoadingSceneView._visualProgress.Update();
            Instance._asteroidProgress.localScale = Vector3.one * LoadingSceneView._visualProgress.FloatValue;
            Instance._loadingLabel.text = string.Format("{0}%", Mathf.RoundToInt(LoadingSceneView._visualProgress.FloatValue * 100));
        }
    }

    /// <summary>
    /// Requires both config sets to be downloaded and VersionController to allow the game to start.
    /// </summary>
    bool CheckIfGameCanBeStarted()
    {
        if (!BasesConfig.Instance.IsDownloadedAllConfigs)
        {
            return false;
        }

        if (!ConfigController.Instance.IsDownloadedAllConfigs)
        {
            return false;
        }

        if (!VersionController.Instance.GameCanBeStarted)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs only when both replies have arrived. Instance is cleared before the load, so later
    /// static callbacks stop touching this scene's UI.
    /// </summary>
    static void LoadSceneIfServerReadyAndLoginReceived()
    {
        if (!_serverReadyReceived)
        {
            return;
        }

        if (!_onLoginReceived)
        {
            return;
        }

        Instance = null;
        _loginClientState = LoginClientState.None;
        Scene.LoadScene(SceneToStart, true, false, OnStartSceneLoaded);
    }

    /// <summary>
    /// Once the start scene has loaded, the kept ServerReady reply fills the player's models; a
    /// scene entered again with no new reply finds nothing kept.
    /// </summary>
    public static void OnStartSceneLoaded()
    {
        CommandData data = ServerReadyData;
        if (data != null)
        {
            BaseModel.OnRerverReadyReceived(data);
        }
        ServerReadyData = null;
    }

    /// <summary>
    /// Once the server-ready and registration replies have both arrived, it plays the
    /// cancel-registration tweens and copies the new credentials into the login inputs. It then
    /// goes through AuthViaLoginPassConfirmed like a button press.
    /// </summary>
    static void LoginIfServerReadyAndRegisterReceived()
    {
        if (!_serverReadyReceived)
        {
            return;
        }

        if (!_onRegisterReceived)
        {
            return;
        }

        _loginClientState = LoginClientState.None;

        if (Instance != null)
        {
            UIButtonTween[] uibuttonTweeners = Instance._cancelRegistrationButton.GetComponents<UIButtonTween>();
            foreach (var o in uibuttonTweeners)
            {
                o.Play(true);
            }

            Instance._loginInput.text = _username;
            Instance._passwordInput.text = _password;
        }

        AuthViaLoginPassConfirmed();
    }

    /// <summary>
    /// Distinguishes a pending ordinary login from a pending registration while waiting for the
    /// server-ready reply.
    /// </summary>
    enum LoginClientState
    {
        None,
        Login,
        Registration,
    }

    enum ReconnectLoginType
    {
        NotSelected,
        EnglishButton,
        RussianButton,
        TurkishButton,
        ViaWebInterface,
        ViaLauncher,
        ViaSteam
    }

    /// <summary>
    /// When an alert closes automatically, it returns to the login form and re-centres the language
    /// button for the Evvitra build or for Turkish.
    /// </summary>
    static void AutoCloseOnCloseAllertEvent()
    {
        if (Instance != null)
        {
            Instance.SwitchContent(false);
            Instance.ShowPlayButtonForLanguage();
            if (AppGlobalVariables.ForEvvitra)
            {
                GameObjectUtils.setLocalXPosition(Instance._languageEnButton.transform, 0.0f);

            }
            else if (AppGlobalVariables.ClientLanguage == "TR")
            {
                if (Instance._languageTrButton)
                {
                    GameObjectUtils.setLocalXPosition(Instance._languageTrButton.transform, 0.0f);
                }
            }
        }
    }

    /// <summary>
    /// Scans each command-line argument, split on '&amp;' into at most ten parts. Arguments without
    /// "authKey=" are skipped. For "authKey=ab%2Bc&amp;language=en" the token becomes "ab+c" and
    /// the language "EN". Later matching arguments overwrite earlier ones, and the login is queued
    /// only if a token was found.
    /// </summary>
    public void LoginViaEvvitraLauncher()
    {
        char[] trennzeichen = { '&' };
        string[] arguments = System.Environment.GetCommandLineArgs();
        foreach (string wo in arguments)
        {
            string[] wordssep = wo.Split(trennzeichen, 10);
            string getauthKey = GetAuthKey(wordssep);
            if (!string.IsNullOrEmpty(getauthKey))
            {
                LauncherToken = DecodeUrlString(getauthKey);
                AppGlobalVariables.AuthTokenEvvitra = LauncherToken;
            }
            else
            {
                continue;
            }
            string getLanguage = GetLanguage(wordssep);
            if (!string.IsNullOrEmpty(getLanguage))
            {
                AppGlobalVariables.ClientLanguage = DecodeUrlString(getLanguage).ToUpper();
            }
            else
            {
                continue;
            }


        }
        if (string.IsNullOrEmpty(LauncherToken))
        {
            Debug.Log("There is no token");
            return;
        }
        _loginViaLauncherShouldBeSentForEvvitra = true;
    }

    /// <summary>
    /// Works like the Evvitra scan but splits on '/' and looks for "norvivel_sid=". The pid is only
    /// logged. With no token, it offers to open the launch point instead of queuing a login.
    /// </summary>
    public void LoginViaNorviVelLauncher()
    {
        char[] trenn = { '/' };
        string[] arg = System.Environment.GetCommandLineArgs();
        foreach (string wo in arg)
        {
            string[] wordsep = wo.Split(trenn, 10);
            string norvivelToken = GetNorviVelKey(wordsep);
            if (!string.IsNullOrEmpty(norvivelToken))
            {
                LauncherToken = DecodeUrlString(norvivelToken);
            }
            else
            {
                continue;
            }
            string getNorviVelPid = GetNorviVelPid(wordsep);
            if (!string.IsNullOrEmpty(getNorviVelPid))
            {
                Debug.Log(getNorviVelPid.ToString());
            }
        }
        if (string.IsNullOrEmpty(LauncherToken))
        {
            AgreePopUP.Show(OpenNorvivelLaunchPoint, AstroLordsLocalization.getValue("NO_NORVIVEL_TOKEN"));
            Debug.Log("There is no token");
            return;

        }
        _loginViaLauncherShouldBeSentForNorviVel = true;
    }

    /// <summary>
    /// Strips the last path segment from the data path, so "C:/Game/Game_Data" becomes "C:/Game/".
    /// It passes that folder to "launchpoint.exe" and quits. The bool argument is not read.
    /// </summary>
    void OpenNorvivelLaunchPoint(bool norvivel)
    {
        string a = Application.dataPath;
        int ii = a.LastIndexOf("/");
        a = a.Remove(ii, a.Length - ii);
        a = a + "/";


        Debug.Log(Process.GetCurrentProcess().ProcessName);
        Process exep = new Process();
        exep.StartInfo.FileName = "launchpoint.exe";
        exep.StartInfo.Arguments = a;
        exep.Start();
        Application.Quit();
    }

    /// <summary>
    /// Each Get helper returns the text after the last occurrence of its key in the first part
    /// containing it. For example, "xpid=12" yields "12". It returns an empty string if no part
    /// contains the key.
    /// </summary>
    string GetNorviVelPid(string[] arguments)
    {
        foreach (string nn in arguments)
        {

            if (nn.Contains("pid="))
            {
                Debug.Log(nn);
                int lastIndexOfTokenS = nn.LastIndexOf("pid=") + "pid=".Length;
                return nn.Substring(lastIndexOfTokenS);
            }
        }
        Debug.Log("We have no pid");
        return string.Empty;
    }

    string GetNorviVelKey(string[] arguments)
    {
        foreach (string nn in arguments)
        {

            if (nn.Contains("norvivel_sid="))
            {
                Debug.Log("We have norvivel_sid=");
                int lastIndexOfTokenS = nn.LastIndexOf("norvivel_sid=") + "norvivel_sid=".Length;
                return nn.Substring(lastIndexOfTokenS);
            }
        }
        Debug.Log("We have no norvivel_sid=");
        return string.Empty;
    }

    string GetAuthKey(string[] arguments)
    {
        foreach (string nn in arguments)
        {

            if (nn.Contains("authKey="))
            {
                Debug.Log("We have authkey");
                int lastIndexOfTokenS = nn.LastIndexOf("authKey=") + "authKey=".Length;
                return nn.Substring(lastIndexOfTokenS);
            }
        }
        Debug.Log("We have no authkey");
        return string.Empty;
    }

    string GetLanguage(string[] arguments)
    {
        foreach (string nn in arguments)
        {

            if (nn.Contains("language="))
            {
                Debug.Log(nn);
                int lastIndexOfTokenS = nn.LastIndexOf("language=") + "language=".Length;
                return nn.Substring(lastIndexOfTokenS);
            }
        }
        Debug.Log("We have no language");
        return string.Empty;
    }

    /// <summary>
    /// Unescapes repeatedly until the text stops changing, so double-encoded input is fully
    /// decoded: "%2541" becomes "%41" and then "A".
    /// </summary>
    string DecodeUrlString(string url)
    {
        string newUrl;
        while ((newUrl = Uri.UnescapeDataString(url)) != url)
            url = newUrl;
        return newUrl;
    }

    void SendLoginViaLauncher()
    {
        _loginClientState = LoginClientState.Login;

        if (!CheckIfGameCanBeStarted())
        {
            return;
        }
        _loginViaLauncher = true;
        _reconnectType = ReconnectLoginType.ViaLauncher;
        AppGlobalVariables.authType = AuthType.LAUNCHER;
        NetworkCommandsProcessor.Instance.SendLoginViaLauncher(LauncherToken, OnSendLoginViaLauncherResponce);
    }

    /// <summary>
    /// A refused launcher login shows the server's error and brings the login form back.
    /// </summary>
    void OnSendLoginViaLauncherResponce(CommandData responseData, CommandData requestData)
    {
        if (!responseData.GetBool("success"))
        {
            PopUpController.Instance.showAlertWithMessageKey(responseData.GetString("error"));
            TurnOnLoginForm();
            return;
        }
    }

    void SendLoginViaLauncherNorviVel()
    {
        _loginClientState = LoginClientState.Login;

        if (!CheckIfGameCanBeStarted())
        {
            return;
        }
        _loginViaLauncherForNorvivel = true;
        AppGlobalVariables.authType = AuthType.NORVIVEL;
        NetworkCommandsProcessor.Instance.SendLoginViaLauncherNorviVel(LauncherToken, AppGlobalVariables.authType, OnSendLoginViaLauncherNorviVelResponce);
    }

    /// <summary>
    /// A refused login offers to open the launch point, with the localized error text.
    /// </summary>
    void OnSendLoginViaLauncherNorviVelResponce(CommandData responseData, CommandData requestData)
    {
        if (!responseData.GetBool("success"))
        {
            AgreePopUP.Show(OpenNorvivelLaunchPoint, AstroLordsLocalization.getValue(responseData.GetString("error")));
            return;
        }
    }

    private static void OnLoginViaVKSuccessful(string accessToken)
    {
        _vkAccessToken = accessToken;
        if (Instance != null)
        {

            UIButtonTween[] uibuttonTweeners = Instance._cancelSocialButton.GetComponents<UIButtonTween>();
            foreach (var un in uibuttonTweeners)
            {
                un.Play(true);
            }
        }
        _loginViaVKShouldBeSend = true;
        if (Instance != null)
        {
            Instance.SwitchContent(true);
        }
    }

    void SendLoginViaVK()
    {
        _loginClientState = LoginClientState.Login;

        if (!CheckIfGameCanBeStarted())
        {
            return;
        }
        _loginViaVK = true;
        AppGlobalVariables.authType = AuthType.VK;
        NetworkCommandsProcessor.Instance.SendLoginViaVK(_vkAccessToken, AppGlobalVariables.authType, OnSendLoginViaVKResponce);
    }

    void OnSendLoginViaVKResponce(CommandData responseData, CommandData requestData)
    {
        if (!responseData.GetBool("success"))
        {
            PopUpController.Instance.showAlertWithMessageKey(responseData.GetString("error"));
            return;
        }
    }

    /// <summary>
    /// True shows the loading content and particles and hides the login content and asteroid; false
    /// does the reverse. Each object is optional.
    /// </summary>
    public void SwitchContent(bool isLoadingActive)
    {
        if (_loadingContent != null)
        {
            _loadingContent.SetActive(isLoadingActive);
        }
        if (_lightSpeedParticles != null)
        {
            _lightSpeedParticles.SetActive(isLoadingActive);
        }
        if (_loginContent != null)
        {
            _loginContent.SetActive(!isLoadingActive);
        }
        if (_asteroid != null)
        {
            _asteroid.SetActive(!isLoadingActive);
        }
    }
}
