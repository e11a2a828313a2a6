/*
 * Drives the real login scene from end to end. Each test starts GameServer on a private copy of
 * its data folder and builds the Login and Base scenes through StandInEngine. It then types a
 * login and password, clicks the button that sends the login, and steps frames until the base is
 * loaded or the refusal is alerted. The constructor points player prefs and persistent data at a
 * fresh temp folder and hooks the engine log and the sent-command callback; Dispose undoes each of
 * these and stops the server. The Engine collection keeps these tests from running in parallel
 * with others that share the same static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.Commands;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using Assets.Scripts.Common;
using AstroLords.Tutorial;
using AstroLords.UI;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// The login scene placed as host/Program.cs places it, run against the in-process server stand-in:
// a login and password typed, Play clicked, and the login flow followed to the base or back to the login form.
[Collection("Engine")]
public class LoginFlowTests : IDisposable
{
    /// <summary>
    /// Each name is resolved by type name in the game assembly and placed in this order, which is
    /// the order the scene's scripts wake in; a name with no matching type throws.
    /// </summary>
    private static readonly string[] LoginScene =
    {
        "GoogleAnalytics", "MonoBehaviourInstance", "GameController", "SoundController", "DLC", "BuildingsPoolManager", "VersionController", "LoginClient"
    };

    /// <summary>
    /// A new folder per test instance, so prefs, persistent data and the server's data copy never
    /// carry over between tests; Dispose deletes it.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "LoginFlowTests-" + Guid.NewGuid().ToString("N"));
    private readonly List<string> _log = new List<string>();
    /// <summary>
    /// Every command the client sends, in sending order, as recorded through
    /// NetworkCommandsProcessor.onCommandSent.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();
    /// <summary>
    /// Field initializers run before the constructor body, so these hold the engine's paths from
    /// before this test redirected them, and Dispose puts them back.
    /// </summary>
    private readonly string _prefsPath = StandInEngine.PlayerPrefsPath, _persistentPath = StandInEngine.PersistentDataPath;
    private GameServer _server;

    public LoginFlowTests()
    {
        // The statics are cleared before the paths are pointed at the temp folder, so nothing left
        // by an earlier test is written into it.
        Reset();
        StandInEngine.PlayerPrefsPath = Path.Combine(_dir, "playerprefs.txt");
        StandInEngine.PersistentDataPath = Path.Combine(_dir, "persistent");
        StandInEngine.LogMessage += OnLog;
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        // Teardown runs roughly in the reverse order of setup: it unhooks the callbacks first so
        // the logout and the server stop are not recorded, then resets the statics and only then
        // restores the paths.
        StandInEngine.LogMessage -= OnLog;
        NetworkCommandsProcessor.onCommandSent = null;
        NetworkClient.DisableNetworkUpdate(false);
        NetworkClient.Instance.Logout();
        if (_server != null) _server.Stop();
        Reset();
        StandInEngine.PlayerPrefsPath = _prefsPath;
        StandInEngine.PersistentDataPath = _persistentPath;
        // An IOException while deleting is swallowed, so a folder that cannot be removed does not
        // fail a test that already passed.
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    private static void Reset()
    {
        ConfigMaster.Reset();
        PlayerModel.DestroyAll();
        CommandProcessor.Instance.Reset();
        AppFacade.DestroyMonoSingleton();
        StandInEngine.Reset();
    }

    /// <summary>
    /// Adding here and reading in Logged both lock the list, so a message arriving while a test is
    /// checking cannot corrupt it.
    /// </summary>
    private void OnLog(string message, string stackTrace, LogType type) { lock (_log) _log.Add(message); }

    private bool Logged(string message) { lock (_log) return _log.Contains(message); }

    // The stand-in serves a copy of its data folder, with the extra data files the test gives.
    private void StartServer(params string[] extraFiles)
    {
        string data = Path.Combine(_dir, "data");
        CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), data);
        // Arguments come in pairs of file name and content. For example, StartServer("Login.json",
        // "{...}") overwrites the copied Login.json, and an odd count throws on the missing
        // content.
        for (int i = 0; i < extraFiles.Length; i += 2) File.WriteAllText(Path.Combine(data, extraFiles[i]), extraFiles[i + 1]);
        // Server logging is discarded; the tests judge only the client's log and sent commands.
        _server = new GameServer(data) { Log = _ => { } };
        _server.Start();
    }

    /// <summary>
    /// A recursive copy of files and subfolders. The target is always inside this test's fresh
    /// folder, so File.Copy never meets an existing file.
    /// </summary>
    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    // As host/Program.cs: the build settings (local server, no quality override), then the host's settings
    // (master config address, plain TCP) right after their Awake, then the scene's scripts in waking order.
    private void LoadLoginScene()
    {
        Assembly game = typeof(LoginClient).Assembly;
        // The builder runs when Application.LoadLevel(Scene.Login) is called. It places the
        // scene's objects, and RunUntil then lets them wake and update.
        StandInEngine.RegisterScene(Scene.Login, () =>
        {
            Component development = StandInEngine.Place(typeof(DevelopmentSettings), "DevelopmentSettings");
            // The build settings sit in a field reached only by reflection. Server is parsed from
            // the name "Localhost" against the field's own enum type, so that type never has to be
            // named here, and -1 leaves the quality level as it is.
            object settings = typeof(DevelopmentSettings).GetField("_buildSettingsFromLoginScene").GetValue(development);
            FieldInfo server = settings.GetType().GetField("Server");
            server.SetValue(settings, Enum.Parse(server.FieldType, "Localhost"));
            settings.GetType().GetField("VersionNumber").SetValue(settings, "1.0.0");
            settings.GetType().GetField("OverridenQualityLevel").SetValue(settings, -1);
            // HostSettings shares the DevelopmentSettings object, and its Awake copies this URL
            // into AppGlobalVariables. The URL must therefore be set here, while the scene is
            // being built.
            StandInEngine.Place<HostSettings>("DevelopmentSettings").MasterConfigUrl = _server.ConfigServerUrl + "/config/master/configMaster.json";
            foreach (string name in LoginScene) StandInEngine.Place(game.GetType(name, true), name);
        });
        // As the host's base scene: the camera (its intro move starts at login) and the notification controller.
        StandInEngine.RegisterScene(Scene.Base, () =>
        {
            StandInEngine.Place<InertialCameraManager>("MainCameraOnBase");
            StandInEngine.Place<MainCameraOnBase>("MainCameraOnBase");
            StandInEngine.Place<UINotificationController>("UINotificationController");
        });
        Application.LoadLevel(Scene.Login);
        // Up to 30 seconds of engine time for the config download and LoginClient's loading
        // content to give way to the form.
        Assert.True(StandInEngine.RunUntil(() => LoginFormShown(), 30f), "the login form is shown");
    }

    private static bool LoginFormShown()
    {
        // The form counts as shown only while the login content exists and the loading content is
        // gone, which holds both at first and after a refused login.
        return StandInEngine.Find("LoginClient/_loginContent") != null && StandInEngine.Find("LoginClient/_loadingContent") == null;
    }

    // As the host's "type" line: the input selected as a click would, its text erased and the new text typed.
    private static void Type(string path, string text)
    {
        UIInput input = StandInEngine.Find(path).GetComponent<UIInput>();
        UICamera.selectedObject = input.gameObject;
        // One backspace per existing character erases the old text before typing. For example,
        // "ab" becomes "\b\b" followed by the new text.
        StandInEngine.TypeText(new string('\b', input.text.Length) + text);
        // A single frame lets UIInput take in the typed characters before the next field is
        // selected.
        StandInEngine.Frame(0.02f);
    }

    // As the host's "click" line: press, select, release, click.
    private static void Click(string path)
    {
        GameObject go = StandInEngine.Find(path);
        // DontRequireReceiver makes a message with no handler on the object pass silently instead
        // of failing.
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        UICamera.selectedObject = go;
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    private void LogIn()
    {
        Type("LoginClient/_loginInput", "pilot");
        Type("LoginClient/_passwordInput", "secret");
        // The click on _languageEnButton is what sends the Login command, as the refused-login
        // test counts.
        Click("LoginClient/_languageEnButton");
    }

    /// <summary>
    /// Recounted from _sent on each read, so it reflects every Login sent so far.
    /// </summary>
    private int LoginsSent { get { return _sent.FindAll(c => c.GetServerCommand() == ServerCommand.Login).Count; } }

    [Fact]
    public void ALoginAcceptedByTheServerLoadsThePlayersBase()
    {
        StartServer();
        LoadLoginScene();

        LogIn();

        Assert.True(StandInEngine.RunUntil(() => LoginController.IsReadyToShowBase, 60f));
        Assert.True(StandInEngine.RunUntil(() => BasesService.instance.isExistBaseById(1), 10f));
        Assert.Equal(Scene.Base, Application.loadedLevelName);
        // The first Login command found carries the typed name.
        Assert.Equal("pilot", _sent.Find(c => c.GetServerCommand() == ServerCommand.Login).GetString("name"));
        Assert.NotEqual("secret", PlayerPrefs.GetString("intensity")); // the remembered password is kept encrypted
    }

    [Fact]
    public void TheTutorialGoesOnAfterTheStepsServerReadySaysDone()
    {
        StartServer();
        LoadLoginScene();

        LogIn();

        Assert.True(StandInEngine.RunUntil(() => BasesService.instance.isExistBaseById(1), 60f));
        Assert.Equal("PICK_QUEST", TutorialController.PlayedChapter.CurrentStep.Name); // ServerReady's tutorialStep 1
    }

    [Fact]
    public void ARefusedLoginShowsItsErrorAndReturnsToTheLoginForm()
    {
        // The copied Login.json is replaced with a failed reply, so the server refuses the login
        // with WRONG_PASSWORD.
        StartServer("Login.json", "{\"cmd\":0,\"success\":false,\"error\":\"WRONG_PASSWORD\"}");
        LoadLoginScene();

        LogIn();

        // The refusal is detected through the engine log, where the alert's localized text appears
        // after "Alert: ".
        Assert.True(StandInEngine.RunUntil(() => Logged("Alert: " + AstroLordsLocalization.getValue("WRONG_PASSWORD")), 60f));
        Assert.True(LoginFormShown());
        Assert.False(LoginController.IsReadyToShowBase);
        Click("LoginClient/_languageEnButton");
        // The count reaches 2 only if the form still works after the refusal: the first Login was
        // the refused one and this click sends the second.
        Assert.True(StandInEngine.RunUntil(() => LoginsSent == 2, 10f), "Play sends the login again");
    }

    // The host's settings component: wakes right after DevelopmentSettings and before LoginClient.
    private sealed class HostSettings : MonoBehaviour
    {
        /// <summary>
        /// Set by LoadLoginScene when the object is placed, before Awake reads it.
        /// </summary>
        public string MasterConfigUrl;

        void Awake()
        {
            // It replaces the master config list with the single local server URL and turns SSL
            // off, so LoginClient connects over plain TCP.
            AppGlobalVariables.MasterConfigAdresses = new List<string> { MasterConfigUrl };
            AppGlobalVariables.SSL_CONNECTION = false;
        }
    }
}
