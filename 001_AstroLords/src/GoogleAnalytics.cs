/*
 * Sends analytics hits to Google Analytics through a shared GoogleUniversalAnalytics object, and
 * posts registration data to URLs taken from the profile config. InitGoogleAnalytics must run
 * first. It picks the tracking ID and app name and creates or reloads a stored client ID. It then
 * initializes gua with an optional offline cache file and sends one screenview, plus a
 * once-per-device batch of hardware events. The event methods and tutorial step tracking all go
 * through gua. The two registration methods start WWW requests as coroutines on this object, and
 * those coroutines retry on error while a shared failure count stays under 10.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using AstroLords.AccountSettings;
using AstroLords.Configs;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;

public class GoogleAnalytics : MonoBehaviour
{
    public bool useHTTPS = false;
    /// <summary>
    /// Set by the first object to wake; any later copy destroys itself in Awake.
    /// </summary>
    private static GoogleAnalytics instance = null;
    /// <summary>
    /// Incremented by both registration coroutines on each failed request; their retries stop once
    /// it reaches 10.
    /// </summary>
    private int count = 0;

    /// <summary>
    /// Static and null until InitGoogleAnalytics assigns it, so SetUserId and the send methods need
    /// that call to have run first.
    /// </summary>
    public static GoogleUniversalAnalytics gua = null;

    /// <summary>
    /// Replaced by SetAppInfo at the start of InitGoogleAnalytics, before it is passed to gua.
    /// </summary>
    private string trackingID = "UA-XXXXXXX-Y";

    private string appName = "AstrolordsGame";
    private string appVersion = "0.0.1";


    /// <summary>
    /// When true and the file name is non-empty, gua gets a cache path under persistentDataPath; it
    /// also lets the system info batch go out even when gua reports no internet.
    /// </summary>
    public bool useOfflineCache = true;
    private string offlineCacheFileName = "GUA-offline-queue.dat";

    private string GameCategory = "AstroLordsGameEvent";

    public static GoogleAnalytics Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, cast to int; used as the first block of the
    /// client ID and as the value stored once system info is sent.
    /// </summary>
    private int getPOSIXTime()
    {
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        return (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
    }

    /// <summary>
    /// Chooses one of two tracking ID and app name pairs from AppGlobalVariables, depending on
    /// AppGlobalVariables.ForEvvitra.
    /// </summary>
    private void SetAppInfo()
    {
        if (!AppGlobalVariables.ForEvvitra)
        {
            trackingID = AppGlobalVariables.AratogGoogleAnalyticsId;
            appName = AppGlobalVariables.AratogGoogleAnalyticsAppName;
        }
        else
        {
            trackingID = AppGlobalVariables.EvvitraGoogleAnalyticsId;
            appName = AppGlobalVariables.EvvitraGoogleAnalyticsAppName;
        }
    }


    private void Awake()
    {
        // Unity's bool conversion is true for a live instance, so a duplicate destroys its whole
        // GameObject at once; the survivor persists across scene loads.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void InitGoogleAnalytics()
    {
        SetAppInfo();
        string uniqID = string.Empty;
        if (PlayerPrefs.HasKey("GoogleUniversalAnalytics_AstrolordsClientID"))
        {
            uniqID = PlayerPrefs.GetString("GoogleUniversalAnalytics_AstrolordsClientID");
        }

        // A missing ID, or a stored one shorter than 8 characters, is regenerated and saved at
        // once so later launches reuse it.
        if ((uniqID.Length < 8) || !PlayerPrefs.HasKey("GoogleUniversalAnalytics_AstrolordsClientID"))
        {
            // XOR of four hash codes of hardware and OS strings; it can be negative, and X8 then
            // prints its 32-bit two's complement as 8 hex digits.
            int deviceQuasiUniqueInt = SystemInfo.graphicsDeviceName.GetHashCode() ^ SystemInfo.graphicsDeviceVersion.GetHashCode() ^ SystemInfo.operatingSystem.GetHashCode() ^ SystemInfo.processorType.GetHashCode();

            // Three 8-digit hex blocks make a 24-character ID: epoch seconds, a random number and
            // the device value; e.g. a random value of 255 gives the middle block 000000ff.
            uniqID = getPOSIXTime().ToString("X8") + UnityEngine.Random.Range(0, System.Int32.MaxValue).ToString("x8") +
                deviceQuasiUniqueInt.ToString("X8");

            PlayerPrefs.SetString("GoogleUniversalAnalytics_AstrolordsClientID", uniqID);
            PlayerPrefs.Save();
        }

        string gaCacheFile = string.Empty;
        // An empty gaCacheFile is passed when the cache is off or its file name is empty.
        if (useOfflineCache && offlineCacheFileName != null && offlineCacheFileName.Length > 0)
        {
            gaCacheFile = Application.persistentDataPath + '/' + offlineCacheFileName;
        }

        // gua is kept across calls, so only the first call fetches the library's singleton.
        if (gua == null)
        {
            gua = GoogleUniversalAnalytics.Instance;
        }

        gua.initialize(
        this,
        trackingID,
        uniqID,
        appName,
        appVersion,
        useHTTPS,
        gaCacheFile);

        // If gua disables itself during initialize, neither the screenview nor the system info
        // batch is sent.
        if (gua.analyticsDisabled)
        {
            return;
        }

        // The screenview is built in steps: beginHit opens it, the add calls fill its fields and
        // sendHit sends it; colors are 32 or 16 bits per Handheld.use32BitDisplayBuffer.
        gua.beginHit(GoogleUniversalAnalytics.HitType.Screenview);
        gua.addScreenResolution(Screen.currentResolution.width, Screen.currentResolution.height);
        gua.addScreenColors(Handheld.use32BitDisplayBuffer ? 32 : 16);
        gua.addUserLanguage(Application.systemLanguage.ToString());
        gua.sendHit();

        string systemInfo_gaDimensionCategory = "SystemInfo_since version: 1.0.1 ";
        // The presence of this PlayerPrefs key marks that the batch was sent; it is derived from
        // the category string, so changing that string makes the batch go out once more.
        string systemInfoKey = "AstroLordsGoogleUniversalAnalytics_" + systemInfo_gaDimensionCategory;

        if (useOfflineCache || gua.internetReachable)
        {
            if (!PlayerPrefs.HasKey(systemInfoKey))
            {
                gua.sendEventHit(systemInfo_gaDimensionCategory, "ScreenResolution", string.Empty + Screen.currentResolution.width + "x" + Screen.currentResolution.height);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "ViewportSize", string.Empty + Screen.width + "x" + Screen.height);

                gua.sendEventHit(systemInfo_gaDimensionCategory, "operatingSystem", SystemInfo.operatingSystem);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "processorType", SystemInfo.processorType);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "processorCount", SystemInfo.processorCount.ToString(), SystemInfo.processorCount);

                // Sizes are rounded down to buckets for the label while the exact number goes as
                // the event value: 3999 becomes 31*128 = 3968, graphics memory 1000 becomes 992, a
                // texture size of 1000 becomes 512.
                gua.sendEventHit(systemInfo_gaDimensionCategory, "systemMemorySize", (128 * (SystemInfo.systemMemorySize / 128)).ToString(), SystemInfo.systemMemorySize);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "graphicsMemorySize", (16 * (SystemInfo.graphicsMemorySize / 16)).ToString(), SystemInfo.graphicsMemorySize);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "graphicsDeviceName", SystemInfo.graphicsDeviceName);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "graphicsDeviceVendor", SystemInfo.graphicsDeviceVendor);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "graphicsDeviceID", SystemInfo.graphicsDeviceID.ToString(), SystemInfo.graphicsDeviceID);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "graphicsDeviceVendorID", SystemInfo.graphicsDeviceVendorID.ToString(), SystemInfo.graphicsDeviceVendorID);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "graphicsDeviceVersion", SystemInfo.graphicsDeviceVersion);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "graphicsShaderLevel", SystemInfo.graphicsShaderLevel.ToString(), SystemInfo.graphicsShaderLevel);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "deviceType", SystemInfo.deviceType.ToString());
                gua.sendEventHit(systemInfo_gaDimensionCategory, "maxTextureSize", (512 * (SystemInfo.maxTextureSize / 512)).ToString(), SystemInfo.maxTextureSize);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supports3DTextures", SystemInfo.supports3DTextures ? "yes" : "no", SystemInfo.supports3DTextures ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsComputeShaders", SystemInfo.supportsComputeShaders ? "yes" : "no", SystemInfo.supportsComputeShaders ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsInstancing", SystemInfo.supportsInstancing ? "yes" : "no", SystemInfo.supportsInstancing ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "npotSupport", SystemInfo.npotSupport.ToString());
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsShadows", SystemInfo.supportsShadows ? "yes" : "no", SystemInfo.supportsShadows ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsRenderTextures", SystemInfo.supportsRenderTextures ? "yes" : "no", SystemInfo.supportsRenderTextures ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportedRenderTargetCount", SystemInfo.supportedRenderTargetCount.ToString(), SystemInfo.supportedRenderTargetCount);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "deviceModel", SystemInfo.deviceModel);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsAccelerometer", SystemInfo.supportsAccelerometer ? "yes" : "no", SystemInfo.supportsAccelerometer ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsGyroscope", SystemInfo.supportsGyroscope ? "yes" : "no", SystemInfo.supportsGyroscope ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsLocationService", SystemInfo.supportsLocationService ? "yes" : "no", SystemInfo.supportsLocationService ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsVibration", SystemInfo.supportsVibration ? "yes" : "no", SystemInfo.supportsVibration ? 1 : 0);
                gua.sendEventHit(systemInfo_gaDimensionCategory, "supportsImageEffects", SystemInfo.supportsImageEffects ? "yes" : "no", SystemInfo.supportsImageEffects ? 1 : 0);
                // The client language is sent as the action, with a null label.
                gua.sendEventHit(systemInfo_gaDimensionCategory, AppGlobalVariables.ClientLanguage, null);

                // The time stored here is not read back; only the key's presence is checked above.
                PlayerPrefs.SetInt(systemInfoKey, getPOSIXTime());
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Stores the user id.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetUserId(int id)
    {
        Debug.Log("set user id");
        gua.setUserID(id.ToString());
    }
    /// <summary>
    /// Sends the start game action.
    /// </summary>
    public void SendStartGameAction()
    {
        Debug.Log("SendStartGameAction");
        gua.sendEventHit(GameCategory, "UserStartGameAtFirst");
    }
    /// <summary>
    /// Sends the enter game action.
    /// </summary>
    public void SendEnterGameAction()
    {
        Debug.Log("SendStartGameAction");
        // Also fired by SendStepTutorial on the step 1 to 2 transition.
        gua.sendEventHit(GameCategory, "UserEnterGameAtFirst");
    }
    /// <summary>
    /// Sends the effective registration.
    /// </summary>
    public void SendEffectiveRegistration()
    {
        Debug.Log("SendEffectiveRegistration");
        SendEffectiveRegistrationToGA();
    }
    /// <summary>
    /// Sends the action user skip tutorial.
    /// </summary>
    public void SendActionUserSkipTutorial()
    {
        gua.sendEventHit(GameCategory, "UserSkipTutorial");
    }
    /// <summary>
    /// Sends the action user complete tutorial.
    /// </summary>
    private void SendActionUserCompleteTutorial()
    {
        gua.sendEventHit(GameCategory, "UserCompleteTutorial");
    }
    /// <summary>
    /// Sends the user reached middle tutorial.
    /// </summary>
    private void SendUserReachedMiddleTutorial()
    {
        Debug.Log("SendUserReachedMiddleTutorial");
        gua.sendEventHit(GameCategory, "Middle of tutorial");
    }
    /// <summary>
    /// Sends the general level up.
    /// </summary>
    /// <param name="level">Level.</param>
    public void SendGeneralLevelUp(int level)
    {
        // Only levels 5 and 10 produce a hit; other levels send nothing.
        if (level == 5 || level == 10)
            gua.sendEventHit(GameCategory, "GenerallevelUp", level.ToString(), level);
    }
    /// <summary>
    /// Sends the upgrade main biulding to level.
    /// </summary>
    /// <param name="level">Level.</param>
    public void SendUpgradeMainBuidingToLevel(int level)
    {
        gua.sendEventHit(GameCategory, "MainBuildingLevelUp", level.ToString(), level);
    }
    /// <summary>
    /// Sends the active registration.
    /// </summary>
    public void SendActiveRegistration()
    {
        CommandData sendData = new CommandData();
        sendData.SetString("username", PlayerModel.CurrPlayer.Name.ToUpper());
        sendData.SetString("id", SystemInfo.deviceUniqueIdentifier);
        sendData.SetString("platform", Application.platform.ToString());
        sendData.SetString("key", Md5Sum(PlayerModel.CurrPlayer.Name.ToUpper() + "astro_click"));
        // The URL carries the lower-cased player name, the device ID, the platform and an MD5 key
        // of that name plus a fixed suffix; SendRegistration then waits for it.
        var refUrl = ConfigController.Instance.getConfig<ProfileConfig>().ActiveRegistrationUrl + "?u=" + PlayerModel.CurrPlayer.Name.ToLower() + "&id=" + SystemInfo.deviceUniqueIdentifier + "&platform=" + Application.platform.ToString() + "&key=" + Md5Sum(PlayerModel.CurrPlayer.Name.ToLower() + "astro_click");
        Debug.Log(refUrl);
        WWW www = new WWW(refUrl);
        StartCoroutine(SendRegistration(www));
    }

    private void SendEffectiveRegistrationToGA()
    {
        // Delegates to AccountSettingsController; the retry path of SendRegistrationToGA also
        // comes back through here.
        AccountSettingsController.SendGetLoginRequestForAnalytics();
    }

    public void SetAuthMethods(Dictionary<AuthType, string> presentAuthMethods)
    {
        // The indexer throws KeyNotFoundException if presentAuthMethods has no entry for
        // AppGlobalVariables.authType.
        var login = presentAuthMethods[AppGlobalVariables.authType];
        var refUrl = ConfigController.Instance.getConfig<ProfileConfig>().RefUrl + "?login=" + login.ToLower() +
                     "&type=" + AppGlobalVariables.authType + "&name=" +
                     PlayerModel.CurrPlayer.Name.ToLower() + "&platform=" + Application.platform;
        Debug.Log("send to google analytics " + refUrl);
        WWW www = new WWW(refUrl);
        StartCoroutine(SendRegistrationToGA(www));

    }

    private IEnumerator SendRegistrationToGA(WWW www)
    {
        // Yielding a WWW suspends the coroutine until the request finishes.
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            count++;
            Debug.Log("Error in active registration " + www.error);
            // Retries while count is under 10; count is shared with SendRegistration, so failures
            // of either reduce the attempts left for both.
            if (count < 10)
            {
                SendEffectiveRegistrationToGA();
            }
        }
        else
        {
            Debug.Log("receive ref code" + www.text);
            // The reply is parsed as JSON, and the ref code is sent as the event label only when
            // it is not empty.
            CommandData commandData = CommandDataConverter.FromJsonStringToCommandData(www.text, "parsing token");
            var refCode = commandData.GetString("ref");
            if (refCode != string.Empty)
            {
               gua.sendEventHit("registration", "effective_register_done", refCode);
            }

        }
    }

    private IEnumerator SendRegistration(WWW www)
    {
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            count++;
            Debug.Log("Error in active registration " + www.error);
            // While count is under 10, the whole request is rebuilt and sent again; once it
            // reaches 10, each further failure sends a mail command with the player name and the
            // last error to the server instead of retrying.
            if (count < 10)
            {
                SendActiveRegistration();
            }
            else
            {
                var data = new CommandData(ServerCommand.SendMailToDevelopers);
                data.SetString("theme", "Problem with active registration");
                data.SetString("body", "Failed to send 10 active registrations. USER: " + PlayerModel.CurrPlayer.Name + " ERROR: " + www.error);
                NetworkCommandsProcessor.SendToServer(data);
            }

        }
        else
        {
            Debug.Log("Active registration is sent");
        }
    }

    /// <summary>
    /// Hashes the UTF-8 bytes with MD5 and writes each of the 16 bytes as two lower-case hex
    /// digits, padding single digits; byte 10 gives "a", padded to "0a", for 32 characters in
    /// total.
    /// </summary>
    public string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 =
            new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    void Start()
    {
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// Starts at -2, a step no transition below matches, so the first call fires nothing.
    /// </summary>
    private int previousStep = -2;

    /// <summary>
    /// Sends the step tutorial.
    /// </summary>
    /// <param name="step">Step.</param>
    public void SendStepTutorial(int step)
    {
        // Events fire only on the exact transitions 1 to 2, 16 to 17 and 22 to 23; a skip such as
        // 16 to 18, or a repeated step, sends nothing, and every call updates previousStep.
        if (previousStep == 1 && step == 2)
            SendEnterGameAction();
        else if (previousStep == 16 && step == 17)
            SendUserReachedMiddleTutorial();
        else if (previousStep == 22 && step == 23)
            SendActionUserCompleteTutorial();
        previousStep = step;
    }
}
