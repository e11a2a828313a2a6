/*
 * Sets up the update screen in Awake: publishes itself as the static Instance and sets the
 * starting layout, with the progress slider hidden, the update button shown and the quit button
 * hidden.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

/// <summary>
/// GUI to present info how to download new version of DorroVex and draw process bar.
/// </summary>
public class UpdaterGUI : MonoBehaviour
{
	public static UpdaterGUI Instance;

    [SerializeField]
    private GameObject _loginPanel;

    [SerializeField]
    private UILabel _releaseNote;

	[SerializeField]
    private UILabel _description;

    [SerializeField]
    private UISlider _slider;

    [SerializeField]
    private UIEventListener _updateButton;

    [SerializeField]
    private UIEventListener _quitButton;

    [SerializeField]
    private UILabel percentLabel;
    
    [SerializeField]
    private GameObject evvitraLabel;

    private string prevReleaseNote = string.Empty;
    private string prevdescription = string.Empty;

    private void Awake()
    {
        // Set in Awake so other scripts can reach it from their Start; a later instance replaces
        // it.
        Instance = this;

        _slider.gameObject.SetActive(false);
        _updateButton.gameObject.SetActive(true);
        _quitButton.gameObject.SetActive(false);
        
        // The extra label stays visible only when AppGlobalVariables.ForEvvitra is true.
        if (!AppGlobalVariables.ForEvvitra)
            evvitraLabel.SetActive(false);
    }
}
