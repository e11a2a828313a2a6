/*
 * Alert popup, built on StringAlertPopup, that runs either a reconnect flow or an automatic report
 * to developers. InitReconnect and InitReportToDevelopers each first hide every optional control
 * through HideControls, then reveal the controls for their mode. Reconnecting from the login scene
 * loads the loading scene and logs out once it arrives; outside login and loading it turns network
 * updates back on, and Update closes the popup as soon as the client reports a connection. The
 * report mode sends the alert and message immediately.
 */
using Assets.Scripts.Client;
using UnityEngine;

public class AlertWithButton : StringAlertPopup
{
    #region Inspector

    [SerializeField]
    private GameObject _reconnectParent;
    [SerializeField]
    private WaitingArrowWithBlackout _connectingWaiting;
    /// <summary>
    /// Set only by a reconnect press outside the login and loading scenes; Update checks the
    /// connection only while it is true.
    /// </summary>
    bool _connectPressed = false;

    [SerializeField]
    private GameObject _sendToDevelopersButton;
    [SerializeField]
    private WaitingArrowWithBlackout _sendToDevelopersWaiting;
    [SerializeField]
    private GameObject _closeButton;
    string _alertToDevelopers;
    string _messageToDevelopers;

    #endregion

    #region Init

    /// <summary>
    /// Returns the popup to a blank state; clearing _connectPressed also stops Update from waiting
    /// for a connection.
    /// </summary>
    void HideControls()
    {
        _sendToDevelopersButton.SetActive(false);
        _reconnectParent.SetActive(false);
        _connectPressed = false;
        _closeButton.SetActive(false);
        if (_connectingWaiting != null) _connectingWaiting.Hide();
        if (_sendToDevelopersWaiting != null) _sendToDevelopersWaiting.Hide();
    }

    public void InitReconnect(string message)
    {
        HideControls();
        _reconnectParent.SetActive(true);
    }

    #endregion

    #region Reconnect

    public void OnReconnectPressed()
    {
        // In the loading scene a press does nothing; only the login scene triggers a scene change.
        if (Scene.CurrentSceneName == "login" ||
            Scene.CurrentSceneName == "loading")
        {
            if (Scene.CurrentSceneName == "login")
            {
                Debug.Log("loading loading scene");
                // Subscribes before starting the load so the handler sees the load event; the
                // handler unsubscribes itself.
                Scene.OnSceneLoad += OnLoadingLoaded;
                Scene.LoadScene("loading", true);
            }
        }
        else
        {
            if (_connectingWaiting != null) _connectingWaiting.ShowWaiting();
            NetworkClient.EnableNetworkUpdate();
            _connectPressed = true;
        }
    }

    void Update()
    {
        // Polled every frame, so the popup closes on the first frame the client is connected after
        // a reconnect press.
        if (_connectPressed && NetworkClient.Instance.IsConnected)
        {
            PopUpController.Instance.closePopup();
        }
    }

    private void OnLoadingLoaded(string scene)
    {
        // Loads of other scenes are ignored and the handler stays subscribed until the loading
        // scene arrives.
        if (scene != "loading")
            return;
        Scene.OnSceneLoad -= OnLoadingLoaded;
        Debug.Log("logout");
        Assets.Scripts.Base.Logic.BaseModel.LogOut(true, true, false);
        NetworkClient.DisableNetworkUpdate();
    }

    #endregion

    #region ReportToDevelopers

    /// <summary>
    /// Shows the localized alert, keeps the raw alert key and message for the report, leaves only
    /// the close button visible, and sends the report at once without waiting for a press.
    /// </summary>
    public void InitReportToDevelopers(string alert, string messageToDevelopers)
    {
        _alertLabel.text = AstroLordsLocalization.getValue(alert);
        _alertToDevelopers = alert;
        _messageToDevelopers = messageToDevelopers;

        HideControls();
        _sendToDevelopersButton.SetActive(false);
        _closeButton.SetActive(true);

        OnSendToDevelopersPressed();
    }

    public void OnSendToDevelopersPressed()
    {
        ProblemLoggerController.SendToDevelopers(_alertToDevelopers, _messageToDevelopers, OnMailSent);
    }

    private void OnMailSent(Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
    {
    }

    public void OnClosePressed()
    {
        Close();
    }

    #endregion

    void Close()
    {
        PopUpController.Instance.closePopup();
    }
}
