/*
 * Connects the game to Steamworks through a single persistent MonoBehaviour. It requests a Steam
 * auth session ticket and turns it into a hex token, unlocks achievements at most once each,
 * uploads a leaderboard score, opens web pages in the Steam overlay, and reports installed DLC to
 * the game server. Start registers the Steamworks callbacks and call results, and does so only
 * when AppGlobalVariables.ForSteam is set. Auth and leaderboard work are two-step: a request
 * stores state in fields, and a later Steam callback reads that state to finish the job. So only
 * one ticket request may be pending at a time, and the last score passed in is the one uploaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Player;
using AstroLords.Quests;
using Steamworks;
using UnityEngine;

/// <summary>
/// Holds one instance, kept across scene loads and reached through the static Instance property;
/// the static helpers do nothing while Instance is null.
/// </summary>
public class SteamController : MonoBehaviour
{
    protected Callback<SteamServersConnected_t> m_SteamServersConnected;
    protected Callback<SteamServerConnectFailure_t> m_SteamServerConnectFailure;
    protected Callback<GetAuthSessionTicketResponse_t> m_GetAuthSessionTicketResponse;
    protected Callback<ValidateAuthTicketResponse_t> m_ValidateAuthTicketResponse;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    private SteamLeaderboard_t m_SteamLeaderboard;
    private SteamLeaderboardEntries_t m_SteamLeaderboardEntries;
    private CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded;
    private CallResult<LeaderboardFindResult_t> LeaderboardFindResult;
    private CallResult<StoreAuthURLResponse_t> OnStoreAuthURLResponseCallResult;

    /// <summary>
    /// Buffer that Steam fills with the ticket; m_pcbTicket receives how many of its bytes were
    /// actually written.
    /// </summary>
    private byte[] m_Ticket;
    private uint m_pcbTicket;
    private HAuthTicket m_HAuthTicket;
    private GameObject m_VoiceLoopback;

    /// <summary>
    /// Set while a ticket request waits for OnGetAuthSessionTicketResponse, because m_Ticket and
    /// the pending callback can serve only one request at a time.
    /// </summary>
    private bool _getAuthTokenInProcess;
    private Action<bool> _onGetAuthTokenResponse;

    public static event Action<string> LoginSuccessfulEvent;
    public static event Action<string> LoginFalledEvent;

    /// <summary>
    /// Achievement names unlocked during this session, each mapped to 1, so a repeated unlock skips
    /// the Steam call before the server data reflects it.
    /// </summary>
    public Dictionary<string, int> localSendedDictionary;

    /// <summary>
    /// Score kept between UpdateLeaderboard and OnLeaderboardFindResult, which uploads it.
    /// </summary>
    private int _points;

    public static SteamController Instance { get; private set; }

    void Awake ()
    {
        // A second copy, for example from reloading the scene that holds this object, is destroyed
        // at once so Instance keeps pointing at the first.
        if ( Instance != null )
        {
            DestroyImmediate ( gameObject );
            return;
        }

        Instance = this;
        DontDestroyOnLoad ( gameObject );
    }

    private void Start()
    {
        // Outside Steam builds no callbacks are created and localSendedDictionary stays null.
        if ( !AppGlobalVariables.ForSteam )
            return;

        m_SteamServersConnected = Callback<SteamServersConnected_t>.Create(OnSteamServersConnected);
        m_SteamServerConnectFailure = Callback<SteamServerConnectFailure_t>.Create(OnSteamServerConnectFailure);
        m_GetAuthSessionTicketResponse = Callback<GetAuthSessionTicketResponse_t>.Create(OnGetAuthSessionTicketResponse);
        m_ValidateAuthTicketResponse = Callback<ValidateAuthTicketResponse_t>.Create(OnValidateAuthTicketResponse);
        OnStoreAuthURLResponseCallResult = CallResult<StoreAuthURLResponse_t>.Create(OnStoreAuthURLResponse);

        Debug.Log("Getting steam auth token subscribed");

        LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
        LeaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);

        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        QuestsModel.Instance.OnQuestStateChanged += UpdateQuest;

        localSendedDictionary = new Dictionary<string, int>();

        m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
    }

    private void UpdateQuest(long changedQuestId, string questName)
    {
        // Only a quest whose status is Completed at the time of the change can unlock an
        // achievement.
        var resultQuest = QuestsModel.Instance.GetQuestByName(questName, false);
        if (resultQuest != null && resultQuest.Status == QuestStatus.Completed)
        {
            SendCompletedQuest(questName);
        }
    }

    public void GetAuthKeyAfterInitialized()
    {
        Debug.Log("Waiting steam initialization, time=" + Time.time);
        // Defers the ticket request until IsSteamInited returns true; no response callback is
        // passed, so the outcome is reported only through the static login events.
        GameController.ExecuteAfterConditionSatisfied(IsSteamInited, () =>
        {
            SendGetAuthKey(null);
        });
    }

    private bool IsSteamInited()
    {
        bool isInited = true;
        // Any exception from the client availability test is treated as Steam not being ready.
        try
        {
            InteropHelp.TestIfAvailableClient();
        }
        catch (Exception)
        {
            isInited = false;
        }

        return isInited;
    }

    public void RenewAuthToken(Action<bool> onResponse)
    {
        SendGetAuthKey(onResponse);
    }

    private void SendGetAuthKey( Action<bool> onResponse)
    {
        Debug.Log("GetAuthKey called, time=" + Time.time);
        // A second request made while one is pending is rejected, and its onResponse is never
        // invoked.
        if (_getAuthTokenInProcess)
        {
            Debug.LogError("Cant call SendGetAuthKey before prev call responses");
            return;
        }

        _getAuthTokenInProcess = true;
        _onGetAuthTokenResponse = onResponse;
        m_Ticket = new byte[1024];
        // Steam answers asynchronously through OnGetAuthSessionTicketResponse, which reads
        // m_Ticket and m_pcbTicket.
        m_HAuthTicket = SteamUser.GetAuthSessionTicket(m_Ticket, 1024, out m_pcbTicket);
    }

    /// <summary>
    /// Returns the text after the last "auth=" in the first argument that contains it, or an empty
    /// string when no argument does; for example "-auth=abc" gives "abc", since 5 is the length of
    /// "auth=".
    /// </summary>
    private string GetAuthKey(string[] arguments)
    {
        Debug.Log("GetAuthKey(string[]) called");
        foreach (string str in arguments)
        {
            if (str.Contains("auth=")) //This format may change
            {
                Debug.Log("Auth key argument found");
                var index = str.LastIndexOf("auth=") + 5;
                return str.Substring(index);
            }
        }
        Debug.Log("We have no authkey");
        return string.Empty;
    }

    private void OnGetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t pCallback)
    {
        // Cleared first, so that a failed request also allows a new one.
        _getAuthTokenInProcess = false;
        Debug.Log("OnGetAuthSessionTicketResponse called, result = " + pCallback.m_eResult);
        if (pCallback.m_eResult != EResult.k_EResultOK)
        {
            if (LoginFalledEvent != null)
                LoginFalledEvent(pCallback.m_eResult.ToString());

            if (_onGetAuthTokenResponse != null)
                _onGetAuthTokenResponse(false);

            return;
        }

        // Only the m_pcbTicket bytes Steam wrote are used; bytes 0x0A, 0x1B become "0A-1B" from
        // BitConverter and then "0A1B" once the dashes are removed.
        byte[] ticketBytes = new byte[m_pcbTicket];
        Array.Copy(m_Ticket, ticketBytes, m_pcbTicket);
        var authToken = BitConverter.ToString(ticketBytes).Replace("-", string.Empty);
        AppGlobalVariables.AuthTokenSteam = authToken;
        Debug.Log("Steam auth token received.");

        if (LoginSuccessfulEvent != null)
            LoginSuccessfulEvent(authToken);

        if (_onGetAuthTokenResponse != null)
            _onGetAuthTokenResponse(true);
    }

    /// <summary>
    /// These connection and validation handlers only log what Steam reports.
    /// </summary>
    private void OnValidateAuthTicketResponse(ValidateAuthTicketResponse_t pCallback)
    {
        Debug.Log("OnValidateAuthTicketResponse");
        Debug.Log("[" + ValidateAuthTicketResponse_t.k_iCallback + " - ValidateAuthTicketResponse] - " + pCallback.m_SteamID + " -- " + pCallback.m_eAuthSessionResponse + " -- " + pCallback.m_OwnerSteamID);
        Debug.Log(pCallback.GetHashCode() + " " + pCallback.m_eAuthSessionResponse + " " + pCallback.m_OwnerSteamID + " " + pCallback.m_SteamID);
    }

    private void OnSteamServersConnected(SteamServersConnected_t pCallback)
    {
        Debug.Log("OnSteamServersConnected");
        Debug.Log("[" + SteamServersConnected_t.k_iCallback + " - SteamServersConnected]");
    }

    private void OnSteamServerConnectFailure(SteamServerConnectFailure_t pCallback)
    {
        Debug.Log("OnSteamServerConnectFailure, result = " + pCallback.m_eResult);
        Debug.Log("[" + SteamServerConnectFailure_t.k_iCallback + " - SteamServerConnectFailure] - " + pCallback.m_eResult);
    }

    private void OnStoreAuthURLResponse(StoreAuthURLResponse_t pCallback, bool bIOFailure)
    {
        Debug.Log("OnStoreAuthURLResponse, result = " + bIOFailure);
        Debug.Log("[" + StoreAuthURLResponse_t.k_iCallback + " - StoreAuthURLResponse] - " + pCallback.m_szURL);
    }

    #region Leaderboard

    #region Achievement Setting And Storing

    /// <summary>
    /// Counts 2 to 6 each map to their own achievement; any other count unlocks nothing.
    /// </summary>
    public static void SetNewCaptain(int count)
    {
        if ( Instance == null )
        {
            return;
        }

        if (count == 2)
        {
            Instance.SetAchievement("setCaptain2");
        }
        else if (count == 3)
        {
            Instance.SetAchievement("setCaptain3");
        }
        else if (count == 4)
        {
            Instance.SetAchievement("setCaptain4");
        }
        else if (count == 5)
        {
            Instance.SetAchievement("setCaptain5");
        }
        else if (count == 6)
        {
            Instance.SetAchievement("setCaptain6");
        }
    }

    /// <summary>
    /// Only counts of exactly 2 or 6 unlock anything.
    /// </summary>
    public static void SetNewAsteroid(int count)
    {
        if ( Instance == null )
        {
            return;
        }

        if (count == 2)
        {
            Instance.SetAchievement("setAsteroid2");
        }
        else if (count == 6)
        {
            Instance.SetAchievement("setAsteroid6");
        }
    }

    public void SendActionUserCompleteTutorial()
    {
        SetAchievement("UserCompleteTutorial");
    }

    public void SendUserReachedMiddleTutorial()
    {
        SetAchievement("UserReachedMiddleTutorial");
    }


    /// <summary>
    /// Only levels of exactly 5, 10 or 50 match, so a jump from level 4 to level 6 unlocks nothing.
    /// </summary>
    public static void SendGeneralLevelUp(int level)
    {
        if ( Instance == null )
        {
            return;
        }

        if (level == 5)
            Instance.SetAchievement("GeneralLevelUp5level");

        if (level == 10)
            Instance.SetAchievement("GeneralLevelUp10level");

        if (level == 50)
            Instance.SetAchievement("GeneralLevelUp50level");
    }

    public void SendUpgradeMainBuidingToLevel (int level)
    {
        // Every level of 10 or more triggers the call; SetAchievement filters out the repeats.
        if (level >= 10)
            SetAchievement("UpgradeMainBuidingToLevel10");
    }

    public void SendCompletedQuest (string quest)
    {
        // The quest name is mapped to an achievement name through the visualization config.
        string achievement = QuestsVisualizationConfig.Instance.GetSteamAchivementName(quest);

        // No associated achievement for finished quest
        if (string.IsNullOrEmpty(achievement))
        {
            return;
        }

        SetAchievement(achievement);
    }

    /// <summary>
    /// Unlocks an achievement once. It skips the Steam call when the name is already saved as
    /// client data on the server or recorded locally. When Steam accepts the name, it is recorded
    /// in both places and the stats are stored. When Steam refuses, nothing is recorded, so a later
    /// call tries again.
    /// </summary>
    public void SetAchievement(string achi)
    {
        print("!!!!!!!!!!!!!!!!!!!!!!SetAchievement() - " + QuestsController.GetClientDataIntOnServer(achi));

        if ( !AppGlobalVariables.ForSteam )
            return;

        if (QuestsController.ClientDataOnServerExists(achi) || localSendedDictionary.ContainsKey(achi))
            return;


        bool setResult = SteamUserStats.SetAchievement(achi);
        print("!!!!!!!!!!!!!!!!!!!!!!SetAchievement() - " + setResult);
        if (setResult)
        {
            // Add cannot meet a duplicate here, because the ContainsKey check above already
            // returned for one.
            localSendedDictionary.Add(achi, 1);
            QuestsController.SaveClientDataOnServer(achi, 1);
            StoreStats();
        }
    }

    private void StoreStats()
    {
        // The result of the store is only logged; completion arrives in OnUserAchievementStored.
        bool storeResult = (SteamUserStats.StoreStats());
        print("StoreStats() - " + storeResult);
    }

    private void OnUserAchievementStored(UserAchievementStored_t pCallback)
    {
        Debug.Log("[" + UserAchievementStored_t.k_iCallback + " - UserAchievementStored] - " + pCallback.m_nGameID + " -- " + pCallback.m_bGroupAchievement + " -- " + pCallback.m_rgchAchievementName + " -- " + pCallback.m_nCurProgress + " -- " + pCallback.m_nMaxProgress);
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        Debug.Log("[" + UserStatsReceived_t.k_iCallback + " - UserStatsReceived] - " + pCallback.m_nGameID + " -- " + pCallback.m_eResult + " -- " + pCallback.m_steamIDUser);
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + 1102 + " - UserStatsReceived] - " + pCallback.m_nGameID + " -- " + pCallback.m_eResult + " -- " + pCallback.m_steamIDUser);
    }

    #endregion

    #region LeaderBoard

    /// <summary>
    /// Saves the score and asks Steam to find the "OverAll" board; the upload happens in
    /// OnLeaderboardFindResult, which reads _points when the result arrives. The cast truncates, so
    /// 12.9 becomes 12.
    /// </summary>
    public static void UpdateLeaderboard(float points)
    {
        if ( Instance == null )
        {
            return;
        }

        if ( !AppGlobalVariables.ForSteam )
            return;

        Instance._points = (int)points;
        var hSteamAPICall = SteamUserStats.FindLeaderboard("OverAll");

        Instance.LeaderboardFindResult.Set(hSteamAPICall);
        print("FindLeaderboard(\"Feet Traveled\") - " + hSteamAPICall);
    }

    private void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " + pCallback.m_bSuccess + " -- " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_nScore + " -- " + pCallback.m_bScoreChanged + " -- " + pCallback.m_nGlobalRankNew + " -- " + pCallback.m_nGlobalRankPrevious);
    }

    private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + LeaderboardFindResult_t.k_iCallback + " - LeaderboardFindResult] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_bLeaderboardFound);
        // The found flag is a byte, and any nonzero value means found; when the board is not
        // found, nothing is uploaded.
        if (pCallback.m_bLeaderboardFound != 0)
        {
            m_SteamLeaderboard = pCallback.m_hSteamLeaderboard;
            // ForceUpdate makes Steam replace the stored score even when the new one is lower.
            SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, _points, null, 0);
            LeaderboardScoreUploaded.Set(hSteamAPICall);
            print("UploadLeaderboardScore(" + m_SteamLeaderboard + ", ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, " + _points + ", null, 0) - " + hSteamAPICall);
        }
    }

    #endregion

    #endregion

    public void OpenUrl(string Url)
    {
        if (!AppGlobalVariables.ForSteam)
            return;

        // Steam gives no direct failure for a disabled overlay, so the overlay's activation state
        // is watched for a short time instead.
        SteamFriends.ActivateGameOverlayToWebPage(Url);

        // The coroutine runs on MonoBehaviourInstance, and the alert is shown only when the
        // overlay never became active.
        MonoBehaviourInstance.Instance.StartCoroutine(CheckOverlayActivation(activationeHappened =>
        {
            if (!activationeHappened)
                PopUpController.Instance.showAlertWithMessageKey("STEAM_URL_OPEN_ERROR_OVERLAY_DISABLED");
        }));

    }

    /// <summary>
    /// Checks OverlayActive before each end-of-frame wait and adds up frame time until 1.7 seconds
    /// have passed, roughly 102 frames at 60 fps. If the overlay is already active when the
    /// coroutine starts, it reports true at once.
    /// </summary>
    private IEnumerator CheckOverlayActivation(Action<bool> onResponse)
    {
        float elapsedTime = 0;
        do
        {
            if (OverlayActive)
            {
                if (onResponse != null)
                    onResponse(true);

                yield break;
            }

            yield return new WaitForEndOfFrame();
            elapsedTime += Time.deltaTime;

        } while (elapsedTime < 1.7f);
        if (onResponse != null)
            onResponse(false);
    }

    public bool OverlayActive { get; private set; }
    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        Debug.Log("[" + GameOverlayActivated_t.k_iCallback + " - GameOverlayActivated] - " + pCallback.m_bActive);
        // Steam reports the state as a byte, and any nonzero value means active.
        OverlayActive = (pCallback.m_bActive == 0) ? false : true;
    }

    /// <summary>
    /// Steps through every DLC index Steam lists and tells the server about each DLC that is
    /// installed locally but missing from the server's "ALL_STEAM_DLC_IDS" list. The list is
    /// fetched again on each pass and compared as decimal strings. A null list counts as unknown,
    /// so every installed DLC is reported.
    /// </summary>
    public static void NotifyServerAboutBoughtDLC()
    {
        int numDLCs = SteamApps.GetDLCCount();

        for (int i = 0; i < numDLCs; i++)
        {
            AppId_t appId;
            bool available;
            string name;
            bool success = SteamApps.BGetDLCDataByIndex(i, out appId, out available, out name, 2048);

            bool installed = SteamApps.BIsDlcInstalled(appId);
            bool locallyInstalled = installed;

            ArrayList allDLClientDataAppIds = QuestsController.GetClientDataArrayOnServer("ALL_STEAM_DLC_IDS");

            string dlcInString = appId.m_AppId.ToString();
            bool serverKnowsAboutDlc = allDLClientDataAppIds != null && 
                                       allDLClientDataAppIds.Contains(dlcInString);

            if (locallyInstalled && !serverKnowsAboutDlc)
            {
                NotifyServerAboutBoughtDLC(appId);
            }
        }
    }

    private static void NotifyServerAboutBoughtDLC(AppId_t appId)
    {
        // Posts the player's SteamID and the DLC app id as form fields; the coroutine runs on
        // Instance, so Instance must exist.
        string url = ConfigMaster.SteamIAPURL;
        Debug.Log("NotifyServerAboutBoughtDLC to " + url);

        WWWForm form = new WWWForm();
        form.AddField("steamid", SteamUser.GetSteamID().m_SteamID.ToString());
        form.AddField("dlcId",appId.m_AppId.ToString());
        WWW www = new WWW(url, form);
        Instance.StartCoroutine(NotifyingServerAboutBoughtDLC(www));
    }

    private static IEnumerator NotifyingServerAboutBoughtDLC(WWW www)
    {
        // Waits until the request finishes, then disposes it; the server's response is not read.
        yield return www;
        www.Dispose();
    }

    public static void OnLogin()
    {
        if ( !AppGlobalVariables.ForSteam )
            return;

        // The asteroid achievement is checked only when the base on screen belongs to the
        // logged-in player.
        if (BaseView2.ShownPlayer.Id == PlayerModel.CurrPlayer.Id)
            SetNewAsteroid(Assets.Scripts.Base.Logic.BaseModel.BasesCount);

        NotifyServerAboutBoughtDLC();
    }

}
