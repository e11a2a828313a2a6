using System;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.UI;
using AstroLords.UI.Oort;
using UnityEngine;
using Xunit;

// The cloud scene, loaded through the host's registration after logging in on the stand-in's ServerReady (BaseLogin):
// a press on an object's view selects it; pressing the other own asteroid chooses it as the base whose radar shows,
// and its sector holding the asteroid is selected.
[Collection("Engine")]
public class OortCloudJobTests : IDisposable
{
    private readonly List<CommandData> _sent = new List<CommandData>();

    private readonly bool _mobileUI = AppGlobalVariables.MobileUI;

    public OortCloudJobTests()
    {
        BaseLogin.LogIn();
        AppGlobalVariables.MobileUI = false; // the host's desktop settings (DevelopmentSettings)
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        AppGlobalVariables.MobileUI = _mobileUI;
        Application.LoadLevel(Scene.UnitTest); // out of the cloud, whose old controller lacks the sun's art here (DLC) and can't log out
        StandInEngine.RunFrames(2, 0.02f);
        BaseLogin.LogOut();
    }

    // The radar of base 1 (RadarGetDynamicContent): Enemy's base 7 in sector 2, an explored fragment in sector 3.
    private const string Radar = "{\"data\": {\"radarRange\": 2, \"hexes\": [{\"id\": 1, \"index\": 1, \"items\": [{\"type\": 2, \"username\": \"Pilot\", \"baseId\": 1}]},"
        + "{\"id\": 2, \"index\": 2, \"items\": [{\"type\": 10, \"username\": \"Enemy\", \"baseId\": 7}]}, {\"id\": 3, \"index\": 3, \"items\": [{\"type\": 6, \"explored\": true}]}]}}";

    private void OpenCloud()
    {
        DLC.Instance.Init(); // the bundles' loader, which the login starts (LoginController) and the cloud's sun comes from
        Scene.LoadScene("oortCloud");
        Assert.True(StandInEngine.RunUntil(() => Scene.CurrentSceneName == "oortCloud" && OortView2.Instance != null, 10f));
        StandInEngine.RunFrames(2, 0.02f); // the scene starts: a view for each asteroid
        PopUpController.Instance.closeAllPopups(); // the daily prize window that the login opens
    }

    private static void Press(OortEntityView view)
    {
        view.transform.GetChild(view.transform.childCount - 1).gameObject.SendMessage("OnClick"); // its shown look, as NGUI's click
    }

    [Fact]
    public void PressingTheOtherOwnAsteroidShowsItsRadarAndSelectsItsSector()
    {
        OpenCloud();

        OortEntityView outpost = OortView2.Instance.GetView(PlayerModel.CurrPlayerName, 2);
        Press(outpost);
        CommandData radar = _sent.Last(c => c.GetServerCommand() == ServerCommand.RadarGetDynamicContent);
        BaseLogin.Answer(radar, "{\"data\": {\"radarRange\": 2, \"hexes\": [{\"id\": 5, \"index\": 5, \"x\": 0, \"y\": 0, \"items\": [{\"type\": 2, \"username\": \"Pilot\", \"baseId\": 2}]}]}}");
        Press(outpost);

        Assert.Equal(2, radar.GetLong("baseId"));
        Assert.Equal(2, OortView2.Instance.RadarOwningBaseId);
        Assert.Same(outpost, OortView2.Instance.SelectedObject);
        Assert.Equal(5, OortModel2.Instance.SelectedHexInd);
        Assert.Equal(OortCameraController.DistanceState.Inspection, OortView2.Instance.DistanceState);
    }

    // The filter's checkbox (OortFilterObserver) leaves the enemies out of the cloud's filter and keeps the choice;
    // the cloud hides their asteroids.
    [Fact]
    public void UncheckingTheEnemiesFilterHidesTheirAsteroidsAndKeepsTheChoice()
    {
        OpenCloud();
        GameObject enemies = StandInEngine.Find("OortController/Filter/Enemy");
        Assert.True(enemies.GetComponent<UICheckbox>().isChecked);

        enemies.SendMessage("OnClick");

        Assert.Equal((FilterOortBasesFlags)0, OortModel.Instance.filterFlag & (FilterOortBasesFlags.Enemy | FilterOortBasesFlags.All));
        Assert.NotEqual((FilterOortBasesFlags)0, OortModel.Instance.filterFlag & FilterOortBasesFlags.Own);
        Assert.Equal((int)OortModel.Instance.filterFlag, PlayerPrefs.GetInt("FilterOortGridKey"));
        Assert.False(OortView2.Instance.GetView("Enemy", 7).gameObject.activeSelf);
        Assert.True(OortView2.Instance.GetView("Ally", 8).gameObject.activeSelf);
    }

