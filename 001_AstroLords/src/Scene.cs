/*
 * Holds scene names and drives scene switching. LoadScene hands the switch to the loading
 * controller and remembers the target name until the completion callback clears it. When the
 * module system is on, CurrentScene reports any scene other than base as login. LoadScene returns
 * early if the target is already current, still running the caller's callback, and refuses scenes
 * the UI strategy denies. LoadSceneWithData stores a scene and arguments and listens for facade
 * instance changes until that scene is current.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Tutorial;

public static class Scene
{
    public const string Login = "login";
    public const int intLogin = 0;
    public const string Base = "base";
    public const string Hangar = "hangar";
    public const string Fight = "fight";
    public const string Shop = "shop";
    public const string PremiumServices = "premiumServices";
    public const string Buffs = "buffs";
    public const string Science = "science";
    public const string OortCloud = "oortCloud";
    public const string Auction = "auction";
    public const string Missions = "missions";
    public const string Profile = "profile";
    public const string Rating = "rating";
    public const string InternalMail = "internalMail";
    public const string Diplomacy = "diplomacy";
    public const string Clan = "clan";
    public const string EventsQuests = "eventsQuests";
    public const string Loading = "loading";
    public const string Trade = "trade";
    public const string Lords = "lords";
    public const string ServerInfo = "serverInfo";
    public const string Tutorial = "Tutorial";
    public const string UnitTest = "UnitTest";
    public const string Quests = "Quests";

    public const string CameraControlling = "CameraControlling";

    public const string DebugPanel = "debugPanel";
    public const string DebugPage = "DebugPage";
    public const string BattleConfiguration = "BattleConfiguration";

    public const string News = "News";

    public static string CurrentScene
    {        
        get 
        {
            // With modules on, only "base" is reported as itself; for example, a loaded "hangar"
            // reads as "login".
            if (AppGlobalVariables.isUseModuleSystem)
                return Application.loadedLevelName == Scene.Base ? Application.loadedLevelName : Scene.Login;
            else
                return Application.loadedLevelName; 
        }
    }

    public static string CurrentSceneName
    {
        get
        {
            return Application.loadedLevelName; 
        }
    }
    
    public static string LoadedSceneName
    {
        get
        {
            return LoadingSceneController.Instance.LoadingSceneName;
        }
    }

    public static bool CanSceneBeLoaded(string scene)
    {
        return Application.CanStreamedLevelBeLoaded(scene);
    }

    private static string _loadingSceneName;
    /// <summary>
    /// While a LoadScene is in flight this is the scene being loaded; otherwise it is the loaded
    /// level.
    /// </summary>
    public static string TargetScene
    {
        get
        {
            if (string.IsNullOrEmpty(_loadingSceneName))
                return CurrentSceneName;
            else
                return _loadingSceneName;
        }
    }

    public static event Action<string> OnSceneLoad;
    public static event Action OnSceneChangingStarted;

    public static void LoadScene(string scene, bool downloaderCanExistAlready = false, bool canLoadFromSameScene = false, Action OnSceneLoaded = null)
    {
        Debug.Log("Scene.LoadScene " + scene + " from scene " + CurrentSceneName);
        if (EventsQuestsView.Instance != null)
            EventsQuestsView.Instance.OnClosePressed();

        if (QualityResourcesController.LowOnMemory && SoundController.Instance != null)
        {
            SoundController.Instance.StopMusicInstantly();
        }

        // Every call removes a pending LoadSceneWithData listener, so a plain LoadScene cancels
        // it. LoadSceneWithData adds the listener back right after its own LoadScene call.
        AppFacade.OnInstanceChange -= OnInstanceChange;
        // Because this uses CurrentScene, with modules on a request for "login" while any non-base
        // level is loaded counts as already loaded, unless canLoadFromSameScene is set.
        if (CurrentScene == scene && !canLoadFromSameScene)
        {
            Debug.Log(scene + " already loaded!");
            if (OnSceneLoaded != null)
                OnSceneLoaded();

            return;
        }

        if (!AppGlobalVariables.getUIStrategy.isAccessToLoadScene(scene))
        {
                Debug.Log("Access denies for scene " + scene);
            return;
        }

        if (OnSceneChangingStarted != null)
                OnSceneChangingStarted();

        // Set before loading starts so TargetScene reports the new scene during the load. The
        // completion callback clears it before raising OnSceneLoad and the caller's callback.
        _loadingSceneName = scene;
        Dialog.RemoveEventListeners();

        LoadingSceneController.Instance.LoadScene(scene, CurrentScene,
            () =>
            {
                _loadingSceneName = null;
                
                if (OnSceneLoad != null)
                    OnSceneLoad(scene);
                
                if (OnSceneLoaded != null)
                    OnSceneLoaded();
            }, downloaderCanExistAlready);
    }

    static string _neededScene;
    static object[] _args;
    public static void LoadSceneWithData(string scene, params object[] args)
    {
        _args = args;
        _neededScene = scene;
        Scene.LoadScene(scene, false);
        AppFacade.OnInstanceChange += OnInstanceChange;
    }

    /// <summary>
    /// Runs on each facade instance change until the current scene matches the requested one. It
    /// then unsubscribes, resets the stored scene to login and drops the arguments.
    /// </summary>
    public static void OnInstanceChange()
    {
        if (CurrentScene != _neededScene)
            return;

        GameObject sndReceiver = AppFacade.isExistFacade ? AppFacade.UiSendMessageReceiver : null;

        AppFacade.OnInstanceChange -= OnInstanceChange;
        _neededScene = Scene.Login;
        _args = null;
    }

    public static void LoadSceneAdditiveAsync(string scene)
    {
        Dialog.RemoveEventListeners();
        Application.LoadLevelAdditive(scene);
    }

    public static bool IsSceneChanging
    {
        get
        {
            // True while the loading controller reports a non-empty scene name.
            return !string.IsNullOrEmpty(LoadedSceneName);
        }

    }
}
