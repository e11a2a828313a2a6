using UnityEngine;

/// <summary>
/// The window listing what can be built on the shown base.
/// </summary>
public class UIConstructionWindow : MonoBehaviour
{
    private const string PopUpName = "Base/Buildings/ConstructionWindow";

    public static void Show()
    {
        PopUpController.Instance.showPopUp(PopUpName);
    }
}
