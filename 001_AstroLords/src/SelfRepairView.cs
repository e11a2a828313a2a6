/*
 * Shows a pop-up that offers the player a self-repair action. It also reports to developers both
 * the error that caused it and the result of the repair. Show picks the pop-up variant, calls Init
 * to store the error data and choose a label, then logs the error. OnRepairPressed closes pop-ups
 * and starts SelfRepairingController.Perform, whose answer arrives in OnRepairResponse.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

public class SelfRepairView : MonoBehaviour
{
    [SerializeField]
    private UILabel _repairSuggestText;
    
    [SerializeField]
    private UILabel _repairOnRequestText;

    public static void Show(CommandData responseWithErrorData)
    {
        // The login and loading scenes use a separate pop-up prefab; every other scene gets the
        // general one.
        var popupName = (Scene.CurrentSceneName == "login" || Scene.CurrentSceneName == "loading") ? "General/SelfRepairPopupLoading" : "General/SelfRepairPopup";
        var win = PopUpController.Instance.showPopUp(popupName).GetComponent<SelfRepairView>();
        win.Init(responseWithErrorData);
        
        if (responseWithErrorData != null)
        {
            var msgSituation = "Showing SelfRepairView window";
            var msgResponseWithError = ServerErrorMessagePopup.GetMessageToDevelopers(responseWithErrorData);
            
            ProblemLoggerController.SendToDevelopers(msgSituation, msgResponseWithError);
        }
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    public void OnRepairPressed()
    {
        // closePopup runs twice before the repair request is sent, so two stacked pop-ups are
        // dismissed rather than one.
        PopUpController.Instance.closePopup();
        PopUpController.Instance.closePopup();

        SelfRepairingController.Perform(OnRepairResponse);
    }

    private CommandData _responseWithErrorData;

    private void Init(CommandData responseWithErrorData)
    {
        _responseWithErrorData = responseWithErrorData;

        // Exactly one label is visible: the suggestion text when an error response is present, or
        // the on-request text when Show was given null.
        _repairSuggestText.gameObject.SetActive(_responseWithErrorData != null);
        _repairOnRequestText.gameObject.SetActive(_responseWithErrorData == null);
    }

    private void OnRepairResponse(CommandData responseData, CommandData requestData)
    {
        // A repair window opened without an error response sends no report.
        if (_responseWithErrorData == null)
        {
            return;
        }
        
        var success = responseData.GetBool("success");

        // For a failed repair with error "X", the situation line reads "Self-repairing action
        // SUCCESS=False, ERROR=X". The details carry the original error message plus the repair
        // response as JSON.
        var msgSituation = string.Format("Self-repairing action SUCCESS={0}", success);

        if (!success)
        {
            msgSituation += ", ERROR=" + responseData.GetString("error");
        }

        var msgResponseWithError = "";
        msgResponseWithError = ServerErrorMessagePopup.GetMessageToDevelopers(_responseWithErrorData);
        msgResponseWithError += "\n  Repair response command answer = " + responseData.ToJson();

        ProblemLoggerController.SendToDevelopers(msgSituation, msgResponseWithError);
    }
}
