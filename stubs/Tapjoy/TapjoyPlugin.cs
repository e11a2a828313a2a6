// Stands in for the Tapjoy plugin for Unity (TapjoyPlugin): there is no Tapjoy service, so connecting fails and no offer wall opens.
// Compiled into the game's assembly: its events carry the game's own TapjoyViewType (EnumProviders.cs).
using System;
using System.Collections.Generic;

public static class TapjoyPlugin
{
    public static event Action connectCallSucceeded;
    public static event Action connectCallFailed;
    public static event Action<TapjoyViewType> viewOpened;
    public static event Action<TapjoyViewType> viewClosed;
    public static event Action showOffersFailed;

    public static void EnableLogging(bool enable)
    {
    }

    public static void RequestTapjoyConnect(string appID, string secretKey)
    {
        RequestTapjoyConnect(appID, secretKey, null);
    }

    public static void RequestTapjoyConnect(string appID, string secretKey, Dictionary<string, string> flags)
    {
        if (connectCallFailed != null)
        {
            connectCallFailed();
        }
    }

    public static void SetUserID(string userID)
    {
    }

    public static void ShowOffers()
    {
        if (showOffersFailed != null)
        {
            showOffersFailed();
        }
    }
}
