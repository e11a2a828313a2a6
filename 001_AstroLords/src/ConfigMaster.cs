using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

using System;




public class ConfigMaster
{
    public const string AssetBundlesFileExtension = ".txt";
    public const string CheckSumsFileName = "checksums.txt";

    public static String IpAddress;
    public static String ConfigServer;

    public static String PromocodesSellingLink;

    public static int Port;

    public string Error;

    public static int PolicyServerPort;
    public readonly string VisualizationMode;
    public readonly GamePortal GamePortal;

    public class BundlesSet
    {
        public String SceneBundlesRemotePathWebPlayer;
        public String SceneBundlesRemotePathIOS;
        public String SceneBundlesRemotePathAndroid;
        public String SceneBundlesRemotePathWindows;
        public String SceneBundlesRemotePathMac;

        public String AssetBundlesRemotePathWebPlayer;
        public String AssetBundlesRemotePathIOS;
        public String AssetBundlesRemotePathAndroid;
        public String AssetBundlesRemotePathWindows;
        public String AssetBundlesRemotePathMac;
    }

    public static BundlesSet[] BundlesSets;

    public static String WikiURL;
    public static String AppleIAPURL;
    public static String GoogleIAPURL;
    public static string SteamIAPURL;
    public static String HelpWithPaymentsURL;
    public static String PaymentURL;
    public static String WithdrawTritiumURL;      
    public static String PrivacyPolicyURL;
    public static String TermsAndConditionsURL;
    public static String SupportURL;
    public static String ForumURL;
    public static String UpdateClientURL;
    public static string LogoutURL;
    public static string PaymentSteamURL;
    public static string GamePicturesURL;

    public static string CachingDomain;
    public static int CachingSize;
    public static int CachingExpiration;
    public static string CachingSignature;

    public static bool SocialLoginEnabled { get; private set; }
    public static bool SocialVKLoginEnabled { get; private set; }
    public static bool SocialTwitterLoginEnabled { get; private set; }
    public static bool SocialFacebookLoginEnabled { get; private set; }
    public static bool SocialGooglePlusLoginEnabled { get; private set; }

    public static bool PromocodesEnabled { get; private set; }

    public static bool AccountLoginPasswordModifyingEnabled { get; private set; }
    public static bool AccountEmailModifyingEnabled { get; private set; }

    public class PlatformDependantConfig
    {
        public readonly string TutorialVersion;

        public PlatformDependantConfig(CommandData data)
        {
            if (data == null)
            {
                TutorialVersion = string.Empty;
                return;
            }

            data = data.GetCommandDataOrNull(Application.platform.ToString());
            if (data == null)
            {
                TutorialVersion = string.Empty;
                return;
            }
            TutorialVersion = data.GetString("TutorialVersion", string.Empty);

            var randomVersions = data.GetCommandDataOrNull("RandomVersions");
            if (randomVersions != null)
            {
                Dictionary<string, int> versions = new Dictionary<string, int>();

                int maxNumber = 0;
                foreach (var key in randomVersions.GetKeys())
                {
                    int currNumber = randomVersions.GetInt(key);
                    maxNumber += currNumber;
                    versions.Add(key, currNumber);
                }

                int randomValue = UnityEngine.Random.Range(0, maxNumber);
                foreach (var key in versions.Keys)
                {
                    var probability = versions[key];
                    randomValue -= probability;
                    if (randomValue < 0)
                    {
                        TutorialVersion = key;
                        break;
                    }
                }
            }
        }
    }

    public static PlatformDependantConfig PlatformDependant;

    public static List<string> AllowedLogins;

    public static string PatcherURL;
    public static string LastVersionURL;


