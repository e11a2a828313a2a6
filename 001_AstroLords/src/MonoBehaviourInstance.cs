/*
 * Hosts the game's per-frame update loop and coroutine helpers for static code on a single
 * persistent object. Awake keeps the first instance across scene loads and destroys later copies.
 * Update ticks settings, then the logged-in controllers, then input, logging and the login
 * controller; debug switches can stop the frame or skip parts. The static schedulers start
 * coroutines on the instance and drop the action when there is none. On resume after a long pause,
 * a full resync is requested.
 */
using System;
using UnityEngine;
using System.Collections;
using Assets.Scripts.AstroLords.Config;

public class MonoBehaviourInstance : MonoBehaviour 
{
    public const float SmallDelay = 0.1f; // Нужна для сдвигов в лейауте, которые срабатывают со сдвигом в 1 кадр в мобильной версии.
    #region publics

    public static MonoBehaviourInstance Instance { get; private set; }
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            // Destroying the duplicate's whole object and returning ensures the static Init calls
            // below run for the first instance only.
            Destroy(gameObject);
            return;
        }
        AdvisorNotificationController.Init();
        HungryGeneralsOnArenaAlert.Init();
        ViewedEntitiesController.Init();
    }

    private void Update()
    {
        SettingsController.Update();
        // The Stop switch skips everything after settings, including input and login updates.
        // NoErrorUpdate skips only the part after the logged-in block.
        if (DebugPanel.GetSwitchEnabled(DebugPanel.Switches.Stop))
        {
            return;
        }

        if(DLC.Instance != null)
        {
            DLC.Instance.Update();
        }

        if (Assets.Scripts.Base.Logic.BaseModel.LoggedIn)
        {
            if (!DebugPanel.GetSwitchEnabled(DebugPanel.Switches.NoPlayerControllerUpdate))
            {
                AstroLords.Player.PlayerController.Update();
            }
            if (!DebugPanel.GetSwitchEnabled(DebugPanel.Switches.NoArenaUpdate))
            {
                ArenaController.Update();
            }
            if (!DebugPanel.GetSwitchEnabled(DebugPanel.Switches.NoTutorialUpdate))
            {
                AstroLords.Tutorial.TutorialController.Update();
            }
            Assets.Scripts.Base.Logic.BaseModel.Update();
            #region Player Profile
            ProfileController2.Update();
            #endregion
        }

        if (DebugPanel.GetSwitchEnabled(DebugPanel.Switches.NoErrorUpdate))
        {
            return;
        }

        AstroInput.Update();
        AppGlobalVariables.Update();
        ProblemLoggerController.Update();
        NetworkDelayStatisticsLogger.Update();
        UpdateDebugGesture();
        UpdateResolutionHack();

        LoginController.Update();
    }

    private void FixedUpdate()
    {
        Assets.Scripts.Client.NetworkClient.Instance.DoFixedUpdate();
    }
    #endregion
    #region api
    private int _prevWidth, _prevHeight;
    /// <summary>
    /// Re-applies the current size when the screen dimensions change. The stored size is updated
    /// first, so the call runs once per change and not every frame.
    /// </summary>
    private void UpdateResolutionHack()
    {
        if (_prevWidth != Screen.width || _prevHeight != Screen.height)
        {
            SetCurrResolution();
        }
    }
    public void SetCurrResolution()
    {
        _prevWidth = Screen.width;
        _prevHeight = Screen.height;
        Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreen);
    }


    private void OnDebugGesture()
    {
    }

    private void LogFreeMemory()
    {
        Debug.Log(string.Format("allocated memory = {0}/{1} Mb", GC.GetTotalMemory(true) / 1024 / 1024, SystemInfo.systemMemorySize));
    }

    private bool _prevPressed = false;
    private Vector2 _startPos;
    private void UpdateDebugGesture()
    {
        // A press is any touch or the left mouse button. The start position is taken when the
        // press begins and compared when it ends.
        bool curPressed = AstroInput.touchCount > 0 || AstroInput.GetMouseButton(0);
        if (curPressed && !_prevPressed)
        {
            if (AstroInput.touchCount > 0)
            {
                _startPos = AstroInput.GetTouch(0).position;
            }
            else
            {
                _startPos = AstroInput.mousePosition;
            }
        }
        if (!curPressed && _prevPressed)
        {

            Vector2 curPos;
            if (AstroInput.touchCount > 0)
            {
                curPos = AstroInput.GetTouch(0).position;
            }
            else
            {
                curPos = AstroInput.mousePosition;
            }
            // The gesture counts only when the drag covers more than 90% of the screen height, for
            // example more than 972 pixels on a 1080-pixel-tall screen.
            if (Vector2.Distance(_startPos, curPos) > Screen.height * 0.9f)
            {
                OnDebugGesture();
            }
        }
        _prevPressed = curPressed;
    }


    #endregion

    public static void ExecuteAtNextFrame(Action action)
    {
        if(Instance == null)
        {
            return;
        }

        // The coroutine resumes at the end of the current frame, after rendering, so the action
        // runs after this frame's Update and LateUpdate calls.
        Instance.StartCoroutine(WaitingOneFrameAndExecute(action));
    }

    public static void ExecuteAfterDelay(float delay, Action action)
    {
        if(Instance == null)
        {
            return;
        }

        Instance.StartCoroutine(WaitingSecondsAndExecute(delay, action));
    }

    private static IEnumerator WaitingOneFrameAndExecute(Action action)
    {
        yield return new WaitForEndOfFrame();
        if(action != null)
        {
            action();
        }
    }


    private static IEnumerator WaitingSecondsAndExecute(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        if(action != null)
        {
            action();
        }
    }



    public static bool ApplicationIsPaused { get; private set; }

    private DateTime timeOnStart;
    private void OnApplicationPause(bool pauseStatus)
    {
        // Mirrors the last pause notification so static code can read it.
        ApplicationIsPaused = pauseStatus;
        Debug.Log("OnApplicationPause called " + pauseStatus);
        
        if (pauseStatus)
        {
            timeOnStart = DateTime.Now;
        }
        else
        {
            // Time in the background is measured with the system clock between pause and resume.
            // For example, 120 s paused with a configured limit of 60 s shows the waiting popup
            // and sends a full update, but only while logged in.
            TimeSpan timeInBackground = DateTime.Now - timeOnStart;
            Debug.Log("timeInBackground = " + timeInBackground.TotalSeconds);

            if (Assets.Scripts.Base.Logic.BaseModel.LoggedIn)
            {

                if (timeInBackground.TotalSeconds > ConfigGeneralVisualization.Instance.secondWithoutSynch)
                {
                    WaitingTimerPopup.Show();
                    SyncCommand.SendUpdateEverything();
                }
            }
        }
    }

    public static void DebugPause()
    {
    }


    public static void RepositionAfterSmallDelay(IRepositionable table)
    {
        if (table == null)
        {
            return;
        }
        table.RepositionNow();
        // Repositions immediately and, on the mobile UI, once more after SmallDelay.
        if (AppGlobalVariables.MobileUI)
        {
            ExecuteAfterDelay(MonoBehaviourInstance.SmallDelay, () =>
            {
                table.RepositionNow();
            });
        }
    }
}
