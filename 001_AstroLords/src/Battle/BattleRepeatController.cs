/*
 * Replays a recorded battle on the client by feeding stored server commands back into the battle
 * as if they arrived live. A request sends PlayBattleRepeat, and the response reaches PlayReplay,
 * which unzips the command chunks into one list sorted by timestamp and enters the battle. The
 * battle pulls the config and the data once each through GetBattleConfig and GetBattleData. Only
 * after both are taken does the per-frame Update dispatch commands against a replay clock, then
 * send the stored results once the queue and the event processor are both empty. A static speed
 * factor stretches that clock for pause and fast-forward.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Utilities;
using UnityEngine;
using Astrolords.Datatypes;
using Object = UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    public class BattleRepeatController
    {
        /// <summary>
        /// Backing field for the lazily created singleton; ReplayIsPlaying reads it directly, so
        /// checking never creates an instance.
        /// </summary>
        public static BattleRepeatController _instance;

        private bool _isPlaying;

        private List<BattleCommandAndTime> _battleCommands;
        private string _battleConfigJson;
        private long _startServerTime;
        private string _battleDataEncoded;
        private CommandData _battleResultData;
        private long _startReplayClientTime;
        /// <summary>
        /// Static, so ReplayView can change the speed through SetSpeed without holding an instance.
        /// </summary>
        private static float _timeScale;
        private static float _timeScaleShift;

        public static bool ReplayIsPlaying
        {
            get { return _instance != null && _instance._isPlaying; }
        }

        public static BattleRepeatController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BattleRepeatController();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Only mobile builds are limited. The size is the summed character length of the
        /// still-zipped command chunks. It is compared against a config limit chosen by memory
        /// state first and quality level second. For example, chunks of 400 and 600 characters give
        /// 1000, which is refused when the limit is 1000 or less.
        /// </summary>
        private bool DenyPlayingTooBigReplays(ArrayList commandsEncodedData)
        {
            if (!AppGlobalVariables.IsMobile)
                return false;

            long totalZippedLength = 0;
            foreach (string msg in commandsEncodedData)
            {
                totalZippedLength += msg.Length;
            }

            long maxAllowedReplayLength;
            if (QualityResourcesController.LowOnMemory)
            {
                maxAllowedReplayLength = ConfigGeneralVisualization.Instance.MaxMobileReplayLowOnMemory;
            }
            else if (QualityResourcesController.GetCurrResourceQualityInd() == 0)
            {
                maxAllowedReplayLength = ConfigGeneralVisualization.Instance.MaxMobileReplayLowQuality;
            }
            else
            {
                maxAllowedReplayLength = ConfigGeneralVisualization.Instance.MaxMobileReplayHighQuality;
            }
            
            return totalZippedLength >= maxAllowedReplayLength;
        }

        /// <summary>
        /// Starts replay 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="battleDecorations"></param>
        private void PlayReplay(CommandData data, string battleDecorations)
        {
            // A server error ends the request here with an alert, before any replay state is
            // touched.
            var errorMessage = NetworkCommandsProcessor.GetError(data);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                WaitingTimerPopup.Hide();
                PopUpController.Instance.showAlertWithMessageKey(errorMessage);
                return;
            }

            PopUpController.Instance.closeAllPopups();

            // The battle log carries three parts: the config as JSON, the zipped battle data, and
            // an array of zipped command chunks.
            var battleLog = data.GetCommandData("battleLog");
            _battleConfigJson = battleLog.GetString("battleConfig");
            _battleDataEncoded = battleLog.GetString("battleData");
            var commands = battleLog.GetArray("commands");
            _battleCommands = new List<BattleCommandAndTime>();

            if (DenyPlayingTooBigReplays(commands))
            {
                WaitingTimerPopup.Hide();
                string srcAlertKey = QualityResourcesController.GetCurrResourceQualityInd() == 0
                    ? "REPLAY_TOO_BIG_LOW_QUALITY"
                    : "REPLAY_TOO_BIG_HIGH_QUALITY";
                PopUpController.Instance.showAlertWithMessageKey(srcAlertKey);
                return;
            }

            PopUpController.Instance.closeAllPopups();

            // Speed resets to 1 and the accumulated shift to 0, so a new replay does not inherit
            // the previous one's fast-forward.
            InitTimeScale();

            _isPlaying = true;
            foreach (string msg in commands)
            {
                CommandData unpacked = BaseModel.UnZipCommandData(msg);
                // A chunk's "commands" value is either a list of battle commands or a single
                // command holding the battle results; the latter is kept, marked as a replay and
                // given the decorations name for the results screen.
                var commandsRaw = unpacked.GetRawValue("commands");
                var commandsArray = commandsRaw as ArrayList;
                if (commandsArray != null)
                {
                    foreach (CommandData cmd in commandsArray)
                    {
                        _battleCommands.Add(new BattleCommandAndTime(cmd));
                    }
                }
                else
                {
                    _battleResultData = commandsRaw as CommandData;
                    _battleResultData.SetBool("isReplay", true);
                    _battleResultData.SetString("battleDecorations", battleDecorations);
                }            
            }
            // Ascending order lets dispatch simply take from the front of the list.
            _battleCommands.Sort((op1, op2) => op1.TimeStamp.CompareTo(op2.TimeStamp));

            BattleClient.EnterBattleReplay();
        }
        
        /// <summary>
        /// Get battle config for replaying battle
        /// </summary>
        /// <returns>Battle config command (with "" name)</returns>
        public CommandData GetBattleConfig()
        {
            // Single-use: the JSON is cleared after parsing, and that cleared state is one of the
            // two conditions FireBattleCommandsIfNeeded waits for.
            if (string.IsNullOrEmpty(_battleConfigJson))
            {
                Debug.LogError("GetBattleConfig already called or battle not initialized");
            }
            var battleConfigCmd = Assets.Scripts.Utilities.CommandDataConverter.
                FromJsonStringToCommandData(_battleConfigJson, "battle replay config parsing");
            // The server start time and the current client tick form the anchor pair from which
            // ServerBattleTime counts.
            _startServerTime = battleConfigCmd.GetLong("serverBattleTime");
            _startReplayClientTime = AppGlobalVariables.ClientTick;

            if (AppGlobalVariables.LoggingNetworkEnabled)
            {
                Debug.Log("GetBattleConfig for replay = \n" + _battleConfigJson);
            }

            _battleConfigJson = null;
            return battleConfigCmd;
        }

        /// <summary>
        /// Get battle data (spawns, etc) for replaying battle
        /// </summary>
        /// <returns>Battle data command</returns>
        public CommandData GetBattleData()
        {
            if (string.IsNullOrEmpty(_battleDataEncoded))
            {
                Debug.LogError("GetBattleConfig already called or battle not initialized");
            }
            var battleData = BaseModel.UnZipCommandData(_battleDataEncoded);

            if (AppGlobalVariables.LoggingNetworkEnabled)
            {
                Debug.Log("GetBattleData for replay = \n" + battleData.ToJson());
            }

            // Clearing the encoded data is the second condition that lets command dispatch begin.
            _battleDataEncoded = null;
            return battleData;
        }

        private void FireBattleResultsIfNeeded()
        {
            // A null command list means every command has been dispatched. Results are sent only
            // after that and once the event processor reports its list clear, then dropped so they
            // go out only once.
            if (_battleCommands != null) //while battle continues
                return;
            if (BattleInstance.Instance != null &&
                BattleInstance.Instance.battleEventProcessor != null &&
                BattleInstance.Instance.battleEventProcessor.EventsListClear &&
                _battleResultData != null)
            {
                BattleNetworkCommandsProcessor.SendBattleResults(_battleResultData);
                _battleResultData = null;
            }
        }

        public long ServerBattleTime
        {
            // Replay clock: start server time plus elapsed client ticks plus the speed shift,
            // which is kept in seconds and scaled by 1000. At speed 2, each real second adds one
            // extra second of shift, so after 3 s the shift term alone is 3000. At speed 0 the
            // shift cancels the elapsed ticks and the clock stands still.
            get { return _startServerTime + AppGlobalVariables.ClientTick - _startReplayClientTime +
                         (long)(_timeScaleShift * 1000); }
        }

        public float TimeScale
        {
            get { return _timeScale; }
        }

        public void Update()
        {
            // Order matters: commands dispatched this frame can empty the queue, which lets
            // results fire in the same call.
            FireBattleCommandsIfNeeded();
            FireBattleResultsIfNeeded();
            UpdateTimeScale();
        }

        private void FireBattleCommandsIfNeeded()
        {
            if (!string.IsNullOrEmpty(_battleDataEncoded)) //while data not processed
                return;
            if (!string.IsNullOrEmpty(_battleConfigJson)) //while config not processed
                return;
            if (_battleCommands == null)
                return;

            // PreAwaken is sent before dispatch, on each call where the battle client still
            // reports it unset.
            if (!BattleClient.Instance.PreAwaken)
            {
                BattleNetworkCommandsProcessor.SendBattlePreAwaken();
            }
            if (_battleCommands.Count > 0)
            {
                // Everything stamped up to 1000 beyond the current replay clock is released, so
                // commands arrive slightly ahead of when they apply.
                long maxTimeStamp = ServerBattleTime + 1000;
                while (_battleCommands.Count > 0)
                {
                    if (_battleCommands[0].TimeStamp > maxTimeStamp)
                        break;

                    BattleNetworkCommandsProcessor.ReceiveBattleCommandFromReplay(_battleCommands[0].Command);
                    if (AppGlobalVariables.LoggingNetworkEnabled)
                    {
                        Debug.Log("Replay data = " + _battleCommands[0].Command.ToJson());
                    }
                    _battleCommands.RemoveAt(0);
                }

                BattleInstance.Instance.battleEventProcessor.LogDelays();

                // Setting the list to null both stops further dispatch and signals
                // FireBattleResultsIfNeeded.
                if (_battleCommands.Count == 0)
                    _battleCommands = null;
            }
        }

        public void OnReplayExit()
        {
            // Clears the playing flag and the queued commands, so ReplayIsPlaying turns false for
            // ReplayView and other callers.
            _isPlaying = false;
            _startServerTime = -1;
            _battleDataEncoded = null;
            _battleCommands = null;
        }
        
        /// <summary>
        /// Pairs a replay command with the event time by which it is sorted and released.
        /// </summary>
        private class BattleCommandAndTime
        {
            public readonly long TimeStamp;
            public readonly CommandData Command;

            public BattleCommandAndTime(CommandData data)
            {
                Command = data;
                var eventData = Command.GetCommandDataOrNull("event");
                if (eventData != null)
                {
                    TimeStamp = eventData.GetLong("time");
                }
                else
                {
                    // Commands without an event get -1, so they sort before every timed command.
                    TimeStamp = -1;
                }
                if (eventData != null && eventData.GetInt("type", -1) ==
                    (int) Assets.Scripts.Utilities.BattleEvents.EventTypes.EventReplayStarted)
                {
                    // List.Sort is not stable, so without this a command sharing the timestamp
                    // could land ahead of the replay-start event; one less puts it before them.
                    TimeStamp--; //just to be sure that EventReplayStarted will be first in slot
                }
            }
        }

        private void InitTimeScale()
        {
            SetSpeed(1);
            _timeScaleShift = 0;
        }

        public static void SetSpeed(float speed)
        {
            _timeScale = speed;
        }
        
        private static void UpdateTimeScale()
        {
            // Each frame adds the time gained or lost against real time, deltaTime × (speed − 1);
            // for example, a 0.02 s frame at speed 4 adds 0.06.
            _timeScaleShift += Time.deltaTime * (_timeScale - 1);
        }


        /// <summary>
        /// Saves replay so user can watch it later
        /// </summary>
        public static void SaveReplay(string id)
        {
            BattleRepeatSlot.OnSaveRepeatPressed(id);
        }

        /// <summary>
        /// True from sending a replay request until its response handler runs.
        /// </summary>
        public bool GetBattleReplayCommandSent { get; private set; }

        /// <summary>
        /// Request to server replay data
        /// </summary>
        /// <param name="battleId"></param>
        /// <param name="decorationsName"></param>
        /// <param name="onRepeatDataReceived">t - ok, f - error (already shown)</param>
        /// <returns>Whether the request is allowed</returns>
        public bool PlayBattleRepeatRequest(string battleId, string decorationsName, Action<bool> onRepeatDataReceived)
        {
            // The request is refused, with an alert, while the fight scene cannot yet be loaded.
            if (!DLC.IsSceneLoadingAvailable("fight"))
            {
                PopUpController.Instance.showAlertWithMessageKey("GAME_SCENE_IS_STILL_LOADING");
                return false;
            }
            var data = new CommandData(ServerCommand.PlayBattleRepeat);
            data.SetString("battleId", battleId);

            // An active battle is left before requesting, and a running replay is reset so its
            // queue cannot keep dispatching into the next one.
            if (BattleClient.BattleEntered)
            {
                BattleClient.ExitBattle();
                if (ReplayIsPlaying)
                {
                    Instance.OnReplayExit();
                }
            }
            // The first callback starts playback; the second passes GetSuccess of the response to
            // the caller's callback.
            NetworkCommandsProcessor.SendToServer(data,
                (responseData, requestData) => OnPlayBattleRepeatResponse(responseData, requestData, decorationsName),
                 (response, request) =>
                 {
                     if (onRepeatDataReceived != null)
                         onRepeatDataReceived(NetworkCommandsProcessor.GetSuccess(response));
                 }
            );
            
            GetBattleReplayCommandSent = true;
            return true;
        }

        public void WatchBattleResultsRequest(string battleId, string battleDecorations,
            NetworkCommandsProcessor.SendToServerResponseDelegate onResultDataReceived)
        {
            var data = new CommandData(ServerCommand.PlayBattleRepeat);
            data.SetString("battleId", battleId);
            // The "result" flag asks for the battle outcome only; the response handler shows it on
            // the results screen without replaying the battle.
            data.SetBool("result", true);
            NetworkCommandsProcessor.SendToServer(data,
                (responseData, requestData) => OnWatchBattleResultsResponse(responseData, requestData, battleDecorations),
                onResultDataReceived);
        }

        private void OnWatchBattleResultsResponse(CommandData responseData, CommandData requestData,
            string battleDecorations)
        {
            if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                return;

            // The zipped "result" string holds the results under "commands", which are marked as a
            // replay and given the decorations name, as PlayReplay does.
            CommandData replayData = BaseModel.UnZipCommandData(responseData.GetString("result"));
            if (AppGlobalVariables.LoggingNetworkEnabled)
            {
                Debug.Log("Unzipped replay:\n" + replayData.ToJson());
            }
            CommandData replayInner = replayData.GetCommandData("commands");
            replayInner.SetBool("isReplay", true);
            replayInner.SetString("battleDecorations", battleDecorations);
            BattleResultController.Instance.FinishBattleResponse(replayInner);
        }        

        private void OnPlayBattleRepeatResponse(CommandData responseData, CommandData requestData, string decorationsName)
        {
            GetBattleReplayCommandSent = false;
            Debug.Log("Battle repeat received");
            // When another player's base is being shown, the view switches to the current player's
            // first base before the replay starts.
            if (!BaseView2.IsPlayersBase)
            {
                BaseView2.SetShownPlayer(PlayerModel.CurrPlayer.Name, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
            }
            // Setting the name here also queues the decorations bundle download for the next scene
            // load.
            BattleView.SetBattleDecorationsName(decorationsName);
            Instance.PlayReplay(responseData, decorationsName);
        }
    }
}
