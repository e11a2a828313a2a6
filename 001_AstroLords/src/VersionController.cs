/*
 * A single VersionController shows the installed version and decides whether the game may start.
 * Awake and OnDestroy keep Instance pointing at the live component, so configuration code can
 * assign ConfigVersionNumber. That assignment runs the check at once: when the installed version
 * is below the required one, GameCanBeStarted is cleared and the update alert is shown.
 */
using System;
using UnityEngine;


using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Client;

using Astrolords.Datatypes;

using ICSharpCode.SharpZipLib.Zip;

public class VersionController : MonoBehaviour
{
    
    [SerializeField]
    UILabel versionLink;

    public GameObject VersionAlert;
    public UIEventListener VersionAlertUpdateButton;

    private string _configVersionNumber;

    [HideInInspector]
    public bool GameCanBeStarted;

    public static VersionController Instance { get; private set; }

    public string ConfigVersionNumber
    {
        get
        {
            return _configVersionNumber;
        }
        set
        {
            _configVersionNumber = value;
            // This runs on every assignment, so a later config that replaces the value checks
            // again and can flip GameCanBeStarted.
            CheckVersion();
        }
    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        Debug.Log("Game version number " + AppGlobalVariables.VersionNumber.ToString());
        versionLink.text = "Version " + AppGlobalVariables.VersionNumber.ToString();

    }

    void Update()
    {
        // The label is rewritten every frame, so it goes back to the version text as soon as
        // connecting ends.
        if (NetworkClient.IsConnecting)
        {
            versionLink.text = "Connecting...";
        }
        else
        {
            versionLink.text = "Version " + AppGlobalVariables.VersionNumber.ToString();
        }
    }

    public void CheckVersion()
    {
        if (UpdaterLogic.VersionGreaterEqual(AppGlobalVariables.VersionNumber, ConfigVersionNumber))
        {
            GameCanBeStarted = true;
            return;
        } else
        {
            GameCanBeStarted = false;
            ShowVersionPopup();
        }
    }

    void ShowVersionPopup()
    {
        VersionAlert.SetActive(true);
        // HideVersionPopup removes this same handler when the alert is hidden.
        VersionAlertUpdateButton.onClick += UpdateClicked;
    }

    void UpdateClicked(GameObject go)
    {
    }

    void HideVersionPopup()
    {
        VersionAlert.SetActive(false);
        VersionAlertUpdateButton.onClick -= UpdateClicked;
    }

}
