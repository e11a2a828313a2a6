/*
 * Navigation bar that switches between the arena, base and Oort cloud scenes and adapts itself to
 * whichever scene is showing it. OnEnable publishes the panel as Instance, subscribes to the
 * shown-base change event and, from the current scene name, enables, hides or enlarges the
 * matching decorations; OnDisable removes the subscription and clears Instance. Start wires the
 * click handlers and greys out the button of the scene already loaded. Scene clicks go through
 * OnLoadSceneClicked, which refuses scenes whose DLC content is not yet available and otherwise
 * shows a waiting blackout before loading.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class BaseNavigationPanel : MonoBehaviour
{
    /// <summary>
    /// Factor for the current scene's highlighted object, so it draws at 1.5 times its size while
    /// the others stay at 1.0; it is also passed to AutoClosedAlert.Show in OnLoadSceneClicked.
    /// </summary>
    private const float scale = 1.5f;
    [SerializeField]
    private WaitingArrowWithBlackout _arenaWaiting;
    [SerializeField]
    private WaitingArrowWithBlackout _baseWaiting;
    [SerializeField]
    private WaitingArrowWithBlackout _oortWaiting;
    
    [SerializeField]
    private UIEventListener _oortCloudNavigationButton;
    [SerializeField]
    private UIEventListener _arenaNavigationButton;
    [SerializeField]
    private UIEventListener _baseNavigationButton;
    [SerializeField]
    private UIEventListener _debugPanelNavigationButton;
    [SerializeField]
    private UIEventListener _disableGameObjectPopupButton;
    [SerializeField]
    private Rotation _enableOnArena;
    [SerializeField]
    private Rotation _enableOnBase;
    [SerializeField]
    private Rotation _enableOnOort;
    [SerializeField]
    private GameObject _scaleOnArena;
    [SerializeField]
    private GameObject _scaleOnBase;
    [SerializeField]
    private GameObject _scaleOnOort;
    [SerializeField]
    private GameObject _hideOnArena;
    [SerializeField]
    private GameObject _hideOnBase;
    [SerializeField]
    private GameObject _hideOnOort;
    [SerializeField]
    private GameObject _buttonsParent;

    public Camera _guiCamera;
    
    /// <summary>
    /// Set by OnEnable and cleared by OnDisable, so it is null while no panel is enabled.
    /// </summary>
    public static BaseNavigationPanel Instance { get; private set; }

    void OnEnable()
    {
        Instance = this;
        AstroLords.Player.BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;
        // The first refresh of the buttons is deferred one frame; the this != null test relies on
        // Unity's overloaded comparison, so nothing runs if the panel was destroyed in the
        // meantime.
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            if (this != null)
             OnShownBaseChanged();
        });

        // Each optional Rotation runs only in its own scene, e.g. in the fight scene only
        // _enableOnArena is enabled.
        if (_enableOnArena != null)
        {
            _enableOnArena.enabled = Scene.CurrentSceneName == "fight";
        }
        if (_enableOnBase != null)
        {
            _enableOnBase.enabled = Scene.CurrentSceneName == "base";
        }
        if (_enableOnOort != null)
        {
            _enableOnOort.enabled = Scene.CurrentSceneName == "oortCloud";
        }

        // Each optional object is deactivated in its own scene and active in every other one.
        if (_hideOnArena != null)
        {
            _hideOnArena.SetActive(Scene.CurrentSceneName != "fight");
        }
        if (_hideOnBase != null)
        {
            _hideOnBase.SetActive(Scene.CurrentSceneName != "base");
        }
        if (_hideOnOort != null)
        {
            _hideOnOort.SetActive(Scene.CurrentSceneName != "oortCloud");
        }

        // Example: in the oortCloud scene _scaleOnOort gets localScale (1.5, 1.5, 1.5) while
        // _scaleOnArena and _scaleOnBase are reset to (1, 1, 1).
        if (_scaleOnArena != null)
        {
            _scaleOnArena.transform.localScale =
                Vector3.one*(Scene.CurrentSceneName == "fight" ? scale : 1.0f);
        }
        if (_scaleOnBase != null)
        {
            _scaleOnBase.transform.localScale =
                Vector3.one * (Scene.CurrentSceneName == "base" ? scale : 1.0f);
        }
        if (_scaleOnOort != null)
        {
            _scaleOnOort.transform.localScale =
                Vector3.one * (Scene.CurrentSceneName == "oortCloud" ? scale : 1.0f);
        }
    }

    /// <summary>
    /// Must mirror OnEnable, otherwise the static event would keep calling into a disabled panel.
    /// </summary>
    void OnDisable()
    {
        AstroLords.Player.BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;
        Instance = null;
    }

    void Start()
    {
        // BaseButtonsVisibility sets the initial state of the navigation buttons; the same call
        // repeats in OnShownBaseChanged whenever the shown base changes.
        BaseButtonsVisibility.HandleNavigationButtons(_oortCloudNavigationButton, _arenaNavigationButton, null, _baseNavigationButton);
        _oortCloudNavigationButton.onClick+=OortCloudNavigationButton_Click;
        _baseNavigationButton.onClick += BaseNavigationButton_Click;
        _arenaNavigationButton.onClick += ArenaNavigationButton_Click;
        if (_debugPanelNavigationButton != null)
        {
            _debugPanelNavigationButton.onClick += DebugPanelNavigationButton_Click;
        }
        if (_disableGameObjectPopupButton != null)
        {
            // The popup entry is wired only for client roles at or above cmNotPayingPlayer in the
            // enum's order; lower roles have the button deactivated.
            if (AppGlobalVariables.ClientRole >= ClientRoleType.cmNotPayingPlayer)
            {
                _disableGameObjectPopupButton.onClick += delegate
                {
                    PopUpController.Instance.showPopUp("Debug/DisableGameObjectPopup");
                };
            }
            else
            {
                _disableGameObjectPopupButton.gameObject.SetActive(false);
            }
        }

        // Greys out the button leading to the current scene so it cannot be reloaded from itself;
        // any other scene name leaves every button active.
        switch (Scene.CurrentScene)
        {
            case "fight":
                DisableButton(_arenaNavigationButton.GetComponent<UIButton>());
                break;
            case "base":
                DisableButton(_baseNavigationButton.GetComponent<UIButton>());
                break;
            case "oortCloud":
                DisableButton(_oortCloudNavigationButton.GetComponent<UIButton>());
                break;
        }
    }

    void Update()
    {
    }

    private void OortCloudNavigationButton_Click(GameObject sender)
    {
        OnLoadSceneClicked("oortCloud", _oortWaiting);
    }

    private void ArenaNavigationButton_Click(GameObject sender)
    {
        OnLoadSceneClicked("fight", _arenaWaiting);
    }

    private void DebugPanelNavigationButton_Click(GameObject sender)
    {
        Scene.LoadScene("debugPanel");
    }

    private void BaseNavigationButton_Click(GameObject sender)
    {
        // Viewing one's own base loads the base scene normally; for another player's base a watch
        // request is sent with that player's name and the shown base id, and the blackout stays
        // until OnWatchOtherPlayerBaseResponse hides it.
        if(AstroLords.Player.BaseView2.ShownPlayer.Id == AstroLords.Player.PlayerModel.CurrPlayer.Id)
        {
            OnLoadSceneClicked("base", _baseWaiting);
        }
        else
        {
            _baseWaiting.ShowWaiting();
            EspionagePopUpBehaviour.WatchPlayerBase(AstroLords.Player.BaseView2.ShownPlayer.Name, AstroLords.Player.BaseView2.ShownBaseId, OnWatchOtherPlayerBaseResponse);
        }
    }

    void OnWatchOtherPlayerBaseResponse()
    {
        _baseWaiting.Hide();
    }

    /// <summary>
    /// Static, so other classes can use it for scene changes too; a null blackout is allowed and
    /// just skips the waiting indicator.
    /// </summary>
    public static void OnLoadSceneClicked(string sceneName, WaitingArrowWithBlackout blackout)
    {       
        bool IsSceneAvailable = DLC.IsSceneLoadingAvailable(sceneName);

        // While the scene's DLC content is incomplete, a localized alert is shown and nothing is
        // loaded.
        if (!IsSceneAvailable)
        {
            AutoClosedAlert.Show(AstroLordsLocalization.getValue("GAME_SCENE_IS_STILL_LOADING"), scale);
            Debug.Log("scene cant be shown because of DLC incomplete downloading" + sceneName);
            return;
        }        
        
        if(blackout != null)
        {
            blackout.ShowWaiting();
        }
        Scene.LoadScene(sceneName);
    }

    /// <summary>
    /// Makes a button look idle but unclickable: disabledColor becomes white, the collider is
    /// turned off so no click reaches it, and its optional "frame" child is doubled in size.
    /// </summary>
    private void DisableButton(UIButton btn)
    {
        if (btn == null)
        {
            return;
        }

        btn.disabledColor = Color.white;
        btn.collider.enabled = false;
        Transform frame = btn.transform.FindChild("frame");
        if (frame != null)
        {
            frame.localScale *= 2;
        }
    }

    void OnShownBaseChanged()
    {
        if (_buttonsParent != null)
        {
            // Buttons stay visible in every scene except base; in the base scene they appear only
            // when the shown base's access level is FULL_CONTROLL and are hidden for any other
            // level.
            _buttonsParent.SetActive((Scene.CurrentScene != "base") || (AstroLords.Player.BaseView2.ShownBase.AccessLevel == AstroLords.Domain.Missions.Result.ObtainedAccessLevel.FULL_CONTROLL));
        }

        BaseButtonsVisibility.HandleNavigationButtons(_oortCloudNavigationButton, _arenaNavigationButton, null, _baseNavigationButton);
    }
}
