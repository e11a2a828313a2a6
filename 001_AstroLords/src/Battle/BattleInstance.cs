/*
 * Holds the client-side state of one running battle and relays battle network traffic.
 * BattleInstance is built from the server's battle snapshot and registers itself as the static
 * Instance. It then creates the ship, shell and construction managers and the event processor,
 * initialises asteroids through BattleClient, and opens chat channels unless a replay is playing.
 * Each frame, Update advances smoothed server time, then events, then shells and constructions at
 * the resulting tick; OnLeaveBattleScene tears everything down and clears Instance.
 * BattleNetworkCommandsProcessor is a static relay: Init subscribes to NetworkCommandsProcessor
 * and forwards its callbacks, while during replays its Send methods feed recorded data from
 * BattleRepeatController into the same callbacks instead of contacting the server.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Common;
using AstroLords.UI;
using Astrolords.Datatypes;
using AstroLords.Tutorial;
using Battle.BattleEvents;
using Battle.Weapons;
using UnityEngine;

namespace Battle
{

    /// <summary>
    /// The static Instance points at the most recently constructed battle until OnLeaveBattleScene
    /// clears it.
    /// </summary>
    public class BattleInstance
    {
        private readonly ShipManager _shipContainer;
        private readonly ShellManager _shellContainer;
        private readonly ConstructionManager _constructionContainer;
        private readonly BattleEventProcessor _battleEventProcessor;
        private readonly Dictionary<int, User> _users;

        private string _battleId;
        /// <summary>
        /// Left at 0 when the snapshot has no endTime key.
        /// </summary>
        private long _endTime;
        public readonly BattleType Type;
        public readonly string PresetName;
        /// <summary>
        /// True only when a preset is named and that preset's config demands autopilot.
        /// </summary>
        public readonly bool OnlyAutopilot;
        public readonly bool IsWithAliens;
        /// <summary>
        /// Distinguishes an explicit withAliens value in the snapshot from an absent key;
        /// IsWithAliens is false when the key is absent.
        /// </summary>
        public readonly bool WithAliensDefined;

        public event Action<bool, List<GameOverPlayer>> OnGameOver;

        /// <summary>
        /// Null when no battle exists or its ship manager is not yet assigned, which is the case
        /// while the constructor runs before _shipContainer is set.
        /// </summary>
        public static ShipBase CurrentShip
        {
            get
            {
                if (Instance != null && Instance.shipManager != null)
                    return Instance.shipManager.CurrentShip;

                return null;
            }
        }

        /// <summary>
        /// Asteroids are read from BattleClient.Instance rather than held here; this accessor only
        /// forwards to it.
        /// </summary>
        AsteroidManager AsteroidManager
        {
            get
            {
                return BattleClient.Instance.asteroidManager;
            }
        }

        public static BattleInstance Instance { get; private set; }

        /// <summary>
        /// Returns immediately when no battle exists; otherwise destroys constructions, shells,
        /// ships and asteroids in that order, each guarded against null, then clears Instance so
        /// CurrentShip returns null.
        /// </summary>
        public static void OnLeaveBattleScene()
        {
            if (Instance == null)
                return;

            if (Instance.constructionManager != null)
                Instance.constructionManager.DestroyAll();

            if (Instance.shellManager != null)
                Instance.shellManager.DestroyAllShells();

            if (Instance.shipManager != null)
                Instance.shipManager.Destroy();

            if (Instance.AsteroidManager != null)
                Instance.AsteroidManager.Destroy();

            Instance = null;
        }

        /// <summary>
        /// Expects data to carry type, shipsManager and asteroidsManager; preset, withAliens,
        /// battleId, endTime, shellManager and constructionManager are optional. When a preset is
        /// named, BattlePresetsConfig must already have been constructed and contain it, because
        /// the dictionary indexer below throws on a missing key.
        /// </summary>
        public BattleInstance(CommandData data)
        {
            Type = (BattleType)data.GetInt("type");

            if (data.ContainsKey("preset"))
            {
                PresetName = data.GetString("preset");
            }
            else
            {
                PresetName = null;
            }

            OnlyAutopilot = false;
            if (!String.IsNullOrEmpty(PresetName))
            {
                if (BattlePresetsConfig.BattlePresetConfigsDictionary[PresetName].OnlyAutopilot)
                {
                    OnlyAutopilot = true;
                }
            }

            if (data.ContainsKey("withAliens"))
            {
                IsWithAliens = data.GetBool("withAliens");
                WithAliensDefined = true;
            }
            else
            {
                IsWithAliens = false;
                WithAliensDefined = false;
            }

            // Trajectories are shown in training battles, once the tutorial has shown the
            // trajectories button, or while fewer battles than MaxBattlesWithTrajectories have
            // been counted; with a limit of 3, counts 0, 1 and 2 qualify.
            AppGlobalVariables.ShowTrajectories = Type == BattleType.Training ||
                                                  Type == BattleType.TrainingTutorial ||
                                                  TutorialHideableButtonsModel.ShowableShown("BATTLE_TRAJECTORIES") ||
                                                  SettingsController.GetSettingInt(SettingsController.SettingsEnum.ShownBattleTrajectoriesCount) <
                                                    ConfigGeneralVisualization.Instance.MaxBattlesWithTrajectories;

            // Replays do not advance the per-player battle counter, so watching a recording does
            // not use up the trajectory allowance.
            if (!BattleRepeatController.ReplayIsPlaying)
                SettingsController.SetSetting(SettingsController.SettingsEnum.ShownBattleTrajectoriesCount,
                                              SettingsController.GetSettingInt(SettingsController.SettingsEnum.ShownBattleTrajectoriesCount) + 1);

            AppGlobalVariables.ShowTrajectories = true;

            // Assigned before the managers are built because the asteroid init and chat channel
            // calls below reach this battle through Instance.
            Instance = this;

            if (data.ContainsKey("battleId"))
                _battleId = data.GetString("battleId");
            else
                _battleId = String.Empty;

            if (data.ContainsKey("endTime"))
                _endTime = data.GetLong("endTime");

            _battleEventProcessor = new BattleEventProcessor();

            // The ship manager receives this instance directly and must exist before the chat
            // calls, which read its ShipsDeadAndAlive list.
            _shipContainer = new ShipManager(this,
                                             data.GetCommandData("shipsManager"));

            _shellContainer = new ShellManager();
            // Shells and constructions start empty when their keys are absent; Init is only called
            // with a present array.
            if (data.ContainsKey("shellManager"))
            {
                _shellContainer.Init(data.GetArray("shellManager"));
            }

            _constructionContainer = new ConstructionManager();
            if (data.ContainsKey("constructionManager"))
            {
                _constructionContainer.Init(data.GetArray("constructionManager"));
            }

            Instance.AsteroidManager.Init(data.GetCommandData("asteroidsManager"));

            if (!BattleRepeatController.ReplayIsPlaying)
            {
                // Chat channels are skipped for replays; the first covers every ship in the
                // battle, dead or alive, the second only the local player's team.
                ChatController.CreateBattleChanelWithAllUsers(_shipContainer.ShipsDeadAndAlive, Instance.BattleID);
                ChatController.CreateBattleChanelWithAllUsersInYourCommand(_shipContainer.ShipsDeadAndAlive, Instance.BattleID);
            }

            BattleView.Init();

            LastBattleParamsManager.OnPlayersReceivedOnStartBattle();
        }

        public string BattleID
        {
            get
            {
                return _battleId;
            }
        }

        public ShipManager shipManager
        {
            get
            {
                return _shipContainer;
            }
        }

        public ShellManager shellManager
        {
            get
            {
                return _shellContainer;
            }
        }

        public ConstructionManager constructionManager
        {
            get
            {
                return _constructionContainer;
            }
        }

        public BattleEventProcessor battleEventProcessor
        {
            get
            {
                return _battleEventProcessor;
            }
        }

        public long EndTime
        {
            get
            {
                return _endTime;
            }
        }

        /// <summary>
        /// Order matters: smoothed server time is refreshed first so the ServerTick read below is
        /// current, and battle events are applied before shells and constructions advance to that
        /// tick.
        /// </summary>
        public void Update()
        {
            // update server time on client
            AppGlobalVariables.UpdateSmoothServerTime();

            _battleEventProcessor.Update();

            var currentTick = AppGlobalVariables.ServerTick;

            _shellContainer.Update(currentTick);
            _constructionContainer.Update(currentTick);
        }

        /// <summary>
        /// Removes all shells before notifying subscribers, passing the win flag and final player
        /// list through OnGameOver.
        /// </summary>
        public void GameOver(bool win, List<GameOverPlayer> players)
        {
            shellManager.DestroyAllShells();
            OnGameOver(win, players);
        }

        /// <summary>
        /// Checks in order: an unknown ship gives white, replays use the fixed team colour, the
        /// local ship is green, every other ship in a Training battle is red, otherwise green for
        /// teammates and red for the rest.
        /// </summary>
        public UnityEngine.Color GetFriendEnemyColor(int shipId)
        {
            ShipBase ship = shipManager.GetShip(shipId, true);

            if (ship == null)
                return UnityEngine.Color.white;

            if (BattleRepeatController.ReplayIsPlaying)
            {
                return AppGlobalConstants.GetTeamColor(ship.UserTeam);
            }

            UnityEngine.Color enemyColor = UnityEngine.Color.red;
            UnityEngine.Color alliesColor = UnityEngine.Color.green;

            if (ship.IsCurrent)
                return alliesColor;

            if (Type == BattleType.Training)
                return enemyColor;

            return ship.OnOurTeam ? alliesColor : enemyColor;
        }

        /// <summary>
        /// Finds the closest asteroid or living ship strictly within nearObjDist, comparing squared
        /// distances to avoid square roots. The threshold shrinks to each hit, so later candidates
        /// must beat the best so far; ties keep the earlier one, and asteroids are scanned first.
        /// Example: nearObjDist 5 gives threshold 25; an asteroid at distance 3 lowers it to 9, so
        /// a ship at distance 4 (16) is ignored. Returns Vector2.zero when nothing is in range.
        /// </summary>
        public UnityEngine.Vector2 GetNearObject(UnityEngine.Vector3 position, float nearObjDist)
        {
            var dist = nearObjDist * nearObjDist;
            var res = UnityEngine.Vector2.zero;

            foreach (var asteroid in BattleClient.Instance.asteroidManager.Asteroids)
            {
                var d = UnityEngine.Vector3.SqrMagnitude(asteroid.Position - position);
                if (d < dist)
                {
                    dist = d;
                    res = asteroid.Position;
                }
            }

            foreach (var ship in shipManager.ShipsAlive)
            {
                var d = UnityEngine.Vector3.SqrMagnitude(ship.Position - position);
                if (d < dist)
                {
                    dist = d;
                    res = ship.Position;
                }
            }

            return res;
        }

        /// <summary>
        /// Same squared-distance search as GetNearObject but over living ships only, returning null
        /// when none lies strictly inside nearObjDist.
        /// </summary>
        public ShipBase GetNearShip(UnityEngine.Vector3 position, float nearObjDist)
        {
            var dist = nearObjDist * nearObjDist;
            ShipBase res = null;

            foreach (var ship in shipManager.ShipsAlive)
            {
                var d = UnityEngine.Vector3.SqrMagnitude(ship.Position - position);
                if (d < dist)
                {
                    dist = d;
                    res = ship;
                }
            }

            return res;
        }
    }

    /// <summary>
    /// Subscribers attach to the public Action fields and receive data either from the server or
    /// from the replay controller, without knowing which.
    /// </summary>
    public class BattleNetworkCommandsProcessor
    {
        private static bool _inited;
        public static Action<CommandData> OnBattleEvent;
        public static Action<CommandData> OnGetConfig;
        public static Action<CommandData> OnGetData;
        public static Action<CommandData> OnBattleAwaken;
        public static Action<CommandData> OnBattleResults;

        public BattleNetworkCommandsProcessor()
        {
        }

        public static void Init()
        {
            // Guards against double subscription, which would make every server callback fire
            // twice.
            if (_inited) return;
            _inited = true;
            NetworkCommandsProcessor.Instance.OnGetConfig += OnGetConfigHandler;
            NetworkCommandsProcessor.Instance.OnGetData += OnGetDataHandler;
            NetworkCommandsProcessor.Instance.OnBattleEvent += OnBattleEventHandler;
            NetworkCommandsProcessor.Instance.OnBattleAwaken += OnBattleAwakenHandler;
            NetworkCommandsProcessor.Instance.FinishBattleResponse += OnBattleResultsReceivedHandler;
        }
        private static void OnGetConfigHandler(CommandData data)
        {
            if (OnGetConfig != null)
                OnGetConfig(data);
        }

        private static void OnGetDataHandler(CommandData data)
        {
            if (OnGetData != null)
                OnGetData(data);
        }

        private static void OnBattleEventHandler(CommandData data)
        {
            if (OnBattleEvent != null)
                OnBattleEvent(data);
        }

        private static void OnBattleAwakenHandler(CommandData data)
        {
            if (OnBattleAwaken != null)
                OnBattleAwaken(null);
        }

        private static void OnBattleResultsReceivedHandler(CommandData data)
        {
            if (OnBattleResults != null)
                OnBattleResults(data);
        }

        /// <summary>
        /// Raises OnBattleAwaken locally with a null payload, without contacting the server.
        /// </summary>
        public static void SendBattlePreAwaken()
        {
            if (OnBattleAwaken != null)
                OnBattleAwaken(null);
        }

        /// <summary>
        /// Unsubscribes every handler Init added and resets the guard so a later Init subscribes
        /// again.
        /// </summary>
        public static void Destroy()
        {
            NetworkCommandsProcessor.Instance.OnGetConfig -= OnGetConfigHandler;
            NetworkCommandsProcessor.Instance.OnGetData -= OnGetDataHandler;
            NetworkCommandsProcessor.Instance.OnBattleEvent -= OnBattleEventHandler;
            NetworkCommandsProcessor.Instance.OnBattleAwaken -= OnBattleAwakenHandler;
            NetworkCommandsProcessor.Instance.FinishBattleResponse -= OnBattleResultsReceivedHandler;
            _inited = false;
        }


        /// <summary>
        /// Lets callers inject results locally; they reach OnBattleResults exactly as a server
        /// FinishBattleResponse would.
        /// </summary>
        public static void SendBattleResults(CommandData data)
        {
            OnBattleResultsReceivedHandler(data);
        }

        /// <summary>
        /// Live play requests the config from the server and the answer arrives later through
        /// OnGetConfigHandler; during a replay the recorded config is passed to OnGetConfig
        /// synchronously within this call.
        /// </summary>
        public static void SendGetConfig()
        {
            if (!BattleRepeatController.ReplayIsPlaying)
                NetworkCommandsProcessor.Instance.SendGetConfig();
            else
            {
                if (OnGetConfig != null)
                    OnGetConfig(BattleRepeatController.Instance.GetBattleConfig());
            }
        }

        /// <summary>
        /// Same split as SendGetConfig: a server request by battle id in live play, recorded battle
        /// data delivered immediately in a replay.
        /// </summary>
        public static void SendGetData(string battleId)
        {
            if (!BattleRepeatController.ReplayIsPlaying)
                NetworkCommandsProcessor.Instance.SendGetData(battleId);
            else
            {
                if (OnGetData != null)
                    OnGetData(BattleRepeatController.Instance.GetBattleData());
            }
        }

        /// <summary>
        /// Replayed commands go through the same handler as live battle events, so OnBattleEvent
        /// subscribers need not tell them apart.
        /// </summary>
        public static void ReceiveBattleCommandFromReplay(CommandData data)
        {
            OnBattleEventHandler(data);
        }

        /// <summary>
        /// Does nothing during a replay: no request is sent and OnSyncronizeResponse is never
        /// called.
        /// </summary>
        public static void SendBattleSyncronize(NetworkCommandsProcessor.SendToServerResponseDelegate OnSyncronizeResponse)
        {
            var data = new CommandData(ServerCommand.BattleSyncronize);

            if (!BattleRepeatController.ReplayIsPlaying)
                data.SetString("battleId", BattleClient.EnteredBattleId);

            if (!BattleRepeatController.ReplayIsPlaying)
                NetworkCommandsProcessor.SendToServer(data, OnSyncronizeResponse);
        }
    }
}
