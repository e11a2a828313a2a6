/*
 * Sign-in through Google Play Games: Login authenticates through the plugin and then raises
 * OnAuthSuccesfullOrFailed with the token to log in with, or with null when the player is not
 * signed in.
 */
using System;
using GooglePlayGames;
using UnityEngine;

public class PlayGameServicesContoller
{
    private static PlayGameServicesContoller _instance;

    public static event Action<string> OnAuthSuccesfullOrFailed;

    public static PlayGameServicesContoller Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PlayGameServicesContoller();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The token of the signed-in player; null until a sign-in has succeeded.
    /// </summary>
    public string Token { get; private set; }

    public void Login()
    {
        PlayGamesPlatform.Activate().Authenticate(success =>
        {
            if (!success)
            {
                Debug.Log("PlayGameServicesContoller: sign-in failed");
                Token = null;
            }
            if (OnAuthSuccesfullOrFailed != null)
            {
                OnAuthSuccesfullOrFailed(Token);
            }
        });
    }
}
