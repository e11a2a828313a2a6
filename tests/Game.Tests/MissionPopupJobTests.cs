using System;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using Xunit;

// Missions sent from their popups (the phone's SendCyborgsPopup and SendMissionWithCaptains) after logging in
// on the stand-in's ServerReady (BaseLogin: 10 spies and 6 pilots on base 1, its missions), with a war
// against "Enemy" (base 7), a union with "Ally" (base 8) and a captain (lord 7) on base 1. Each send is
// answered as the stand-in's files answer it (the create command names the new mission, MissionGetSingle
// brings it), and the new mission shows in the list.
[Collection("Engine")]
public class MissionPopupJobTests : IDisposable
{
    private const string Lord = "{\"lordId\": 7, \"exp\": 0, \"type\": \"LORD\", \"level\": 1, \"name\": \"Rex\", \"freeSkillPoints\": 0, \"skills\": {},"
        + " \"officers\": {\"capacity\": 1, \"data\": []}, \"artifacts\": {\"capacity\": 1, \"data\": []}, \"improves\": {\"capacity\": 1, \"data\": []},"
        + " \"ship\": {}, \"position\": {\"type\": 1, \"baseId\": 1}}";
    private const string Relations = "\"wars\": [{\"username\": \"Enemy\", \"bases\": [{\"id\": 7, \"name\": \"Fortress\", \"type\": 0, \"location\": {\"lng\": 12, \"lat\": 8}},"
        + " {\"id\": 17, \"name\": \"Outpost\", \"type\": 0, \"location\": {\"lng\": 60, \"lat\": 40}}]}],"
        + " \"unions\": [{\"username\": \"Ally\", \"bases\": [{\"id\": 8, \"name\": \"Haven\", \"type\": 0, \"location\": {\"lng\": -6, \"lat\": 4}}]}],";

    private readonly List<CommandData> _sent = new List<CommandData>();
    private readonly bool _mobileUI = AppGlobalVariables.MobileUI;

    public MissionPopupJobTests()
    {
        BaseLogin.LogIn(text => text.Replace("\"personalData\"", "\"lords\": [" + Lord + "], \"personalData\"")
            .Replace("\"diplomacy\": {", "\"diplomacy\": {" + Relations));
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();
        AppGlobalVariables.MobileUI = true;
        AppGlobalVariables.SyncWithServerTime(1766000000000); // as the connection does with each reply's servt
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        AppGlobalVariables.MobileUI = _mobileUI;
        AppGlobalVariables.SyncWithServerTime(AppGlobalVariables.ClientTick);
        AppFacade.DestroyMonoSingleton();
        BaseLogin.LogOut();
    }

    private static MissionsModel Missions { get { return PlayerModel.CurrPlayer.Missions; } }
    private static GameObject ActivePopUp { get { return PopUpController.Instance.getActivePopUp(); } }

    private CommandData Last(ServerCommand cmd)
    {
        return _sent.FindLast(c => c.GetServerCommand() == cmd);
    }

    private static void Reply(CommandData request, string json)
    {
        CommandData reply = BaseLogin.Reply(json);
        reply.SetInt("cmd", request.GetInt("cmd"));
        reply.SetString("messageId", request.GetString("messageId"));
        NetworkCommandsProcessor.Instance.ProcessServerCommand(reply);
    }

    // The create command's reply names the new mission; the client asks for it (1305) and gets it.
    private MissionInfo Created(ServerCommand create, string id, int type, string fields)
    {
        Reply(Last(create), "{\"data\": {\"id\": \"" + id + "\", \"nextUpdateDate\": 4102444800000}}");
        CommandData get = Last(ServerCommand.MissionGetSingle);
        Assert.Equal(id, get.GetString("missionId"));
        Reply(get, "{\"data\": {\"id\": \"" + id + "\", \"type\": " + type + ", \"status\": 0, \"accelerated\": false, \"canceled\": false, \"nextUpdateDate\": 4102444800000,"
            + " \"ownership\": {\"type\": 0}, \"sourceBase\": {\"id\": 1}" + fields + "}}");
        return Missions.getMissionById(id);
    }

    private static DiplomacyBaseInfo BaseOf(string user, long baseId)
    {
        return DiplomacyService.instance.getRelation(user).baseById(baseId);
    }

