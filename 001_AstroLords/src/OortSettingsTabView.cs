/*
 * The star map's settings: whether asteroid names, lords' names and coordinates are shown on the
 * asteroids (OortAsteroidLodView reads them). Each toggle flips its setting; the marks follow the
 * settings while the popup is open.
 */
using UnityEngine;

public class OortSettingsTabView : MonoBehaviour
{
    [SerializeField]
    private GameObject _showAsteroidNames;
    [SerializeField]
    private GameObject _showLordsNames;
    [SerializeField]
    private GameObject _showCoo;

    /// <summary>
    /// Opens the settings popup by its prefab name through PopUpController; the marks are filled in
    /// when this component becomes enabled.
    /// </summary>
    public static void Show()
    {
        PopUpController.Instance.showPopUp("OortCloud/OortSettings");
    }

    private void OnEnable()
    {
        // Refreshes all marks before subscribing, so they already match the settings when the
        // popup appears; UpdateSettings ignores its argument, so None is only a placeholder.
        UpdateSettings(SettingsController.SettingsEnum.None);
        SettingsController.OnSettingChanged += UpdateSettings;
    }

    private void OnDisable()
    {
        // Unsubscribes when the popup is deactivated on closing, so a hidden popup stops updating
        // its marks.
        SettingsController.OnSettingChanged -= UpdateSettings;
    }

    public void OnShowAsteroidNamesToggleClick()
    {
        Toggle(SettingsController.SettingsEnum.OortShowAsteroidNames);
    }

    public void OnShowLordsNamesToggleClick()
    {
        Toggle(SettingsController.SettingsEnum.OortShowLordsNames);
    }

    public void OnShowCooToggleClick()
    {
        Toggle(SettingsController.SettingsEnum.OortShowCoo);
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Writes the negation of the stored value and does not touch the marks itself.
    /// </summary>
    private static void Toggle(SettingsController.SettingsEnum setting)
    {
        SettingsController.SetSetting(setting, !SettingsController.GetSetting(setting));
    }

    /// <summary>
    /// Ignores which setting changed and re-reads all three, showing each mark object only while
    /// its setting is on.
    /// </summary>
    private void UpdateSettings(SettingsController.SettingsEnum setting)
    {
        _showAsteroidNames.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAsteroidNames));
        _showLordsNames.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowLordsNames));
        _showCoo.SetActive(SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowCoo));
    }
}
