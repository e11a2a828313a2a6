/*
 * Wraps the Prime31 Twitter plugin in a single persistent object. It initializes the plugin once
 * and shows the login dialog when asked. After a successful login, it takes the OAuth token and
 * secret out of a stored query string and raises LoginSuccessfulEvent with them. Plugin events are
 * hooked in OnEnable and unhooked in OnDisable, and failures and request results are only logged.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System;

public class TwitterController : MonoBehaviour
{
	/// <summary>
	/// Static, so it survives an instance being replaced and the plugin is initialized at most once
	/// per process.
	/// </summary>
	private static bool _isInitialized = false;
	public static event Action<string,string> LoginSuccessfulEvent;
	public static TwitterController Instance { get; private set;}
	
	void Awake ()
	{
		// The newest instance wins: any existing one is destroyed, and its OnDestroy then logs out
		// of the plugin.
		if(Instance !=null)
		{
			Destroy (Instance.gameObject);
			Instance = null;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}
	// Use this for initialization
	void Start ()
	{
		Init ();
	}
	
	void OnEnable()
	{
		TwitterManager.loginSucceededEvent += OnLoginSucceeded;
		TwitterManager.loginFailedEvent += OnLoginFailed;
		TwitterManager.requestDidFinishEvent += OnRequestDidFinishEvent;
		TwitterManager.requestDidFailEvent += OnRequestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent += OnTweetSheetCompletedEvent;
	}
	
	
	void OnDisable()
	{
		// Remove all event handlers
		TwitterManager.loginSucceededEvent -= OnLoginSucceeded;
		TwitterManager.loginFailedEvent -= OnLoginFailed;
		TwitterManager.requestDidFinishEvent -= OnRequestDidFinishEvent;
		TwitterManager.requestDidFailEvent -= OnRequestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent -= OnTweetSheetCompletedEvent;
	}
	
	void OnDestroy()
	{
		TwitterCombo.logout();
	}
	
	void OnRequestDidFailEvent( string error )
	{
		Debug.Log( "requestDidFailEvent: " + error );
	}
	
	
	void OnRequestDidFinishEvent( object result )
	{
		if( result != null )
		{
			Debug.Log( "requestDidFinishEvent" );
			Prime31.Utils.logObject( result );
		}
	}
	
	
	void OnTweetSheetCompletedEvent( bool didSucceed )
	{
		Debug.Log( "tweetSheetCompletedEvent didSucceed: " + didSucceed );
	}

	
	void Init()
	{
		if(_isInitialized)
		{
			return;
		}
		
		TwitterCombo.init( "YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET" );
		_isInitialized = true;
	}

	public void Login()
	{
		// you can show the authorization dialog after your login flow and before you need the user to tweet or make another authenticated request.
		TwitterCombo.showLoginDialog();
	}


	void OnLoginSucceeded( string username)
	{
		Debug.Log( "Successfully logged in to Twitter: " + username );
		
		// If this key was never saved, GetString returns an empty string and both values below
		// come back null.
		string kloggedInUser = PlayerPrefs.GetString("kLoggedInUser");
		NameValueCollection parameters = ParseQueryString(kloggedInUser);
		string kOauth_token= parameters["oauth_token"];
		string kOauth_token_secret = parameters["oauth_token_secret"];
		if (LoginSuccessfulEvent != null)
		{
			LoginSuccessfulEvent.Invoke(kOauth_token, kOauth_token_secret);
		}
	}
	
	void OnLoginFailed( string error )
	{
		Debug.LogError( "Twitter login failed: " + error );
	}
	
	/// <summary>
	/// Keeps only the text after the first '?', then splits on '&amp;' and '='. For example,
	/// 'x?a=1&amp;b' yields a=1 and b with an empty value. Anything that doesn't split into exactly
	/// two pieces, like 'a=b=c', is stored under its first piece with an empty value. Values are
	/// not URL-decoded.
	/// </summary>
	public static NameValueCollection ParseQueryString (string s)
	{
		NameValueCollection nvc = new NameValueCollection();
		if (s.Contains ("?"))
		{
			s = s.Substring (s.IndexOf ('?') + 1);
		}
		foreach (string p in Regex.Split(s, "&"))
		{
			string[] pair = Regex.Split(p, "=");
			if (pair.Length == 2)
			{
				nvc.Add (pair[0], pair[1]);
			}
			else
			{
				nvc.Add (pair[0], string.Empty);    
			}
		}
		return nvc;
	}
}
