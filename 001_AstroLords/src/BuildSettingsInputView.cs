/*
 * Provides a debug panel that lets the user edit build parameters as text or pick a preset, then
 * lays them over the login-scene build settings and restarts the session. Start shows the toggle
 * button, with the current server, only when the development settings allow it. One button
 * alternates between opening the editable text and applying it, and every preset button passes a
 * fixed query-style string to the same apply routine. Applying logs out, stores the merged
 * settings as the runtime override, re-initialises the development settings and resets the config
 * master, in that order.
 */
using UnityEngine;

public class BuildSettingsInputView : MonoBehaviour
{
    [SerializeField] private DevelopmentSettings _settings;
    [SerializeField] private GameObject _showSettingsButtonParent;
    [SerializeField] private UILabel _buttonLabel;
    [SerializeField] private GameObject _settingsParent;
    [SerializeField] private UILabel _settingsText;
    [SerializeField] private UILabel _settingsTextMobile;
    [SerializeField] private Input2 _input;
    [SerializeField] private UILabel _currServer;

    /// <summary>
    /// Whether the editor is open; it flips on each click, so the same button both opens the editor
    /// and applies it.
    /// </summary>
    private bool _inputShown;

    /// <summary>
    /// Reads and writes of the editable text go through the mobile label.
    /// </summary>
    private UILabel SettingsText { get { return _settingsTextMobile; } }

    private void Start()
    {
        if (!_settings.ShowChangeBuildSettingsGUI)
        {
            _showSettingsButtonParent.SetActive(false);
        }
        else
        {
            _showSettingsButtonParent.SetActive(true);
            _currServer.text = DevelopmentSettings.Instance.Server.ToString();
        }
    }

    public void OnShowApplyButtonClicked()
    {
        _inputShown = !_inputShown;
        _buttonLabel.text = _inputShown ? "Apply" : "Build settings";
        _settingsParent.gameObject.SetActive(_inputShown);

        // Opening fills the label with the current settings in readable form; closing parses
        // whatever the label holds at that moment.
        if (_inputShown)
            SettingsText.text = DevelopmentSettings.Instance._buildSettingsFromLoginScene.ToReadableString();
        else
        {
            // Input is finished before the text is read so the last typed value is in the label.
            _input.FinishInput();
            ApplyBuildSettingsString(SettingsText.text);
        }
    }

    private void ApplyBuildSettingsString(string paramsString)
    {
        // The text is converted from readable form to a params string and applied on top of the
        // existing settings; the second argument names where the values came from.
        DevelopmentSettings.Instance._buildSettingsFromLoginScene.ApplyOnTop(
            DevelopmentSettings.BuildSettings.GetParamsStringFromReadableString(paramsString),
            "Build parameters entered in runtime"
        );

        // Logout comes after the merge and before Init, so the new session starts under the new
        // settings.
        Assets.Scripts.Base.Logic.BaseModel.LogOut( true, true, false );
        DevelopmentSettings.BuildSettingsEnteredInRuntime = DevelopmentSettings.Instance._buildSettingsFromLoginScene;
        if (DevelopmentSettings.Instance != null)
            DevelopmentSettings.Instance.Init();
        // Config is reset last, after the new settings are in place.
        ConfigMaster.Reset();
    }

    public void OnProd101Click()
    {
        // Each preset sets Server and VersionForMasterConfig, and some also set TutorialEnabled;
        // they take the same path as typed text.
        ApplyBuildSettingsString("Server=Prod&VersionForMasterConfig=test");
    }

    public void OnQa100Click()
    {
        ApplyBuildSettingsString("Server=Qa&VersionForMasterConfig=100");
    }

    public void OnStageStageClick()
    {
        ApplyBuildSettingsString("Server=Stage&VersionForMasterConfig=stage");
    }

    public void OnStageExt100Click()
    {
        ApplyBuildSettingsString("Server=StageExternal&VersionForMasterConfig=test");
    }

    public void OnAutodeployClick()
    {
        ApplyBuildSettingsString("Server=Autodeploy&VersionForMasterConfig=100");
    }

    public void OnProdNoTut()
    {
        ApplyBuildSettingsString("Server=Prod&VersionForMasterConfig=test&TutorialEnabled=False");
    }

    public void OnProdTutorial()
    {
        ApplyBuildSettingsString("Server=Prod&VersionForMasterConfig=test&TutorialEnabled=True");
    }

    public void OnAutodeployTutorial()
    {
        ApplyBuildSettingsString("Server=Autodeploy&VersionForMasterConfig=test&TutorialEnabled=True");
    }

    public void OnSextTutorial()
    {
        ApplyBuildSettingsString("Server=StageExternal&VersionForMasterConfig=test&TutorialEnabled=True");
    }

    public void OnSextNoTutorial()
    {
        ApplyBuildSettingsString("Server=StageExternal&VersionForMasterConfig=test&TutorialEnabled=False");
    }
}
