using System;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.OortCloud;
using AstroLords.Player;
using UnityEngine;
using Xunit;

// The cloud scene, loaded through the host's registration after logging in on the stand-in's ServerReady (BaseLogin):
// a press on an object's view selects it; pressing the other own asteroid chooses it as the base whose radar shows,
// and its sector holding the asteroid is selected.
[Collection("Engine")]
public class OortCloudJobTests : IDisposable
{
    private readonly List<CommandData> _sent = new List<CommandData>();

    public OortCloudJobTests()
    {
        BaseLogin.LogIn();
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        Application.LoadLevel(Scene.UnitTest); // out of the cloud, whose old controller lacks the sun's art here (DLC) and can't log out
        StandInEngine.RunFrames(2, 0.02f);
        BaseLogin.LogOut();
    }

    [Fact]
    public void PressingTheOtherOwnAsteroidShowsItsRadarAndSelectsItsSector()
    {
        Scene.LoadScene("oortCloud");
        Assert.True(StandInEngine.RunUntil(() => Scene.CurrentSceneName == "oortCloud" && OortView2.Instance != null, 10f));
        StandInEngine.RunFrames(2, 0.02f); // the scene starts: a view for each asteroid

        OortEntityView outpost = OortView2.Instance.GetView(PlayerModel.CurrPlayerName, 2);
        outpost.transform.GetChild(outpost.transform.childCount - 1).gameObject.SendMessage("OnClick"); // its shown look, as NGUI's click
        CommandData radar = _sent.Last(c => c.GetServerCommand() == ServerCommand.RadarGetDynamicContent);
        BaseLogin.Answer(radar, "{\"data\": {\"radarRange\": 2, \"hexes\": [{\"id\": 5, \"index\": 5, \"x\": 0, \"y\": 0, \"items\": [{\"type\": 2, \"username\": \"Pilot\", \"baseId\": 2}]}]}}");
        outpost.transform.GetChild(outpost.transform.childCount - 1).gameObject.SendMessage("OnClick");

        Assert.Equal(2, radar.GetLong("baseId"));
        Assert.Equal(2, OortView2.Instance.RadarOwningBaseId);
        Assert.Same(outpost, OortView2.Instance.SelectedObject);
        Assert.Equal(5, OortModel2.Instance.SelectedHexInd);
        Assert.Equal(OortCameraController.DistanceState.Inspection, OortView2.Instance.DistanceState);
    }
}
