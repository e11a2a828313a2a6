/*
 * The notifications bar of the control panel (the UI strategy shows or hides its object). A
 * login starts the bar's time at the current server time.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class NotificationsBarBehaviour : MonoBehaviour
{
    public static void OnLogin()
    {
        AppGlobalVariables.startNotificationBarTime = AppGlobalVariables.ServerTick;
    }
}