    // Pressing the enemy's asteroid shows its radar sector in the sector's panel (HexInfoObserverBehaviour), whose
    // item (RadarSectorItemObserverBehaviour) attacks it: the captains' popup sends the robbery to base 7.
    [Fact]
    public void TheEnemysSectorShowsInItsPanelAndItsItemSendsAnAttack()
    {
        OpenCloud();
        BaseLogin.Answer(_sent.Last(c => c.GetServerCommand() == ServerCommand.RadarGetDynamicContent && c.GetLong("baseId") == 1), Radar);
        StandInEngine.RunFrames(2, 0.02f);
        Press(OortView2.Instance.GetView("Enemy", 7));

        var sector = StandInEngine.Find("OortController/HexInfo").GetComponent<HexInfoObserverBehaviour>().GetData;
        GameObject item = StandInEngine.Find("OortController/HexInfo/_sectorItemsPanel/Items/Table/SelectedItem");
        Assert.Equal(2, sector.id);
        Assert.Equal(OortEntityType.ENEMY_ASTEROID, item.GetComponent<RadarSectorItemObserverBehaviour>().GetData.type);

        item.SendMessage("onAttackEnemyClick");
        PopUpController.Instance.getActivePopUp().GetComponent<SendMissionWithCaptainsPopup>().OnSendPressed();

        CommandData attack = _sent.Last(c => c.GetServerCommand() == ServerCommand.MissionCreateRobbery);
        Assert.Equal(7, attack.GetCommandData("destination").GetLong("baseId"));
    }

    // An ownerless asteroid of the cloud's data (OortGetData) is an empty one: its sector's item captures it, and the
    // captains' popup sends the capture of that asteroid (before: no destination, the popup threw as it opened).
    [Fact]
    public void AnEmptyAsteroidsSectorItemSendsItsCapture()
    {
        OpenCloud();
        BaseLogin.Answer(_sent.Last(c => c.GetServerCommand() == ServerCommand.OortGetData),
            "{\"data\": [{\"username\": \"\", \"bases\": [{\"id\": 11, \"name\": \"Rock\", \"type\": 0, \"location\": {\"lng\": 14, \"lat\": 10}}]}]}");
        BaseLogin.Answer(_sent.Last(c => c.GetServerCommand() == ServerCommand.RadarGetDynamicContent && c.GetLong("baseId") == 1),
            "{\"data\": {\"radarRange\": 2, \"hexes\": [{\"id\": 4, \"index\": 4, \"items\": [{\"type\": 1, \"id\": \"empty-11\", \"username\": \"\", \"baseId\": 11}]}]}}");
        StandInEngine.RunFrames(2, 0.02f);
        Press(OortView2.Instance.GetView("", 11));

        GameObject item = StandInEngine.Find("OortController/HexInfo/_sectorItemsPanel/Items/Table/SelectedItem");
        Assert.IsType<EmptyAsteroidInfo>(item.GetComponent<RadarSectorItemObserverBehaviour>().GetData);
        item.SendMessage("onAttackEmptyAsteroid");
        PopUpController.Instance.getActivePopUp().GetComponent<SendMissionWithCaptainsPopup>().OnSendPressed();

        Assert.Equal("empty-11", _sent.Last(c => c.GetServerCommand() == ServerCommand.MissionCreateCaptureEmptyAsteroid).GetString("asteroidId"));
    }

