// Stands in for Prime31's Twitter plugin (TwitterCombo, TwitterManager): the login dialog is always cancelled.
using System;

public static class TwitterCombo
{
    public static void init(string consumerKey, string consumerSecret)
    {
    }

    // The user closes the dialog without authorising the app.
    public static void showLoginDialog()
    {
        TwitterManager.loginFailed("Login cancelled");
    }

    public static void logout()
    {
    }
}

public static class TwitterManager
{
    public static event Action<string> loginSucceededEvent;
    public static event Action<string> loginFailedEvent;
    public static event Action<object> requestDidFinishEvent;
    public static event Action<string> requestDidFailEvent;
    public static event Action<bool> tweetSheetCompletedEvent;

    internal static void loginFailed(string error)
    {
        if (loginFailedEvent != null)
        {
            loginFailedEvent(error);
        }
    }
}
