/*
 * Switches the hangar between a captain view and a starbase view, either from tab button clicks or
 * through IHangarTabs. Both paths go through SwitchTo. SwitchTo toggles the paired view and tab
 * objects, moves the camera near or far, and highlights the chosen tab; for the starbase it also
 * queues repair alerts. Init makes the first switch from HangarView2.IsStarbaseTabShown, and once
 * a switch has set _inited, Init does nothing. The static Instance is whichever object last ran
 * Awake.
 */
using System;
using UnityEngine;
using AstroLords.Player;
using AstroLords.UI.Hangar;
using Arena;


public class hangarProtectionButtons : MonoBehaviour, IHangarTabs
{
    void IHangarTabs.SwitchToCaptain()
    {
        OnHangarButtonClick(null);
    }

    void IHangarTabs.SwitchToStarbase()
    {
        OnStarbaseButtonClick(null);
    }

    [SerializeField]
    private GameObject _captainView;

    [SerializeField]
    private GameObject _captainTabs;

    [SerializeField]
    private GameObject _starbaseView;

    [SerializeField]
    private GameObject _starBaseTabs;


    [SerializeField]
    public GameObject _starBaseTabButton;

    [SerializeField]
    public GameObject _generalTabButton;

    /// <summary>
    /// Button of the tab that SwitchTo last applied; it is compared with the requested button to
    /// skip a repeated switch.
    /// </summary>
    GameObject _currentTabButton;


    private SwitchableCameraManager _cameraScript;


    [SerializeField]
    private TabColorSelection _tabColorSelection;

    [SerializeField]
    GameObject _prevBaseButton;

    [SerializeField]
    GameObject _nextBaseButton;     
   
    private bool _inited = false;

    /// <summary>
    /// The camera manager is looked up on the object named "Main Camera" and cached. If that object
    /// has no SwitchableCameraManager, a warning is logged, null is returned, and the lookup runs
    /// again on the next access.
    /// </summary>
    private SwitchableCameraManager CameraScript
    {
        get
        {
            if (_cameraScript == null)
            {
                _cameraScript = GameObject.Find("Main Camera").transform.GetComponent<SwitchableCameraManager>();

                if (_cameraScript == null)
                {
                    Debug.LogWarning("There are no switchabel camera script assigned!");
                }
            }

            return _cameraScript;
        }
    }

    public static hangarProtectionButtons Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        // The prev/next base buttons appear only when the current player is viewing their own
        // bases and owns more than one. A player with one base, or a visit to another player,
        // hides both buttons.
        var bShowPrevNextButton = (BaseView2.ShownPlayer.BasesCount > 1 && BaseView2.ShownPlayer == PlayerModel.CurrPlayer);
        _prevBaseButton.SetActive(bShowPrevNextButton);
        _nextBaseButton.SetActive(bShowPrevNextButton);
    }

    public void Init()
    {
        if (_inited)
        {
            return;
        }

        SwitchTo(!HangarView2.IsStarbaseTabShown);
    }

    /// <summary>
    /// True selects the captain view, false the starbase view. Once initialized, asking for the tab
    /// already shown returns early, so camera moves and repair alerts are not repeated.
    /// </summary>
    private void SwitchTo(bool captainsOrStarbase)
    {
        HangarFacade.uiController.IsStarBaseObserv = !captainsOrStarbase;

        GameObject selectedButton = captainsOrStarbase ? _generalTabButton : _starBaseTabButton;

        if (_currentTabButton != null
            && _currentTabButton.Equals(selectedButton)
            && _inited)
        {
            return;
        }


        _inited = true;

        _currentTabButton = selectedButton;

        if (captainsOrStarbase)
        {
            CameraScript.SwitchToNear();
        }
        else
        {
            CameraScript.SwitchToFar();
        }

        _captainTabs.SetActive(captainsOrStarbase);
        _captainView.SetActive(captainsOrStarbase);

        _starBaseTabs.SetActive(!captainsOrStarbase);
        _starbaseView.SetActive(!captainsOrStarbase);

        // Index 0 highlights the captain tab and 1 the starbase tab.
        _tabColorSelection.SetSelection(captainsOrStarbase ? 0 : 1);
               

        if (captainsOrStarbase)
        {
            BindingHangarModel.Instance.currentLordIndex = BindingHangarModel.Instance.currentLordIndex;
        }
        else
        {
            // Alerts wait until popups are ready. With 2 of 3 radars working, the radar alert is
            // queued, and a cannon shortage queues a second, separate alert.
            if (BaseView2.ShownBase.Starbase.WorkingRadarsCount < BaseView2.ShownBase.Starbase.ExistingRadarsCount)
            {
                GameController.Instance.WaitForPopupsInitedAndCall(() =>
                {
                    PopUpController.Instance.showAlertWithMessageKey("NEED_TO_REPAIR_RADARS");
                });
            }
            if (BaseView2.ShownBase.Starbase.WorkingCannonsCount < BaseView2.ShownBase.Starbase.ExistingCannonsCount)
            {
                GameController.Instance.WaitForPopupsInitedAndCall(() =>
                {
                    PopUpController.Instance.showAlertWithMessageKey("NEED_TO_REPAIR_CANONS");
                });
            }
        }
    }

    private void OnHangarButtonClick(GameObject sender)
    {
        SwitchTo(true);

        if (HangarUiController.Instance != null)
        {
            HangarUiController.Instance.onHangarTabButtonClick(null);
        }
    }

    private void OnStarbaseButtonClick(GameObject sender)
    {
        SwitchTo(false);

        if (HangarUiController.Instance != null)
        {
            HangarUiController.Instance.onHangarTabButtonClick(null);
        }
    }
}
