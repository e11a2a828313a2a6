/*
 * BattleClient runs the client side of a battle: entering, loading data from the server, the ready
 * and awaken handshake, per-frame updates and leaving. EnterBattle loads the fight scene, resets
 * the awaken state and requests the config. OnGetConfig fills BattleConfig and requests data, and
 * OnGetData builds the battle, subscribes to battle events and reports the player ready. The
 * battle awakens only after both the server's awaken message and the ready report, plus
 * PreAwakeDelay client ticks. Static state such as EnteredBattleId and the awaken flags is shared
 * by the static entry points and the enabled component in Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using AstroLords.Battle;
using AstroLords.Domain;
using Astrolords.Datatypes;
using Battle;
using Battle.BattleEvents;
using Battle.Weapons;
using UnityEngine;

public sealed class BattleClient : MonoBehaviour, IBattleSoundSource
{
    /// <summary>
    /// Each explicit interface event forwards subscriptions to a static event elsewhere, so a
    /// listener attached through this client is attached to that static source.
    /// </summary>
    event Action<EntityType> IBattleSoundSource.OnShellShoot
    {
        add { EventShellCreate.OnShellCreate += value; }
        remove { EventShellCreate.OnShellCreate -= value; }
    }
    event Action<EntityType> IBattleSoundSource.OnShellExplode
    {
        add { EventShellDestroy.OnShellExploded += value; }
        remove { EventShellDestroy.OnShellExploded -= value; }
    }
    event Action IBattleSoundSource.OnShipHPDamaged
    {
        add { EventShipDamage.OnShipHPDamaged += value; }
        remove { EventShipDamage.OnShipHPDamaged -= value; }
    }
    event Action IBattleSoundSource.OnShipShieldDamaged
    {
        add { EventShipDamage.OnShipShieldDamaged += value; }
        remove { EventShipDamage.OnShipShieldDamaged -= value; }
    }
    event Action<ShipType> IBattleSoundSource.OnShipDestroyed
    {
        add { EventShipDamage.OnShipExploded += value; }
        remove { EventShipDamage.OnShipExploded -= value; }
    }
    event Action IBattleSoundSource.OnShellsCollided
    {
        add { EventShellsCollizion.OnShellsCollided += value; }
        remove { EventShellsCollizion.OnShellsCollided -= value; }
    }
    event Action IBattleSoundSource.OnBlackHoleCreated
    {
        add { BlackHoleView.OnBlackHoleCreated += value; }
        remove { BlackHoleView.OnBlackHoleCreated -= value; }
    }
    event Action IBattleSoundSource.OnBlackHoleDestroyed
    {
        add { BlackHoleView.OnBlackHoleDestroyed += value; }
        remove { BlackHoleView.OnBlackHoleDestroyed -= value; }
    }
    event Action IBattleSoundSource.OnRespawn
    {
        add { EventRespawn.OnRespawn += value; }
        remove { EventRespawn.OnRespawn -= value; }
    }
    /// <summary>
    /// Only UpdateStarbasePortalSound raises this event.
    /// </summary>
    public static event Action OnStarbasePortalActive;
    event Action IBattleSoundSource.OnJoin
    {
        add { EventShipJoin.OnJoin += value; }
        remove { EventShipJoin.OnJoin -= value; }
    }
    event Action IBattleSoundSource.OnSurprizePicked
    {
        add { EventTakeSurprize.OnSurprizePicked += value; }
        remove { EventTakeSurprize.OnSurprizePicked -= value; }
    }
	event Action IBattleSoundSource.OnConstructionCreated
    {
        add { EventConstructionDeployed.OnConstructionCreated += value; }
        remove { EventConstructionDeployed.OnConstructionCreated -= value; }
    }
	event Action IBattleSoundSource.OnStarbasePortalCreated
    {
        add { EventStarbasePortalDeployed.OnStarbasePortalCreated += value; }
        remove { EventStarbasePortalDeployed.OnStarbasePortalCreated -= value; }
    }
    event Action IBattleSoundSource.OnBlackHoleActive
    {
        add { BlackHoleView.OnBlackHoleActive += value; }
        remove { BlackHoleView.OnBlackHoleActive -= value; }
    }
    event Action IBattleSoundSource.OnStarbasePortalActive
    {
        add { OnStarbasePortalActive += value; }
        remove { OnStarbasePortalActive -= value; }
    }

    public AsteroidManager asteroidManager { get; private set; }

    const int BattleEventsPerSecondLoggingThreshold = 5;
    /// <summary>
    /// Minimum gap, in AppGlobalVariables.ServerTick units, between two raises of
    /// OnStarbasePortalActive.
    /// </summary>
    const long StarbasePortalSoundLength = 8000;

    public static BattleClient Instance { get; private set; }

    public static void OnLogin()
    {
    }

    public static void OnLogout()
    {
        // Logging out leaves a battle only if one is entered, because ExitBattle returns early
        // otherwise.
        if (BattleEntered)
        {
            ExitBattle();
        }
    }

    void OnEnable()
    {
        // The static EnterBattle callback dereferences Instance, so this component must be enabled
        // by the time the fight scene finishes loading.
        Instance = this;
    }

    void OnDisable()
    {
        Instance = null;
    }

    void GetConfigAndData()
    {
        // Subscribing before sending means a fast reply cannot be missed.
        BattleNetworkCommandsProcessor.OnGetConfig += OnGetConfig;

        BattleNetworkCommandsProcessor.SendGetConfig();
    }

    void OnGetConfig(CommandData data)
    {
        // The handler removes itself, so each GetConfigAndData call handles exactly one reply.
        BattleNetworkCommandsProcessor.OnGetConfig -= OnGetConfig;

        if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(data)))
        {
            // On an error the player sees an alert and the client leaves one second later.
            OnEnteredNotExistingFight(NetworkCommandsProcessor.GetError(data));
            return;
        }

        BattleConfig.Instance.Deserialize(data);

        BattleNetworkCommandsProcessor.OnGetData += OnGetData;

        // Data is requested only after the config is in place, so BattleInstance is built with the
        // current settings.
        BattleNetworkCommandsProcessor.SendGetData(EnteredBattleId);

        StartSyncronizing();
    }

    void OnGetData(CommandData data)
    {
        BattleNetworkCommandsProcessor.OnGetData -= OnGetData;

        if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(data)))
        {
            OnEnteredNotExistingFight(NetworkCommandsProcessor.GetError(data));
            return;
        }

        // The new object is not stored here; the lines after it read BattleInstance.Instance.
        new BattleInstance(data);

        // A missing controlled ship counts as destroyed outside replays; replays may have no own
        // ship.
        if ( BattleInstance.Instance.shipManager.GetShip(ShipManager.ControlledShipId) == null && !BattleRepeatController.ReplayIsPlaying)
        {
            OnEnteredNotExistingFight("BATTLE_SHIP_IS_DESTROYED");
            return;
        }

        ShipBase currentShip = BattleInstance.Instance.shipManager.CurrentShip;

        if (BattleGUI.Instance != null)
        {
            if (currentShip != null)
            {
                BattleGUI.Instance.currentShipGui.Init(currentShip);
            }
            else
            {
                BattleGUI.Instance.currentShipGui.gameObject.SetActive(false);
            }
        }

        if (data.ContainsKey("preAwakeDelay"))
        {
            // Without the key, PreAwakeDelay keeps its previous value, starting at 0, which
            // awakens the battle on the first frame after pre-awaken.
            PreAwakeDelay = data.GetLong("preAwakeDelay");
        }

        if (BattleGUI.Instance != null)
        {
            BattleGUI.Instance.OnBattleInited();
        }
        BattleCameraController.Instance.OnBattleAwake();
        if (DebugView.Instance != null)
        {
            DebugView.Instance.Battle_Inited();
        }

        // Battle events are accepted only once the battle data exists.
        BattleNetworkCommandsProcessor.OnBattleEvent += OnBattleEvent;

        SendPlayerReadyForBattle();
    }

    void Update()
    {
        // Per frame, the battle simulation updates before the awaken countdown, portal checks and
        // heartbeat, and replay playback comes last.
        ManagingBattleNetworkLogsUpdate();

        if (BattleInstance.Instance != null)
        {
            BattleInstance.Instance.Update();            
        }

        UpdateAwakingBattle();
        UpdatePortals();

        UpdateBattleHeartbeat();

        if (BattleRepeatController.ReplayIsPlaying)
        {
            BattleRepeatController.Instance.Update();
        }
    }

    // Other stuff
    
    void OnEnteredNotExistingFight(string error)
    {
        // Only the destroyed-ship error gets its own message; every other error shows the
        // not-existing-fight alert.
        if (error == "BATTLE_SHIP_IS_DESTROYED")
        {
            GameController.Instance.WaitForPopupsInitedAndCall(() => PopUpController.Instance.showAlertWithMessageKey("BATTLE_SHIP_IS_DESTROYED"));
        }
        else
        {
            GameController.Instance.WaitForPopupsInitedAndCall(() => PopUpController.Instance.showAlertWithMessageKey("GAME_ENTERED_NOT_EXISTING_FIGHT"));
        }

        // The one-second wait runs as a coroutine on another object, then calls ExitBattle.
        MonoBehaviourInstance.Instance.StartCoroutine(WaitingAndGoingToArena());
    }

    IEnumerator WaitingAndGoingToArena()
    {
        yield return new WaitForSeconds(1f);

        ExitBattle();
    }

    void StartSyncronizing()
    {
        BattleNetworkCommandsProcessor.SendBattleSyncronize(OnSyncronizeResponse);
    }

    void OnSyncronizeResponse(CommandData responseData, CommandData requestData)
    {
        // Only the server time is used; the request data is ignored.
        if (responseData.ContainsKey("serverBattleTime"))
        {
            AppGlobalVariables.SyncWithServerTime(responseData.GetLong("serverBattleTime"));
        }
    }

    void OnBattleEvent(CommandData data)
    {
        // The guards drop events arriving after leaving, before the battle exists, or that produce
        // no BattleEvent.
        if (!BattleEntered)
        {
            return;
        }
        
        CommandData eventData = data.GetCommandData("event");

        if (BattleInstance.Instance == null)
        {
            return;
        }

        List<BattleEvent> battleEvents = BattleEvent.Create(eventData);

        if (battleEvents.Count == 0)
        {
            return;
        }

        foreach (BattleEvent battleEvent in battleEvents)
        {
            // Each event takes effect at once and is also queued on the battle's event processor.
            battleEvent.ImmediateExecute();
            BattleInstance.Instance.battleEventProcessor.AddEvent(battleEvent);
        }
    }

    public long PreAwakeDelay { get; private set; } // общее время показа остатка времени до начала боя
    public static bool Awaken { get; private set; }

    public void WaitForClickSendPlayerReadyForBattleAfterRandomDelay()
    {
        GameController.Instance.StartCoroutine(WaitingForClickAndSendingReadyForBattle());
    }

    /// <summary>
    /// Polls once per frame until the left mouse button is released, then reports ready; the
    /// coroutine runs on GameController.
    /// </summary>
    IEnumerator WaitingForClickAndSendingReadyForBattle()
    {
        while (true)
        {
            if (AstroInput.GetMouseButtonUp(0))
            {
                break;
            }

            yield return null;
        }

        SendPlayerReadyForBattle();
    }

    static bool _preAwaken = false;
    static bool _readyForBattleSent = false;

    public void SendPlayerReadyForBattle()
    {
        // The flag is set even in replays, but replays return before the server message and
        // PreAwakenIfNeeded.
        _readyForBattleSent = true;

        if (BattleRepeatController.ReplayIsPlaying)
        {
            return;
        }

        StartSyncronizing();

        // Autopilot and auto-shooting are switched off at the moment of reporting ready.
        AutopilotController.SetAutopilotEnabled(false);
        AutopilotController.SetAutoShootingEnabled(false);

        CommandData commandData = new CommandData(ServerCommand.PlayerReadyToAwakeBattle);

        if (!BattleRepeatController.ReplayIsPlaying)
        {
            commandData.SetString("battleId", EnteredBattleId);
        }

        commandData.SetLong("lordId", BattleInstance.Instance.shipManager.CurrentShip.LordId);
        NetworkCommandsProcessor.SendToServer(commandData);

        // If the awaken message already came, pre-awaken happens now; otherwise
        // OnBattlePreAwakenReceived triggers it later.
        PreAwakenIfNeeded();
    }

    static bool _preAwakenReceived = false;

    public bool PreAwaken
    {
        get { return _preAwaken; }
    }

    void InitAwaking()
    {
        // Resets every awaken flag for the new battle and listens for the server's awaken message;
        // EnterBattle calls this before requesting config.
        Awaken = false;
        _preAwaken = false;
        _preAwakenReceived = false;
        _readyForBattleSent = false;

        BattleNetworkCommandsProcessor.OnBattleAwaken += OnBattlePreAwakenReceived;
    }

    void OnBattlePreAwakenReceived(CommandData data)
    {        
        _preAwakenReceived = true;

        PreAwakenIfNeeded();
    }

    void PreAwakenIfNeeded()
    {
        // Both conditions must hold, so whichever of the two arrives second starts the pre-awaken,
        // in either order.
        if (!_preAwakenReceived)
        {
            return;
        }

        if (!_readyForBattleSent)
        {
            return;
        }

        OnBattlePreAwaken();
    }

    void OnBattlePreAwaken()
    {
        // Unsubscribing means only the first awaken message counts.
        BattleNetworkCommandsProcessor.OnBattleAwaken -= OnBattlePreAwakenReceived;

        _preAwaken = true;
        // The countdown is measured in client ticks from this moment.
        _preAwakeClientTick = AppGlobalVariables.ClientTick;

        BattleGUIView.Instance.OnBattlePreAwaken(PreAwakeDelay);
    }

    long _preAwakeClientTick = 0;

    void UpdateAwakingBattle()
    {
        if (!_preAwaken)
        {
            return;
        }

        if (Awaken)
        {
            return;
        }
        
        // With the start tick at 1000 and PreAwakeDelay 5000, the battle awakens on the first
        // frame where ClientTick is 6000 or more.
        if ( AppGlobalVariables.ClientTick >= _preAwakeClientTick + PreAwakeDelay)
        {
            AwakeBattle();
        }
    }

    public long StartBattleServerTick { get; private set; }

    void AwakeBattle()
    {
        // Only one awaken per battle, because later Update frames stop at the Awaken check.
        Awaken = true;

        AppGlobalVariables.InitServerDeltaLog();
        StartBattleServerTick = AppGlobalVariables.SmoothServerTick;

        // After awakening, a lost connection no longer triggers the leave-battle path set up in
        // EnterBattle.
        NetworkClient.Instance.OnLostConnection -= OnLostConnection;
    }

    /// <summary>
    /// ExitBattle calls this; it writes out the server delta log and clears both awaken flags, so
    /// UpdateAwakingBattle stays idle.
    /// </summary>
    public static void OnBattleUnawaken()
    {
        AppGlobalVariables.OutputServerDeltaLog();
        Awaken = false;
        _preAwaken = false;
    }

    bool _logsWereDisabled = false;

    void ManagingBattleNetworkLogsOnBattleStart()
    {
        _logsWereDisabled = false;
    }

    void ManagingBattleNetworkLogsOnBattleEnd()
    {
        // Network logging is turned back on at battle end only when the flag is set.
        if (_logsWereDisabled)
        {
            AppGlobalVariables.LoggingNetworkEnabled = true;
        }
    }

    void ManagingBattleNetworkLogsUpdate()
    {
    }

    AppGlobalConstants.UserTeam _starbaseTeam = AppGlobalConstants.UserTeam.Alpha;
    public AppGlobalConstants.UserTeam StarbaseTeam { get { return _starbaseTeam; } }
    public void OnStarbaseCreated(AppGlobalConstants.UserTeam team)
    {
        _starbaseTeam = team;
    }

	void InitStarbasePortal()
    {
        _starbasePortalExists = false;
    }

    bool _starbasePortalExists;
    float _starbasePortalRadiusSqr = 0;
    Vector2 _starbasePortalCoo = Vector2.zero;
    long _prevStarbasePortalSoundStart = 0;

    /// <summary>
    /// The radius is stored squared so it can be compared to SqrMagnitude without a square root:
    /// radius 50 becomes 2500.
    /// </summary>
    public void OnCreateStarbasePortal(Vector2 pos, float radius)
    {
        _starbasePortalExists = true;
        _starbasePortalCoo = pos;
        _starbasePortalRadiusSqr = radius * radius;
    }

    void UpdatePortals()
    {
        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
        {
            return;
        }

        for (int i = 0; i < BattleInstance.Instance.shipManager.ShipsAlive.Count; i++)
        {
            ShipBase ship = BattleInstance.Instance.shipManager.GetShipAliveByInd(i);

            // Ships of the starbase team and hidden ships are skipped.
            if (ship.UserTeam == _starbaseTeam)
            {
                continue;
            }

            if (!ship.IsVisible)
            {
                continue;
            }

            Vector2 shipPos = ship.Position;
            float shipRadius = ship.View.ShipSizeOnServer + ConfigGeneralVisualization.Instance.QuestPortalRadius;
            // The ship's server size plus the quest portal radius, squared: 40 + 60 = 100 gives
            // 10000, so a marker at distance 90 (8100) counts as touched.
            shipRadius *= shipRadius;
            if (_starbasePortalExists && Vector2.SqrMagnitude(shipPos - _starbasePortalCoo) < _starbasePortalRadiusSqr)
            {
                // A ship inside the starbase portal is hidden, so later frames skip it.
                ship.IsVisible = false;
            }

            if (BlackHoleView.QuestMarkers != null)
            {
                foreach (BlackHoleView questMarker in BlackHoleView.QuestMarkers)
                {
                    if (Vector2.SqrMagnitude(shipPos - (Vector2)questMarker.transform.position) < shipRadius)
                    {
                        // The preset decides whether touching the marker means entering;
                        // BattleInstance.PresetName must be a key of the dictionary.
                        if (BattlePresetsConfig.BattlePresetConfigsDictionary[BattleInstance.Instance.PresetName].ShipEntersPortal(ship, questMarker))
                        {
                            ship.ShowEnterSubspaceAnimation(questMarker.PortalStart.position, questMarker.PortalEnd.position);                            
                        }
                    }
                }
            }
        }

        // The portal sound check runs even when no ship is alive.
        UpdateStarbasePortalSound();
    }

    void UpdateStarbasePortalSound()
    {
        if (!_starbasePortalExists)
        {
            return;
        }

        // With a last start of 10000 and length 8000, the event fires again once ServerTick
        // reaches 18000; the initial 0 lets the first raise happen as soon as ServerTick is 8000
        // or more.
        if (_prevStarbasePortalSoundStart + StarbasePortalSoundLength > AppGlobalVariables.ServerTick)
        {
            return;
        }
        
        _prevStarbasePortalSoundStart = AppGlobalVariables.ServerTick;

        if (OnStarbasePortalActive != null)
        {
            OnStarbasePortalActive();
        }
    }

    public static void SendRetreat()
    {
        CommandData data = new CommandData(ServerCommand.RetreatFromBattle);

        // The retreat names the general selected in ArenaModel, not the current ship's lord.
        data.SetLong("lordId", CurrentGeneralIdForBattle);

        NetworkCommandsProcessor.SendToServer(data);
    }

    static bool _loadbaseDataAfterLeavingBattle = false;

    public static void LoadbaseDataAfterLeavingBattle()
    {
        _loadbaseDataAfterLeavingBattle = true;
    }

    static long _lastActionTime;

    /// <summary>
    /// Other code calls this to mark player activity, which postpones the heartbeat shot.
    /// </summary>
    public void SaveLastActionTime()
    {
        _lastActionTime = AppGlobalVariables.ServerTick;
    }

    public void InitBattleHeartBeat()
    {
        _lastActionTime = AppGlobalVariables.ServerTick;
    }

    void UpdateBattleHeartbeat()
    {
        // The heartbeat runs only in an awake live battle with a controlled ship and without the
        // autopilot-only mode.
        if (BattleRepeatController.ReplayIsPlaying || !Awaken)
        {
            return;
        }
        
        if (BattleInstance.Instance == null || BattleInstance.Instance.OnlyAutopilot
            || BattleInstance.Instance.shipManager == null || BattleInstance.Instance.shipManager.CurrentShip == null)
        {
	        return;
        }
        
        if (AutopilotController.AutopilotOn)
        {
            // Autopilot counts as activity, so no heartbeat shot is sent while it is on.
            _lastActionTime = AppGlobalVariables.ServerTick;
        }

        // With AITimeout 30000 and last action at 100000, a shot is sent once ServerTick passes
        // 127000, and the timer restarts from that moment.
        if (_lastActionTime + BattleConfig.Instance.AITimeout - 3000 < AppGlobalVariables.ServerTick)
        {
            NetworkCommandsProcessor.Instance.SendShoot(AppGlobalVariables.ServerTick, -1, 0, 0,
                BattleInstance.Instance.shipManager.CurrentShip.LordId);
            SaveLastActionTime();
        }
    }

    public static long CurrentGeneralIdForBattle { get { return ArenaModel.CurrentGeneralIdForBattle; } }

    public static string EnteredBattleId { get; private set; }

    /// <summary>
    /// Replays set an empty id, so during a replay only the replay flag makes this true.
    /// </summary>
    public static bool BattleEntered { get { return !string.IsNullOrEmpty(EnteredBattleId) || BattleRepeatController.ReplayIsPlaying; } }

    public static void EnterBattle(CommandData data)
    {
        // Entering a new battle first leaves any current one.
        if (BattleEntered)
        {
            ExitBattle();
        }

        long generalIdForBattle = data.GetLong("lordId");

        if (CurrentGeneralIdForBattle != generalIdForBattle)
        {
            // The general is switched only when the server names a different lord.
            ArenaController.SetGeneralForBattle(generalIdForBattle);
        }

        // The id is set before the scene loads, so BattleEntered is already true while loading.
        EnteredBattleId = data.GetString("battleId");
        EnterBattle();
        ArenaController.OnBattleStarts();

        // This handler stays until AwakeBattle or ExitBattle removes it.
        NetworkClient.Instance.OnLostConnection += OnLostConnection;

        ChatController.OnEnteredBattle();

        SoundController.Instance.PlayBackgroundMusicForBattleOrArena();
    }

    static void OnLostConnection()
    {
        Debug.Log("We are lost connections, so maybe some command from server losted ");
        // The server is told to leave, the client exits, and the alert shows in the callback.
        ActivateAndLeave(OnLeftBattle);
    }

    static void OnLeftBattle()
    {
        PopUpController.Instance.showAlertWithMessageKey("ARENA_LOST_CONNECT_ENTER_BATTLE");
    }

    public static void EnterBattleReplay()
    {
        // An empty id leaves the replay flag as the only reason BattleEntered is true.
        EnteredBattleId = string.Empty;
        EnterBattle();
    }

    static void EnterBattle()
    {
        if (QualityResourcesController.LowOnMemory && SoundController.Instance != null)
        {
            SoundController.Instance.StopMusicInstantly();
        }

        // Setup runs only after the fight scene is ready; InitAwaking comes before
        // GetConfigAndData, so the awaken listener exists before any server reply.
        LoadFightSceneIfNeeded(() =>
        {
            FightView.Instance.ShowBattle();

            BattleStartWaitingView.Show();

            Instance.InitStarbasePortal();

            Instance.ManagingBattleNetworkLogsOnBattleStart();

            if (Instance.asteroidManager == null)
            {
                // The asteroid manager is created once and reused on later battles.
                Instance.asteroidManager = (new GameObject("Asteroid manager")).AddComponent<AsteroidManager>();
            }

            BattleEvent.InitBattleEventSpeedCounting();
            Instance.InitAwaking();
            
            SoundController.Instance.SetBattleSoundSource(Instance);

            Instance.GetConfigAndData();
        });
    }

    public static void ExitBattle()
    {
        // Returns early outside a battle, so repeated calls are harmless.
        if (!BattleEntered)
        {
            return;
        }

        if (QualityResourcesController.LowOnMemory && SoundController.Instance != null)
        {
            SoundController.Instance.StopMusicInstantly();
        }

        PopUpController.Instance.closeAllPopups();

        if (SoundController.Instance != null)
            SoundController.Instance.RemoveBattleSoundSource(Instance);

        if (Instance != null)
        {
            Instance.ManagingBattleNetworkLogsOnBattleEnd();
        }

        if (Instance != null)
        {
            // Removing the delegates stops stray events and awaken messages after leaving.
            BattleNetworkCommandsProcessor.OnBattleEvent -= Instance.OnBattleEvent;
            BattleNetworkCommandsProcessor.OnBattleAwaken -= Instance.OnBattlePreAwakenReceived;
        }

        NetworkClient.Instance.OnLostConnection -= OnLostConnection;

        // The id is cleared before the replay or sync step, so BattleEntered depends only on the
        // replay flag afterwards.
        EnteredBattleId = null;

        if (BattleRepeatController.ReplayIsPlaying)
        {
            BattleRepeatController.Instance.OnReplayExit();
        }
        else
        {
            SyncCommand.SendUpdateGenerals(null);
        }

        if (BattleGUI.Instance != null)
        {
            BattleGUI.Instance.currentShipGui.Destroy();
        }

        if (BattleGUIView.Instance != null)
        {
            BattleGUIView.Instance.OnExitBattle();
        }

        BattleInstance.OnLeaveBattleScene();

        OnBattleUnawaken();

        if (FightView.Instance != null)
        {
            FightView.Instance.ShowArena();
        }

        SoundController.Instance.PlayBackgroundMusicForBattleOrArena();
    }

    static void LoadFightSceneIfNeeded(Action OnFightLoaded)
    {
        // If the fight scene is already the target, the callback runs at once, inside this call.
        if (Scene.TargetScene != "fight")
        {
            Scene.LoadScene("fight", false, false, OnFightLoaded);
        }
        else
        {
            if (OnFightLoaded != null)
            {
                OnFightLoaded();
            }
        }
    }

    public static void ActivateAndLeave(Action onBattleLeft)
    {
        // Outside replays the leave request carries the callback; in a replay the callback is
        // called here directly after ExitBattle.
        if (!BattleRepeatController.ReplayIsPlaying)
        {
            NetworkCommandsProcessor.Instance.SendLeaveGeneralInBattle(onBattleLeft);
        }

        ExitBattle();

        if (BattleRepeatController.ReplayIsPlaying && onBattleLeft != null)
        {
            onBattleLeft();
        }
    }
}
