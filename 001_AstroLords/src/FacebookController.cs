/*
 * Wraps the Facebook SDK for login, friend fetching, invitations and score posting, and links the
 * Facebook account to the game server. One persistent instance initialises the SDK in Start. A
 * successful login raises LoginSuccessfulEvent and loads friends into FacebookModel. When a game
 * player exists, it also sends the access token to the server and requests that player's rating.
 * The rating reply flows through OnRatingReceived into a score post, and after a game login the
 * same rating request runs if Facebook is already logged in. Server replies for invites, rewards
 * and account links arrive through NetworkCommandsProcessor events that stay attached while the
 * object is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;
using AstroLords.Services;
using Facebook;
using LitJson;
using UnityEngine;
using AstroLords.Player;
using AstroLords.UI;

public class FacebookController : MonoBehaviour {

    // The heart of the Unity <-> Facebook meld is Unity's FB.API.

    // FB.API takes a Graph API API call and does its magic all on top of our current app session.
    // For more info see the Graph API documentation:
    // http://developers.facebook.com/docs/reference/api/

    // FB.API talks to any of the Graph API endpoints, so you can access friends' data, upload photos, and so much more.

    //	Changes in Session information should trigger events.
    //	Those that subscribe to those events will be called when they happen.
    //	To subscribe the use "+=", to unsubscribe, use "-=".
    public static event Action<string> LoginSuccessfulEvent;
    public static event Action LoginCancelledEvent;

    private const bool EnabledOnPlatform = true;
    /// <summary>
    /// Set only in OnInitComplete; IsInit exposes it, and CallFBInit checks it to avoid calling
    /// FB.Init twice from the same instance.
    /// </summary>
    private bool _isInit;

    public static FacebookController Instance { get; private set; }

    void Awake()
    {
        // Replaces any earlier singleton by destroying its GameObject. _isInit is per instance, so
        // the replacement starts at false and initialises the SDK again in its Start.
        if (Instance != null) {
            Destroy(Instance.gameObject);
            Instance = null;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start () {
        CallFBInit ();
	}

    void OnEnable()
    {
        NetworkCommandsProcessor.Instance.OnSaveExternalInvite += OnSaveExternalInvite;
        NetworkCommandsProcessor.Instance.OnActivateExternalInviteAward += OnActivateExternalInviteAward;
        NetworkCommandsProcessor.Instance.OnSetOnceFacebookId += OnSetOnceFacebookId;
        NetworkCommandsProcessor.Instance.OnResetExternalIdLink += OnResetExternalIdLink;
        NetworkCommandsProcessor.Instance.OnGetRatingPageResponse += OnRatingReceived;
        LoginService.OnLoginComplete += OnLoginComplete;
    }

    void OnDisable()
    {
        NetworkCommandsProcessor.Instance.OnSaveExternalInvite -= OnSaveExternalInvite;
        NetworkCommandsProcessor.Instance.OnActivateExternalInviteAward -= OnActivateExternalInviteAward;
        NetworkCommandsProcessor.Instance.OnSetOnceFacebookId -= OnSetOnceFacebookId;
        NetworkCommandsProcessor.Instance.OnResetExternalIdLink -= OnResetExternalIdLink;
        NetworkCommandsProcessor.Instance.OnGetRatingPageResponse -= OnRatingReceived;
        LoginService.OnLoginComplete -= OnLoginComplete;
    }

    public bool IsInit
    {
        get { return _isInit; }
    }

    //	     :: INIT ::
    //
    //	Initializes the plugin.
    //	This method is necessary for the library to operate.
    void CallFBInit()
    {
        if (!_isInit)
        {
            FB.Init(OnInitComplete, OnHideUnity);
        }
    }

    private void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        _isInit = true;
        // An app activation is reported every time initialisation completes.
        CallFBPublishInstall();
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }

    //	     :: LOG IN / OUT ::
    //
    //  Log In method, sets permission scope.
    void CallFBLogin() {
        Debug.Log("CallFBLogin");
        FB.Login("publish_actions", LoginCallback);
    }
    
    void LoginCallback(FBResult result) {
        // There are three outcomes. An SDK error is only logged. No error but not logged in counts
        // as a cancel and raises LoginCancelledEvent. Anything else is a success.
        if (result.Error != null) {
            Debug.LogError("Error Response:\n" + result.Error);
        } else if (!FB.IsLoggedIn) {
            Debug.Log("Login cancelled by Player");
            if (LoginCancelledEvent != null)
                LoginCancelledEvent();
        } else {
            Debug.Log("FBLoginSuccessful");
            if (LoginSuccessfulEvent != null)
                LoginSuccessfulEvent(FB.AccessToken);
            // Friends load on every successful login, whether or not a game player exists yet.
            GetFriends ();
            // Linking the Facebook id and posting the score need a game player. If login happens
            // before the game login, OnLoginComplete later posts the rating but does not send the
            // access token.
            if (PlayerModel.CurrPlayer != null) {
                NetworkCommandsProcessor.Instance.SendSetOnceFacebookId(FB.AccessToken);
                PostRating ();
            }
        }
    }

    void CallFBLogout() {
        FB.Logout();
    }

    private void OnSetOnceFacebookId(CommandData data) {
        Debug.Log("OnSetOnceFacebookId: " + data);
    }

    private void OnLoginComplete() {
        if (FB.IsLoggedIn) {
            PostRating();
        }
    }

    public void PostRating() {
        Debug.Log("PostRating");
        // Asks the server for the OVERALL rating filtered to the current player. The answer
        // arrives asynchronously in OnRatingReceived, not as a return value.
        NetworkCommandsProcessor.Instance.SendCurrentPlayerRatingPageRequest(AstroLords.Domain.RatingFilter.ME, AstroLords.Domain.RatingField.OVERALL, false, 1);   
    }

    private void OnRatingReceived(CommandData data) {
        Debug.Log("Rating received: " + data.ToJson());
        // Stops on a failed reply or an empty ratingRows list; only the first row is used.
        if (!data.GetBool("success")) {
            return;
        }
        ArrayList items = data.GetArray("ratingRows");
        if (items.Count == 0) {
            return;
        }

        CommandData ratingRow = items[0] as CommandData;
        float overallScore = ratingRow.GetFloat("overall");
        // The cast truncates toward zero, so an overall of 1234.9 posts 1234.
        int rating = (int) overallScore;
        CallFBPostScore(rating);
    }

    void CallFBPostScore(int score) {
        // Score posting is limited to Android and iPhone players; other platforms return before
        // any request is made.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            return;

        Debug.Log("Post score: " + score);
        
        // The score is sent as a string form field to the Graph API me/scores endpoint of the
        // logged-in user.
        var scoreData = new Dictionary<string, string> () { { "score", score.ToString () } };
        FB.API("me/scores", HttpMethod.POST, PostScoreCallback, scoreData);
    }

    private void PostScoreCallback (FBResult result) {
        if (!string.IsNullOrEmpty (result.Error)) {
            Debug.LogError ("Post Score Error: " + result.Error);
        } else if (result.Text != null) {
            Debug.Log ("Post Score Callback: " + result.Text);
        }
    }
    
    void CallFBPublishInstall() {
        FB.ActivateApp();
    }

    private void PublishComplete(FBResult result) {
        Debug.Log("publish response: " + result.Text);
    }

	//	Wrapper function that calls the LogIn routine
	public void Login()
	{
		Debug.Log("Facebook login.");
        CallFBLogin ();
    }

    /// <summary>
    /// The SDK logout always runs. unbind additionally asks the server to drop the Facebook link,
    /// and that reply is only logged in OnResetExternalIdLink.
    /// </summary>
    public void Logout(bool unbind) {
        CallFBLogout();
        if (unbind) {
            NetworkCommandsProcessor.Instance.SendResetExternalIdLink(AuthType.FACEBOOK);
        }
    }

    private void OnResetExternalIdLink(CommandData data) {
        Debug.Log("OnResetExternalIdLink: " + data);
    }
    
	//	     :: FB.API ::
	//
	//	Forwards a request to the back-end and returns information about the authenticated user's friends
    public void GetFriends()
    {
        Debug.Log("FBGetFriends");
        // When not logged in, this starts a login instead of fetching. A successful LoginCallback
        // then calls GetFriends itself, so callers need not retry.
        if (!FB.IsLoggedIn) {
            Login();
            return;
        }

        // Requests the name, a 120x120 picture, the install flag and the score for each friend in
        // one call, in the JSON shape that FacebookModel.InitWithJson parses.
        var queryData = new Dictionary<string, string> () { { "fields", "name, picture.height(120).width(120), installed, score" } };
        WaitingTimerPopup.Show();
        FB.API("me/friends?limit=5000", HttpMethod.GET, GetFriendsCallback, queryData);
    }
    
    void GetFriendsCallback(FBResult result)
    {
        // Hidden before the error check, so the popup shown in GetFriends closes on both error and
        // success.
        WaitingTimerPopup.Hide();
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("FB Friends Error: " + result.Error);
        }
        else if (result.Text != null)
        {
            Debug.Log("Facebook friends: " + result.Text);
            // Replaces the whole cached friend list and notifies its observers, which include
            // FacebookView.
            FacebookModel.Instance.InitWithJson (result.Text);
        }
    }
    
    public void InviteFriend(FacebookFriendModel friend)
    {
        string name = AstroLordsLocalization.getValue("FB_INVITE_TITLE");
        string message = AstroLordsLocalization.getValue("FB_REQUEST_MESSAGE");

        var id = friend.Id;
        // friend.Id is split on commas, so an id string such as "1,2" sends one request to both
        // recipients.
        FB.AppRequest(message, id.Split(new[] {','}), (List<object>) null,
                        (string[]) null,
                        50,
                        string.Empty,
                        name,
                        InviteFriendCallback);
    }
    
    void InviteFriendCallback(FBResult result)
    {
        if (result.Error != null)
        {
            Debug.LogError("Error Response:\n" + result.Error);
        }
        else if (result.Text != null) {
            Debug.Log("InviteFriend callback: " + result.Text);
            JsonData data = JsonMapper.ToObject(result.Text);
            // A reply that is not a JSON object is ignored.
            IDictionary _data = data as IDictionary;
            if (_data == null)
                return;
            
            if (_data.Contains("to")) {
                JsonData friendsToSendInvite = data["to"];
                // Only the first id in the reply's to array is saved on the server as an external
                // invite.
                string id = (string)friendsToSendInvite[0];
                NetworkCommandsProcessor.Instance.SaveExternalInvite(id, AuthType.FACEBOOK);
            }
        }
    }
    
    private void OnSaveExternalInvite(CommandData data)
    {
        Debug.Log("OnSaveExternalInvite: " + data);
    }
    
    private void OnActivateExternalInviteAward(CommandData data) {
        Debug.Log("OnActivateExternalInviteAward: " + data);
    }
}
