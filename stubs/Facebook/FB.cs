// Stands in for the Facebook SDK for Unity (FB, FBResult): nobody is signed in, a login is cancelled, Graph requests fail.
using System.Collections.Generic;
using Facebook;

namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }

    public string Error { get; private set; }
}

public static class FB
{
    private const string NoAccessTokenError = "An active access token must be used to query information about the current user.";

    public static bool IsLoggedIn
    {
        get { return false; }
    }

    public static string AccessToken
    {
        get { return string.Empty; }
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    // The login dialog is closed without signing in.
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        if (callback != null)
        {
            callback(new FBResult("{\"is_logged_in\":false,\"user_id\":\"\",\"access_token\":\"\",\"cancelled\":true}"));
        }
    }

    public static void Logout()
    {
    }

    // App events are analytics: nothing is sent.
    public static void ActivateApp()
    {
    }

    // Without a session every Graph request is refused.
    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        if (callback != null)
        {
            callback(new FBResult(null, NoAccessTokenError));
        }
    }

    // The request dialog is closed without sending.
    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        if (callback != null)
        {
            callback(new FBResult("{\"cancelled\":true}"));
        }
    }
}
