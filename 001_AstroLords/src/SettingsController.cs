/*
 * Stores per-player and per-platform settings in PlayerPrefs, applies graphics quality and
 * resolution, and watches frame rate to suggest a quality change. Keys are built from the enum
 * name plus either the player name or the platform, and every write raises OnSettingChanged.
 * OnLoginSceneLoaded has to run first: it creates the FPS counters, seeds the platform default
 * quality and applies it, and OnLogin later seeds per-player defaults. SetQuality may unload
 * assets and re-enter a scene when the new level changes resource quality, while Update
 * accumulates frame time as long as FPS stays past configured thresholds.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using UnityEngine;

public class SettingsController {
    /// <summary>
    /// Stored keys use member names, not numbers, so renaming a member loses its saved value while
    /// reordering does not. None is sent as a notice that any setting may have changed.
    /// </summary>
    public enum SettingsEnum {
        OortShowEnemies,
        OortShowAllies,
        OortShowAgressions,
        OortShowClan,
        OortShowOwn,
        OortShowAsteroidNames,
        OortShowLordsNames,
        OortShowCoo,
        OortShowAI,
        OortShowGrid,
        OortShowStarbaseOff,
        SelectedQualityLevel,
        AdvancedEffects,
        ShowChangeQualityBecauseOfFPS,
        ChatSystemMessagesMuted,
        ChatJoinMessagesMuted,
        ChatOtherLangsMuted,
        None,
        PresetsShown,
        MissionsTypeFilter,
        MissionsStatusFilter,
        ShownBattleTrajectoriesCount,
        BattleLobbySelectedTab,
        BattleLobbySelectedBattleModePvE,
        BattleLobbySelectedBattleModePvP,
        AlternativeFightInterface,
		MoveScreenArrowBorders,
        ShowFPS
    }

    public static System.Action OnResolutionScreenChange; 

    /// <summary>
    /// These two are keyed by platform instead of player name, so every account on the device
    /// shares them and they do not depend on a current player.
    /// </summary>
    private static List<SettingsEnum> _platformDependantSettings = new List<SettingsEnum> {
	    SettingsEnum.SelectedQualityLevel,
	    SettingsEnum.AdvancedEffects
    };

    public static event Action OnQualityLevelChanged;
    public static event Action<SettingsEnum> OnSettingChanged;

    private static FPSCounter _fpsCounterForShowing;
    private static FPSCounter _fpsCounterPresize;
    /// <summary>
    /// Seconds spent below the small-FPS threshold or above the big-FPS threshold; each resets to 0
    /// as soon as its condition breaks.
    /// </summary>
    private static float _smallFPSDuration = -1, _bigFPSDuration = -1;

    /// <summary>
    /// Set once the player has turned the quality prompt off; nothing in this class clears it, so
    /// the FPS checks stay off from then on.
    /// </summary>
    private static bool _dontShowChangeFPS;

    /// <summary>
    /// Keeps the current window size and full-screen state.
    /// </summary>
    public static bool SetQuality(int ind) {
        return SetQuality(ind, Screen.width, Screen.height, Screen.fullScreen);
    }

    public static bool SetQuality(int ind, int screenWidth, int screenHeight, bool fullScreen) {
        bool assetsReloaded = false;
        // Evaluated before QualitySettings changes, comparing the current resource quality with
        // the new level's; on the login scene no reload is done.
        assetsReloaded = ApplyingQualityLevelChangesResourceQuality(ind) && Scene.CurrentSceneName != "login";
        QualitySettings.SetQualityLevel(ind);
        SetSetting(SettingsEnum.SelectedQualityLevel, ind);
        if (OnQualityLevelChanged != null) { OnQualityLevelChanged(); }
        // SetResolution is called only when the size or full-screen state actually differs.
        if (screenWidth != Screen.width || screenHeight != Screen.height || fullScreen != Screen.fullScreen) {
            Screen.SetResolution(screenWidth, screenHeight, fullScreen);
        }

        QualityResourcesController.UpdateQuality();
        if (OnResolutionScreenChange != null) {
            OnResolutionScreenChange();
        }

        // A resource quality change needs assets rebuilt: pooled buildings are cleared, cameras
        // disabled, DLC bundles unloaded (or atlases switched without DLC), then the base scene is
        // re-entered, or the login scene loaded when not logged in. Returns true only on this
        // path.
        if (assetsReloaded) {
            BuildingsPoolManager.Clear();
            Camera.main.enabled = false;
            if (UICamera.mainCamera != null) {
                UICamera.mainCamera.enabled = false;
            }
            if (Assets.Scripts.AstroLords.Config.AppGlobalVariables.UseDLC) {
                DLC.UnloadAll();                
            } else {
                AtlasManager.UpdateAtlasesQuality();                
            }
            if (BaseModel.LoggedIn) {
                BaseModel.ReenterBaseScene();
            } else {
                Scene.LoadScene("login", false, true, null);
            }
            return true;
        }
        return false;
    }

    public static bool ApplyingQualityLevelChangesResourceQuality(int newQualityLevel) {
        int currResQuality = QualityResourcesController.GetCurrResourceQualityInd();
        // Example: if levels 2 and 3 map to the same resource index, moving between them returns
        // false and nothing is reloaded.
        int newResQuality = QualityResourcesController.GetResourceQualityIndByQuality(newQualityLevel);
        return currResQuality != newResQuality;
    }

    public static bool OnLoginSceneLoaded() {
        _fpsCounterForShowing = new FPSCounter();
        _fpsCounterPresize = new FPSCounter();
        // The sizing counter samples every 0.1 s; Update uses it, not the displayed counter, for
        // the threshold checks.
        _fpsCounterPresize.updateInterval = 0.1f;
        InitSettingsOnLoginScene();
        return SetQuality(GetSettingInt(SettingsEnum.SelectedQualityLevel));
    }
    public static void OnLogin() {
        InitSettingsOnLogin();
    }

    private static void InitSettingsOnLoginScene()
    {
        // With 4 levels min(1, 3) gives level 1; a device with a single level gets 0. InitSetting
        // leaves an existing value untouched.
        int defaultSelectedItem = Mathf.Min(1, QualityResourcesController.GetGraphicsQualityLevelsCountForDevice() - 1);
        UnityEngine.Debug.Log("Default quality level for this device is " + defaultSelectedItem);
        InitSetting(SettingsEnum.SelectedQualityLevel, defaultSelectedItem);
    }

    private static void InitSettingsOnLogin() {
        InitSetting(SettingsEnum.OortShowEnemies, true);
        InitSetting(SettingsEnum.OortShowAllies, true);
        InitSetting(SettingsEnum.OortShowAgressions, true);
        InitSetting(SettingsEnum.OortShowClan, true);
        InitSetting(SettingsEnum.OortShowOwn, true);
        InitSetting(SettingsEnum.OortShowAsteroidNames, true);
        InitSetting(SettingsEnum.OortShowLordsNames, true);
        InitSetting(SettingsEnum.OortShowCoo, true);
        InitSetting(SettingsEnum.OortShowAI, true);
        InitSetting(SettingsEnum.OortShowGrid, false);
        InitSetting(SettingsEnum.OortShowStarbaseOff, false);
        // This is the same platform-keyed entry as in InitSettingsOnLoginScene, so this
        // highest-level default (count minus one) applies only when that key is still absent.
        int defaultSelectedItem = QualityResourcesController.GetGraphicsQualityLevelsCountForDevice() - 1;
        InitSetting(SettingsEnum.SelectedQualityLevel, defaultSelectedItem);
        InitSetting(SettingsEnum.AdvancedEffects, false);
        InitSetting(SettingsEnum.ShowChangeQualityBecauseOfFPS, true);
        InitSetting(SettingsEnum.ShowFPS, false);
        InitSetting(SettingsEnum.ChatJoinMessagesMuted, true);
        InitSetting(SettingsEnum.ChatSystemMessagesMuted, false);
        InitSetting(SettingsEnum.ChatOtherLangsMuted, true);
        InitSetting(SettingsEnum.PresetsShown, false);
        InitSetting(SettingsEnum.MissionsTypeFilter, (int)UIMissionsView.TypeFilter.All);
        InitSetting(SettingsEnum.MissionsStatusFilter, (int)UIMissionsView.StatusFilter.All);
        InitSetting(SettingsEnum.ShownBattleTrajectoriesCount, 0);
        InitSetting(SettingsEnum.AlternativeFightInterface, true);
        InitSetting(SettingsEnum.BattleLobbySelectedTab, (int)BattleLobbyView.BattleTabs.PvE);
        InitSetting(SettingsEnum.BattleLobbySelectedBattleModePvE, -2);
        InitSetting(SettingsEnum.BattleLobbySelectedBattleModePvP, -2);
        InitSetting(SettingsEnum.MoveScreenArrowBorders, true);
        
        // Each InitSetting that wrote already raised its own event; None tells listeners to
        // refresh everything.
        if (OnSettingChanged != null) { OnSettingChanged(SettingsEnum.None); }
    }

    /// <summary>
    /// Writes through SetSetting, firing OnSettingChanged, but only when no value is stored yet, so
    /// saved choices survive.
    /// </summary>
    private static void InitSetting(SettingsEnum setting, bool defaultValue) {
        if (!UnityEngine.PlayerPrefs.HasKey(GetSettingString(setting))) {
            SetSetting(setting, defaultValue);
        }
    }

    private static void InitSetting(SettingsEnum setting, int defaultValue) {
        if (!UnityEngine.PlayerPrefs.HasKey(GetSettingString(setting))) {
            SetSetting(setting, defaultValue);
        }
    }

    /// <summary>
    /// Example: on Android, AdvancedEffects becomes "Android_AdvancedEffects", while OortShowGrid
    /// becomes the current player name followed by "_OortShowGrid".
    /// </summary>
    private static string GetSettingString(SettingsEnum setting) {
        string resStr;
		if (_platformDependantSettings.Contains(setting)) {
			resStr = string.Format("{0}_{1}", UnityEngine.Application.platform, setting);
		} else {
			resStr = string.Format("{0}_{1}", AstroLords.Player.PlayerModel.CurrPlayerName, setting);
		}
        return resStr;
    }

    /// <summary>
    /// A missing key reads as 0.
    /// </summary>
    public static int GetSettingInt(SettingsEnum setting) {
        return UnityEngine.PlayerPrefs.GetInt(GetSettingString(setting));
    }

    /// <summary>
    /// Compares with "True"; a missing key reads as an empty string and yields false.
    /// </summary>
    public static bool GetSetting(SettingsEnum setting) {
        return UnityEngine.PlayerPrefs.GetString(GetSettingString(setting)) == true.ToString();
    }

    public static void SetSetting(SettingsEnum setting, bool val) {
        UnityEngine.PlayerPrefs.SetString(GetSettingString(setting), val.ToString());
        if (OnSettingChanged != null) { OnSettingChanged(setting); }
    }

    public static void SetSetting(SettingsEnum setting, int val) {
        UnityEngine.PlayerPrefs.SetInt(GetSettingString(setting), val);
        if (OnSettingChanged != null) { OnSettingChanged(setting); }
    }

    /// <summary>
    /// Null until OnLoginSceneLoaded creates the counters, so reading it earlier throws.
    /// </summary>
    public static float FPS { get { return _fpsCounterForShowing.FPS; } }
    public static void Update() {
        if (_fpsCounterForShowing != null) {
            _fpsCounterForShowing.Update();
        }
        if (_fpsCounterPresize != null) {
            _fpsCounterPresize.Update();
        }
        // While any blocker holds (DLC download, tutorial, prompt disabled, scene other than
        // "base", non-empty Scene.LoadedSceneName, no config, or the popup already open), both
        // timers reset, so only uninterrupted stretches count.
        if (_fpsCounterForShowing == null || CachingDLCView.IsDownloadingWebDLC || AstroLords.Tutorial.TutorialController.IsPlaying || _dontShowChangeFPS || Scene.CurrentSceneName != "base" || !string.IsNullOrEmpty(Scene.LoadedSceneName) || ConfigGeneralVisualization.Instance == null || QualityConfirmationPopup.Shown) {
            _smallFPSDuration = 0;
            _bigFPSDuration = 0;
            return;
        }
        // Example: with a small threshold of 20 and a duration of 5, more than five seconds in a
        // row below 20 FPS at any level above 0 triggers Show(false); the early return skips the
        // high-FPS check in that call.
        if (QualitySettings.GetQualityLevel() > 0 && _fpsCounterPresize.FPS < ConfigGeneralVisualization.Instance.SmallFPSTreshold) {
            _smallFPSDuration += UnityEngine.Time.deltaTime;
            if (_smallFPSDuration > ConfigGeneralVisualization.Instance.SmallFPSDuration) {
                _smallFPSDuration = 0;
                if (GetSetting(SettingsEnum.ShowChangeQualityBecauseOfFPS)) {
                    QualityConfirmationPopup.Show(false);
                } else {
                    _dontShowChangeFPS = true;
                }
                return;
            }
        } else {
            _smallFPSDuration = 0;
        }
        // Mirrors the low check upward: only below the device's top level, FPS held above
        // BigFPSTreshold leads to Show(true), or to switching the checks off if the prompt setting
        // is off.
        if (_fpsCounterPresize.FPS > ConfigGeneralVisualization.Instance.BigFPSTreshold && QualitySettings.GetQualityLevel() < QualityResourcesController.GetGraphicsQualityLevelsCountForDevice() - 1) {
            _bigFPSDuration += UnityEngine.Time.deltaTime;
            if (_bigFPSDuration > ConfigGeneralVisualization.Instance.BigFPSDuration) {
                _bigFPSDuration = 0;
                if (GetSetting(SettingsEnum.ShowChangeQualityBecauseOfFPS)) {
                    QualityConfirmationPopup.Show(true);
                } else {
                    _dontShowChangeFPS = true;
                }
                return;
            }
        } else {
            _bigFPSDuration = 0;
        }
    }
}
