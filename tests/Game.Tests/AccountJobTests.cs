/*
 * Tests the logged-in account's jobs end to end. They log in through BaseLogin and reload the
 * configs with a small localization table. They catch every outgoing command in `_sent`, and
 * answer the newest one with `Reply` so that NetworkCommandsProcessor handles it as that request's
 * response. Results are read from the player model, PlayerPrefs and the active popup's labels,
 * found by child name. The constructor's order matters: log in, record the popup the login opened,
 * load the texts, and only then hook the command feed. Dispose undoes these steps and ends with
 * the logout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using AstroLords.AccountSettings;
using AstroLords.Commands;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI.DailyPrize;
using UnityEngine;
using Xunit;

// Jobs of the account once logged in (BaseLogin): log out, full resync, settings, account settings, name,
// push subscription, Google Play purchase, problem report, and the popups they answer through. Popups come
// from the engine stand-in's Resources placeholders; their labels are the children named after the fields.
[Collection("Engine")]
public class AccountJobTests : IDisposable
{
    // A localization table for the tests, served with the stand-in's configs.
    private const string Texts = "{\"EN\": {\"GAME_PASS_CHANGED\": \"Password changed.\", \"WRONG_PASSWORD\": \"Wrong password.\","
        + " \"User canceled.\": \"Purchase cancelled.\"}}";

    /// <summary>
    /// Every command the client sends during a test, in order. Tests index it directly (`_sent[0]`,
    /// `_sent[1]`), and `Reply` always answers the last entry.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();
    /// <summary>
    /// Recorded before any test opens a popup, so a test can check that its own popups closed and
    /// left this one on top again.
    /// </summary>
    private readonly GameObject _atLogin; // the daily prize window that the login opens

    public AccountJobTests()
    {
        BaseLogin.LogIn();
        // A popup controller that an earlier test left among the singletons went with the engine's objects.
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();
        // Read before LoadTexts and the command hook, so it is the popup that LogIn itself left
        // active.
        _atLogin = ActivePopUp;
        LoadTexts();
        // Hooked last, so whatever LogIn and LoadTexts send stays out of `_sent`, and `_sent[0]`
        // is the test's own first request.
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        // Unhooked first, so commands sent during teardown never reach the list of a finished
        // test.
        NetworkCommandsProcessor.onCommandSent = null;
        // IAPController exists only in tests that placed it, hence the null check.
        if (IAPController.Instance != null) IAPController.Instance.LogoutOnLoginScene();
        AuthMethodsModel.ResetCurrPlayerInstance();
        AppFacade.DestroyMonoSingleton(); // the popups' controller goes with the engine's objects
        // The logout runs after the singletons are gone, as the last step of teardown.
        BaseLogin.LogOut();
    }

    // The configs again through the program's loader, from a copy of the stand-in's files with the test texts.
    private static void LoadTexts()
    {
        // The folder path is fixed, so every run reuses it, and the copies overwrite what an
        // earlier run left.
        string dir = Path.Combine(Path.GetTempPath(), "AccountJobTests-data");
        foreach (string file in Directory.GetFiles(BaseLogin.DataDir, "*", SearchOption.AllDirectories))
        {
            // Cuts the data folder and its separator off the path, keeping the relative part:
            // "/x/data/a/b.json" under "/x/data" becomes "a/b.json", so subfolders are rebuilt
            // inside the copy.
            string copy = Path.Combine(dir, file.Substring(BaseLogin.DataDir.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy, true);
        }
        // Written after the copies, so this table replaces any LocalizationGlobal.json copied from
        // the data folder.
        File.WriteAllText(Path.Combine(dir, "LocalizationGlobal.json"), Texts);
        // The old configs are cleared first, so the download below really replaces them rather
        // than keeping those from the login.
        ConfigController.ClearConfigs();
        // The config server becomes the file URI of the copied folder, so the program's loader
        // reads the files with the test texts.
        AppGlobalVariables.ConfigServer = new Uri(dir).AbsoluteUri;
        ConfigController.Instance.DownloadConfigs();
        // Runs the engine until every config reports downloaded; if the download does not finish
        // within RunUntil's limit, the constructor fails and so does the test.
        Assert.True(StandInEngine.RunUntil(() => ConfigController.Instance.IsDownloadedAllConfigs, 20f, 0.01f));
    }

    /// <summary>
    /// Answers the most recent request, so `_sent` must not be empty. The cmd and messageId are
    /// copied from it so the processor ties the reply to that request. With an error, success is
    /// set false and the error code is passed on: "WRONG_PASSWORD" is shown through the texts as
    /// "Wrong password.", while an unknown code such as "DB_TIMEOUT" also triggers a report to the
    /// developers.
    /// </summary>
    private void Reply(string json, string error = null)
    {
        CommandData request = _sent[_sent.Count - 1];
        CommandData reply = BaseLogin.Reply(json);
        reply.SetInt("cmd", request.GetInt("cmd"));
        reply.SetString("messageId", request.GetString("messageId"));
        if (error != null)
        {
            reply.SetBool("success", false);
            reply.SetString("error", error);
        }
        NetworkCommandsProcessor.Instance.ProcessServerCommand(reply);
    }

    /// <summary>
    /// Read anew on every use; it is null once no popup is open, which the logout test asserts.
    /// </summary>
    private static GameObject ActivePopUp { get { return PopUpController.Instance.getActivePopUp(); } }

    /// <summary>
    /// Finds the label child by the field's name; a missing child makes the test fail with an
    /// exception instead of returning empty text.
    /// </summary>
    private static string Label(GameObject popUp, string field)
    {
        return popUp.transform.Find(field).GetComponent<UILabel>().text;
    }

    [Fact]
    public void LogOutButtonAsksAndTheConfirmationLogsOutToTheLoginScene()
    {
        AppGlobalVariables.MobileUI = false; // the desktop exit popup: its false option leaves the account
        var button = StandInEngine.Place<LogOutButton>("ControlPanel/LogOut");

        button.SendMessage("OnClick");
        // The confirmation popup's answer is given directly on its component, and it must come
        // before the logout can begin.
        ActivePopUp.GetComponent<ConfirmationPopup>().OnNoPressed();

        Assert.False(BaseModel.LoggedIn);
        Assert.Null(PlayerModel.CurrPlayer);
        Assert.Null(ActivePopUp);
        // The scene changes over later frames, so the engine is run until the scene name becomes
        // "login".
        Assert.True(StandInEngine.RunUntil(() => Scene.CurrentSceneName == "login", 5f));
    }

    [Fact]
    public void TheDailyPrizeWindowOfTheNextLoginShowsItsConfigsPrices()
    {
        AppGlobalVariables.MobileUI = false;
        StandInEngine.Place<LogOutButton>("ControlPanel/LogOut").SendMessage("OnClick");
        ActivePopUp.GetComponent<ConfirmationPopup>().OnNoPressed();
        Assert.True(StandInEngine.RunUntil(() => Scene.CurrentSceneName == "login", 5f));

        // A fresh login after the logout opens the daily prize window again, and this time it is
        // filled from the reloaded configs.
        BaseLogin.LogIn();

        Assert.Equal(DailyRewardConfig.Instance.GetMultiplierPrice(0).Deuterium.ToString(), DailyPrizeView.Instance.multiplierPrices[0].text);
    }

    [Fact]
    public void TwoSyncsInARowFromTheSettingsReenterTheBaseWithTheNewData()
    {
        // The same ServerReady text is reused each round, with only the player's name replaced.
        string serverReady = BaseLogin.ServerReady();
        foreach (string name in new[] { "Ace", "Bold" })
        {
            // Cleared each round so that `_sent[0]` is this round's ServerReady request and not
            // the previous one.
            _sent.Clear();
            GraphicsSettingBehaviour.Show();
            ActivePopUp.GetComponent<GraphicsSettingBehaviour>().OnSyncClick();
            Assert.Equal(ServerCommand.ServerReady, _sent[0].GetServerCommand());
            Reply(serverReady.Replace("\"name\": \"Pilot\"", "\"name\": \"" + name + "\""));
            // Re-entering the base takes frames; both conditions must hold before the name is
            // checked.
            Assert.True(StandInEngine.RunUntil(() => BaseModel.LoggedIn && BuildingsPoolManager.Instance != null, 10f));
            // The client stores the name in upper case: "Ace" becomes "ACE" and "Bold" becomes
            // "BOLD".
            Assert.Equal(name.ToUpper(), PlayerModel.CurrPlayer.Name);
        }
    }

    [Fact]
    public void ApplyingTheSettingsKeepsTheQualityShown()
    {
        QualitySettings.SetQualityLevel(1);
        GraphicsSettingBehaviour.Show();
        ActivePopUp.GetComponent<GraphicsSettingBehaviour>().OnApplyClick();
        Assert.Equal(1, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void SettingsAreKeptInPlayerPrefsPerPlayerAndQualityPerPlatform()
    {
        SettingsController.SetSetting(SettingsController.SettingsEnum.ShowFPS, true);
        SettingsController.SetSetting(SettingsController.SettingsEnum.SelectedQualityLevel, 0);

        // After the rename and OnLogin, the settings are read under another player's keys. ShowFPS
        // falls back to false and AlternativeFightInterface to true, while the quality level of 0
        // is kept because it is not stored per player.
        PlayerModel.CurrPlayer.ChangeName("OTHER");
        SettingsController.OnLogin();

        Assert.False(SettingsController.GetSetting(SettingsController.SettingsEnum.ShowFPS));
        Assert.True(SettingsController.GetSetting(SettingsController.SettingsEnum.AlternativeFightInterface));
        Assert.Equal(0, SettingsController.GetSettingInt(SettingsController.SettingsEnum.SelectedQualityLevel));
        // The stored key begins with the original player's name, "PILOT_", and the bool is stored
        // as the text "True".
        Assert.Equal("True", PlayerPrefs.GetString("PILOT_ShowFPS"));
    }

    [Fact]
    public void SignInMethodsComeFromTheServerAndSettingALoginAddsIt()
    {
        bool? listed = null, set = null;
        AccountSettingsController.SendGetLoginRequest(ok => listed = ok);
        // The server lists its own type names; "IFA" is read as AuthType.DEVICE, as the array
        // asserted below shows.
        Reply("{\"GOOGLE\": \"g-1\", \"IFA\": \"device-1\"}");

        AccountSettingsController.SendSetLogin("ace", "secret", ok => set = ok);
        // The set-login request is the second one sent, after the listing request.
        CommandData setLogin = _sent[1];
        Reply("{}");

        Assert.Equal(ServerCommand.ListAuthTypesPerUser, _sent[0].GetServerCommand());
        Assert.Equal(ServerCommand.SetOnceLoginAndPassword, setLogin.GetServerCommand());
        Assert.Equal("ace", setLogin.GetString("login"));
        Assert.Equal("secret", setLogin.GetString("password"));
        // `&` on two nullable bools gives true only when both callbacks answered true; a callback
        // that never ran leaves null, and the assert then fails.
        Assert.True(listed & set);
        var model = AuthMethodsModel.CurrPlayerInstance;
        // LOGIN is appended after the two listed methods once the set-login reply succeeds.
        Assert.Equal(new[] { AuthType.GOOGLE, AuthType.DEVICE, AuthType.LOGIN }, model.GetAllPresentAuthorizationMethods().ToArray());
        Assert.Equal("ace", model.GetAuthorizationMethodIdentifier(AuthType.LOGIN));
    }

    [Fact]
    public void ChangingThePasswordShowsTheServersErrorTextOrTheChangedText()
    {
        var answers = new List<bool>();
        AccountSettingsController.SendChangePlayerPassword("old", "new", answers.Add);
        Reply("{}", "WRONG_PASSWORD");
        string refused = Label(ActivePopUp, "_alertLabel");
        // The refusal popup is closed, so the popup checked at the end is the one from the second,
        // successful request.
        PopUpController.Instance.closePopup();

        AccountSettingsController.SendChangePlayerPassword("old2", "new2", answers.Add);
        Reply("{}");

        Assert.Equal(ServerCommand.ProfileChangeUserPassword, _sent[0].GetServerCommand());
        Assert.Equal("old", _sent[0].GetString("password"));
        Assert.Equal("new", _sent[0].GetString("newPassword"));
        Assert.Equal(new[] { false, true }, answers);
        Assert.Equal("Wrong password.", refused);
        Assert.Equal("Password changed.", Label(ActivePopUp, "_alertLabel"));
        Assert.Equal(2, _sent.Count); // a known error is not reported to the developers
    }

    [Fact]
    public void ChangingTheEmailUpdatesTheOwnPersonalData()
    {
        // The shown player is the own player, so the personal data reply and the later email
        // change apply to the own data.
        ProfileView2.ShownPlayer = PlayerModel.CurrPlayerName;
        ProfileController2.SendGetPersonalData();
        Reply("{\"name\": \"PILOT\", \"email\": \"old@example.com\"}");

        AccountSettingsController.SendChangeEmail("new@example.com", null);
        Reply("{}");

        // `_sent[0]` is the personal data request, so the email change is the second command.
        Assert.Equal(ServerCommand.ProfileChangeUserEmail, _sent[1].GetServerCommand());
        Assert.Equal("new@example.com", _sent[1].GetString("email"));
        Assert.Equal("new@example.com", ProfileView2.ShownPersonalData.email);
    }

    [Fact]
    public void TheAccountSettingsShowTheOwnNameAndEmailAndHandTheNameToTheChangeNamePopup()
    {
        ProfileController2.SendGetPersonalData(); // as the own profile loads it
        Reply("{\"name\": \"PILOT\", \"email\": \"pilot@example.com\"}");

        AccountSettingsView2.Show();
        Assert.Equal("pilot@example.com", Label(ActivePopUp, "_email"));
        ActivePopUp.GetComponent<AccountSettingsBehaviour>().OnChangeNameBtnClick();

        Assert.Equal("PILOT", ActivePopUp.transform.Find("_nameInput").GetComponent<UIInput>().text);
    }

    [Fact]
    public void ChangingTheNameFromTheAccountSettingsPaysThePriceAndTheServersPushRenamesThePlayer()
    {
        AccountSettingsView2.Show();
        ActivePopUp.GetComponent<AccountSettingsBehaviour>().OnChangeNameBtnClick();
        ActivePopUp.transform.Find("_nameInput").GetComponent<UIInput>().text = "Ace";
        ActivePopUp.GetComponent<ProfileChangeNamePopUp>().OnChangePressed();
        // The reply's 4 deuterium is the price: the starting 10 minus 4 leaves the 6 asserted
        // below.
        Reply("{\"data\": {\"deuterium\": 4}}");
        // The push carries lower-case names; the player's name still ends up in upper case as
        // "ACE".
        BaseLogin.Push(ServerCommand.ProfileChangeUserName, "{\"oldName\": \"pilot\", \"name\": \"ace\"}");

        Assert.Equal("Ace", _sent[0].GetString("name"));
        Assert.Equal(10 - 4, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
        Assert.Equal("ACE", PlayerModel.CurrPlayer.Name);
    }

    [Fact]
    public void PushRegistrationSendsTheTokenForAllNotifications()
    {
        var push = StandInEngine.Place<PushNotificationsController>("Pushwoosh");

        // SendMessage reaches the handler by its name, as the plugin does; the handler sends
        // exactly one command, which `Single` requires.
        push.gameObject.SendMessage("onRegisteredForPushNotifications", "token-1"); // as the plugin calls it by name

        CommandData subscription = _sent.Single();
        Assert.Equal(ServerCommand.PushSubscription, subscription.GetServerCommand());
        Assert.Equal("token-1", subscription.GetString("deviceToken"));
        Assert.Equal((int)DeviceType.ANDROID, subscription.GetInt("deviceType"));
        // The notification types are sent as an array holding only the value of ALL.
        Assert.Equal(new object[] { (int)NotificationType.ALL }, subscription.GetArray("notificationTypes").Cast<object>().ToArray());
    }

    [Fact]
    public void AnUnpaidGooglePlayPurchaseFromTheDeuteriumPopupShowsTheStoresErrorAndEndsWithoutValidation()
    {
        StandInEngine.Place<IAPController>("IAPController");
        // One frame lets the placed controller start before the product data is requested.
        StandInEngine.RunFrames(1, 0.02f);
        IAPController.RequestProductData(); // as the end of the config download does
        int deuterium = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium);

        ControlPanel.ShowBuyDeuterium();
        IAPItemView[] rows = UnityEngine.Object.FindObjectsOfType<IAPItemView>();
        // The deuterium popup shows one row per product, in this order; the first row,
        // "deuterium_100", is clicked.
        Assert.Equal(new[] { "deuterium_100", "deuterium_500", "deuterium_1200" }, rows.Select(r => r.Product.productId));
        rows[0].OnManageClicked();

        // The store refuses the payment with "User canceled.", shown through the texts as
        // "Purchase cancelled.". The balance stays the same and the purchase is no longer active.
        Assert.Equal(deuterium, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
        Assert.False(IAPController.Instance.isIAPActive);
        Assert.Equal("Purchase cancelled.", Label(ActivePopUp, "_alertLabel"));
        // Only the hourly sync of the bases' positions may go out meanwhile.
        Assert.DoesNotContain(_sent, c => !c.ToString().Contains("basesPosition"));
    }

    [Fact]
    public void AnUnknownServerErrorIsReportedToTheDevelopers()
    {
        // No callback is given; the error handling below runs without one.
        AccountSettingsController.SendGetLoginRequest(null);

        Reply("{}", "DB_TIMEOUT");

        // The report to the developers is sent right after the failed request, so it is the second
        // command.
        CommandData report = _sent[1];
        Assert.Equal(ServerCommand.SendMailToDevelopers, report.GetServerCommand());
        Assert.Equal("DB_TIMEOUT", report.GetString("theme"));
        // The report's body names the command that failed.
        Assert.Contains("ListAuthTypesPerUser", report.GetString("body"));
        Assert.NotNull(ActivePopUp.GetComponent<AlertWithButton>());
    }

    [Fact]
    public void ConfirmationPopupAnswersItsCallbackAndCloses()
    {
        var answers = new List<bool>();
        ConfirmationPopup.Show(answers.Add, "Sure?");
        Assert.Equal("Sure?", Label(ActivePopUp, "_confirmationText"));
        ActivePopUp.GetComponent<ConfirmationPopup>().OnNoPressed();
        ConfirmationPopup.Show(answers.Add, "Really?");
        ActivePopUp.GetComponent<ConfirmationPopup>().OnYesPressed();

        Assert.Equal(new[] { false, true }, answers);
        // Both answers closed their popups, so the popup the login opened is on top again.
        Assert.Equal(_atLogin, ActivePopUp);
    }

    [Fact]
    public void InputStringPopupAnswersOnceWithTheTypedTextOrEmptyWhenClosed()
    {
        var answers = new List<string>();
        InputStringPopup.Show(answers.Add, "Name?", "");
        ActivePopUp.transform.Find("_input").GetComponent<UIInput>().text = "Ace";
        ActivePopUp.GetComponent<InputStringPopup>().OnApplyClick();
        InputStringPopup.Show(answers.Add, "Name?", "");
        // Closing without applying answers with an empty string, the second entry expected below.
        ActivePopUp.GetComponent<InputStringPopup>().ClosePopup();

        Assert.Equal(new[] { "Ace", "" }, answers);
        Assert.Equal(_atLogin, ActivePopUp);
    }
}
