// Stands in for Prime31's Flurry analytics plugin for Android: analytics do nothing.
using System.Collections.Generic;

public static class FlurryAndroid
{
    public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
    {
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
    }
}
