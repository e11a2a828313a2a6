/*
 * Keeps _parent active while the chosen boolean setting is true: it listens to
 * SettingsController.OnSettingChanged only while enabled, refreshing on its own setting or on
 * None, and syncs once on enable.
 */
using UnityEngine;

public class ShowOnSettingEnabled : MonoBehaviour {

    [SerializeField]
    private GameObject _parent;
    [SerializeField]
    private SettingsController.SettingsEnum _setting;

    private void OnEnable() {
        SettingsController.OnSettingChanged += OnSettingChanged;
        UpdateView();
    }

    private void OnDisable() {
        SettingsController.OnSettingChanged -= OnSettingChanged;
    }

    private void OnSettingChanged(SettingsController.SettingsEnum setting) {
        if (setting == _setting || setting == SettingsController.SettingsEnum.None) {
            UpdateView();
        }
    }

    private void UpdateView() {
        _parent.SetActive(SettingsController.GetSetting(_setting));
    }

}