    [Fact]
    public void AnAcceleratedPirateRaidIsConfirmedSentChargedAndShown()
    {
        SendMissionWithCyborgsPopup.ShowSendPirateRaid(1);
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendAcceleratedPressed();
        ActivePopUp.GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        CommandData raid = Last(ServerCommand.MissionCreatePirateRaid);

        MissionInfo mission = Created(ServerCommand.MissionCreatePirateRaid, "m-new-pirate", 0, ", \"spies\": 5, \"destination\": {\"username\": \"Pirates\", \"base\": {\"id\": 9}}");

        Assert.Equal(5, raid.GetInt("spies"));
        Assert.True(raid.GetBool("accelerated"));
        Assert.IsType<PirateMissionInfo>(mission);
        Assert.Equal(10 - 2, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium)); // ConfigMissons: PIRATE_RAID 2
        Assert.Null(ActivePopUp);
    }

    // The radar of base 1, as the cloud scene loads it (OortController2, RadarGetDynamicContent): Enemy's base 7 in range.
    private void LoadRadar()
    {
        bool loaded = false;
        AstroLords.OortCloud.OortController2.SendUpdateRadarContents(1, () => loaded = true);
        Reply(Last(ServerCommand.RadarGetDynamicContent), "{\"data\": {\"radarRange\": 2, \"hexes\": ["
            + "{\"id\": 2, \"index\": 2, \"items\": [{\"type\": 10, \"username\": \"Enemy\", \"baseId\": 7}]},"
            + "{\"id\": 3, \"index\": 3, \"items\": [{\"type\": 0}]}]}}");
        Assert.True(loaded);
    }

    [Fact]
    public void SpiesGoInRadarRangeAsTheyAreAndOutOfItAfterThePriceIsConfirmed()
    {
        LoadRadar();
        SendMissionWithCyborgsPopup.ShowSendEspionage(1, BaseOf("Enemy", 17));
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        ActivePopUp.GetComponent<SpendingConfirmationPopup>().OnYesPressed(); // ConfigMissons' out-of-range price
        CommandData far = Last(ServerCommand.MissionCreateEspionageOutOfRadarRange);
        MissionInfo mission = Created(ServerCommand.MissionCreateEspionageOutOfRadarRange, "m-new-esp", 1, ", \"spies\": 5, \"destination\": {\"username\": \"Enemy\", \"base\": {\"id\": 17}}");

        Assert.Equal(17, far.GetCommandData("destination").GetLong("baseId"));
        Assert.IsType<EspionageMissionInfo>(mission);
        Assert.Equal(-5, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium));
        Assert.Null(Last(ServerCommand.MissionCreateEspionage));

        SendMissionWithCyborgsPopup.ShowSendEspionage(1, BaseOf("Enemy", 7));
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();

        Assert.Equal(7, Last(ServerCommand.MissionCreateEspionage).GetCommandData("destination").GetLong("baseId"));
        Assert.Equal(5, Last(ServerCommand.MissionCreateEspionage).GetInt("spies"));
    }

    [Fact]
    public void ExplorersAreSentToTheSectorFromThePhonePopup()
    {
        SendMissionWithCyborgsPopup.ShowSendExplorers(1, 3);
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        CommandData explore = Last(ServerCommand.MissionCreateExploration);

        MissionInfo mission = Created(ServerCommand.MissionCreateExploration, "m-new-exp", 10, ", \"pilots\": 3, \"destination\": {\"id\": 3, \"index\": 3, \"location\": {\"lng\": 1, \"lat\": 1}}");

        Assert.Equal(3, explore.GetInt("pilots"));
        Assert.Equal(3, explore.GetLong("sectorId"));
        Assert.IsType<ExplorationMissionInfo>(mission);
        Assert.Null(ActivePopUp);
    }

    [Fact]
    public void CounterEspionageBanishesTheSpiesOnTheBaseAndForAnAllySendsSpiesToItsBase()
    {
        SendMissionWithCyborgsPopup.ShowCounterEspionage(1, null);
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        CommandData banish = Last(ServerCommand.DiplomacyCounterEspionage);
        Reply(banish, "{\"data\": {\"lostedSpies\": 1, \"enemyLostedSpies\": 2}}");

        Assert.Equal("ENEMY", banish.GetString("interactingUserName").ToUpper());
        Assert.Equal(5, banish.GetInt("spies"));
        Assert.Equal(10 - 1, PlayerModel.CurrPlayer.GetBaseModel(1).EntitiesCountOnBase(EntityType.Spy));
        PopUpController.Instance.closeAllPopups();

        SendMissionWithCyborgsPopup.ShowSendCounterEspionageToAlly(1, BaseOf("Ally", 8));
        Reply(Last(ServerCommand.EspionageGetCounterEspionageTarget), "{\"data\": {\"username\": \"Enemy\", \"spies\": 3}}");
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        CommandData help = Last(ServerCommand.MissionCreateUnionCounterEspionage);

        MissionInfo mission = Created(ServerCommand.MissionCreateUnionCounterEspionage, "m-new-counter", 6, ", \"spies\": 4, \"destination\": {\"username\": \"Ally\", \"base\": {\"id\": 8}}");

        Assert.IsType<CounterEspionageOnAllyMissionInfo>(mission);
        Assert.Equal("ENEMY", help.GetString("banishingUserName"));
        Assert.Equal(8, help.GetCommandData("destination").GetLong("baseId"));
    }
}
