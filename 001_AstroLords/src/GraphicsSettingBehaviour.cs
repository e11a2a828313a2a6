/*
 * Drives the settings popup: each OnEnable reads current values from SettingsController,
 * PlayerPrefs, SoundModel, chat and screen state into the checkboxes, lists and sliders, and Apply
 * writes them back before asking SettingsController to change quality and resolution. The static
 * quality-name table must be filled by OnLogin before the popup opens, because list contents and
 * index lookups depend on it. Volume sliders change SoundModel live, while persisted volumes,
 * checkbox settings and the resolution are committed only by Apply, which OnApplyClick may hold
 * behind a re-download confirmation. Static properties also expose PlayerPrefs flags read
 * elsewhere.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using AstroLords.Commands;
using UnityEngine;

public class GraphicsSettingBehaviour : MonoBehaviour {
    /// <summary>
    /// Used by SoundVolume and MusicVolume while PlayerPrefs has no saved key yet.
    /// </summary>
    public const float DefaultSoundVolume = 0.3f;
    public const float DefaultMusicVolume = 0.3f;

    [SerializeField]
    private UICheckbox _fullScreen;
    [SerializeField]
    private UICheckbox _alternativeInterfaceInFight;
    [SerializeField]
    private UICheckbox _advancedEffects;
    [SerializeField]
    private UICheckbox _visualizationModes;
    [SerializeField]
    private UICheckbox _showExplorationNotifications;
    [SerializeField]
    private UICheckbox _windowsAnimation;
    [SerializeField]
    private UICheckbox _battleMessages;
    [SerializeField]
    private UICheckbox _moveScreenArrowBorder;
    [SerializeField]
    private UICheckbox _chatHideOtherLangs;
    [SerializeField]
    private UICheckbox _fps;

    [SerializeField]
    private PopupListWithIcons _qualityList;
    [SerializeField]
    private UIPopupList _resolutionPopUpList;

    [SerializeField]
    private UISlider _soundSlider;
    [SerializeField]
    private UISlider _musicSlider;

    [SerializeField]
    private UIEventListener _privacyButton;
    [SerializeField]
    private UIEventListener _supportButton;
    [SerializeField]
    private UIEventListener _moreGamesButton;
    [SerializeField]
    private GameObject _wikiParent;
    [SerializeField]
    private UILabel _aboutCreatorsLabel;

    /// <summary>
    /// Maps "WxH" labels to Resolution entries; rebuilt in Init and consulted by
    /// OnResolutionChange.
    /// </summary>
    private Dictionary<string, Resolution> _resolutions = new Dictionary<string, Resolution>();
    /// <summary>
    /// Init runs on every OnEnable, so this flag keeps the three link buttons from gaining another
    /// click handler each time the popup opens.
    /// </summary>
    private bool _buttonsSubscribed;

    private string _qualitySettings;
    private Resolution _selectedResolution;
    [SerializeField]
    private GameObject LegalLine;

    [SerializeField]
    private GameObject GraphicsGroup;

    /// <summary>
    /// Kept only in memory, unlike the PlayerPrefs-backed flags below, so it starts as false on
    /// each run.
    /// </summary>
    private static bool _showAllPremiumServices;

    public static void Show() { PopUpController.Instance.showPopUp("Base/SettingsPopup"); }
    private static string GetResolutionString(Resolution res) { return string.Format("{0}x{1}", res.width, res.height); }

    private static string[] _qualityLevels = null;

    /// <summary>
    /// Linear search of the localized names, where the position is the quality level index. A
    /// missing or null name yields 0, the lowest level; calling before OnLogin has filled
    /// _qualityLevels throws.
    /// </summary>
    public static int FindQualityIndexByName(string name) {
        for (int i = 0; i < _qualityLevels.Length; i++) {
            if (_qualityLevels[i].Equals(name)) {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Mobile gets two names and desktop four; their order has to follow the QualitySettings level
    /// indices, because Init selects by the current level and Apply passes the found index straight
    /// to SetQuality.
    /// </summary>
    public static void OnLogin() {
        if (AppGlobalVariables.IsMobile) {
            _qualityLevels = new[] { AstroLordsLocalization.getValue("MOBILE_QUALITY_SIMPLE"), AstroLordsLocalization.getValue("MOBILE_QUALITY_LEVEL1") };
        } else {
            _qualityLevels = new[] { AstroLordsLocalization.getValue("QUALITY_SIMPLE"), AstroLordsLocalization.getValue("QUALITY_LEVEL1"), AstroLordsLocalization.getValue("QUALITY_GOOD"), AstroLordsLocalization.getValue("QUALITY_ULTRA") };
        }
    }

    private void Init() {
        if (_aboutCreatorsLabel != null) {
            _aboutCreatorsLabel.text = AstroLordsLocalization.getValue("SETTINGS_CREATORS").Replace("{VERSION}", AppGlobalVariables.VersionNumber);
        }

        Resolution[] resolutions = Screen.resolutions;

        var list = new List<string>();
        var arr = new System.Collections.ArrayList();
        foreach (string s in _qualityLevels) {
            list.Add(s);
            arr.Add(s);
        }
        // The current QualitySettings level is handed to SetItems with the names;
        // OnSelectionChange then copies the selected name into _qualitySettings, so Apply has a
        // value even if the user never touches the list.
        _qualityList.SetItems(null, list, QualitySettings.GetQualityLevel(), arr);
        OnSelectionChange();
        // Hidden when the device offers at most one graphics level or a web DLC download is
        // running.
        _qualityList.gameObject.SetActive(QualityResourcesController.GetGraphicsQualityLevelsCountForDevice() > 1 && !CachingDLCView.IsDownloadingWebDLC);

        if (_resolutionPopUpList != null) {
            _resolutionPopUpList.items.Clear();
            _resolutions.Clear();
            // Screen.resolutions can repeat a width and height, for instance 1920x1080 at two
            // refresh rates; the first entry per "WxH" label is kept and later ones are skipped.
            for (int i = 0; i < resolutions.Length; i++) {
                string res = GetResolutionString(resolutions[i]);
                if (_resolutions.ContainsKey(res)) continue;
                _resolutions.Add(res, resolutions[i]);
                _resolutionPopUpList.items.Add(res);
            }
        }
        _soundSlider.sliderValue = SoundModel.Instance.SoundVolume;
        _musicSlider.sliderValue = SoundModel.Instance.MusicVolume;
        if (_advancedEffects != null) _advancedEffects.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.AdvancedEffects);
        if (_alternativeInterfaceInFight != null) _alternativeInterfaceInFight.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.AlternativeFightInterface);
        // The checkbox is checked when messages in other languages are not muted; Apply stores the
        // inverse.
        _chatHideOtherLangs.isChecked = !ChatModel.IsOtherLangsMessagesMuted;
        if (_fps != null) _fps.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.ShowFPS);
		if (_moveScreenArrowBorder != null) _moveScreenArrowBorder.isChecked = SettingsController.GetSetting(SettingsController.SettingsEnum.MoveScreenArrowBorders);

        
        _battleMessages.isChecked = BattleMessagesOn;
        // Shown only when the configured mode differs from "normal"; otherwise
        // UpdateVisualizationMode would yield "normal" whether the box is checked or not.
        _visualizationModes.gameObject.SetActive(ConfigMaster.Instance.VisualizationMode != "normal");
        _visualizationModes.isChecked = VisualizationModesEnabled;
        _showExplorationNotifications.isChecked = ExplorationNotificationsEnabled;
        if (_windowsAnimation != null) _windowsAnimation.isChecked = WindowsAnimationEnabled;
        if (_privacyButton != null) {
            // SubscribeButtons runs before the flag is raised, so on the first Init its handlers
            // are added, and the flag is set only after the more-games handler too. Each button's
            // visibility is refreshed on every open from whether its URL is empty.
            SubscribeButtons();
            _moreGamesButton.gameObject.SetActive(!string.IsNullOrEmpty(ConfigMaster.ForumURL));
            if (!_buttonsSubscribed) _moreGamesButton.onClick += go => EtceteraAndroid.showWebView(ConfigMaster.ForumURL);
            _buttonsSubscribed = true;
        }
    }

    private void SubscribeButtons() {
        _privacyButton.gameObject.SetActive(!string.IsNullOrEmpty(ConfigMaster.PrivacyPolicyURL));
        if (!_buttonsSubscribed) _privacyButton.onClick += go => EtceteraAndroid.showWebView(ConfigMaster.PrivacyPolicyURL);
        _supportButton.gameObject.SetActive(!string.IsNullOrEmpty(ConfigMaster.SupportURL));
        if (!_buttonsSubscribed) _supportButton.onClick += go => EtceteraAndroid.showWebView(ConfigMaster.SupportURL);
    }

    public void OnEnable() {
        Init();
        if (_fullScreen != null) {
            _fullScreen.isChecked = Screen.fullScreen;
        }
        // The selection starts as the current window size, so Apply keeps the present size unless
        // OnResolutionChange picks another entry.
        _selectedResolution = new Resolution();
        _selectedResolution.width = Screen.width;
        _selectedResolution.height = Screen.height;

        string currentResolution = GetResolutionString(_selectedResolution);
        if (_resolutionPopUpList != null) {
            // A current size missing from Screen.resolutions is appended to the popup so it can
            // appear as selected, but it is not added to _resolutions.
            if (!_resolutionPopUpList.items.Contains(currentResolution))
                _resolutionPopUpList.items.Add(currentResolution);
            _resolutionPopUpList.selection = currentResolution;
        }
        _soundSlider.sliderValue = SoundModel.Instance.SoundVolume;
        _musicSlider.sliderValue = SoundModel.Instance.MusicVolume;

        if (_wikiParent != null) {
            _wikiParent.SetActive(!string.IsNullOrEmpty(ConfigMaster.WikiURL));
        }
    }

    /// <summary>
    /// Values are stored as bool.ToString() text, "True" or "False". Flags written with the
    /// "!HasKey ||" form default to true when unset; Mute and BattleMessagesOn default to false,
    /// the latter because a missing key reads as an empty string. These keys carry no player or
    /// platform prefix, so every account on the device shares them, unlike SettingsController keys.
    /// </summary>
    public static bool VisualizationModesEnabled { get { return !PlayerPrefs.HasKey("VisualizationModesEnabled") || PlayerPrefs.GetString("VisualizationModesEnabled") == true.ToString(); } set { PlayerPrefs.SetString("VisualizationModesEnabled", value.ToString()); } }
    public static bool ExplorationNotificationsEnabled { get { return !PlayerPrefs.HasKey("ExplorationNotificationsEnabled") || PlayerPrefs.GetString("ExplorationNotificationsEnabled") == true.ToString(); } set { PlayerPrefs.SetString("ExplorationNotificationsEnabled", value.ToString()); } }
    public static bool ShowAllPremiumServices { get { return _showAllPremiumServices; } set { _showAllPremiumServices = value; } }
    public static bool HotkeysShown { get { return !PlayerPrefs.HasKey("HotkeysShown") || PlayerPrefs.GetString("HotkeysShown") == true.ToString(); } set { PlayerPrefs.SetString("HotkeysShown", value.ToString()); } }
    public static bool WindowsAnimationEnabled { get { return !PlayerPrefs.HasKey("WindowsAnimationEnabled") || PlayerPrefs.GetString("WindowsAnimationEnabled") == true.ToString(); } set { PlayerPrefs.SetString("WindowsAnimationEnabled", value.ToString()); } }
    public static bool Mute { get { return PlayerPrefs.HasKey("Mute") && PlayerPrefs.GetString("Mute") == true.ToString(); } set { PlayerPrefs.SetString("Mute", value.ToString()); } }
    public static bool BattleMessagesOn { get { return PlayerPrefs.GetString("BattleMessages") == true.ToString(); } set { PlayerPrefs.SetString("BattleMessages", value.ToString()); } }
    /// <summary>
    /// Falls back to the 0.3 defaults above until Apply first saves the sliders.
    /// </summary>
    public static float SoundVolume { get { return PlayerPrefs.HasKey("SoundVolume") ? PlayerPrefs.GetFloat("SoundVolume") : DefaultSoundVolume; } set { PlayerPrefs.SetFloat("SoundVolume", value); } }
    public static float MusicVolume { get { return PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetFloat("MusicVolume") : DefaultMusicVolume; } set { PlayerPrefs.SetFloat("MusicVolume", value); } }

    /// <summary>
    /// With the flag off the shared mode is forced to "normal"; with it on the mode comes from
    /// ConfigMaster.
    /// </summary>
    public static void UpdateVisualizationMode() { VisualizationModeDependant.VisualizationMode = VisualizationModesEnabled ? ConfigMaster.Instance.VisualizationMode : "normal"; }

    public void OnApplyClick() {
        // Only with DLC, and only when the chosen level maps to a different resource quality, must
        // the user confirm; declining leaves everything unapplied and the popup open.
        if (AppGlobalVariables.UseDLC && SettingsController.ApplyingQualityLevelChangesResourceQuality(FindQualityIndexByName(_qualitySettings))) {
            ConfirmationPopup.Show(confirmed => { if (confirmed) Apply(); }, AstroLordsLocalization.getValue("REDOWNLOADING_ASSETBUNDLES_CONFIRMATION_QUESTION"));
        } else Apply();
    }
    public void Apply() {
        if (_advancedEffects != null) SettingsController.SetSetting(SettingsController.SettingsEnum.AdvancedEffects, _advancedEffects.isChecked);
        if (_alternativeInterfaceInFight != null) SettingsController.SetSetting(SettingsController.SettingsEnum.AlternativeFightInterface, _alternativeInterfaceInFight.isChecked);
        if (_moveScreenArrowBorder != null) SettingsController.SetSetting(SettingsController.SettingsEnum.MoveScreenArrowBorders, _moveScreenArrowBorder.isChecked);

        ChatController.SetOtherLangsMuted(!_chatHideOtherLangs.isChecked);
        if (_fps != null) SettingsController.SetSetting(SettingsController.SettingsEnum.ShowFPS, _fps.isChecked);

        BattleMessagesOn = _battleMessages.isChecked;
        VisualizationModesEnabled = _visualizationModes.isChecked;
        ExplorationNotificationsEnabled = _showExplorationNotifications.isChecked;
        if (_windowsAnimation != null) {
            WindowsAnimationEnabled = _windowsAnimation.isChecked;
        }

        // Runs after VisualizationModesEnabled is saved above, because it reads the flag back from
        // PlayerPrefs.
        UpdateVisualizationMode();

        if (_fullScreen != null) {
            Screen.fullScreen = _fullScreen.isChecked;
        }
        // The sliders already changed SoundModel live; these writes persist the values to
        // PlayerPrefs.
        MusicVolume = _musicSlider.sliderValue;
        SoundVolume = _soundSlider.sliderValue;
        // The popup is closed before SetQuality, which can disable the cameras and reload a scene
        // when the resource quality changes. Screen.fullScreen, set just above, supplies the
        // full-screen flag for that call.
        PopUpController.Instance.closePopup();

        SettingsController.SetQuality(FindQualityIndexByName(_qualitySettings), _selectedResolution.width, _selectedResolution.height, Screen.fullScreen);
    }

    public void OnWikiClicked() {
        ControlPanel.OnWikiClicked(null);
    }

    /// <summary>
    /// Keeps the selected localized name; Apply turns it back into an index through
    /// FindQualityIndexByName.
    /// </summary>
    public void OnSelectionChange() { _qualitySettings = (string)_qualityList.SelectedItem; }

    public void OnResolutionChange(string selection) {
        string currentSelection = GetResolutionString(_selectedResolution);
        // Choosing the size already selected, or a label absent from _resolutions such as a
        // current size appended in OnEnable, leaves _selectedResolution unchanged.
        if (currentSelection.Equals(selection) || !_resolutions.ContainsKey(selection)) { return; }
        _selectedResolution = _resolutions[selection];
    }

    /// <summary>
    /// Changes SoundModel immediately; nothing reaches PlayerPrefs until Apply.
    /// </summary>
    public void OnSoundSliderChange(float value) {
        SoundModel.Instance.SoundVolume = value;
    }

    public void OnMusicSliderChange(float value) {
        SoundModel.Instance.MusicVolume = value;
    }

    public void OnSyncClick() {
        SyncCommand.SendUpdateEverything();
        WaitingTimerPopup.Show();
    }

    public void OnSelfRepairClick() {
        SelfRepairView.Show(null);
    }
}
