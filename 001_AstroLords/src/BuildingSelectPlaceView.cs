/*
 * Opens the building placement popup at most once at a time and forwards its Build and Cancel
 * presses to the shown asteroid's HexBuilder.
 */
using UnityEngine;

public class BuildingSelectPlaceView : MonoBehaviour
{
    /// <summary>
    /// Set by Show and cleared only by OnPopupClosed; until that call, further Show calls do
    /// nothing.
    /// </summary>
    private static bool _shown;

    public static void Show()
    {
        if (_shown)
        {
            return;
        }

        _shown = true;

        GameObject go = PopUpController.Instance.showPopUp("Base/Buildings/BuildingSelectPlacePopup");

        BuildingSelectPlaceView bspv = go.GetComponent<BuildingSelectPlaceView>();
    }

    public void OnPopupClosed()
    {
        _shown = false;
    }

    public void OnBuildPressed()
    {
        HexBuilder.ShownAsteroidInstance.OnPlacingConfirmed();
    }

    public void OnCancelPressed()
    {
        HexBuilder.ShownAsteroidInstance.BuildingPanelOnButtonCancelClicked();
    }
}
