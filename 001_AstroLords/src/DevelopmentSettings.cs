/*
 * Chooses the client's build settings at startup and publishes them as static AppGlobalVariables
 * values. The nested serializable BuildSettings holds the options set in the inspector. Its
 * ApplyOnTop methods lay name=value pairs parsed from a query-style string over those options, and
 * its ToString writes the same format back so the output can be read in again. On Awake, Init uses
 * the settings entered at runtime if there are any; otherwise it lays web page parameters and then
 * file parameters over the inspector settings. It then copies every option into AppGlobalVariables
 * and fills environment-specific connection and mobile service values through two switches. In the
 * editor, Update resets some inspector toggles and carries out a one-shot save request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AnimationOrTween;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

[ExecuteInEditMode]
public class DevelopmentSettings : MonoBehaviour
{
    /// <summary>
    /// Holds every build option with its inspector default; each public field can be overridden by
    /// a parameter with exactly the same name, and ToString emits those same names, so its output
    /// parses back into an equal object.
    /// </summary>
    [System.Serializable]
    public class BuildSettings
    {
        public ServerEnum Server = ServerEnum.Autodeploy;
        public string VersionForMasterConfig = "100";
        public bool forBisbog = true;
        public MobileServicesKeysConfiguration mobileServicesKeys;
        public bool forGameXP = false;
        public bool forSteam = false;
        public bool forPlayvision = false;
        public bool forVKweb = false;
        public bool forOKweb = false;
        public string ClientLanguage = "RU";
        public bool UseDLC = false;
        public bool UseExternalDLC = false;
        public int DLCVersion = 1;
        public string VersionNumber = "BUILD_NUMBER";
        public bool UnitTestsEnabled = true;
        public bool TutorialEnabled;
        public bool LoggingNetworkEnabled;
        public bool DoNotResendCommands;
        public int OverridenQualityLevel = 2;
        public bool EmulateTablets;
        public bool EmulateSmartphones;
        public bool ZipTraffic;
        public bool IgnoreQueue;
        public bool LogTutorial;
        
        /// <summary>
        /// A missing key leaves res unchanged, but a present value that does not parse sets res to
        /// 0, because int.TryParse always writes its out argument; for example "DLCVersion=abc"
        /// gives DLCVersion 0, not 1.
        /// </summary>
        private void ReadIntIfExists(Dictionary<string, string> paramsDictionary, string name, ref int res)
        {
            if (!paramsDictionary.ContainsKey(name))
            {
                return;
            }

            int.TryParse(paramsDictionary[name], out res);
        }

        private void ReadStringIfExists(Dictionary<string, string> paramsDictionary, string name, ref string res)
        {
            if (!paramsDictionary.ContainsKey(name))
            {
                return;
            }

            res = paramsDictionary[name];
        }

        private void ReadBoolIfExists(Dictionary<string, string> paramsDictionary, string name, ref bool res)
        {
            if (!paramsDictionary.ContainsKey(name))
            {
                return;
            }

            // Only "true" in any letter case gives true, so "True" from ToString reads back
            // correctly, while any other present value, including "1" or "yes", sets the field to
            // false.
            res = (paramsDictionary[name].ToLower() == "true");
        }

        private void ReadEnumIfExists<T>(Dictionary<string, string> paramsDictionary, string name, ref T res) where T : struct, IConvertible
        {
            if (!paramsDictionary.ContainsKey(name))
            {
                return;
            }

            // Enum.Parse is case-sensitive here and throws on a name that is not in the enum; the
            // exception leaves ApplyOnTop, so fields read before the bad key keep their new values
            // and later ones are not read.
            res = (T)Enum.Parse(typeof(T), paramsDictionary[name]);
        }

        /// <summary>
        /// Keys are matched case-sensitively against the field names, and absent keys keep the
        /// current value, so successive calls layer their overrides in call order.
        /// </summary>
        public void ApplyOnTop(Dictionary<string, string> paramsDictionary)
        {
            ReadEnumIfExists(paramsDictionary, "Server", ref Server);
            ReadStringIfExists(paramsDictionary, "VersionForMasterConfig", ref VersionForMasterConfig);
            ReadEnumIfExists(paramsDictionary, "mobileServicesKeys", ref mobileServicesKeys);
            ReadBoolIfExists(paramsDictionary, "forBisbog", ref forBisbog);
            ReadBoolIfExists(paramsDictionary, "forGameXP", ref forGameXP);
            ReadBoolIfExists(paramsDictionary, "forPlayvision", ref forPlayvision);
            ReadBoolIfExists(paramsDictionary, "forVKweb", ref forVKweb);
            ReadBoolIfExists(paramsDictionary, "forOKweb", ref forOKweb);
            ReadBoolIfExists(paramsDictionary, "forSteam", ref forSteam);
            ReadStringIfExists(paramsDictionary, "ClientLanguage", ref ClientLanguage);
            ReadBoolIfExists(paramsDictionary, "UseDLC", ref UseDLC);
            ReadBoolIfExists(paramsDictionary, "UseExternalDLC", ref UseExternalDLC);
            ReadIntIfExists(paramsDictionary, "DLCVersion", ref DLCVersion);
            ReadStringIfExists(paramsDictionary, "VersionNumber", ref VersionNumber);
            ReadBoolIfExists(paramsDictionary, "UnitTestsEnabled", ref UnitTestsEnabled);
            ReadBoolIfExists(paramsDictionary, "TutorialEnabled", ref TutorialEnabled);
            ReadBoolIfExists(paramsDictionary, "LoggingNetworkEnabled", ref LoggingNetworkEnabled);
            ReadBoolIfExists(paramsDictionary, "DoNotResendCommands", ref DoNotResendCommands);
            ReadIntIfExists(paramsDictionary, "OverridenQualityLevel", ref OverridenQualityLevel);
            ReadBoolIfExists(paramsDictionary, "EmulateTablets", ref EmulateTablets);
            ReadBoolIfExists(paramsDictionary, "EmulateSmartphones", ref EmulateSmartphones);
            ReadBoolIfExists(paramsDictionary, "ZipTraffic", ref ZipTraffic);
            ReadBoolIfExists(paramsDictionary, "IgnoreQueue", ref IgnoreQueue);
            ReadBoolIfExists(paramsDictionary, "LogTutorial", ref LogTutorial);
        }

        public void ApplyOnTop(string paramsString, string paramsDescription)
        {
            Dictionary<string, string> paramsDictionary = GetParamsFromString(paramsString);

            // The parsed pairs are written to the log only when a description is given, before any
            // of them is applied.
            if (!string.IsNullOrEmpty(paramsDescription))
            {
                DevelopmentSettings.LogStringDictionary(paramsDescription, paramsDictionary);
            }

            ApplyOnTop(paramsDictionary);
        }

        /// <summary>
        /// Turns a query-style string into a name-to-value map; for example
        /// "page?Server=Qa&amp;UseDLC='true'&amp;x" yields Server→Qa and UseDLC→true, and x is
        /// dropped.
        /// </summary>
        public static Dictionary<string, string> GetParamsFromString(string paramsString)
        {
            Dictionary<string, string> paramsDictionary = new Dictionary<string, string>();

            int indexOfQuestion = paramsString.IndexOf('?');
            if (indexOfQuestion != -1)
            {
                // Everything up to and including the first '?' is removed, so both a full page
                // address and ToString output (prefix "BuildSettings?") parse the same way;
                // without a '?' the whole string is used.
                paramsString = paramsString.Remove(0, indexOfQuestion + 1);
            }

            string[] nameValueStrings = paramsString.Split(new char[] { '&' });
            foreach (var nvString in nameValueStrings)
            {
                string[] nvPair = nvString.Split(new char[] { '=' });
                // Entries with no '=' are skipped, and with several '=' only the text between the
                // first and second one is kept as the value.
                if (nvPair.Length < 2)
                {
                    continue;
                }

                // Single quotes are removed anywhere in the value, not only at its ends.
                nvPair[1] = nvPair[1].Replace("'", string.Empty);

                // Dictionary.Add throws on a name that appears twice, so a repeated parameter
                // aborts the whole parse.
                paramsDictionary.Add(nvPair[0], nvPair[1]);
            }

            return paramsDictionary;
        }

        /// <summary>
        /// Builds "BuildSettings?Name=Value&amp;…" with no '&amp;' after the last pair; bools
        /// become "True"/"False" and enums their member names, both of which the Read helpers
        /// accept.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("BuildSettings?");

            sb.Append(string.Format("{0}={1}&", "Server", Server.ToString()));
            sb.Append(string.Format("{0}={1}&", "VersionForMasterConfig", VersionForMasterConfig.ToString()));
            sb.Append(string.Format("{0}={1}&", "mobileServicesKeys", mobileServicesKeys.ToString()));
            sb.Append(string.Format("{0}={1}&", "forBisbog", forBisbog.ToString()));
            sb.Append(string.Format("{0}={1}&", "forPlayvision", forPlayvision.ToString()));
            sb.Append(string.Format("{0}={1}&", "forVKweb", forVKweb.ToString()));
            sb.Append(string.Format("{0}={1}&", "forOKweb", forOKweb.ToString()));
            sb.Append(string.Format("{0}={1}&", "forGameXP", forGameXP.ToString()));
            sb.Append(string.Format("{0}={1}&", "forSteam", forSteam.ToString()));
            sb.Append(string.Format("{0}={1}&", "ClientLanguage", ClientLanguage.ToString()));
            sb.Append(string.Format("{0}={1}&", "UseDLC", UseDLC.ToString()));
            sb.Append(string.Format("{0}={1}&", "UseExternalDLC", UseExternalDLC.ToString()));
            sb.Append(string.Format("{0}={1}&", "DLCVersion", DLCVersion.ToString()));
            sb.Append(string.Format("{0}={1}&", "VersionNumber", VersionNumber.ToString()));
            sb.Append(string.Format("{0}={1}&", "UnitTestsEnabled", UnitTestsEnabled.ToString()));
            sb.Append(string.Format("{0}={1}&", "TutorialEnabled", TutorialEnabled.ToString()));
            sb.Append(string.Format("{0}={1}&", "LoggingNetworkEnabled", LoggingNetworkEnabled.ToString()));
            sb.Append(string.Format("{0}={1}&", "DoNotResendCommands", DoNotResendCommands.ToString()));
            sb.Append(string.Format("{0}={1}&", "OverridenQualityLevel", OverridenQualityLevel.ToString()));
            sb.Append(string.Format("{0}={1}&", "EmulateTablets", EmulateTablets.ToString()));
            sb.Append(string.Format("{0}={1}&", "EmulateSmartphones", EmulateSmartphones.ToString()));
            sb.Append(string.Format("{0}={1}&", "ZipTraffic", ZipTraffic.ToString()));
            sb.Append(string.Format("{0}={1}&", "IgnoreQueue", IgnoreQueue.ToString()));
            sb.Append(string.Format("{0}={1}", "LogTutorial", LogTutorial.ToString()));

            return sb.ToString();
        }

        public string ToReadableString()
        {
            string paramsString = ToString();
            // Puts one pair per line, for example "BuildSettings?Server=Qa&UseDLC=False" becomes
            // "BuildSettings?", "Server=Qa" and "UseDLC=False" on separate lines;
            // GetParamsStringFromReadableString reverses this.
            return paramsString.Replace("?", "?\n").Replace("&", "\n");
        }

        public static string GetParamsStringFromReadableString(string str)
        {
            // Carriage returns are stripped first so Windows line endings do not end up inside
            // values, and "?\n" is collapsed before the remaining newlines turn into '&'; a
            // trailing newline leaves an empty entry that GetParamsFromString skips.
            return str
                .Replace("\r", string.Empty)
                .Replace("?\n", "?")
                .Replace("\n", "&")
            ;
        }
    }

    public enum MobileServicesKeysConfiguration
    {
        Zalderex_QA,
        Zalderex_PROD
    }

    public enum ServerEnum
    {
        Prod,
        OVH,
        Autodeploy,
        Onisimov,
        Qa,
        Aleksandr,
        Localhost,
        Alpha,
        Stage,
        StageExternal
    }

    /// <summary>
    /// Inspector settings; Init uses this very object rather than a copy, so the parameters it
    /// applies also change this field.
    /// </summary>
    public BuildSettings _buildSettingsFromLoginScene;
    /// <summary>
    /// Settings chosen by Init; null until Init has run, so Server throws if it is read earlier.
    /// </summary>
    BuildSettings actualBuildSettings;

    public bool OnGUIEnabled;
    public bool MobileUI = false;
    public EntityType ResourceToLog;
    public bool LogResourceChangeEnabled = false;
    public bool ShowChangeBuildSettingsGUI = false;
    /// <summary>
    /// Edit-mode request flag; ticking it makes the next editor Update call SaveSettings once.
    /// </summary>
    [SerializeField] bool _saveSettings;

    public static DevelopmentSettings Instance { get; private set; }
    /// <summary>
    /// Static, so it outlives this component; when set, Init uses it as is and ignores the
    /// inspector, web and file parameters.
    /// </summary>
    public static BuildSettings BuildSettingsEnteredInRuntime = null;

    #region Вывод журнала

    /// <summary>
    /// Writes the header and one key=&gt;value line per pair as a single log entry.
    /// </summary>
    private static void LogStringDictionary(string headerText, Dictionary<string, string> dictionary)
    {
        StringBuilder sb = new StringBuilder(headerText + ":\n");
        foreach (KeyValuePair<string, string> pair in dictionary)
        {
            sb.Append(string.Format("{0}=>{1}\n", pair.Key, pair.Value));
        }
        Debug.Log(sb.ToString());
    }

    #endregion

    #region Actual properties

    public ServerEnum Server { get { return actualBuildSettings.Server; } }
    #endregion

    #region Methods

    /// <summary>
    /// Sets the precedence of the sources: runtime settings win outright, otherwise file parameters
    /// override web parameters, which override the inspector. Afterwards it publishes everything to
    /// AppGlobalVariables.
    /// </summary>
    public void Init()
    {
        //Init BuildSettings first:
        if (BuildSettingsEnteredInRuntime == null)
        {
            // Reference assignment, so the ApplyOnTop calls below change the inspector's
            // BuildSettings instance itself.
            actualBuildSettings = _buildSettingsFromLoginScene;

            //Если веб плэйер, посмотреть настройки из браузера:
            try
            {
                // Only web player builds read parameters from srcValue, whose part after '?' is
                // parsed as the overrides.
                if (Application.isWebPlayer)
                {
                    Debug.Log("srcvalue = " + Application.srcValue);
                    actualBuildSettings.ApplyOnTop(Application.srcValue, "Build params received from HTML");
                }
            }
            catch
            {
                // A parse failure is logged and skipped: keys applied before the throw stay, and
                // the file step still runs.
                Debug.LogError("Error parsing build settins html params");
            }

            try
            {
                string paramsStringFromFile = GetBuildParamsFromFile();
                if (!string.IsNullOrEmpty(paramsStringFromFile))
                {
                    actualBuildSettings.ApplyOnTop(paramsStringFromFile, "Build params received from file");
                }
            }
            catch
            {
                Debug.LogError("Error text file build settins params");
            }
        }
        else
        {
            actualBuildSettings = BuildSettingsEnteredInRuntime;
        }

        // From here on the settings are copied into static globals; ResourceToLog and MobileUI
        // come from this component's own fields rather than from BuildSettings.
        AppGlobalVariables._loggingNetworkEnabled = actualBuildSettings.LoggingNetworkEnabled;
        AppGlobalVariables.ClientLanguage = actualBuildSettings.ClientLanguage;
        AppGlobalVariables.VersionNumber = actualBuildSettings.VersionNumber;
        AppGlobalVariables.UseDLC = actualBuildSettings.UseDLC;
        AppGlobalVariables.UseExternalDLC = actualBuildSettings.UseExternalDLC;
        AppGlobalVariables.DLCVersion = actualBuildSettings.DLCVersion;
        AppGlobalVariables.MasterConfigId = actualBuildSettings.VersionForMasterConfig;
        AppGlobalVariables.ForBisbog = actualBuildSettings.forBisbog;
        AppGlobalVariables.UnitTestsEnabled = actualBuildSettings.UnitTestsEnabled;
        AppGlobalVariables.TutorialEnabled = actualBuildSettings.TutorialEnabled;
        AppGlobalVariables.DoNotResendCommands = actualBuildSettings.DoNotResendCommands;
        AppGlobalVariables.ResourceToLog = ResourceToLog;
        AppGlobalVariables.OverridenQualityLevel = actualBuildSettings.OverridenQualityLevel;
        AppGlobalVariables.ForGameXP = actualBuildSettings.forGameXP;
        AppGlobalVariables.ForPlayVision = actualBuildSettings.forPlayvision;
        AppGlobalVariables.ForVKweb = actualBuildSettings.forVKweb;
        AppGlobalVariables.ForOKweb = actualBuildSettings.forOKweb;
        AppGlobalVariables.ForSteam = actualBuildSettings.forSteam;
        AppGlobalVariables.IgnoreQueue = actualBuildSettings.IgnoreQueue;
        AppGlobalVariables.LogTutorial = actualBuildSettings.LogTutorial;
        AppGlobalVariables.ZIP_TRAFFIC = actualBuildSettings.ZipTraffic;
        
        AppGlobalVariables.EmulateSmartphones = actualBuildSettings.EmulateSmartphones;
        AppGlobalVariables.EmulateTablets = actualBuildSettings.EmulateTablets;
        AppGlobalVariables.MobileUI = MobileUI;
    
        // Each environment sets the SSL flag, master config address list and policy port. Alpha is
        // the only case that turns SSL off, two cases leave the address list empty, and Autodeploy
        // also sets name and pass. A server value with no case leaves these globals as they were.
        switch (actualBuildSettings.Server)
        {
            case ServerEnum.Autodeploy:
                AppGlobalVariables.SSL_CONNECTION = true;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.devel.astro.example/config/master/configMaster.json" };
                AppGlobalVariables.PolicyServerPort = 443;
                AppGlobalVariables.name = "test";
                AppGlobalVariables.pass = "PASSWORD_PLACEHOLDER";
                break;
            case ServerEnum.Stage:
                AppGlobalVariables.SSL_CONNECTION = true;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.stage.astro-intranet.example/config/master/configMaster.json" };
                AppGlobalVariables.PolicyServerPort = 443;
                break;
            case ServerEnum.StageExternal:
                AppGlobalVariables.SSL_CONNECTION = true;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { "https://cfg.stage.astro.example/config/master/configMaster.json" };
                AppGlobalVariables.PolicyServerPort = 80;
                break;
            case ServerEnum.Localhost:
                AppGlobalVariables.SSL_CONNECTION = true;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { };
                AppGlobalVariables.PolicyServerPort = 443;
                break;
            case ServerEnum.Alpha:
                AppGlobalVariables.SSL_CONNECTION = false;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.alpha.astro.example/config/master/configMaster.json" };
                AppGlobalVariables.PolicyServerPort = 443;
                break;
            case ServerEnum.Qa:
                AppGlobalVariables.SSL_CONNECTION = true;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.qa.astro.example/config/master/configMaster.json" };
                AppGlobalVariables.PolicyServerPort = 443;
                break;
            case ServerEnum.Prod:
                AppGlobalVariables.SSL_CONNECTION = true;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { "https://cfg.astro.example/config/master/configMaster.json" };
                AppGlobalVariables.PolicyServerPort = 80;
                break;
            case ServerEnum.OVH:
                AppGlobalVariables.SSL_CONNECTION = true;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { "http://cfg.astro.example/config/master/configMaster.json" };
                AppGlobalVariables.PolicyServerPort = 80;
                break;
            case ServerEnum.Aleksandr:
                AppGlobalVariables.SSL_CONNECTION = true;
                AppGlobalVariables.MasterConfigAdresses = new List<string>() { };
                AppGlobalVariables.PolicyServerPort = 443;
                break;
        }

        // The QA configuration turns the IAP and MAT debug flags on and PROD turns them off; both
        // cases assign the same four key fields.
        switch (actualBuildSettings.mobileServicesKeys)
        {
            case MobileServicesKeysConfiguration.Zalderex_QA:
                AppGlobalVariables.IAPDebug = true;
                AppGlobalVariables.TapJoyAppId = "TAPJOY_APP_ID_QA";
                AppGlobalVariables.TapJoyAppSecretKey = "TAPJOY_APP_SECRET_KEY_QA";
                AppGlobalVariables.MATDebug = true;
                AppGlobalVariables.UrbanAirshipAppKey = "URBAN_AIRSHIP_APP_KEY";
                AppGlobalVariables.UrbanAirshipAppSecret = "URBAN_AIRSHIP_APP_SECRET";
                break;
            case MobileServicesKeysConfiguration.Zalderex_PROD:
                AppGlobalVariables.IAPDebug = false;
                AppGlobalVariables.TapJoyAppId = "TAPJOY_APP_ID_PROD";
                AppGlobalVariables.TapJoyAppSecretKey = "TAPJOY_APP_SECRET_KEY_PROD";
                AppGlobalVariables.MATDebug = false;
                AppGlobalVariables.UrbanAirshipAppKey = "URBAN_AIRSHIP_APP_KEY";
                AppGlobalVariables.UrbanAirshipAppSecret = "URBAN_AIRSHIP_APP_SECRET";
                break;
        }
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Instance is set before Init so code reached during Init can already see it. Because Awake
    /// runs before any Start in the scene, other components' Start methods read filled globals.
    /// With ExecuteInEditMode, Init also runs in the editor.
    /// </summary>
    void Awake()
    {
        Instance = this;

        // init build settings
        Init();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Runs after every Awake in the scene, so analytics starts with the globals already published.
    /// </summary>
    void Start()
    {
        if (GoogleAnalytics.Instance != null)
            GoogleAnalytics.Instance.InitGoogleAnalytics();
    }

    /// <summary>
    /// Under ExecuteInEditMode this also runs in the editor; each helper does nothing during play.
    /// </summary>
    void Update()
    {
        UpdateLogResourceChangeEnabling();
        UpdateOnGUIEnabling();
        UpdateSavingSettings();
    }

    #endregion

    #region Build settings from file

    public static string StandaloneBuildSettingsFilePath
    {
        get { return Application.dataPath + "/BuildSettings.txt"; }
    }

    public static string GetBuildParamsFromFile()
    {
        return string.Empty;
    }

    #endregion

    #region Updating in editor

    private void UpdateOnGUIEnabling()
    {
        // в режиме работы динамический параметры не редактируются
        if (Application.isPlaying)
        {
            return;
        }

        // Forced off in edit mode, so this toggle can only be switched on while playing.
        OnGUIEnabled = false;
    }

    private void UpdateLogResourceChangeEnabling()
    {
        // в режиме работы динамический параметры не редактируются
        if (Application.isPlaying)
        {
            return;
        }

        // Forced off in edit mode, so this toggle can only be switched on while playing.
        LogResourceChangeEnabled = false;
    }

    private void UpdateSavingSettings()
    {
        if (!Application.isPlaying)
        {
            if (_saveSettings)
            {
                // The flag is cleared before the call so one tick triggers SaveSettings exactly
                // once.
                _saveSettings = false;
                SaveSettings();
            }
        }
    }

    public void SaveSettings()
    {
    }

    #endregion
}
