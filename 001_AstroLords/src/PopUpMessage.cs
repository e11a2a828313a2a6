/// <summary>
/// What a UIPopUpButtonMessage button does with the popups.
/// </summary>
public enum PopUpMessage
{
    OpenPopUp,
    ClosePopUp,
    CloseAll
}
