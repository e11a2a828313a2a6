using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using GameServerStandIn;
using UnityEngine;
using Xunit;

// NetworkClient over plain TCP, run by the frames of the engine stand-in: it connects where the master
// config says, and cuts the CRLF-framed JSON it reads into messages handed to NetworkCommandsProcessor.
[Collection("Engine")]
public class NetworkClientTests : IDisposable
{
    /// <summary>
    /// Every CommandData the processor raises, in arrival order; the framing tests count and index
    /// it.
    /// </summary>
    private readonly List<CommandData> _received = new List<CommandData>();
    private TcpListener _listener;
    /// <summary>
    /// Server end of the accepted connection: whatever Send writes here is what the client reads.
    /// </summary>
    private NetworkStream _server;

    public NetworkClientTests()
    {
        StandInEngine.Reset();
        StandInEngine.Place<MonoBehaviourInstance>("MonoBehaviourInstance");
        // With SSL and zipping off, the raw UTF-8 written by Send reaches the client's parser
        // unchanged.
        AppGlobalVariables.SSL_CONNECTION = false;
        AppGlobalVariables.ZIP_TRAFFIC = false;
        // Dispose removes this handler, so messages from a later test don't land in this test's
        // list through the shared processor.
        NetworkCommandsProcessor.Instance.OnDataReceived += _received.Add;
        NetworkClient.EnableNetworkUpdate();
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.Instance.OnDataReceived -= _received.Add;
        NetworkClient.DisableNetworkUpdate(false);
        NetworkClient.Instance.Logout();
        ConfigMaster.Reset();
        if (_listener != null) _listener.Stop();
        StandInEngine.Reset();
    }

    private void ConnectToListener()
    {
        // Port 0 lets the system pick a free port, which is read back below so the client connects
        // to it.
        _listener = new TcpListener(IPAddress.Loopback, 0);
        _listener.Start();
        AppGlobalVariables.GameServerDomainName = "tcp://127.0.0.1";
        AppGlobalVariables.Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        // The accept is started before the client connects, so the pending accept picks up that
        // connection.
        Task<TcpClient> accepted = _listener.AcceptTcpClientAsync();
        bool connected = false;
        NetworkClient.ConnectIfNotConnected((success, error) => connected = success);
        // Both sides must be ready: the client's callback reported success and the server side
        // accepted.
        Assert.True(StandInEngine.RunUntil(() => connected && accepted.IsCompleted, 5f));
        _server = accepted.Result.GetStream();
    }

    private static string Message(ServerCommand cmd, int id)
    {
        // For id 1 this yields the JSON with messageId "m1", ended by the CRLF the client splits
        // on.
        return "{\"cmd\":" + (int)cmd + ",\"success\":true,\"servt\":0,\"messageId\":\"m" + id + "\"}\r\n";
    }

    private void Send(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        _server.Write(bytes, 0, bytes.Length);
    }

    [Fact]
    public void ConnectsToTheServerNamedInTheMasterConfigItDownloads()
    {
        var server = new GameServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data")) { Log = _ => { } };
        server.Start();
        try
        {
            AppGlobalVariables.MasterConfigId = "100";
            AppGlobalVariables.MasterConfigAdresses = new List<string> { server.ConfigServerUrl + "/config/master/configMaster.json" };
            bool connected = false;
            // Connecting only inside the download callback makes the connection use the port that
            // the downloaded config sets.
            NetworkClient.StartMasterConfigDownloading((ok, error) =>
                NetworkClient.ConnectIfNotConnected((success, e) => connected = success));

            Assert.True(StandInEngine.RunUntil(() => connected, 10f, 0.01f));
            // Shows the port came from the downloaded config.
            Assert.Equal(server.TcpPort, AppGlobalVariables.Port);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void TwoMessagesArrivingInOneReadAreBothHandedOn()
    {
        ConnectToListener();
        // Both messages go out in one write, so they can reach the client in a single read.
        Send(Message(ServerCommand.TradeNotificationSale, 1) + Message(ServerCommand.ScienceHasActiveResearch, 2));

        Assert.True(StandInEngine.RunUntil(() => _received.Count >= 2, 5f));
        // Checking for exactly two after waiting for at least two catches an extra, spurious
        // message.
        Assert.Equal(2, _received.Count);
        Assert.Equal(ServerCommand.TradeNotificationSale, _received[0].GetServerCommand());
        Assert.Equal("m2", _received[1].GetString("messageId"));
    }

    [Fact]
    public void AMessageSplitAcrossTwoReadsIsHandedOnWhole()
    {
        ConnectToListener();
        string message = Message(ServerCommand.TradeNotificationSale, 3);
        Send(message.Substring(0, 20));
        // The first 20 bytes are sent alone and the rest 300 ms later from another thread, so the
        // client first reads an incomplete fragment that it must hold.
        Task rest = Task.Delay(300).ContinueWith(_ => Send(message.Substring(20)));

        Assert.True(StandInEngine.RunUntil(() => _received.Count >= 1, 5f));
        // Waiting here lets any exception from the delayed write surface before the count is
        // checked.
        rest.Wait();
        Assert.Single(_received);
        Assert.Equal("m3", _received[0].GetString("messageId"));
    }

    [Fact]
    public void ALoginSentWithNetworkLoggingOnKeepsItsPasswordForAResend()
    {
        ConnectToListener();
        AppGlobalVariables.LoggingNetworkEnabled = true;
        try
        {
            var login = new CommandData(ServerCommand.Login);
            login.SetString("password", "secret1");
            NetworkCommandsProcessor.SendToServer(login);
            // The messageId only appears once the login has been sent, so this returns null until
            // then.
            Func<CommandContainer> stored = () => login.ContainsKey("messageId") ? NetworkClient.Instance.GetCommandWaitingResponse(login.GetString("messageId")) : null;
            Assert.True(StandInEngine.RunUntil(() => stored() != null, 5f));

            // The stored command is the one that a reconnection sends again.
            Assert.Equal("secret1", stored().SentCommandData.GetString("password"));
        }
        finally
        {
            AppGlobalVariables.LoggingNetworkEnabled = false;
        }
    }
}
