/*
 * Popup that offers to raise or lower the graphics quality by one level. Show opens it, sets the
 * text for the chosen direction and unchecks the "don't show" box. The static Shown flag is true
 * while the popup is enabled. OK changes the quality one level from the current one, while cancel
 * and hide just close. On disable, the checkbox state is written to the
 * ShowChangeQualityBecauseOfFPS setting.
 */
using UnityEngine;
using AstroLords.Observers;

public class QualityConfirmationPopup : MonoBehaviour
{
    [SerializeField] private CheckboxWith3States _dontShowMore;
    [SerializeField] private UILabel _confirmationText;
    private bool _higher;

    public static bool Shown
    {
        get;
        private set;
    }

    public static void Show(bool higher)
    {
        var popup = PopUpController.Instance.showPopUp("General/QualityConfirmPopup").GetComponent<QualityConfirmationPopup>();
        popup.transform.localScale = Vector3.one;
        popup._higher = higher;
        popup._confirmationText.text = higher ? AstroLordsLocalization.getValue("HIGH_FPS_HIGHER_QUALITY") : AstroLordsLocalization.getValue("LOW_FPS_LOWER_QUALITY");
        popup._dontShowMore.SetState(CheckboxWith3States.States.Unchecked);
    }

    void OnEnable()
    {
        Shown = true;
    }

    void OnDisable()
    {
        Shown = false;
        // Only the unchecked state keeps the prompt enabled, and checked or the third state turns
        // it off. The setting is written only when it changes.
        var value = _dontShowMore.State == CheckboxWith3States.States.Unchecked;
        if (value != SettingsController.GetSetting(SettingsController.SettingsEnum.ShowChangeQualityBecauseOfFPS))
        {
            SettingsController.SetSetting(SettingsController.SettingsEnum.ShowChangeQualityBecauseOfFPS, value);
        }
    }

    public void Hide()
    {
        Cancel();
    }

    public void OnOkPressed()
    {
        PopUpController.Instance.closePopup();

        if (_higher)
        {
            // The new level is relative to Unity's current quality level.
            SettingsController.SetQuality(QualitySettings.GetQualityLevel() + 1);
        }
        else
        {
            SettingsController.SetQuality(QualitySettings.GetQualityLevel() - 1);
        }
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
