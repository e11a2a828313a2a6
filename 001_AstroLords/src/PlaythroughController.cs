/*
 * Alerts shown to a player on the way through the game when an action fails for a reason the
 * player can do something about (not enough deuterium, ...): each error's alert once a session.
 */
using System.Collections.Generic;

public static class PlaythroughController
{
    private static readonly HashSet<string> _shownAlerts = new HashSet<string>();

    public static void ShowPlayThroughAlertIfNeeded(string errorCode)
    {
        if (string.IsNullOrEmpty(errorCode) || !_shownAlerts.Add(errorCode))
        {
            return;
        }
        PopUpController.Instance.showAlertWithMessageKey(errorCode);
    }
}
