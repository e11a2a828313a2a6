/*
 * Tests the config download and two kinds of engine objects. For the download, one shared fixture
 * copies the data folder's JSON files and a two-language text table into a fresh temporary folder.
 * It serves that folder from a GameServer on loopback and downloads it once through
 * ConfigController. It then stops the server, resets the engine and deletes the folder, so only
 * the parsed configs stay behind, and the fixture's Dispose clears them. Each download test sets
 * the client language to RU before checking which text a key resolves to. The scene tests reset
 * the singletons and the engine before and after each test, then check scene loading, a bound
 * model, platform flags and the scene popup stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using AstroLords.Domain;
using BindingDynamicAssembly;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// Configs and texts downloaded from the config server (the server stand-in on loopback).
[Collection("Engine")]
public class ConfigDownloadTests : IClassFixture<ConfigDownloadTests.DownloadedConfigs>
{
    private readonly DownloadedConfigs _configs;

    public ConfigDownloadTests(DownloadedConfigs configs)
    {
        _configs = configs;
        // Set anew for each test, because the fixture is shared but the test class is built for
        // every test.
        AppGlobalVariables.ClientLanguage = "RU";
    }

    [Fact]
    public void DownloadedConfigsAreParsedIntoTheirClasses()
    {
        Assert.True(_configs.Completed);
        // A field read from the parsed auction config shows that the JSON was mapped onto its
        // class.
        Assert.Equal(3600000L, ConfigController.Instance.getConfig<AuctionConfigInfo>().lotGenerationTimeInterval);
    }

    [Fact]
    public void KeysAndKeyFormatsResolveInTheClientLanguage()
    {
        Assert.Equal("Синие", AstroLordsLocalization.getValue("BATTLE_TEAM_BLUE"));
        // The format fills "{0}" with "RAID", giving the key MISSION_TYPE_TITLE_RAID, which the RU
        // table holds as "Налёт".
        Assert.Equal("Налёт", AstroLordsLocalization.getFormat("MISSION_TYPE_TITLE_{0}", "RAID"));
    }

    [Fact]
    public void AKeyMissingInTheLanguageFallsBackToEnglishThenToTheKeyItself()
    {
        // The RU table lacks GAME_WEAPON_CATEGORY_LASERS, so the EN value is used. NO_SUCH_KEY is
        // in neither table, so the key itself comes back and KeyExists says false.
        Assert.Equal("Lasers", AstroLordsLocalization.GetWeaponCategoryName(WeaponCategory.LASERS));
        Assert.Equal("NO_SUCH_KEY", AstroLordsLocalization.getValue("NO_SUCH_KEY"));
        Assert.False(AstroLordsLocalization.KeyExists("NO_SUCH_KEY"));
    }

    // The stand-in's data/ folder plus one localization table, served on loopback and downloaded
    // once through ConfigController with the engine running the download coroutines.
    public sealed class DownloadedConfigs : IDisposable
    {
        private const string Texts = "{\"RU\": {\"BATTLE_TEAM_BLUE\": \"Синие\", \"MISSION_TYPE_TITLE_RAID\": \"Налёт\"},"
            + " \"EN\": {\"BATTLE_TEAM_BLUE\": \"Blue\", \"GAME_WEAPON_CATEGORY_LASERS\": \"Lasers\"}}";

        /// <summary>
        /// Records whether the download finished in time; the fixture does not throw on a timeout,
        /// so the first test's assert reports it.
        /// </summary>
        public readonly bool Completed;

        public DownloadedConfigs()
        {
            // A new GUID-named folder per fixture, so the non-overwriting copy below never meets
            // an old file.
            string dir = Path.Combine(Path.GetTempPath(), "configs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), "*.json"))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            File.WriteAllText(Path.Combine(dir, "LocalizationUI.json"), Texts);

            var server = new GameServer(dir) { Log = _ => { } };
            server.Start();
            try
            {
                // The engine is reset before MonoBehaviourInstance is placed, because that
                // instance runs the download coroutines.
                StandInEngine.Reset();
                ConfigController.ClearConfigs();
                AppGlobalVariables.ConfigServer = server.ConfigServerUrl;
                StandInEngine.Place<MonoBehaviourInstance>("MonoBehaviourInstance");
                ConfigController.Instance.DownloadConfigs();
                Completed = StandInEngine.RunUntil(() => ConfigController.Instance.IsDownloadedAllConfigs, 30f);
            }
            finally
            {
                // Runs even when the download timed out, so neither the server, the engine
                // objects, the config URL nor the temporary files outlive the fixture; the configs
                // already parsed stay in ConfigController.
                server.Stop();
                StandInEngine.Reset();
                AppGlobalVariables.ConfigServer = string.Empty;
                Directory.Delete(dir, true);
            }
        }

        public void Dispose()
        {
            ConfigController.ClearConfigs();
        }
    }
}

// Scene loading and scene controllers placed in the engine.
[Collection("Engine")]
public class SceneControllerTests : IDisposable
{
    /// <summary>
    /// Reset at both ends, so singletons left by other tests in the "Engine" collection cannot leak
    /// into these tests, or these tests' into theirs.
    /// </summary>
    public SceneControllerTests() { Reset(); }

    public void Dispose() { Reset(); }

    [Fact]
    public void LoadSceneLoadsTheLevelAndCallsBack()
    {
        // The Hangar scene is registered with an empty setup, so that LoadScene has a level to
        // load.
        StandInEngine.RegisterScene(Scene.Hangar, () => { });
        bool loaded = false;

        LoadingSceneController.Instance.LoadScene(Scene.Hangar, Scene.Base, () => loaded = true, false);

        Assert.True(StandInEngine.RunUntil(() => loaded, 5f));
        Assert.Equal(Scene.Hangar, Application.loadedLevelName);
    }

    [Fact]
    public void ASceneControllersModelIsTheBindingSubclassShownUnderIt()
    {
        var controller = StandInEngine.Place<DiplomacyController>("Diplomacy");
        UILabel label = DataBindingTests.PlaceLabel("Diplomacy/Spies", "spies");

        // The label updates as soon as the field is set, without running a frame, because the
        // bound model pushes the change to it.
        controller.model.spies = 4;

        Assert.IsType<BindingDiplomacyModel>(controller.model);
        Assert.Equal("4", label.text);
    }

    [Fact]
    public void APlatformDependentObjectFollowsTheFlagsOfThePlatformItRunsOn()
    {
        try
        {
            StandInEngine.Platform = RuntimePlatform.IPhonePlayer;
            Assert.False(StandInEngine.Place<PlatformDependent>("OnIOS")._objToControl.activeSelf); // disableOnIOS by default
            StandInEngine.Platform = RuntimePlatform.WindowsPlayer;
            Assert.True(StandInEngine.Place<PlatformDependent>("OnWindows")._objToControl.activeSelf);
        }
        finally
        {
            // Restores the platform even when an assert fails, because later tests in the
            // collection expect WindowsPlayer.
            StandInEngine.Platform = RuntimePlatform.WindowsPlayer;
        }
    }

    [Fact]
    public void UnregisteringAGroupOfScenePopUpsTakesOnlyItsOwnOffTheStack()
    {
        var popUps = StandInEngine.Place<ExistingPopUpController>("PopUps");
        popUps.RegisterPopUp(new[] { new GameObject("Shop") }, "shop");
        popUps.RegisterPopUp(new[] { new GameObject("Mail") }, "mail");
        popUps.OpenPopUp("Mail", new List<GameObject>());
        // Shop is opened last and so lies above Mail on the stack.
        popUps.OpenPopUp("Shop", new List<GameObject>());

        // Removing the "shop" group takes only Shop off the stack, so closing Mail still succeeds
        // and returns true.
        popUps.UnRegisterPopUp("shop");

        Assert.True(popUps.ClosePopUp("Mail"));
    }

    private static void Reset()
    {
        // The singletons are destroyed before the engine reset.
        AppFacade.DestroyMonoSingleton();
        StandInEngine.Reset();
    }
}
