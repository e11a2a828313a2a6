using System;
using System.IO;
using System.Collections.Generic;
using Assets.Scripts.Client;
using GameServerStandIn;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Common;
using Assets.Scripts.Utilities;
using AstroLords.Configs;
using UnityEngine;
using Xunit;

// Logs in as the game does once the base scene has loaded: the configs come through the game's config
// download from the server stand-in's data files, the base scene's objects are placed, and the stand-in's
// ServerReady reply fills the models.
static class BaseLogin
{
    public static string DataDir { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"); } }

    public static CommandData Reply(string json)
    {
        CommandData data = CommandDataConverter.FromJsonStringToCommandData(json, "test");
        if (!data.ContainsKey("success")) data.SetBool("success", true);
        if (!data.ContainsKey("servt")) data.SetLong("servt", AppGlobalVariables.ServerTick);
        return data;
    }

    // The stand-in's data file of that name, a "{now+MS}" the time MS from now.
    public static string DataFile(string name)
    {
        return GameServer.WithTimes(File.ReadAllText(Path.Combine(DataDir, name + ".json")), AppGlobalVariables.ServerTick);
    }

    // The last request of the command that the client sent.
    public static CommandData Last(this List<CommandData> sent, ServerCommand cmd)
    {
        return sent.FindLast(c => c.GetServerCommand() == cmd);
    }

    // The server's answer to a request the client sent, its command and message id: the JSON given, or the
    // stand-in's data file of that name.
    public static void Answer(CommandData request, string jsonOrFile)
    {
        CommandData reply = Reply(jsonOrFile.StartsWith("{") ? jsonOrFile : DataFile(jsonOrFile));
        reply.SetInt("cmd", request.GetInt("cmd"));
        if (request.ContainsKey("messageId")) reply.SetString("messageId", request.GetString("messageId"));
        NetworkCommandsProcessor.Instance.ProcessServerCommand(reply);
    }

    private static readonly GameServer StandIn = new GameServer(DataDir) { Log = _ => { }, Now = () => AppGlobalVariables.ServerTick };

    // The stand-in's answer to a request the client sent, built by the stand-in's own reply from its data files, then
    // the pushes it names.
    public static void Answer(CommandData request)
    {
        List<string> pushes;
        NetworkCommandsProcessor.Instance.ProcessServerCommand(Reply(StandIn.Reply(LitJson.JsonMapper.ToObject(request.ToJson()), out pushes).ToJson()));
        foreach (string name in pushes) Push(name);
    }

    // A push of the server's.
    public static void Push(ServerCommand cmd, string json)
    {
        CommandData push = Reply(json);
        push.SetInt("cmd", (int)cmd);
        NetworkCommandsProcessor.Instance.ProcessServerCommand(push);
    }

    // A push as the stand-in sends it: its data file, which names the command.
    public static void Push(string file)
    {
        NetworkCommandsProcessor.Instance.ProcessServerCommand(Reply(DataFile(file)));
    }

    public static void LogIn(Func<string, string> editServerReady = null)
    {
        StandInEngine.Reset();
        Host.Screens.Register(typeof(GameController).Assembly); // the scenes' scripts and popup prefabs, as the host's start gives them
        // The login scene's objects that outlive it (the host's login scene, less its login form).
        StandInEngine.Place<GoogleAnalytics>("GoogleAnalytics");
        StandInEngine.Place<FlurryController>("FlurryController");
        StandInEngine.Place<MonoBehaviourInstance>("MonoBehaviourInstance");
        StandInEngine.Place<GameController>("GameController");
        StandInEngine.Place<SoundController>("SoundController");
        StandInEngine.Place<DLC>("DLC");
        StandInEngine.Place<BuildingsPoolManager>("BuildingsPoolManager");
        ProblemLoggerController.Init(); // as the login scene's LoginClient.Awake does
        if (ConfigMaster.Instance == null)
        {
            var server = new GameServer(DataDir) { Log = _ => { } };
            server.Start();
            try
            {
                AppGlobalVariables.MasterConfigId = "100";
                AppGlobalVariables.MasterConfigAdresses = new List<string> { server.ConfigServerUrl + "/config/master/configMaster.json" };
                bool master = false;
                NetworkClient.StartMasterConfigDownloading((ok, error) => master = ok);
                if (!StandInEngine.RunUntil(() => master, 10f, 0.01f)) throw new TimeoutException("master config");
            }
            finally { server.Stop(); }
        }
        if (!ConfigController.Instance.IsDownloadedAllConfigs)
        {
            // The stand-in's files read through file:// (Mono's HTTP client stalls on the burst of downloads).
            AppGlobalVariables.ConfigServer = new Uri(DataDir).AbsoluteUri;
            ConfigController.Instance.DownloadConfigs();
            if (!StandInEngine.RunUntil(() => ConfigController.Instance.IsDownloadedAllConfigs, 20f, 0.01f))
                throw new TimeoutException("configs");
        }
        // The base scene's camera, which the login starts moving, and notification controller, which sets up its
        // internal controllers when a level loads; placed in the game's "UnitTest" scene rather than "base",
        // whose asteroid and building views are made from prefabs.
        StandInEngine.RegisterScene(Scene.UnitTest, () =>
        {
            StandInEngine.Place<InertialCameraManager>("MainCameraOnBase");
            StandInEngine.Place<MainCameraOnBase>("MainCameraOnBase");
            StandInEngine.Place<AstroLords.UI.UINotificationController>("UINotificationController");
            StandInEngine.Place<UIRoot>("UI Root");
            StandInEngine.Place<Camera>("UI Root/Camera");
            StandInEngine.Place<UICamera>("UI Root/Camera");
        });
        Application.LoadLevel(Scene.UnitTest);
        StandInEngine.RunFrames(2, 0.02f);
        string serverReady = ServerReady();
        BaseModel.OnRerverReadyReceived(Reply(editServerReady == null ? serverReady : editServerReady(serverReady)));
    }

    // ServerReady.json as the stand-in sends it, a "{now+MS}" the time MS from now.
    public static string ServerReady()
    {
        return DataFile("ServerReady");
    }

    public static void LogOut()
    {
        BaseModel.LogOut(false, false);
        AppFacade.DestroyMonoSingleton(); // the services (TradeService, ...) start anew at the next login, as the engine's objects do
        StandInEngine.Reset();
        ConfigController.ClearConfigs();
        ConfigMaster.Reset();
        AppGlobalVariables.ConfigServer = string.Empty;
    }
}

// The configs the job tests need, read once per test class by the program's own loader from the
// stand-in's data; cleared afterwards (with the texts taken from them) for the classes that follow.
public sealed class JobConfigs : IDisposable
{
    public JobConfigs()
    {
        StandInEngine.Reset();
        StandInEngine.Place<MonoBehaviourInstance>("MonoBehaviourInstance");
        ConfigController.ClearConfigs();
        AppGlobalVariables.ConfigServer = new Uri(BaseLogin.DataDir).AbsoluteUri;
        ConfigController.Instance.DownloadConfigs();
        Assert.True(StandInEngine.RunUntil(() => ConfigController.Instance.IsDownloadedAllConfigs, 20f, 0.01f));
        AppGlobalVariables.ConfigServer = string.Empty;
        StandInEngine.Reset();
    }

    public void Dispose()
    {
        ConfigController.ClearConfigs();
        AstroLordsLocalization.updateLanguage();
    }

    public static CommandData Json(string json)
    {
        return CommandDataConverter.FromJsonStringToCommandData(json, "test");
    }
}

// Jobs of a player with the configs and no login: what the client sends is kept in _sent.
public abstract class PlayerJobTests : IClassFixture<JobConfigs>, IDisposable
{
    protected readonly List<CommandData> _sent = new List<CommandData>();

    protected PlayerJobTests()
    {
        StandInEngine.Reset();
        StandInEngine.Place<MonoBehaviourInstance>("MonoBehaviourInstance");
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
        AstroLords.Player.PlayerModel.Reset("Pilot");
    }

    public virtual void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        AstroLords.Commands.CommandProcessor.Instance.Reset();
        AstroLords.Player.PlayerModel.DestroyAll();
        AppFacade.DestroyMonoSingleton();
        StandInEngine.Reset();
    }
}
