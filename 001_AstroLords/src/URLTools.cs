/*
 * Logs the URL, then asks Unity to open it.
 */
using UnityEngine;

public static class URLTools
{
    public static void OpenURL(string url)
    {
        Debug.Log("OpenURL called for " + url);
        Application.OpenURL(url);
    }
}
