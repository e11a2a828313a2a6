// Stands in for Prime31's Etcetera plugin for Android: there is no Android device, so no web view, camera or review dialog opens.
using System;

public static class EtceteraAndroid
{
    public static void showWebView(string url)
    {
    }

    // The photo prompt is dismissed: no chooser event follows.
    public static void promptToTakePhoto(string name)
    {
    }

    public static void scaleImageAtPath(string path, float scale)
    {
    }

    // The review prompt is dismissed: the market is not opened.
    public static void askForReviewNow(string title, string message, bool useCustomLayout)
    {
    }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> albumChooserSucceededEvent;
    public static event Action<string> photoChooserSucceededEvent;
    public static event Action askForReviewWillOpenMarketEvent;
}
