/*
 * Holds the filter flags a mission tab turns on and off. On click it forwards itself as an
 * OnMissionTabClick message to the UI message receiver.
 */
using AstroLords.Domain.Missions;
using UnityEngine;

public class MissionTab : UnityEngine.MonoBehaviour
{
    [SerializeField]
    private FilterMissionFlags[] _flagsToActivate;

    [SerializeField]
    private FilterMissionFlags[] _flagsToDeactivate;

    public FilterMissionFlags[] FlagsToActivate
    {
        get
        {
            return _flagsToActivate;
        }
    }

    public FilterMissionFlags[] FlagsToDeactivate
    {
        get
        {
            return _flagsToDeactivate;
        }
    }

    private void OnClick()
    {
        AppFacade.UiSendMessageReceiver.SendMessage("OnMissionTabClick", this);
    }
}