    // The own robbery waiting to join its battle (m-rob-join) gets a join button in the scene's waiting battles view
    // (WaitingMissionBattlesView): its lobby asks for the battle's lords (1372) and joins (1370).
    [Fact]
    public void AMissionWaitingForItsBattleJoinsItFromItsButton()
    {
        OpenCloud();
        Assert.True(StandInEngine.RunUntil(() => StandInEngine.Find("WaitingMissionBattlesView/_table/_itemPrefab") != null, 5f));

        StandInEngine.Find("WaitingMissionBattlesView/_table/_itemPrefab").SendMessage("OnJoinBattleClick");
        Assert.Equal("m-rob-join", _sent.Last(c => c.GetServerCommand() == ServerCommand.MissionGetLordsInvolvedToBattle).GetString("missionId"));
        PopUpController.Instance.getActivePopUp().SendMessage("OnJoinPressed");

        Assert.Equal("m-rob-join", _sent.Last(c => c.GetServerCommand() == ServerCommand.MissionJoinBattle).GetString("missionId"));
    }

    // The waiting battles view hidden and shown again (a panel's switch) keeps the one join button of m-rob-join,
    // which goes when the server's change of the mission (1310, reloaded) has its battle begun.
    [Fact]
    public void AJoinButtonStaysSingleWhenItsViewIsShownAgainAndGoesWithTheBattle()
    {
        OpenCloud();
        Assert.True(StandInEngine.RunUntil(() => StandInEngine.Find("WaitingMissionBattlesView/_table/_itemPrefab") != null, 5f));
        GameObject view = StandInEngine.Find("WaitingMissionBattlesView");
        view.SetActive(false);
        view.SetActive(true);

        Assert.False(StandInEngine.RunUntil(() => StandInEngine.Find("WaitingMissionBattlesView/_table/_itemPrefab[2]") != null, 3f));
        BaseLogin.Push(ServerCommand.MissionNotificationExternalChange, "{\"data\": {\"missionId\": \"m-rob-join\", \"ownership\": {\"type\": 0}}}");
        BaseLogin.Answer(_sent.Last(c => c.GetServerCommand() == ServerCommand.MissionGetSingle && c.GetString("missionId") == "m-rob-join"),
            "{\"data\": {\"id\": \"m-rob-join\", \"type\": 2, \"status\": 3, \"accelerated\": false, \"canceled\": false, \"nextUpdateDate\": 4102444800000,"
            + " \"ownership\": {\"type\": 0}, \"sourceBase\": {\"id\": 1}, \"destination\": {\"username\": \"Enemy\", \"base\": {\"id\": 7}}, \"lords\": []}}");

        Assert.True(StandInEngine.RunUntil(() => StandInEngine.Find("WaitingMissionBattlesView/_table/_itemPrefab") == null, 5f));
    }

    // A finished exploration's "view sector" (MissionController.onViewOortSectorClick, the desktop missions list's)
    // opens the cloud and selects the explored object of its sector.
    [Fact]
    public void ViewingAnExplorationsSectorSelectsItsExploredObjectInTheCloud()
    {
        bool loaded = false;
        OortController2.SendUpdateRadarContents(1, () => loaded = true);
        BaseLogin.Answer(_sent.Last(c => c.GetServerCommand() == ServerCommand.RadarGetDynamicContent), Radar);
        Assert.True(loaded);
        var mission = (AstroLords.Domain.Missions.ExplorationMissionInfo)PlayerModel.CurrPlayer.Missions.getMissionById("m-exp-1");

        int asked = _sent.Count;
        var missions = StandInEngine.Place<MissionController>("UI Root/MissionsWindow"); // the desktop list
        StandInEngine.RunFrames(2, 0.02f);
        missions.onViewOortSectorClick(mission);
        Assert.True(StandInEngine.RunUntil(() => Scene.CurrentSceneName == "oortCloud" && OortView2.Instance != null, 10f));
        StandInEngine.RunFrames(2, 0.02f);
        foreach (CommandData radar in _sent.Skip(asked).Where(c => c.GetServerCommand() == ServerCommand.RadarGetDynamicContent).ToList())
            BaseLogin.Answer(radar, Radar); // the scene's own and the one the view asks for

        Assert.IsType<OortExploredEntity>(OortView2.Instance.SelectedObject.Model);
        Assert.Equal(3, OortModel2.Instance.SelectedHexInd);
        Assert.Equal(OortCameraController.DistanceState.Inspection, OortView2.Instance.DistanceState);
    }
}
