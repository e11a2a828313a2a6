/*
 * Shows short alerts through the popups. While alerts are disabled (a battle is about to start)
 * they wait, and the waiting ones are shown in order once alerts are enabled again. A login
 * starts with alerts enabled and nothing waiting; a logout drops what waits.
 */
using System.Collections.Generic;

public static class AlertsManager
{
    private static readonly Queue<string> _waitingAlerts = new Queue<string>();
    private static bool _enabled = true;

    public static void OnLogin()
    {
        _waitingAlerts.Clear();
        _enabled = true;
    }

    public static void OnLogout()
    {
        _waitingAlerts.Clear();
        _enabled = true;
    }

    public static void ShowAlert(string text)
    {
        if (!_enabled)
        {
            _waitingAlerts.Enqueue(text);
            return;
        }
        PopUpController.Instance.showMessage(text);
    }

    public static void SetEnabled(bool enabled)
    {
        _enabled = enabled;
        while (_enabled && _waitingAlerts.Count > 0)
        {
            PopUpController.Instance.showMessage(_waitingAlerts.Dequeue());
        }
    }
}