    //--------------------------------------------------------------------
    public ConfigMaster(CommandData data)
    {
        Instance = this;

        CommandData masterData = null;

        //Did server send Web API answer?
        if (data.ContainsKey("success"))
        {
            // Has error occured?
            if (!data.GetBool("success"))
            {
                Error = data.GetString("error");
                return;
            }
        }
        else //Then this is socket data
        {
            //Get proper config
            masterData = data.GetCommandDataOrNull(AppGlobalVariables.MasterConfigId);
            if (masterData == null)
            {
                Error = Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NoMasterConfigVersion;

                PopUpController.Instance.showAlertWithMessageKey("NO_MASTER_CONFIG_VERSION");

                MonoBehaviourInstance.ExecuteAfterDelay(3f, () => 
                { 
#if UNITY_EDITOR
UnityEditor.EditorApplication.isPlaying = false;
#else
Application.Quit();
#endif
                });

                return;
            }
        }

        PlatformDependant = new PlatformDependantConfig(masterData.GetCommandDataOrNull("PlatformDependant"));

        IpAddress = masterData.GetString("server");
        ConfigServer = masterData.GetString("config");
        if (masterData.ContainsKey("policyServerPort"))
        {
            AppGlobalVariables.PolicyServerPort = masterData.GetInt("policyServerPort");
        }
        Port = masterData.GetInt("port");
        ArrayList bundlesSetsArray;

        if (masterData.ContainsKey("bundlesSets"))
        {
            bundlesSetsArray = masterData.GetArray("bundlesSets");
        }
        else
        {
            bundlesSetsArray = new ArrayList();
            bundlesSetsArray.Add(masterData);
        }

        BundlesSets = new BundlesSet[bundlesSetsArray.Count];
        for (int i = 0; i < bundlesSetsArray.Count; ++i)
        {
            CommandData CurBundlesSetData = bundlesSetsArray[i] as CommandData;

            BundlesSets[i] = new BundlesSet();

            BundlesSets[i].SceneBundlesRemotePathWebPlayer = CurBundlesSetData.GetString("SceneBundlesRemotePathWebPlayer");
            BundlesSets[i].SceneBundlesRemotePathIOS = CurBundlesSetData.GetString("SceneBundlesRemotePathIOS");
            BundlesSets[i].SceneBundlesRemotePathAndroid = CurBundlesSetData.GetString("SceneBundlesRemotePathAndroid");
            BundlesSets[i].SceneBundlesRemotePathWindows = CurBundlesSetData.GetString("SceneBundlesRemotePathWindows");
            BundlesSets[i].SceneBundlesRemotePathMac = CurBundlesSetData.GetString("SceneBundlesRemotePathMac");

            BundlesSets[i].AssetBundlesRemotePathWebPlayer = CurBundlesSetData.GetString("AssetBundlesRemotePathWebPlayer");
            BundlesSets[i].AssetBundlesRemotePathIOS = CurBundlesSetData.GetString("AssetBundlesRemotePathIOS");
            BundlesSets[i].AssetBundlesRemotePathAndroid = CurBundlesSetData.GetString("AssetBundlesRemotePathAndroid");
            BundlesSets[i].AssetBundlesRemotePathWindows = CurBundlesSetData.GetString("AssetBundlesRemotePathWindows");
            BundlesSets[i].AssetBundlesRemotePathMac = CurBundlesSetData.GetString("AssetBundlesRemotePathMac");
            
        }

        CachingDomain = masterData.GetString("CachingDomain");
        CachingSize = masterData.GetInt("CachingSize");
        CachingExpiration = masterData.GetInt("CachingExpiration");
        CachingSignature = masterData.GetString("CachingSignature");

        WikiURL = masterData.GetString("WikiURL");
        HelpWithPaymentsURL = masterData.GetString("HelpWithPaymentsURL");
        PaymentURL = masterData.GetString("PaymentURL");
        if (masterData.ContainsKey("WithdrawTritiumURL"))
        {
            WithdrawTritiumURL = masterData.GetString("WithdrawTritiumURL");
        }

        if (masterData.ContainsKey("AppleIAPURL"))
        {
            AppleIAPURL = masterData.GetString("AppleIAPURL");
        }

        if (masterData.ContainsKey("GoogleIAPURL"))
        {
            GoogleIAPURL = masterData.GetString("GoogleIAPURL");
        }

        PrivacyPolicyURL = masterData.GetString("PrivacyPolicyURL");
        TermsAndConditionsURL = masterData.GetString("TermsAndConditionsURL");
        SupportURL = masterData.GetString("SupportURL");
        ForumURL = masterData.GetString("ForumURL");
        UpdateClientURL = masterData.GetString("UpdateClientURL");

        if (masterData.ContainsKey("LogoutURL"))
        {
            LogoutURL = masterData.GetString("LogoutURL");
        }

        if (masterData.ContainsKey("PatcherURL"))
        {
            PatcherURL = masterData.GetString("PatcherURL");
        }
        else
        {
            PatcherURL = "http://cdn1.game.example/files/Patches/";
        }

        if (masterData.ContainsKey("LastVersionURL"))
        {
            LastVersionURL = masterData.GetString("LastVersionURL");
        }
        else
        {
            LastVersionURL = "https://downloads.example/Patches/";
        }

        if (masterData.ContainsKey("PaymentSteamURL"))
        {
            PaymentSteamURL = masterData.GetString("PaymentSteamURL");
        }
        else
        {
            PaymentSteamURL = "https://shop.game.example/shop/steam/?authKey={0}";
        }

        SteamIAPURL = masterData.GetString("SteamIAPURL", "https://pay.game.example/?app_id={0}");
        GamePicturesURL = masterData.GetString("GamePicturesURL", string.Empty);

        if (masterData.ContainsKey("PromocodesSellingLink"))
        {
            PromocodesSellingLink = masterData.GetString("PromocodesSellingLink");
        }
        else
        {
            PromocodesSellingLink = string.Empty;
        }

        // Setup enabled en\dis features
        PromocodesEnabled = masterData.GetBool("PromocodesEnabled", true);
        AccountLoginPasswordModifyingEnabled = masterData.GetBool("AccountLoginPasswordModifyingEnabled", false);
        AccountEmailModifyingEnabled = masterData.GetBool("AccountEmailModifyingEnabled", false);

        if (masterData.ContainsKey("visualizationMode"))
        {
            VisualizationMode = masterData.GetString("visualizationMode");
        }
        else
        {
            VisualizationMode = "normal";
        }

        if (masterData.ContainsKey("AllowedLogins"))
        {
            AllowedLogins = new List<string>();
            ArrayList logins = masterData.GetArray("AllowedLogins");
            foreach (string login in logins)
            {
                AllowedLogins.Add(login);
            }
        }
        
        SocialLoginEnabled = masterData.GetBool("SocialLoginEnabled", true);
        SocialVKLoginEnabled = masterData.GetBool("SocialVKLoginEnabled", true);
        SocialTwitterLoginEnabled = masterData.GetBool("SocialTwitterLoginEnabled", true);
        SocialFacebookLoginEnabled = masterData.GetBool("SocialFacebookLoginEnabled", true);
        SocialGooglePlusLoginEnabled = masterData.GetBool("SocialGooglePlusLoginEnabled", true);

        string portal = masterData.GetString("GamePortal", string.Empty);
        if (Enum.IsDefined(typeof(GamePortal), portal))
        {
            GamePortal = (GamePortal)Enum.Parse(typeof(GamePortal), portal);
        }
        else
        {
            GamePortal = GamePortal.UNKNOWN;
        }

        CommandData tutorialVersionCommandData = data.GetCommandDataOrNull("TutorialVersions");
        TutorialVersionCodes = new Dictionary<string, int>();
        if (tutorialVersionCommandData != null)
        {
            foreach (var key in tutorialVersionCommandData.GetKeys())
            {
                TutorialVersionCodes.Add(key, tutorialVersionCommandData.GetInt(key));
            }
        }
        
        CommandData knownHostsCommandData = data.GetCommandDataOrNull("KnownHosts");
        _knownHosts = new Dictionary<string, string>();
        if(knownHostsCommandData != null)
        {
            foreach (var key in knownHostsCommandData.GetKeys())
            {
                var value = knownHostsCommandData.GetString(key);
                _knownHosts.Add(key,value);
            }
        }

        Error = string.Empty;
        
        GraphicsSettingBehaviour.UpdateVisualizationMode();

        if (OnMasterConfigParsed != null)
        {
            OnMasterConfigParsed();
        }
    }

    public Dictionary<string, int> TutorialVersionCodes;
    private Dictionary<string, string> _knownHosts;
    public static Action OnMasterConfigParsed;

    static public ConfigMaster Instance { get; private set; }

    static public bool LoginAllowed(string login)
    {
        //null - means all are allowed
        if (AllowedLogins == null)
        {
            return true;
        }

        foreach (string allowedLogin in AllowedLogins)
        {
            if (allowedLogin == login)
            {
                return true;
            }
        }
        return false;
    }

    public string ResolveHost(string domain)
    {
        string ip;
        if (_knownHosts.TryGetValue(domain, out ip)) return ip;
        return domain;
    }

    public static void Reset()
    {
        Instance = null;
    }
}
