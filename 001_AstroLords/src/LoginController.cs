/*
 * Runs the login sequence as a set of concurrent states in a static list: each step adds its state
 * when it starts and removes it in its callback. After the master config loads, version-config
 * loading, server connection and the update check start together. Config download and login begin
 * only once the first two have finished without error. ReadyToShowBase is added when the list is
 * otherwise empty. A failure adds UnresolvableError, which is never removed and blocks further
 * progress, while a failed login retries instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using UnityEngine;

public class LoginController
{
    public enum State
    {
		NotInited,
        LoadingMasterConfig,
        CheckingUpdates,
        LoadingVersionConfig,
        LoadingConfigs,
		ConnectingToGameServers,
        LoggingIn,
        ServerReadyWaiting,
        ReadyToShowBase,
        UnresolvableError
	}

    /// <summary>
    /// Starts as NotInited, which stays until OnLoginSceneLoaded clears the list. Until then
    /// neither readiness check can pass.
    /// </summary>
    private static List<State> _currStates = new List<State> { State.NotInited };

    static void AddState(State state)
    {
        // AddState allows each state at most once. The failure paths add UnresolvableError
        // directly to the list, bypassing this check, so it can appear more than once.
        AppUtils.Assert(!_currStates.Contains(state), "Cant add already contained state");
        _currStates.Add(state);
        Debug.Log(string.Format("LoginController.AddState( {0} ), states = ({1})", state, StatesString()));
    }

    static void RemoveState(State state)
    {
        AppUtils.Assert(_currStates.Contains(state), "Cant remove not contained state " + state.ToString());
        _currStates.Remove(state);
        Debug.Log(string.Format("LoginController.RemoveState( {0} ), states = ({1})", state, StatesString()));
    }

    /// <summary>
    /// Builds the comma-separated list used in the log lines, for example "LoadingVersionConfig,
    /// ConnectingToGameServers".
    /// </summary>
    static string StatesString()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < _currStates.Count; ++i)
        {
            if (i > 0)
            {
                sb.Append(", ");
            } 
            sb.Append(_currStates[i]);
        }
        return sb.ToString();
    }

    public static bool IsReadyToShowBase { get { return _currStates.Contains(State.ReadyToShowBase); } }
    private static bool _autoLogin;
    public static bool AutoLogin { get { return _autoLogin; } set { _autoLogin = value; } }

    /// <summary>
    /// Clearing drops NotInited and any states left from an earlier attempt before the chain
    /// restarts. The assertion requires the login scene to be the loaded level.
    /// </summary>
    public static void OnLoginSceneLoaded()
	{
		AppUtils.Assert(Scene.CurrentSceneName == Scene.Login, "OnLoginSceneLoaded should be called from login scene.");
        _currStates.Clear();
        StartLoadingMasterConfig();
	}

    /// <summary>
    /// Only adds LoggingIn and starts authentication, skipping configs and connection. On success
    /// OnLoggingInFinished continues to the server-ready wait as on first login.
    /// </summary>
    public static void StartReconnect()
    {
        StartLoggingIn();
    }

    public static void Update()
    {
    }

    static void StartLoadingMasterConfig()
    {
        AddState(State.LoadingMasterConfig);
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.StartLoadingMasterConfig");
        Assets.Scripts.Client.NetworkClient.StartMasterConfigDownloading(OnMasterConfigLoadingFinished);
    }

    public static void OnMasterConfigLoadingFinished(bool success, String error)
    {
        RemoveState(State.LoadingMasterConfig);
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.OnMasterConfigLoadingFinished");
        // The three branches started here each end in OnReadyForLogin or OnReadyForShowBase, and
        // both check the list before going further.
        if (success)
        {
            StartLoadingVersionConfig();
            StartConnectingToGameServers();
            StartCheckingUpdates();
            DLC.Instance.Init();
            BuildingsPoolManager.OnLoginSceneInited();
        }
        else
        {
            _currStates.Add(State.UnresolvableError);
            PopUpController.Instance.showAlertWithMessageKey(error);
            Assets.Scripts.Client.NetworkClient.DisableNetworkUpdate(true);
            // Only a missing master-config version closes the application, three seconds after the
            // alert. Other errors leave it open with network updates disabled.
            if (error == AppGlobalConstants.ErrorCodes.NoMasterConfigVersion)
            {
                MonoBehaviourInstance.ExecuteAfterDelay(3, () =>
                {
                    Application.Quit();
                });
            }
        }
    }
    
    static void StartCheckingUpdates()
    {
        AddState(State.CheckingUpdates);
        // The update check finishes synchronously with success, so CheckingUpdates is added and
        // removed within this call. OnReadyForShowBase then returns, because the other branches
        // are still listed.
        OnNoUpdaterRequired(true, string.Empty);
    }
    
    static void OnNoUpdaterRequired(bool success, String error)
    {
        RemoveState(State.CheckingUpdates);
        if (!success)
        {
            _currStates.Add(State.UnresolvableError);
            return;
        }
        OnReadyForShowBase();
    }

    // Подключение к серверам игры. 
    static void StartConnectingToGameServers()
    {
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.StartConnectingToGameServers");
        AddState(State.ConnectingToGameServers);
        Assets.Scripts.Client.NetworkClient.ConnectIfNotConnected(OnConnected);
    }

    static void OnConnected(bool success, String error)
    {
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.OnConnected");
        RemoveState(State.ConnectingToGameServers);
        if (!success)
        {
            _currStates.Add(State.UnresolvableError);
			PopUpController.Instance.showAlertWithMessageKey(error);
			return;
        }
        OnReadyForLogin();
    }

    // Корректная версия для работы с текущей версией конфигов на сервере
    static void StartLoadingVersionConfig()
    {
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.StartLoadingVersionConfig");
        AddState(State.LoadingVersionConfig);
        ConfigController.StartActualizeConfigVersion(OnVersionConfigLoadingFinished);
    }

    static void OnVersionConfigLoadingFinished(bool success, String error)
    {
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.OnVersionConfigLoadingFinished");
        RemoveState(State.LoadingVersionConfig);
        if (!success)
        {
            _currStates.Add(State.UnresolvableError);
            PopUpController.Instance.showAlertWithMessageKey(error);
            return;
        }
        OnReadyForLogin();
    }

    /// <summary>
    /// Both the version-config callback and the connection callback end here. Only the later of the
    /// two finds neither state in the list, so configs and login start after both are done, and
    /// never after a recorded error.
    /// </summary>
    static void OnReadyForLogin()
    {
        if (_currStates.Contains(State.UnresolvableError) || 
            _currStates.Contains(State.LoadingVersionConfig) ||
            _currStates.Contains(State.ConnectingToGameServers) ||
            _currStates.Contains(State.LoadingMasterConfig))
        {
            return;
        }
        StartLoadingConfigs();
        StartLoggingIn();
    }
    
    static void StartLoadingConfigs()
    {
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.StartLoadingConfigs");
        AddState(State.LoadingConfigs);
        // The handler is removed again in OnConfigsLoadingFinished, so a later download event
        // cannot call RemoveState for LoadingConfigs a second time.
        ConfigController.Instance.OnDownloadConfigCompleteEvent += OnConfigsLoadingFinished;
        LoginClient.StartDownloadingConfigs();
    }

    public static void OnConfigsLoadingFinished()
    {
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.OnConfigsLoadingFinished");
        ConfigController.Instance.OnDownloadConfigCompleteEvent -= OnConfigsLoadingFinished;
        RemoveState(State.LoadingConfigs);
        OnReadyForShowBase();
    }
  
    /// <summary>
    /// Picks the authentication path from flags checked in order, and the first flag that is set
    /// wins. A build with none of them uses the web start when running as a web player and login
    /// with password otherwise.
    /// </summary>
    static void StartLoggingIn()
    {
        AddState(State.LoggingIn);
        AuthType authType;
        if (AppGlobalVariables.ForEvvitra)
        {
            if (Application.isWebPlayer)
            {
                authType = AuthType.UNKNOWN;
                LoginClient.Instance.StartGameFromWeb();
            }
            else
            {
                authType = AuthType.LAUNCHER;
                LoginClient.Instance.LoginViaEvvitraLauncher();
            }
        }
        else if(AppGlobalVariables.ForNorviVel) {
            if(Application.isWebPlayer) {
                authType = AuthType.UNKNOWN;
                LoginClient.Instance.StartGameFromWeb();
            } else {
                authType = AuthType.LAUNCHER;
                LoginClient.Instance.LoginViaNorviVelLauncher();
            }
        }
        else if (AppGlobalVariables.ForSteam)
        {
            authType = AuthType.STEAM;
            SteamController.Instance.GetAuthKeyAfterInitialized();
        }
        else if (AppGlobalVariables.ForZenteNex)
        {
            authType = AuthType.UNKNOWN;
            LoginClient.Instance.StartGameFromWeb();
        }
        else if(Application.isWebPlayer)
        {
            authType = AuthType.UNKNOWN;
            LoginClient.Instance.StartGameFromWeb();
        }
        else
        {
            authType = AuthType.LOGIN;
            LoginClient.StartAuthViaLoginPass();
        }
    }

    public static void OnLoggingInFinished(bool success, String error)
    {
        RemoveState(State.LoggingIn);
        // A failure shows the error and calls StartLoggingIn again, which re-adds LoggingIn. The
        // chain cannot get past this step until a login succeeds.
        if (!success)
        {
            PopUpController.Instance.showAlertWithMessageKey(error);
            StartLoggingIn();
            return;
        }
        StartServerReadyWaiting();
    }
    
    static void StartServerReadyWaiting()
    {
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.StartServerReadyWaiting");
        AddState(State.ServerReadyWaiting);
        LoginClient.SendServerReadyAfterLogin(OnServerReadyReceived);
    }
    
    static void OnServerReadyReceived(bool success, String error)
    {
        ProblemLoggerController.PerformanceLogAddTimestamp("LoginController.OnServerReadyReceived");
        RemoveState(State.ServerReadyWaiting);
        OnReadyForShowBase();
    }

    static void OnReadyForShowBase()
    {
        // For example, if LoadingConfigs is still listed when the server-ready reply arrives, this
        // returns. The config callback adds ReadyToShowBase later, once it finds the list empty.
        if (_currStates.Count > 0)
        {
            return;
        }
        AddState(State.ReadyToShowBase);
    }
}
