/*
 * Confirmation popup for a maneuver: Show opens it and stores the callback, OK closes it and runs
 * the callback, and Cancel or Hide only close it.
 */
using UnityEngine;
using AstroLords.Configs;
using Assets.Scripts.AstroLords.Config;

public class ManeuverToPointConfirmation : MonoBehaviour
{
    private System.Action _response;
    /// <summary>
    /// Set to true after a confirmed callback; cancelling never resets it, so it keeps its last
    /// value.
    /// </summary>
    public static bool LastResponseStatus;

    [SerializeField]
    private UILabel _question;
    [SerializeField]
    private UILabel _maneuverTime;

    public static void Show(System.Action onResponse, long maneurDuration)
    {
        ManeuverToPointConfirmation popup = PopUpController.Instance
            .showPopUp("OortCloud/ManeuverToPointConfirmation")
            .GetComponent<ManeuverToPointConfirmation>();

        popup._response = onResponse;
        popup._question.text = AstroLordsLocalization.getValue("MANEUVER_CONFIRMATION_QUESTION");
        // The duration is added to the server tick and the sum is converted to a date, so both
        // values must use the same unit.
        popup._maneuverTime.text = AppUtils.dateByTimestamp(maneurDuration + AppGlobalVariables.ServerTick).ToString();
    }

    public void Hide()
    {
        // Hiding counts as a cancel: the popup closes and the callback is not run.
        Cancel();
    }

    public void OnOkPressed()
    {
        // The popup closes before the callback runs, and LastResponseStatus is set only after it
        // returns, so the callback still sees the previous value.
        PopUpController.Instance.closePopup();

        if (_response != null)
        {
            _response();
        }

        LastResponseStatus = true;
    }

    public void OnCancelPressed()
    {
        Cancel();
    }

    private void Cancel()
    {
        PopUpController.Instance.closePopup();
    }
}
