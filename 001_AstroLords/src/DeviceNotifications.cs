using UnityEngine;

/// <summary>
/// Wraps platform specific Local Notifications dispatching to a common interface
/// </summary>

public static class DeviceNotifications
{
    private static string ASTRO_LORDS = "Astro Lords";
    private static string OK = "Ok";
    private static string NOT_YET_IMPLEMENTED = "Not Yet Implemented";

    public static void DisplayNotYetImplemented()
    {
    }

    public static void DisplayNotification(string message)
    {
    }
}
