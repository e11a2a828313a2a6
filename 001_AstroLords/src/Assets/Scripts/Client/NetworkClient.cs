/*
 * Keeps the game client's connection to the game server as a process-wide singleton, over plain
 * TCP or SSL and with optional compression, and drives it from Unity's fixed update. At startup a
 * master config is downloaded over HTTP to learn the server address and port. Connecting then
 * tries resolved IPs on a worker delegate until one accepts. Each DoFixedUpdate tick sends at most
 * one queued command, tracks sent commands by messageId until their reply arrives, resends a
 * timed-out command once, sends heartbeats and reads CRLF-delimited JSON replies for
 * NetworkCommandsProcessor. A dropped socket triggers up to five reconnect attempts and a session
 * re-login, and ChangeServer moves to another server while the send queue is frozen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Utilities;
using AstroLords.Commands;
using ICSharpCode.SharpZipLib.Zip.Compression;
using UnityEngine;
using Astrolords.Datatypes;

namespace Assets.Scripts.Client
{
    /// <summary>
    /// Singleton reached through Instance. It has a private constructor, and its state is shared
    /// between the Unity main thread and the worker threads that run TryConnectToIp and SendAsync.
    /// </summary>
    public class NetworkClient
    {
        /// <summary>
        /// Raised by Disconnect(TcpClient, bool) when the main socket is dropped with reuse
        /// allowed; not raised on a deliberate Logout.
        /// </summary>
        public event Action OnLostConnection;
        /// <summary>
        /// Raised after the test command that follows a reconnect or server change comes back
        /// successful.
        /// </summary>
        public event Action OnRestoreConnection;
        /// <summary>
        /// Raised by EndConnecting, so it fires after every connection attempt, whether it
        /// succeeded or failed.
        /// </summary>
        public event Action OnConnect;
        /// <summary>
        /// Callback type for ChangeServer; the stored instance is invoked once, after the
        /// post-change test command succeeds.
        /// </summary>
        public delegate void ChangeServerResponseDelegate();

        /// <summary>
        /// Limit on automatic reconnect attempts made from DoFixedUpdate. Disconnect with reuse
        /// disabled sets the counter straight to this value, which blocks further attempts.
        /// </summary>
        private const int MaxReconnectCount = 5;
        /// <summary>
        /// Seconds of realtimeSinceStartup that must pass between reconnect attempts.
        /// </summary>
        private const float ReconnectionDelay = 5f;
        /// <summary>
        /// Seconds, measured with Time.time from StartReconnectWaiting, after which a reconnect or
        /// server change still waiting for its re-login is treated as failed and the client logs
        /// out.
        /// </summary>
        private const float WaitForReconnectionDelayInSeconds = 30f;
        private const float SocketTimeout = 1f;
        /// <summary>
        /// Seconds after a queued send after which the next queued command may go even though no
        /// reply to the previous one has arrived.
        /// </summary>
        private const float CommandQueueTimeout = 0.1f;
        /// <summary>
        /// Seconds without a queued send after which a heartbeat is sent. Every queued send also
        /// resets the heartbeat timer.
        /// </summary>
        private const float HeartbeatDelay = 180f;
        /// <summary>
        /// 5242880 bytes is 5 MiB; this is the size of the shared receive buffer.
        /// </summary>
        private const long UnzipBufferSize = 5242880;
        
        /// <summary>
        /// Receive buffer reused by every read. Receive decodes only the first bytesRead bytes, so
        /// leftovers from earlier reads are ignored.
        /// </summary>
        private readonly byte[] _buffer = new byte[UnzipBufferSize];

        /// <summary>
        /// Commands that are dropped rather than resent when their reply times out.
        /// </summary>
        private static List<ServerCommand> ResendIgnoreList = new List<ServerCommand>() {ServerCommand.InternalMailFromAdministration};
        /// <summary>
        /// Extra resend exclusions that apply only while BattleClient.BattleEntered is true.
        /// </summary>
        private static List<ServerCommand> ResendIgnoreListInBattle = new List<ServerCommand>() {ServerCommand.BattleGeneralReady};

        private bool _isConnected;
        /// <summary>
        /// True while an SSL handshake is running. DoFixedUpdate does not start a reconnect while
        /// it is set.
        /// </summary>
        private bool SslIsStartConnect;
        /// <summary>
        /// Realtime of the last heartbeat or queued send; SendHeartbeatIfTimeIsRight compares
        /// against it.
        /// </summary>
        private float _lastHeartbeatTime;
        /// <summary>
        /// Open sockets. The last element is the main socket that every send uses; earlier elements
        /// are older sockets still being read or closed.
        /// </summary>
        private List<TcpClient> _tcpClients;
        /// <summary>
        /// Commands waiting for the send gate. DoFixedUpdate dequeues at most one per tick, and
        /// Disconnect(bool) clears the queue.
        /// </summary>
        private Queue<CommandData> _requestsQueue = new Queue<CommandData>();
        /// <summary>
        /// Sent commands still awaiting a reply, keyed by messageId. The first entry the dictionary
        /// enumerates is treated as the oldest.
        /// </summary>
        private Dictionary<string, CommandContainer> _commandsDictionary = new Dictionary<string, CommandContainer>();
        /// <summary>
        /// messageIds produced by a resend. Only the presence of a key matters, and a command whose
        /// id is found here is never resent again.
        /// </summary>
        private Dictionary<string, int> _resentCommandDictionary = new Dictionary<string, int>();

        /// <summary>
        /// Send time of the entry currently named by OldestCommandId.
        /// </summary>
        private DateTime OldestTimeWhenSentCommand = DateTime.Now;
        /// <summary>
        /// True when _commandsDictionary is empty. While it is false, DoFixedUpdate checks the
        /// oldest entry for a timeout.
        /// </summary>
        private bool HaveAllResponse = true;
        /// <summary>
        /// Set while an automatic reconnect is under way and cleared by RestoreReConnectionState.
        /// </summary>
        public bool ProblemsWithConnection;

        private int _reconnectCount;
        private bool _isConnecting;
        /// <summary>
        /// Send gate for the queue. It is cleared after each queued send and reopened either by the
        /// reply to _lastSentMessageId or after CommandQueueTimeout.
        /// </summary>
        private bool _allowedToSend = true;

        private float _lastConnectionTime;
        /// <summary>
        /// Points at SendAsync so that uncompressed plain-TCP writes can run on a thread-pool
        /// thread through BeginInvoke.
        /// </summary>
        private readonly Action<byte[]> _sendAction;
        private Dictionary<ServerCommand, Action<CommandData>> _eventHandlerMap;
        /// <summary>
        /// messageId of the last queued command; a reply carrying this id reopens the send gate.
        /// </summary>
        private string _lastSentMessageId;
        private float _lastSentTime;
        /// <summary>
        /// Commands that PutInQueue sends immediately, skipping the queue and the send gate.
        /// </summary>
        private List<ServerCommand> _commandsToIgnoreQueue;
        /// <summary>
        /// SSL stream for each socket that completed a handshake. Sockets are closed together with
        /// their stream.
        /// </summary>
        private Dictionary<TcpClient, SslStream> _connectionDictionary = new Dictionary<TcpClient, SslStream>();
        /// <summary>
        /// Round-trip times in milliseconds of answered Shoot commands. Only the latest 50 are
        /// kept.
        /// </summary>
        private List<double> BattleEventWaitingTimes = new List<double>();
        /// <summary>
        /// Decompressor created for each new connection. It keeps stream state across reads, so it
        /// must match the deflater started on the same connection.
        /// </summary>
        private Inflater _decompresser;
        private bool TryingToGetConfigMaster = false;
        /// <summary>
        /// While true, DoFixedUpdate leaves the queue untouched. ChangeServer sets it until the
        /// re-login on the new server is answered.
        /// </summary>
        private bool _isTransportFreezed;
        /// <summary>
        /// Socket opened by the last ChangeServer, handed to the change-server login handler.
        /// </summary>
        private TcpClient _newTcpClient;
        /// <summary>
        /// Set by SendAsync on a worker thread and consumed on the main thread by DoFixedUpdate,
        /// hence volatile.
        /// </summary>
        private volatile bool _sendFailed;

        /// <summary>
        /// Fills the queue-bypass list and seeds the timers. The negative last-connection and
        /// heartbeat times make the first reconnect attempt and the first heartbeat eligible at
        /// once, without waiting a full delay.
        /// </summary>
        private NetworkClient()
        {
            _tcpClients = new List<TcpClient>();
            _commandsToIgnoreQueue = new List<ServerCommand>();
            _commandsToIgnoreQueue.Add(ServerCommand.Shoot);
            _commandsToIgnoreQueue.Add(ServerCommand.BattleFightExit);
            _commandsToIgnoreQueue.Add(ServerCommand.GetBattleData);
            _commandsToIgnoreQueue.Add(ServerCommand.GetBattleConfig);
            _commandsToIgnoreQueue.Add(ServerCommand.LeaveGeneralInBattle);
            _commandsToIgnoreQueue.Add(ServerCommand.BattleEvent);
            _commandsToIgnoreQueue.Add(ServerCommand.DisbandTeam);
            _sendAction = SendAsync;
            _lastConnectionTime = -ReconnectionDelay;
            _lastHeartbeatTime = -HeartbeatDelay;
            // Seeds Unity's random generator, which later picks the master-config URL and the
            // random query numbers.
            UnityEngine.Random.seed = DateTime.Now.Millisecond;
        }

        private static readonly NetworkClient SingletonInstance;
        /// <summary>
        /// Builds the single instance when the type is first used.
        /// </summary>
        static NetworkClient()
        {
            SingletonInstance = new NetworkClient();
        }
         
        public bool IsConnected
        {
            get { return _isConnected; }
            private set { _isConnected = value; }
        }

        /// <summary>
        /// Static view of the instance flag, used by ConnectIfNotConnected before it touches
        /// Instance.
        /// </summary>
        public static bool IsConnecting
        {
            get { return Instance._isConnecting; }
        }

        /// <summary>
        /// Returns the tracked container for a messageId, or null if the command was never sent
        /// through SendCommand or has already been answered or dropped.
        /// </summary>
        public CommandContainer GetCommandWaitingResponse(string messageId)
        {
            if (!_commandsDictionary.ContainsKey(messageId))
            {
                return null;
            }
            else
            {
                return _commandsDictionary[messageId];
            }

        }

        /// <summary>
        /// Key of the entry SetInfoAboutOldestCommand last chose. It keeps its old value once the
        /// dictionary empties, so read it only while HaveAllResponse is false.
        /// </summary>
        public string OldestCommandId
        {
            get;
            private set;
        }

        public static NetworkClient Instance
        {
            get { return SingletonInstance; }
        }
         
        public static ConfigMaster conf;

        private static DateTime startWaitMasterConfig = new DateTime();
        public bool ConfigMasterWasDownloaded = false;
        /// <summary>
        /// Master switch. While false, DoFixedUpdate does nothing and ConnectIfNotConnected refuses
        /// to connect.
        /// </summary>
        private static bool IsNetworkUpdate = false;

        /// <summary>
        /// Completion handler for DownloadingMasterConfig, where a null www means every try failed.
        /// onResponse, if given, gets exactly one call: false with "UNSUPPORTED_REQUEST" for an
        /// empty body, false with conf.Error, false with the download error, or true with an empty
        /// string after the server address, config server and port are copied into
        /// AppGlobalVariables.
        /// </summary>
        private static void ParseMasterConfig(WWWExtension www, string error, Action<bool, string> onResponse)
        {
            if (www != null)
            {
                Instance.TryingToGetConfigMaster = false;
                if (www.Text == string.Empty)
                {
                    Debug.LogError("Config master downloaded, but is empty");
                    if (onResponse != null) onResponse(false, "UNSUPPORTED_REQUEST");
                    return;
                }
                CommandData configCommand = null;
                // Parses the body into a CommandData and builds the static conf from it. A
                // non-empty conf.Error stops the process before any globals change.
                configCommand = CommandDataConverter.FromJsonStringToCommandData(www.Text, "parsing master config");
                conf = new ConfigMaster(configCommand);

                if (conf.Error != string.Empty)
                {
                    Debug.LogError("Creating ConfigMaster from json failed, json=" + configCommand.ToJson());
                    if (onResponse != null) onResponse(false, conf.Error);
                    return;
                }

                // Values are read from ConfigMaster's static members, which the constructor above
                // is expected to have filled.
                AppGlobalVariables.GameServerDomainName = string.Copy(ConfigMaster.IpAddress);
                AppGlobalVariables.ConfigServer = string.Copy(ConfigMaster.ConfigServer);
                AppGlobalVariables.Port = ConfigMaster.Port;
                Instance.ConfigMasterWasDownloaded = true;
                Debug.Log("We are waited for master config " + (DateTime.Now - startWaitMasterConfig));
            }
            else
            {
                if (onResponse != null) onResponse(false, error);
                return;
            }
            if (onResponse != null) onResponse(true, string.Empty);
        }

        /// <summary>
        /// Builds the candidate URL list and starts the download coroutine. Each URL gets a random
        /// query number from 0 to 999999, for example "...?48213", so repeated requests do not
        /// reuse an identical URL that an HTTP cache could answer.
        /// </summary>
        public static void StartMasterConfigDownloading(Action<bool, string> onResponse)
        {
            Instance.TryingToGetConfigMaster = true;
            NetworkClient.startWaitMasterConfig = DateTime.Now;
            List<string> urls = new List<string>();

            if (AppGlobalVariables.MasterConfigAdresses != null && AppGlobalVariables.MasterConfigAdresses.Count > 0)
            {
                foreach (string str in AppGlobalVariables.MasterConfigAdresses)
                {
                    urls.Add(str + "?" + UnityEngine.Random.Range(0, 1000000));
                }
            }
            else
            {
                // With no configured addresses, the single fallback URL is derived from the
                // current ConfigServer.
                urls.Add(AppGlobalVariables.ConfigServer + "/config/master/configMaster.json?" + UnityEngine.Random.Range(0, 1000000));
            }
            Instance.ConfigMasterWasDownloaded = false;
            // A static method cannot run a coroutine itself, so the download runs on the shared
            // MonoBehaviourInstance.
            MonoBehaviourInstance.Instance.StartCoroutine(DownloadingMasterConfig(urls, (www, error) => ParseMasterConfig(www, error, onResponse)));
        }

        private const int MAX_COUNT_TRIES = 5;

        /// <summary>
        /// Starts at a random URL and walks the list round-robin, stopping at the first download
        /// without an error. For example, with three URLs and a start at index 2, the tries go 2,
        /// 0, 1, 2, 0. If the fifth try still fails, the coroutine gives up, disables network
        /// updates (which shows the reconnect popup) and reports
        /// "MASTER_CONFIG_DOWNLOAD_TRIES_COUNT_EXCEEDED".
        /// </summary>
        private static IEnumerator DownloadingMasterConfig(List<string> urls, Action<WWWExtension, string> onMasterConfigDownloaded)
        {
            int tryInd = 0;
            int currUrlInd = UnityEngine.Random.Range(0, urls.Count);
            WWWExtension www;
            do
            {
                string currUrl = urls[currUrlInd];
                Debug.Log("Downloading master config from " + currUrl);
                www = new WWWExtension(currUrl, 3, 5);
                yield return MonoBehaviourInstance.Instance.StartCoroutine(www.Downloading());
                tryInd++;
                // Pre-increments and wraps to 0 past the end of the list.
                currUrlInd = ++currUrlInd < urls.Count ? currUrlInd : 0;
               
                // The limit is checked only after a failed try, so a fifth try that succeeds still
                // leaves the loop normally.
                if (tryInd >= MAX_COUNT_TRIES && !string.IsNullOrEmpty(www.Error))
                {
                    string error = "MASTER_CONFIG_DOWNLOAD_TRIES_COUNT_EXCEEDED";
                    Debug.Log("Tried to download master config " + tryInd + " times with no luck");
                    Instance.TryingToGetConfigMaster = false;
                    DisableNetworkUpdate();
                    onMasterConfigDownloaded(null, error);
                    yield break;
                }

                if (!string.IsNullOrEmpty(www.Error))
                {
                    Debug.Log("Downloading error = " + www.Error);
                }

            } while (!string.IsNullOrEmpty(www.Error));

            if (string.IsNullOrEmpty(www.Error))
            {
                onMasterConfigDownloaded(www, string.Empty);
            }
            else
            {
                onMasterConfigDownloaded(null, www.Error);
            }

            yield break;
        }

        public static void EnableNetworkUpdate()
        {
            IsNetworkUpdate = true;
        }

        /// <summary>
        /// Turns off DoFixedUpdate processing. Every call in this class uses the default, which
        /// also shows the reconnect popup.
        /// </summary>
        public static void DisableNetworkUpdate(bool showAlert = true)
        {
            IsNetworkUpdate = false;
            if (showAlert)
            {
                PopUpController.Instance.showReconnectMessage();
            }
        }
        
        /// <summary>
        /// Checks in a fixed order: a connect already running fails, an existing connection
        /// succeeds at once, disabled network updates fail, and otherwise the Connecting coroutine
        /// starts. onResponse is called without a null check.
        /// </summary>
        public static void ConnectIfNotConnected(Action<bool, string> onResponse)
        {
            if (IsConnecting)
            {
                onResponse(false, "CANT_CONNECT_ALREADY_CONNECTING");
                return;
            }
            if (Instance.IsConnected)
            {
                onResponse(true, string.Empty);
            }
            else if (!IsNetworkUpdate)
            {
                onResponse(false, "CANT_CONNECT_NETWORK_UPDATE_DISABLED");
            }
            else
            {
                Instance.Connect(onResponse);
            }
        }

        /// <summary>
        /// Main per-tick driver and the only place queued commands are sent. In order it: handles
        /// the disconnected state with timed reconnect attempts, acts on a failed background send,
        /// then for each connected socket checks the re-login timeout, sends one queued command,
        /// times out and resends the oldest pending command, sends a heartbeat for the main socket,
        /// and reads incoming data.
        /// </summary>
        public void DoFixedUpdate()
        {
            if (!IsNetworkUpdate)
            {
                return;
            }
            if (_isConnecting)
            {
                return;
            }

            // While disconnected and before any master config exists, there is no server to
            // reconnect to.
            if (!IsConnected && ConfigMaster.Instance == null)
            {
                return;
            }
            // Disconnected and not mid-handshake: one reconnect every ReconnectionDelay seconds,
            // up to MaxReconnectCount, never on the login scene. Once the counter reaches the
            // limit, every tick logs out while BaseModel.LoggedIn is true.
            if (!IsConnected && !SslIsStartConnect)
            {
                if (_reconnectCount < MaxReconnectCount && Scene.CurrentScene != "login")
                {
                    if (Time.realtimeSinceStartup - _lastConnectionTime >= ReconnectionDelay) TryToRestoreConnection();
                    return;
                }
                else
                {
                    if (Scene.CurrentScene != "login" && BaseModel.LoggedIn)
                    {
                        LogoutWhenLostConnect();
                    }
                }
                return;
            }
            // A write failure seen on the worker thread is turned into a main-socket disconnect
            // here on the main thread. Reuse stays allowed, so the reconnect branch above takes
            // over on later ticks.
            if (_sendFailed)
            {
                _sendFailed = false;
                if (_tcpClients.Count > 0) Disconnect(_tcpClients[_tcpClients.Count - 1], true);
            }
            // Walks sockets from newest to oldest. Each connected socket runs the whole block
            // below, including a Receive call.
            for (var i = _tcpClients.Count - 1; i >= 0; i--)
            {
                TcpClient tcpClient = _tcpClients[i];
                if (tcpClient.Connected)
                {
                    // After ChangeServer or a reconnect, if the re-login reply has not arrived
                    // within 30 seconds, the client logs out and the loop stops.
                    if (IsWaitingForReconnectionResponse)
                    {
                        var currTime = Time.time;
                        var passedTime = currTime - WaitForReconnectionDelayStartTime;
                        if (passedTime > WaitForReconnectionDelayInSeconds)
                        {
                            ReconnectionWasUnccessful();
                            break;
                        }
                    }
                    // Reopens the gate 0.1 s after the last queued send. For example, a command
                    // sent at 10.00 s lets the next one go at 10.11 s even without a reply.
                    if (Time.realtimeSinceStartup > _lastSentTime + CommandQueueTimeout)
                    {
                        _allowedToSend = true;
                    }
                    // At most one queued command per tick, and none while the transport is frozen
                    // for a server change.
                    if (_allowedToSend && _requestsQueue.Count > 0 && !_isTransportFreezed)
                    {
                        CommandData data = _requestsQueue.Dequeue();
                        _lastSentMessageId = data.GetString("messageId");
                        _lastSentTime = Time.realtimeSinceStartup;
                        _lastHeartbeatTime = Time.realtimeSinceStartup;
                        SendCommand(data);
                        _allowedToSend = false;
                    }

                    if (!HaveAllResponse)
                    {
                        TimeSpan span = DateTime.Now - OldestTimeWhenSentCommand;
                        // Logs the slow command only while its age is between 5000 and 5300 ms,
                        // which keeps the message from repeating on every later tick.
                        if (span.TotalMilliseconds > 5000 && span.TotalMilliseconds < 5300)
                        {
                            CommandContainer commandDateAndTime;

                            _commandsDictionary.TryGetValue(OldestCommandId, out commandDateAndTime);
                            if (commandDateAndTime != null)
                                Debug.Log(DateTime.Now.ToString("HH:mm:ss:fff") + " Where is responce? We are waiting more than 5 seconds " + commandDateAndTime.SentCommandData.ToJson());
                        }
                        // Timeout threshold in milliseconds taken from
                        // ConfigGeneralVisualization.WaitingCommandResponse.
                        if (span.TotalMilliseconds > ConfigGeneralVisualization.WaitingCommandResponse)
                        {
                            CommandContainer commandDateAndTime;
                            _commandsDictionary.TryGetValue(OldestCommandId, out commandDateAndTime);
                            if (commandDateAndTime != null)
                            {
                                Debug.Log(string.Format("WE HAVE COMMAND WITHOUT RESPONCE {0}", commandDateAndTime.SentCommandData.ToJson()));
                                CommandData resendCommand = commandDateAndTime.SentCommandData;
                                // The command is dropped, not resent, if it is already a resend,
                                // is on either ignore list, or resending is disabled globally.
                                // Either way the oldest entry is then recomputed.
                                if (_resentCommandDictionary.ContainsKey(resendCommand.GetString("messageId")) || ResendIgnoreList.Contains(resendCommand.GetServerCommand()) || CheckCommandForIgnoreListInBattle(resendCommand.GetServerCommand()) || AppGlobalVariables.DoNotResendCommands)
                                {
                                    Debug.Log("This command should not be resent (Resent limit or command in resend ignore list)" + resendCommand.ToJson());
                                    _commandsDictionary.Remove(OldestCommandId);
                                    _resentCommandDictionary.Remove(OldestCommandId);
                                    SetInfoAboutOldestCommand();
                                }
                                else
                                {
                                    // The resend gets a fresh GUID and the old entry is removed,
                                    // so a late reply to the old id is no longer tracked.
                                    // TransferResponders moves the waiting callbacks to the new
                                    // id.
                                    string oldId = OldestCommandId;
                                    string newId = Guid.NewGuid().ToString();
                                    resendCommand.SetString("messageId", newId);
                                    _resentCommandDictionary.Add(resendCommand.GetString("messageId"), 1);
                                    _commandsDictionary.Remove(oldId);

                                    // Goes through PutInQueue, so it waits for the gate unless its
                                    // command bypasses the queue. SendCommand registers it again
                                    // under the new id with a new send time.
                                    PutInQueue(resendCommand);

                                    CommandProcessor.Instance.TransferResponders(oldId, newId);
                                }

                            }

                        }

                    }
                    // Heartbeats go only through the last socket in the list, the one SendCommand
                    // writes to.
                    if ((_tcpClients.IndexOf(tcpClient) == _tcpClients.Count - 1) && IsConnected)
                    {
                        SendHeartbeatIfTimeIsRight();
                    }
                    Receive();
                }
                else
                {
                    // A socket that reports not connected is torn down. Network updates are then
                    // disabled, which stops reconnect attempts until EnableNetworkUpdate is
                    // called.
                    Debug.Log("Socket not connected to remote, perform disconnect");
                    Disconnect(tcpClient, true);
                    DisableNetworkUpdate();
                }

            }
        }

        /// <summary>
        /// The battle-only ignore list applies just while a battle is entered; outside battle this
        /// returns false.
        /// </summary>
        private bool CheckCommandForIgnoreListInBattle(ServerCommand curCmd)
        {
            if (BattleClient.BattleEntered)
            {
                return ResendIgnoreListInBattle.Contains(curCmd);
            }
            else
            {
                return false;
            }
        }
      


        /// <summary>
        /// Logs out through BaseModel with false as its argument, the opposite of the true that
        /// OnConnectionRestored passes.
        /// </summary>
        private void LogoutWhenLostConnect()
        {
            BaseModel.LogOut(false);

        }

        private bool CheckIfConnectionAllRight()
        {
            WebClient webClient = null;
            Stream stream = null;
            try
            {
                webClient = new WebClient();
                stream = webClient.OpenRead("http://www.google.com");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (webClient != null)
                {
                    webClient.Dispose();
                }
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }


        /// <summary>
        /// Stamps a messageId, serializes the command as JSON plus CRLF and writes it to the main
        /// socket by one of four paths. Uncompressed plain TCP goes to SendAsync on a thread-pool
        /// thread. Compressed plain TCP uses Socket.BeginSend. Both SSL variants write and flush
        /// synchronously on the calling thread. Any exception disconnects the main socket with
        /// reuse allowed, which also clears the queue.
        /// </summary>
        private void SendCommand(CommandData data)
        {
            try
            {
                AddMessageIdIfNeeded(data);

                byte[] buffer = null;
                ZipInfo zipStruct = null;
                if (!AppGlobalVariables.ZIP_TRAFFIC)
                    buffer = Encoding.UTF8.GetBytes(data.ToJson() + '\r' + '\n');
                else
                    zipStruct = AstrolordsArchivator.ZipString(data.ToJson() + '\r' + '\n');

                if (!AppGlobalVariables.ZIP_TRAFFIC)
                {
                    if (!AppGlobalVariables.SSL_CONNECTION)
                    {
                        _sendAction.BeginInvoke(buffer, SendCallback, null);
                    }
                    else
                    {
                        SslStream ssl = _connectionDictionary[_tcpClients[_tcpClients.Count - 1]];
                        ssl.Write(buffer);
                        ssl.Flush();
                    }
                }
                else
                {
                    if (!AppGlobalVariables.SSL_CONNECTION)
                    {
                        _tcpClients[_tcpClients.Count - 1].Client.BeginSend(zipStruct.ArrayByte, 0, zipStruct.Length, SocketFlags.None,
                            SendCallback, null);
                    }
                    else
                    {
                        SslStream ssl = _connectionDictionary[_tcpClients[_tcpClients.Count - 1]];
                        ssl.Write(zipStruct.ArrayByte, 0, zipStruct.Length);
                        ssl.Flush();
                    }
                }

                


                // Only the first send of a messageId is registered, so the recorded SentTime is
                // the time it was first registered.
                if (!_commandsDictionary.ContainsKey(data.GetString("messageId")))
                {
                    CommandContainer commandWrapper = new CommandContainer(DateTime.Now, data);
                    _commandsDictionary.Add(data.GetString("messageId"), commandWrapper);
                    SetInfoAboutOldestCommand();
                }
                // The password is masked only for the log line and then put back, so the tracked
                // command keeps its real value for any later resend.
                if (AppGlobalVariables.LoggingNetworkEnabled)
                {
                    ServerCommand serverCommand = (ServerCommand)data.GetInt("cmd");
                    string password = data.ContainsKey("password") ? data.GetString("password") : null;
                    HidePassword(data);
                    AppUtils.HugeLog(string.Format("[{0}] ({1}) Sent: {2}", DateTime.Now.ToString("HH:mm:ss:fff"), serverCommand.ToString(), data.ToJson()));
                    if (password != null) data.SetString("password", password);
                }

            }
            catch (Exception exception)
            {
                Debug.Log("SendCommand failed with exception " + exception);
                Disconnect();
            }
        }

        /// <summary>
        /// Overwrites the password field in place. The caller must restore it if the command will
        /// be sent again.
        /// </summary>
        private void HidePassword(CommandData data)
        {
            if (data.ContainsKey("password"))
            {
                data.SetString("password", "Password is hidden");
            }
        }

        /// <summary>
        /// Picks the first entry the dictionary yields. Keys and Values of a Dictionary enumerate
        /// in the same order, so the id and the send time belong to the same command. With no
        /// entries, only HaveAllResponse changes.
        /// </summary>
        private void SetInfoAboutOldestCommand()
        {
            if (_commandsDictionary.Count > 0)
            {
                var enumerator = _commandsDictionary.Values.GetEnumerator();
                enumerator.MoveNext();
                CommandContainer dateAndTime = enumerator.Current;

                var enumerator2 = _commandsDictionary.Keys.GetEnumerator();
                enumerator2.MoveNext();
                OldestCommandId = enumerator2.Current;
                OldestTimeWhenSentCommand = dateAndTime.SentTime;
                HaveAllResponse = false;
            }
            else
            {
                HaveAllResponse = true;
            }
        }

        /// <summary>
        /// Drops the command with a log line when not connected. The messageId is stamped before
        /// queueing so it is fixed from then on. Commands on the bypass list, such as Shoot, or any
        /// command while IgnoreQueue is set, go out immediately, skipping the send gate.
        /// </summary>
        public void PutInQueue(CommandData data)
        {
            if (!IsConnected)
            {
                Debug.Log("Failed to put message in queue, main connection not connected: command = \n" + data.ToJson());
                return;
            }
            AddMessageIdIfNeeded(data);
            if (_commandsToIgnoreQueue.Contains(data.GetServerCommand()) || AppGlobalVariables.IgnoreQueue)
            {
                SendCommand(data);
            }
            else
            {
                _requestsQueue.Enqueue(data);
            }
        }

        /// <summary>
        /// Keeps an existing messageId, which lets resends and callers choose their own id.
        /// </summary>
        private static void AddMessageIdIfNeeded(CommandData data)
        {
            if (!data.ContainsKey("messageId"))
            {
                data.SetString("messageId", Guid.NewGuid().ToString());
            }
        }

        /// <summary>
        /// The timer is reset before sending, so a heartbeat goes out at most once every
        /// HeartbeatDelay seconds of quiet.
        /// </summary>
        private void SendHeartbeatIfTimeIsRight()
        {
            if (!IsConnected)
            {
                return;
            }
            if (Time.realtimeSinceStartup - _lastHeartbeatTime < HeartbeatDelay)
            {
                return;
            }
            _lastHeartbeatTime = Time.realtimeSinceStartup;
            NetworkCommandsProcessor.SendToServer(new CommandData(ServerCommand.Heartbeat));
        }

        /// <summary>
        /// Deliberate disconnect. Passing false sets the reconnect counter to its limit, so
        /// DoFixedUpdate does not reconnect on its own.
        /// </summary>
        public void Logout()
        {
            Disconnect(false);
        }

        private void Disconnect()
        {
            Disconnect(true);
        }

        /// <summary>
        /// Clears pending queued commands and closes the main socket, which closes all sockets.
        /// IsConnected is set false even when no socket exists.
        /// </summary>
        private void Disconnect(bool canBeReused)
        {
            Debug.Log("NetworkClient.Disconnect");
            _requestsQueue.Clear();
            if (_tcpClients.Count > 0)
            {
                Disconnect(_tcpClients[_tcpClients.Count - 1], canBeReused);
            }
            IsConnected = false;
        }

        /// <summary>
        /// Returns the larger of the last recorded Shoot round-trip and the age of the oldest Shoot
        /// still waiting for a reply. For example, 120 ms recorded and a Shoot pending for 300 ms
        /// gives 300.
        /// </summary>
        public int CalcLag()
        {
            double mills = 0;

            if (BattleEventWaitingTimes.Count > 0)
            {
                mills = (int)BattleEventWaitingTimes[BattleEventWaitingTimes.Count - 1];
            }

            if (_commandsDictionary.Count > 0)
            {

                foreach (var command in _commandsDictionary.Values)
                {
                    if (command.SentCommandData.GetServerCommand() != ServerCommand.Shoot)
                        continue;
                    double millsNew = (DateTime.Now - command.SentTime).TotalMilliseconds;
                    if (millsNew > mills)
                    {
                        mills = millsNew;
                    }

                }
            }
            return (int)mills;
        }

        /// <summary>
        /// Minimum and maximum over the stored Shoot round-trips, truncated to whole milliseconds.
        /// With no samples, both come back 0.
        /// </summary>
        public void GetMinMaxLag(out int min, out int max)
        {
            min = int.MaxValue;
            max = 0;
            foreach (var ms in BattleEventWaitingTimes)
            {
                if (ms < min)
                {
                    min = (int)ms;
                }
                if (ms > max)
                {
                    max = (int)ms;
                }
            }
            if (min == int.MaxValue)
            {
                min = 0;
            }
        }

        public void ClearWaitingTimes()
        {
            BattleEventWaitingTimes.Clear();
        }

        /// <summary>
        /// Reads pending data and dispatches every complete JSON line in it. It stops at the first
        /// socket that is closed (disconnecting it) or has nothing available, so an idle tick costs
        /// only the Available check. The read helpers themselves read from the last socket in the
        /// list.
        /// </summary>
        public void Receive()
        {
            for (int i = _tcpClients.Count - 1; i >= 0; i--)
            {
                TcpClient tcpClient = _tcpClients[i];
                if (!tcpClient.Connected)
                {
                    Debug.Log(string.Format("Socket not connected, perform disconnect"));
                    Disconnect(tcpClient, true);
                    return;
                }
                if (tcpClient.Available == 0)
                {
                    return;
                }
                int bytesRead = 0;
                string bufferText = string.Empty;
                if (!AppGlobalVariables.ZIP_TRAFFIC)
                {
                    if (!AppGlobalVariables.SSL_CONNECTION)
                    {
                        bytesRead = ReadDataFromTcpToBuffer(_buffer);
                    }
                    else
                    {
                        bytesRead = ReadDataFromSSLToBuffer(_buffer);
                    }
                    bufferText = Encoding.UTF8.GetString(_buffer, 0, bytesRead);
                }
                else
                {
                    // In compressed mode the text is decoded from the array the helper returns,
                    // which may be a larger copy than _buffer.
                    ZipInfo zipStruct = ReadDataFromZipToBuffer(_buffer);
                    bytesRead = zipStruct.Length;
                    bufferText = Encoding.UTF8.GetString(zipStruct.ArrayByte, 0, bytesRead);
                    zipStruct = null;
                }
                
                // One read may carry several messages. Splitting on CRLF and dropping empty
                // entries turns "A\r\nB\r\n" into "A" and "B".
                string[] jsonStrings = bufferText.Split(new[] { "\r\n" },
                    StringSplitOptions.RemoveEmptyEntries);

                int packageNumber = 0;
                foreach (string jsonString in jsonStrings)
                {
                    CommandData commandData = CommandDataConverter.FromJsonStringToCommandData(jsonString, "parsing command config");
                    if (AppGlobalVariables.LoggingNetworkEnabled)
                    {
                        if (commandData != null)
                        {
                            ServerCommand serverCommand = commandData.GetServerCommand();
                            // Labels multi-message reads in the log, for example "part 2 of 3".
                            string packageDescription = jsonStrings.Length == 1 ? string.Empty : string.Format("part {0} of {1}", packageNumber + 1, jsonStrings.Length);
                            string message = string.Format("[" + DateTime.Now.ToString("HH:mm:ss:fff") + "] ({5}) Received data from {2} ({4}) :{3}, {0} bytes, data {6}: {1}", bytesRead, jsonString, AppGlobalVariables.GameServerDomainName, AppGlobalVariables.Port, AppGlobalVariables.ResolvedIp, serverCommand, packageDescription);
                            if (message.Length < 100000000)
                            {
                                AppUtils.HugeLog(message);
                            }
                        }
                        else
                        {
                            AppUtils.HugeLog("Error parsing JSON from server, JSON=" + bufferText);
                        }
                    }
                    // Lines that fail to parse are skipped after logging and do not stop the rest.
                    if (commandData != null) OnCommandDataReceivedFromServer(commandData);
                    ++packageNumber;
                }
            }
        }

        /// <summary>
        /// Without delay emulation, or before GameController exists, the command is processed at
        /// once. Otherwise each command waits a random delay between the configured minimum and
        /// maximum, so emulated replies may be processed out of order.
        /// </summary>
        public void OnCommandDataReceivedFromServer(CommandData commandData)
        {
            if (!AppGlobalVariables.NETWORK_DELAY_EMULATION_ENABLED || GameController.Instance == null)
            {
                ProcessServerCommandAfterEmulatedDelay(commandData);
            }
            else
            {
                float delay = UnityEngine.Random.Range(AppGlobalVariables.NETWORK_DELAY_EMULATION_MIN, AppGlobalVariables.NETWORK_DELAY_EMULATION_MAX);
                GameController.Instance.StartCoroutine(DelayingAndProcessingServerCommand(commandData, delay));
            }
        }

        private IEnumerator DelayingAndProcessingServerCommand(CommandData commandData, float delay)
        {
            yield return new WaitForSeconds(delay);
            ProcessServerCommandAfterEmulatedDelay(commandData);
            yield break;
        }

        /// <summary>
        /// Rejects packets without a command. Outside battle it syncs the server clock from
        /// "servt". It reopens the send gate for the reply to the last queued send, logs failures
        /// next to the request, and dispatches to NetworkCommandsProcessor. Only after dispatch is
        /// the request removed from tracking, so handlers can still find it through
        /// GetCommandWaitingResponse.
        /// </summary>
        private void ProcessServerCommandAfterEmulatedDelay(CommandData commandData)
        {
            if (!commandData.ContainsServerCommand())
            {
                Debug.LogError("Invalid packet from server");
                return;
            }
            if (!BattleClient.BattleEntered) {
                AppGlobalVariables.SyncWithServerTime(commandData.GetLong("servt"));
            }

            if (commandData.GetString("messageId") == _lastSentMessageId)
            {
                _allowedToSend = true;
            }

            // A reply without a "success" key counts as a failure here and is logged with its
            // request.
            bool success = commandData.ContainsKey("success") ? commandData.GetBool("success") : false;
            if (!success)
            {
                CommandContainer dateAndTime = null;
                _commandsDictionary.TryGetValue(commandData.GetString("messageId"), out dateAndTime);
                if (dateAndTime != null)
                {
                    // Masks the stored request's password in place before logging it.
                    HidePassword(dateAndTime.SentCommandData);
                    AppUtils.HugeLog("ERROR FROM SERVER SENT" + dateAndTime.SentCommandData.ToJson() + "RESEAVE" + commandData.ToJson());
                }

            }
            NetworkCommandsProcessor.Instance.ProcessServerCommand(commandData);

            if (_commandsDictionary.ContainsKey(commandData.GetString("messageId")))
            {
                var timeSpan = DateTime.Now - _commandsDictionary[commandData.GetString("messageId")].SentTime;

                ServerCommand command = commandData.GetServerCommand();
                if (command == ServerCommand.Shoot)
                {
                    BattleEventWaitingTimes.Add(timeSpan.TotalMilliseconds);
                }
                // Keeps only the latest 50 samples by removing from the front.
                while (BattleEventWaitingTimes.Count > 50)
                {
                    BattleEventWaitingTimes.RemoveAt(0);
                }

                _commandsDictionary.Remove(commandData.GetString("messageId"));
                SetInfoAboutOldestCommand();
            }
        }

        /// <summary>
        /// Reads from the last socket with blocking reads of up to 4096 bytes at increasing offsets
        /// until the data ends in CR LF. For example, 4096 then 1200 bytes with a trailing CRLF
        /// returns 5296. A read failure, including the 1-second receive timeout from
        /// TcpClientFactory, or a zero-byte read closes the socket and returns the bytes gathered
        /// so far.
        /// </summary>
        private int ReadDataFromTcpToBuffer(byte[] buffer)
        {
            for (int i = _tcpClients.Count - 1; i >= 0; i--)
            {
                var client = _tcpClients[i];
                var position = 0;
                do
                {
                    int bytesCount;
                    try
                    {
                        bytesCount = client.GetStream().Read(buffer, position, 4096);
                    }
                    catch
                    {
                        Debug.LogError("Socket read failed, disconnecting");
                        Debug.Log(string.Format("Socket read failed, perform Disconnect"));
                        Disconnect(client, true);
                        return position;
                    }
                    if (bytesCount == 0)
                    {
                        Debug.LogError("Connection was closed by server, disconnecting");
                        Disconnect(client, true);
                        return position;
                    }
                    position += bytesCount;
                    // Only a CRLF at the very end completes the read; a CRLF in the middle of a
                    // chunk does not stop it.
                    if (position >= 2 && _buffer[position - 2] == 13 && _buffer[position - 1] == 10)
                    {
                        break;
                    }
                } while (true);
                return position;
            }
            return 0;
        }

        /// <summary>
        /// Reads compressed bytes from the last socket into compdata, starting at 1024 bytes and
        /// doubling when full. Each newly read slice goes to the connection's Inflater, which keeps
        /// its state across calls, and is inflated into buffer, which also doubles when full. The
        /// loop ends when the decompressed output ends in CR LF, and the returned ZipInfo carries
        /// the possibly enlarged buffer.
        /// </summary>
        private ZipInfo ReadDataFromZipToBuffer(byte[] buffer)
        {
            for (int i = _tcpClients.Count - 1; i >= 0; i--)
            {
                var client = _tcpClients[i];
                SslStream ssl = null;
                _connectionDictionary.TryGetValue(client, out ssl);
                var position = 0;
                int compBytes = 0;
                byte[] compdata = new byte[1024];
                int offset = 0;
                int zeroBytesInARow = 0;
                do
                {
                    int bytesCount;
                    try
                    {
                        if (offset == compdata.Length) compdata = UpByteArray(compdata);
                        if (AppGlobalVariables.SSL_CONNECTION)
                            compBytes = ssl.Read(compdata, offset, compdata.Length - offset);
                        else
                            compBytes = client.GetStream().Read(compdata, offset, compdata.Length - offset);

                        _decompresser.SetInput(compdata, offset, compBytes);
                        offset += compBytes;
                        if (position == buffer.Length) buffer = UpByteArray(buffer);
                        bytesCount = _decompresser.Inflate(buffer, position, buffer.Length - position);
                        
                    }
                    catch
                    {
                        Debug.LogError("Socket read failed, disconnecting");
                        Debug.Log(string.Format("Socket read failed, perform Disconnect"));
                        Disconnect(client, true);
                        return new ZipInfo(buffer, position);
                    }

                    // When an inflate yields nothing, the socket is polled. If Poll reports it
                    // readable the socket is disconnected, and a sixth empty inflate within one
                    // call also disconnects.
                    if (bytesCount == 0)
                    {
                        zeroBytesInARow++;
                        bool aliveConnect = !client.Client.Poll(1, SelectMode.SelectRead);
                        if (!aliveConnect)
                        {
                            Disconnect(client, true);
                            return new ZipInfo(buffer, position);
                        }
                        if (zeroBytesInARow > 5)
                        {
                            Debug.Log("Error: Server spam client zero byte pakages");
                            Disconnect(client, true);
                            return new ZipInfo(buffer, position);
                        }
                    }
                    position += bytesCount;
                    if (position >= 2 && buffer[position - 1] == 10 && buffer[position - 2] == 13)
                    {
                        
                        break;
                    }
                } while (true);
                return new ZipInfo(buffer, position);
            }
            return null;
        }

        /// <summary>
        /// Returns a new array twice the size holding the old contents at the front, for example
        /// 1024 bytes becoming 2048.
        /// </summary>
        private byte[] UpByteArray(byte[] inputArray)
        {
            byte[] tmpArrayByte = new byte[inputArray.Length * 2];
            Buffer.BlockCopy(inputArray, 0, tmpArrayByte, 0, inputArray.Length);
            return tmpArrayByte;
        }

        /// <summary>
        /// Same framing as ReadDataFromTcpToBuffer, but reads through the SslStream registered for
        /// the last socket.
        /// </summary>
        private int ReadDataFromSSLToBuffer(byte[] buffer)
        {
            for (int i = _tcpClients.Count - 1; i >= 0; i--)
            {
                var client = _tcpClients[i];
                var ssl = _connectionDictionary[client];
                var position = 0;
                do
                {
                    int bytesCount;
                    try
                    {
                        bytesCount = ssl.Read(buffer, position, 4096);
                    }
                    catch
                    {
                        Debug.LogError("Socket read failed, disconnecting");
                        Debug.Log(string.Format("Socket read failed, perform Disconnect"));
                        Disconnect(client, true);
                        return position;
                    }
                    if (bytesCount == 0)
                    {
                        Debug.Log(string.Format("Connection was closed by server, bytesCount == 0, perform Disconnect"));
                        Disconnect(client, true);
                        return position;
                    }
                    position += bytesCount;
                    if (position >= 2 && _buffer[position - 1] == 10 && _buffer[position - 2] == 13)
                    {
                        break;
                    }
                } while (true);
                return position;
            }
            return 0;
        }

        /// <summary>
        /// Runs on a thread-pool thread. On any failure it only raises _sendFailed and leaves the
        /// disconnect to DoFixedUpdate on the main thread.
        /// </summary>
        private void SendAsync(byte[] buffer)
        {
            Debug.Log(" S E N D  A S Y N C ");
            try
            {
                NetworkStream networkStream = _tcpClients[_tcpClients.Count - 1].GetStream();
                if (networkStream.CanWrite)
                {
                    _tcpClients[_tcpClients.Count - 1].GetStream().Write(buffer, 0, buffer.Length);
                }
                else
                {
                    Debug.Log(string.Format("Socket write failed, it's not possible to write in stream, perform disconnect"));
                    _sendFailed = true;
                }
            }
            catch
            {
                Debug.Log(string.Format("Socket write failed, perform Disconnect"));
                Debug.LogError("Socket write failed, disconnecting");
                _sendFailed = true;
            }
        }

        /// <summary>
        /// Ends the BeginInvoke call on _sendAction so the asynchronous delegate invocation is
        /// completed.
        /// </summary>
        private void SendCallback(IAsyncResult result)
        {
            _sendAction.EndInvoke(result);
        }

        private void Connect(Action<bool, string> onResponse)
        {
            MonoBehaviourInstance.Instance.StartCoroutine(Connecting(onResponse));
        }

        /// <summary>
        /// Connection coroutine. It first tears down any old sockets, then picks a random resolved
        /// IP and runs TryConnectToIp on a worker delegate, yielding every frame until that
        /// finishes, since the connect and the SSL handshake block. On failure it moves to the next
        /// IP. When all IPs are exhausted it disables network updates and reports
        /// "CANT_CONNECT_TO_ANY_GAME_SERVER".
        /// </summary>
        private IEnumerator Connecting(Action<bool, string> onResponse)
        {
            if (IsConnected)
            {
                // An existing connection counts as success; the string passed here is
                // informational only.
                onResponse(true, "CANT_CONNECT_ALREADY_CONNECTED");
                yield break;
            }
            Disconnect();

            ProblemLoggerController.PerformanceLogAddTimestamp("NetworkClient.Connecting");
            
            _isConnecting = true;
            _lastConnectionTime = Time.realtimeSinceStartup;
            RandomIpFromURLLoader ipLoader = new RandomIpFromURLLoader(AppGlobalVariables.GameServerDomainName, false);
            AppGlobalVariables.SetIPLoader(ipLoader);

            ProblemLoggerController.PerformanceLogAddTimestamp("NetworkClient.Connecting ips resolved");

            if (ipLoader.AddressList != null)
            {
                StringBuilder sb = new StringBuilder("resolved ips = \n");
                foreach (var ip in ipLoader.AddressList)
                {
                    sb.Append(ip.ToString() + "\n");
                }
                Debug.Log("Trying to connect to " + AppGlobalVariables.GameServerDomainName + " with different IPs\n" + sb.ToString());
            }

            // Gives up before the first attempt if the loader has no address left to try.
            if (ipLoader.AllIPsTried)
            {
                Debug.Log("Can't resolve host, possible connection problems");
                EndConnecting();
                DisableNetworkUpdate();
                onResponse(false, "CANT_CONNECT_TO_ANY_GAME_SERVER");
                yield break;
            }

            bool success;
            do
            {
                AppGlobalVariables.ResolvedIp = ipLoader.GetRandomIP();

                Debug.Log("Trying ip " + AppGlobalVariables.ResolvedIp.ToString());
                bool policyCheckPassed = LoadGameServersCrossdomain();
                if (policyCheckPassed)
                {
                    Action TryConnectToIpAction = TryConnectToIp;
                    IAsyncResult waitingConnection = TryConnectToIpAction.BeginInvoke(null, null);
                    while (!(waitingConnection.IsCompleted))
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    // The worker writes its result to _connectTrySuccess, which is read only after
                    // IsCompleted turns true.
                    success = _connectTrySuccess;
                }
                else
                {
                    success = false;
                    _connectTrySuccess = false;
                }

                if (!success)
                {
                    ipLoader.MoveToNextIP();
                    if (ipLoader.AllIPsTried)
                    {
                        Debug.Log("All IPs tried but failed, disconnecting");
                        EndConnecting();
                        DisableNetworkUpdate();
                        onResponse(false, "CANT_CONNECT_TO_ANY_GAME_SERVER");
                        yield break;
                    }
                }
            } while (success == false);
            ProblemLoggerController.PerformanceLogAddTimestamp("NetworkClient.Connecting connected to ip");
            Debug.Log("Selected random valid IP " + AppGlobalVariables.ResolvedIp.ToString());
            EndConnecting();
            onResponse(true, string.Empty);
        }

        private void EndConnecting()
        {
            _isConnecting = false;
            if (OnConnect != null) OnConnect();
        }

        /// <summary>
        /// For any address and port, this only logs and returns true, so the policy branches in
        /// Connecting and ChangeServer always pass.
        /// </summary>
        public static bool LoadCrossdomain(string address, int port)
        {
            Debug.Log("PrefetchingSocketPolicy skipped because of platform");
            return true;
        }

        private bool LoadGameServersCrossdomain()
        {
            return LoadCrossdomain(AppGlobalVariables.ResolvedIp.ToString(), AppGlobalVariables.PolicyServerPort);
        }

        /// <summary>
        /// Result of the last TryConnectToIp, written on the worker thread.
        /// </summary>
        private bool _connectTrySuccess;

        /// <summary>
        /// Runs on a worker thread. A port of 0 becomes 80. With SSL it performs the handshake
        /// against the domain name. With compression it starts a new Inflater and deflater so both
        /// directions begin fresh. On success the socket is appended as the main socket before
        /// CheckConnectionRestoreState, which may immediately send the re-login through it.
        /// </summary>
        private void TryConnectToIp()
        {
            var tcp = TcpClientFactory();
            SslStream ssl = null;
            try
            {
                Debug.Log(string.Format("TRYING TO CONNECT TO GAME SERVER ({0}:{1})", AppGlobalVariables.ResolvedIp, AppGlobalVariables.Port));
                if (AppGlobalVariables.Port == 0) AppGlobalVariables.Port = 80;
                tcp.Connect(AppGlobalVariables.ResolvedIp, AppGlobalVariables.Port);

                if (AppGlobalVariables.SSL_CONNECTION)
                {
                    ssl = new SslStream(tcp.GetStream(), false, ValidateServerCertificate);
                    // Holds off DoFixedUpdate's reconnect branch while the blocking handshake
                    // runs.
                    SslIsStartConnect = true;
                    ssl.AuthenticateAsClient(AppGlobalVariables.GameServerDomainName);
                    if (!_connectionDictionary.ContainsKey(tcp))
                    {
                        _connectionDictionary.Add(tcp, ssl);
                    }
                    SslIsStartConnect = false;
                }
                else
                {
                    Debug.Log("SSL off");
                }

                if (AppGlobalVariables.ZIP_TRAFFIC)
                {
                    _decompresser = new Inflater();
                    AstrolordsArchivator.InitDeflater();
                    Debug.Log("Zipping traffic on");
                }
                else
                {
                    Debug.Log("Zipping traffic oof");
                }


            }
            catch (Exception ex)
            {
                Debug.Log(string.Format("Can't connect to {0} ({1}:{2})\n{3}", AppGlobalVariables.GameServerDomainName, AppGlobalVariables.ResolvedIp.ToString(), AppGlobalVariables.Port, ex.ToString()));
                // The new socket is not in the list yet, so Disconnect returns at once; the lines
                // after it do the actual cleanup.
                Disconnect(tcp, true);
                SslIsStartConnect = false;
                if (ssl != null) ssl.Close();
                _connectionDictionary.Remove(tcp);
                tcp.Close();
                _connectTrySuccess = false;
                return;
            }
            IsConnected = true;

            Debug.Log(string.Format("Connected to ip:{0}, port:{1}", AppGlobalVariables.ResolvedIp, AppGlobalVariables.Port));
            _tcpClients.Add(tcp);
            CheckConnectionRestoreState();
            _connectTrySuccess = true;
        }

        private void OpenGamexpLaunchPoint()
        {
        }

        /// <summary>
        /// Ignores sockets not in the list. If the given socket is the main one, it either blocks
        /// auto-reconnect (reuse false) or raises OnLostConnection (reuse true), then closes every
        /// socket and SSL stream and empties the list. An older socket is closed and removed by
        /// itself, and the connection stays up.
        /// </summary>
        private void Disconnect(TcpClient tcpClient, bool canReuse)
        {
            if (IsUnknownTcpClient(tcpClient))
            {
                return;
            }
            if (_tcpClients.IndexOf(tcpClient) == _tcpClients.IndexOf(_tcpClients[_tcpClients.Count - 1]))
            {
                if (canReuse == false)
                {
                    _reconnectCount = MaxReconnectCount;
                }
                else if (OnLostConnection != null)
                {
                    OnLostConnection();
                }
                IsConnected = false;

                for (int k = _tcpClients.Count - 1; k >= 0; k--)
                {
                    TcpClient temp = _tcpClients[k];

                    Debug.Log("D I S C O N E C T");

                    if (_connectionDictionary.ContainsKey(temp))
                    {
                        SslStream ssl = _connectionDictionary[temp];
                        ssl.Close();
                    }

                    temp.Close();
                    _connectionDictionary.Remove(temp);
                }
                _tcpClients.Clear();
                Debug.Log(string.Format("Disconnected main socket, all sockets have been closed"));
            }
            else
            {
                if (tcpClient != null)
                {
                    SslStream ssl;
                    if (_connectionDictionary.TryGetValue(tcpClient, out ssl)) ssl.Close();
                    _connectionDictionary.Remove(tcpClient);
                    tcpClient.Close();
                    _tcpClients.Remove(tcpClient);
                    tcpClient = null;
                    Debug.Log(string.Format("Disconnected obsolete socket"));
                }
                else
                {
                    Debug.Log(string.Format("Perform socket Disconnect, but socket is not valid"));
                }
            }
        }
        /// <summary>
        /// True for null, an empty list or a socket not in the list, so Disconnect can be called on
        /// sockets already removed.
        /// </summary>
        private bool IsUnknownTcpClient(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                return true;
            }
            if (_tcpClients == null)
            {
                return true;
            }
            if (_tcpClients.Count == 0)
            {
                return true;
            }
            if (!_tcpClients.Contains(tcpClient))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With 1000 ms send and receive timeouts, blocking reads and writes throw after one second
        /// instead of hanging. The read helpers treat that as a failed read.
        /// </summary>
        private TcpClient TcpClientFactory()
        {
            return new TcpClient
            {
                SendTimeout = 1000,
                ReceiveTimeout = 1000
            };
        }


        /// <summary>
        /// Accepts the server certificate only when the SSL policy check reports no errors.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Clears the problem flag and the attempt counter after a reconnect completes or after a
        /// Logout-blocked counter is reset.
        /// </summary>
        private void RestoreReConnectionState()
        {
            ProblemsWithConnection = false;
            _reconnectCount = 0;
        }

        /// <summary>
        /// Counts the attempt before connecting, so the counter also reflects attempts still
        /// running. The result goes to OnConnectionRestored.
        /// </summary>
        private void TryToRestoreConnection()
        {
            Debug.Log(string.Format("Trying to restore connection from the game"));
            ProblemsWithConnection = true;
            _reconnectCount++;
            Connect(OnConnectionRestored);
        }

        /// <summary>
        /// A failed reconnect shows the error key as an alert and logs out; success hands over to
        /// LoginController.StartReconnect.
        /// </summary>
        private void OnConnectionRestored(bool gameServersConnected, string error)
        {
            if (!gameServersConnected)
            {
                PopUpController.Instance.showAlertWithMessageKey(error);
                BaseModel.LogOut(true);
            }
            else
            {
                LoginController.StartReconnect();
            }
        }

        /// <summary>
        /// Called on the worker thread right after a successful connect. A counter of 0 means an
        /// ordinary first connect, so nothing happens. A counter at the limit is reset to 0 and
        /// treated the same way; a fifth attempt that succeeds therefore gets no re-login. For
        /// counters 1 to 4, it sends a re-login with the stored ClientId, bypassing the queue, and
        /// starts the 30-second wait.
        /// </summary>
        private void CheckConnectionRestoreState()
        {
            if (_reconnectCount == MaxReconnectCount)
            {
                RestoreReConnectionState();
            }
            if (_reconnectCount == 0)
            {
                return;
            }
            if (IsConnected)
            {
                Debug.Log("Reconnectiong successful");
                Debug.Log(string.Format("Reconnectiong successful, send I'm alive command"));
                // One-shot subscription; the handler removes itself when the login reply arrives.
                NetworkCommandsProcessor.Instance.OnLogin += LoginBasedOnPreviousSessionAfterRestoreResponce;

                SendCommand(NetworkCommandsProcessor.Instance.CreateLoginBasedOnPreviousSessionCommand(AppGlobalVariables.ClientId));

                StartReconnectWaiting();
                RestoreReConnectionState();
            }
        }

        /// <summary>
        /// Stamps Time.time for the 30-second timeout that DoFixedUpdate checks.
        /// </summary>
        private void StartReconnectWaiting()
        {
            Debug.Log("*****Start reconnect waiting");
            WaitForReconnectionDelayStartTime = Time.time;
            IsWaitingForReconnectionResponse = true;
        }

        private void EndReconnectWaiting()
        {
            Debug.Log("*****End reconnect waiting");
            IsWaitingForReconnectionResponse = false;
        }

        /// <summary>
        /// After re-login, sends a test command whose reply, handled by
        /// OnTestCommandAfterReconnectResponse, decides whether the reconnect succeeded.
        /// </summary>
        private void LoginBasedOnPreviousSessionAfterRestoreResponce(CommandData responseData)
        {
            Debug.Log("LoginBasedOnPreviousSessionAfterRestoreResponce");
            NetworkCommandsProcessor.Instance.OnLogin -= LoginBasedOnPreviousSessionAfterRestoreResponce;
            SyncCommand.SendAnticipateNotifications(OnTestCommandAfterReconnectResponse);
        }

        /// <summary>
        /// Deliberate logout, which also blocks auto-reconnect, followed by ending the wait.
        /// </summary>
        private void ReconnectionWasUnccessful()
        {
            Logout();
            EndReconnectWaiting();
        }

        private bool IsWaitingForReconnectionResponse;
        private float WaitForReconnectionDelayStartTime;


        /// <summary>
        /// Pending callback from ChangeServer, cleared after it fires once.
        /// </summary>
        ChangeServerResponseDelegate _onChangeServerResponseDelegate;

        /// <summary>
        /// Moves the session to another server on the calling thread. It resolves the domain, then
        /// returns early if the IP matches the current one; the port is not compared, so the same
        /// IP on a new port changes nothing. It freezes the queue, connects and authenticates a new
        /// socket, appends it as the main socket and sends a re-login through it. The 30-second
        /// reconnect timeout covers the whole change.
        /// </summary>
        public void ChangeServer(string domain, int port, ChangeServerResponseDelegate changeServer = null)
        {
            string previousIp = AppGlobalVariables.ResolvedIp.ToString();
            int previousPort = AppGlobalVariables.Port;

            string resolvedDomainToIP = ConfigMaster.Instance.ResolveHost(domain);
            Debug.Log("______RECONNECTING TO " + domain + " with ip = " + resolvedDomainToIP);

            if (previousIp == resolvedDomainToIP)
            {
                return;
            }

            _onChangeServerResponseDelegate = changeServer;

            StartReconnectWaiting();

            if (AppGlobalVariables.SSL_CONNECTION)
            {
                // With SSL the current main socket is closed first. Without SSL it stays in the
                // list as an older socket.
                ClearPreviousTcp(_tcpClients[_tcpClients.Count - 1]);
            }

            _isTransportFreezed = true;

            AppGlobalVariables.ResolvedIp = System.Net.IPAddress.Parse(resolvedDomainToIP);
            var tcp = TcpClientFactory();
            AppGlobalVariables.Port = port;
            Debug.Log(string.Format("Trying to change server. Current Ip:{0}, Current Port:{1}, New Ip:{2}, New Port:{3}", previousIp, previousPort, AppGlobalVariables.ResolvedIp.ToString(), AppGlobalVariables.Port));
            try
            {
                bool policyCheckPassed = LoadCrossdomain(AppGlobalVariables.ResolvedIp.ToString(), AppGlobalVariables.PolicyServerPort);
                tcp.Connect(AppGlobalVariables.ResolvedIp, AppGlobalVariables.Port);
                if (AppGlobalVariables.SSL_CONNECTION)
                {
                    // Unlike TryConnectToIp, the SSL stream here is created with the inner stream
                    // left open and is authenticated against the new domain.
                    SslStream ssl = new SslStream(tcp.GetStream(), true, ValidateServerCertificate);
                    SslIsStartConnect = true;
                    ssl.AuthenticateAsClient(domain);
                    if (!_connectionDictionary.ContainsKey(tcp))
                    {
                        _connectionDictionary.Add(tcp, ssl);
                    }
                }
                if (AppGlobalVariables.ZIP_TRAFFIC)
                {
                    _decompresser = new Inflater();
                    AstrolordsArchivator.InitDeflater();
                }
                SslIsStartConnect = false;
            }
            catch (Exception ex)
            {
                // On failure the queue is unfrozen and the new socket closed. The reconnect wait
                // started above is not ended, so its timeout still applies.
                Debug.LogError("Can't connect to Domain:" + AppGlobalVariables.GameServerDomainName + ", iP:" + AppGlobalVariables.ResolvedIp + ":" + port + " " + Environment.NewLine + ex);
                SslIsStartConnect = false;
                _isTransportFreezed = false;
                _connectionDictionary.Remove(tcp);
                tcp.Close();
                return;
            }

            // From here on, SendCommand and heartbeats use the new socket.
            _tcpClients.Add(tcp);
            SslStream sslTemp;
            _connectionDictionary.TryGetValue(tcp, out sslTemp);

            if (tcp.Connected && (!AppGlobalVariables.SSL_CONNECTION || sslTemp.IsAuthenticated))
            {
                Debug.Log(string.Format("Server changed successfully, new IP:{0}, new port:{1}", AppGlobalVariables.GameServerDomainName, AppGlobalVariables.Port));
            }
            else
            {
                Debug.Log(string.Format("Can't connect to ip:{0}, port:{1}, perform Disconnect", AppGlobalVariables.GameServerDomainName, AppGlobalVariables.Port));
                // The new socket is the main one now, so this closes every socket and raises
                // OnLostConnection.
                Disconnect(tcp, true);
                return;
            }


            _newTcpClient = tcp;
            NetworkCommandsProcessor.Instance.OnLogin += OnLogin;
            // Sent directly because the queue is frozen; queued commands resume once the login
            // reply unfreezes the transport.
            SendCommand(NetworkCommandsProcessor.Instance.CreateLoginBasedOnPreviousSessionCommand(AppGlobalVariables.ClientId));
        }

        /// <summary>
        /// One-shot login handler for a server change.
        /// </summary>
        private void OnLogin(CommandData responceData)
        {
            NetworkCommandsProcessor.Instance.OnLogin -= OnLogin;
            LoginBasedOnPreviousSessionAfterChangeServerResponce(_newTcpClient);
        }

        /// <summary>
        /// Unfreezes the queue, sends the test command that confirms the session and subscribes to
        /// chat again.
        /// </summary>
        private void LoginBasedOnPreviousSessionAfterChangeServerResponce(TcpClient tcpClient)
        {
            _isTransportFreezed = false;
            Debug.Log("LoginBasedOnPreviousSessionAfterChangeServerResponce ");
            SyncCommand.SendAnticipateNotifications(OnTestCommandAfterReconnectResponse);
            ChatController.SubscribeForChanel(false);
        }

        /// <summary>
        /// Expects an SSL entry for the socket, since the dictionary indexer throws without one;
        /// ChangeServer calls it only when SSL is on.
        /// </summary>
        private void ClearPreviousTcp(TcpClient tcp)
        {
            _tcpClients.Remove(tcp);
            SslStream ssl = _connectionDictionary[tcp];
            ssl.Close();
            _connectionDictionary.Remove(tcp);
            tcp.Close();
            tcp = null;
        }



        /// <summary>
        /// Shared result handler for reconnects and server changes. A failed reply logs out.
        /// Success ends the wait, adopts a non-empty clientID from the reply, raises
        /// OnRestoreConnection and fires the pending change-server callback once.
        /// </summary>
        private void OnTestCommandAfterReconnectResponse(CommandData responseData, CommandData requestData)
        {

            bool success = NetworkCommandsProcessor.GetSuccess(responseData);
            string clientId = responseData.GetString("clientID", string.Empty);
            if (!success)
            {
                Debug.Log(string.Format("Reconnectiong unsuccessful, logging out"));
                ReconnectionWasUnccessful();
                return;
            }
            EndReconnectWaiting();
            if (!string.IsNullOrEmpty(clientId))
            {
                AppGlobalVariables.ClientId = clientId;
            }
            if (OnRestoreConnection != null) OnRestoreConnection();
            
            if (_onChangeServerResponseDelegate != null)
            {
                _onChangeServerResponseDelegate();
                _onChangeServerResponseDelegate = null;
            }

            Debug.Log(string.Format("Changing client id:{0} after server change", AppGlobalVariables.ClientId));
        }
        
    }
}
