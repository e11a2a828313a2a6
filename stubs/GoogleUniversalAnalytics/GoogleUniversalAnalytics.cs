// Stands in for the Google Universal Analytics plugin for Unity: analytics do nothing, no hit is built or sent.
using UnityEngine;

public class GoogleUniversalAnalytics
{
    public enum HitType
    {
        Screenview
    }

    private static GoogleUniversalAnalytics _instance;

    public static GoogleUniversalAnalytics Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GoogleUniversalAnalytics();
            }
            return _instance;
        }
    }

    // The player has not opted out; hits are simply dropped.
    public bool analyticsDisabled;

    // Nothing is sent, so no connection is ever reported.
    public bool internetReachable;

    public void initialize(MonoBehaviour analyticsComponent, string trackingID, string anonymousClientID, string appName = "", string appVersion = "", bool useHTTPS = false, string offlineCacheFilePath = "")
    {
    }

    public void setUserID(string userID)
    {
    }

    public void beginHit(HitType hitType)
    {
    }

    public void addScreenResolution(int width, int height)
    {
    }

    public void addScreenColors(int depthBits)
    {
    }

    public void addUserLanguage(string language)
    {
    }

    public void sendHit()
    {
    }

    public void sendEventHit(string eventCategory, string eventAction, string eventLabel = null, int eventValue = -1)
    {
    }
}
