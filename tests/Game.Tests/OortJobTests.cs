using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using Xunit;

// The Oort cloud kept current: OortService, while monitoring, asks for the cloud's objects on its
// frames and keeps those of the reply it knows (nebulae and trade stations).
[Collection("Engine")]
public class OortJobTests : IDisposable, IClassFixture<JobConfigs>
{
    private readonly List<CommandData> _sent = new List<CommandData>();

    public OortJobTests()
    {
        StandInEngine.Reset();
        StandInEngine.Place<MonoBehaviourInstance>("MonoBehaviourInstance");
        PlayerModel.Reset("PILOT");
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        OortService.instance.stopMonitoring();
        PlayerModel.DestroyAll();
        CommandProcessor.Instance.Reset();
        AppFacade.DestroyMonoSingleton(); // the services start anew, as at the next login (the cloud's OortController reads OortService's)
        StandInEngine.Reset();
    }

    [Fact]
    public void MonitoringAsksForTheCloudObjectsAndKeepsTheKnownOnes()
    {
        OortService.instance.OnLogin();
        bool updated = false;
        Action onUpdated = () => updated = true;
        OortService.OnOortObjectsUpdated += onUpdated;
        try
        {
            OortService.instance.startMonitoring();
            Assert.True(StandInEngine.RunUntil(() => _sent.Exists(c => c.GetServerCommand() == ServerCommand.OortGetObjects), 2f));
            CommandData reply = JobConfigs.Json("{\"cmd\":2611,\"success\":true,\"data\":[" +
                "{\"type\":4,\"id\":\"n1\",\"location\":{\"lng\":10,\"lat\":20}},{\"type\":5,\"id\":\"t1\"},{\"type\":2,\"id\":\"u1\"}]}");
            reply.SetString("messageId", _sent.Find(c => c.GetServerCommand() == ServerCommand.OortGetObjects).GetString("messageId"));

            NetworkCommandsProcessor.Instance.ProcessServerCommand(reply);

            Assert.True(updated);
            Assert.Equal(2, OortService.instance.oortObjects.Count);
        }
        finally
        {
            OortService.OnOortObjectsUpdated -= onUpdated;
        }
    }
}
