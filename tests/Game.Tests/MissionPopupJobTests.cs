/*
 * Sends missions through their real popups after a full BaseLogin login. The login text is edited
 * to add lord 7 and to give the ally's attack a nextUpdateDate, and the server time is synced to a
 * fixed value. Each test opens a popup, presses its buttons as the UI would, and takes the
 * resulting command from those recorded since before the login. Created then answers the create
 * command and the MissionGetSingle that follows it, and returns the mission the model now holds.
 * Dispose restores MobileUI, the lord level table, the server time, AppFacade and the login, in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.UI.Missions;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using Xunit;

// Missions sent from their popups (the phone's SendCyborgsPopup and SendMissionWithCaptains) after logging in
// on the stand-in's ServerReady (BaseLogin: 10 spies and 6 pilots on base 1, its missions, a war against "Enemy"
// (bases 7, 17), a union with "Ally" (base 8)) and a captain (lord 7) on base 1. Each send is
// answered as the stand-in's files answer it (the create command names the new mission, MissionGetSingle
// brings it), and the new mission shows in the list.
[Collection("Engine")]
public class MissionPopupJobTests : IDisposable
{
    /// <summary>
    /// A captain JSON placed first in ServerReady's lords: lord 7, level 1, stationed on base 1,
    /// with no officers, artifacts or improvements. The lobby test reuses it for both sides of a
    /// battle.
    /// </summary>
    private const string Lord = "{\"lordId\": 7, \"exp\": 0, \"type\": \"LORD\", \"level\": 1, \"name\": \"Rex\", \"freeSkillPoints\": 0, \"skills\": {},"
        + " \"officers\": {\"capacity\": 1, \"data\": []}, \"artifacts\": {\"capacity\": 1, \"data\": []}, \"improves\": {\"capacity\": 1, \"data\": []},"
        + " \"ship\": {}, \"position\": {\"type\": 1, \"baseId\": 1}}";
    /// <summary>
    /// Matches ServerReady's text for Ally's attack on Enemy. The constructor uses it to insert a
    /// nextUpdateDate before that attack's ownership.
    /// </summary>
    private const string AllysAttack = "\"ownership\": { \"type\": 2, \"playerName\": \"Ally\" }, \"sourceBase\": { \"id\": 8 }, \"destination\": { \"username\": \"Enemy\"";

    private readonly List<CommandData> _sent = new List<CommandData>();
    /// <summary>
    /// Saved before any test changes it, so Dispose can put it back.
    /// </summary>
    private readonly bool _mobileUI = AppGlobalVariables.MobileUI;

    public MissionPopupJobTests()
    {
        // The hook is set before the login, so commands sent during the login are in _sent.
        // LoadRadar depends on this to find the radar request for base 1.
        NetworkCommandsProcessor.onCommandSent = _sent.Add; // the login's own requests (the radars) too
        // Each Replace needs the exact text, including the newline and two-space indent before
        // "lords"; if the text differs, nothing is replaced and no error is raised.
        BaseLogin.LogIn(text => text.Replace("\n  \"lords\": [", "\n  \"lords\": [" + Lord + ",")
            .Replace(AllysAttack, "\"nextUpdateDate\": 1766000600000, " + AllysAttack)); // it arrives in 10 minutes
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();
        // Two frames let the login's popups come up before they are closed.
        StandInEngine.RunFrames(2, 0.02f);
        PopUpController.Instance.closeAllPopups(); // the daily prize window that the login opens
        // The stand-in's ConfigLord has no levels; a captain's microchip upkeep reads its level's.
        new ConfigLord(JobConfigs.Json("{\"nameMaxLength\": 20, \"PriceWithScience\": {}, \"PriceWithoutScience\": {}, \"levelsConfig\": {"
            + "\"1\": {\"consumeMicrochipsPerHour\": 36, \"requirements\": {\"experience\": 0}}, \"2\": {\"requirements\": {\"experience\": 20}}}}"));
        AppGlobalVariables.MobileUI = true;
        // Only after this sync do the fixed nextUpdateDate values in the replies compare against a
        // known server time.
        AppGlobalVariables.SyncWithServerTime(1766000000000); // as the connection does with each reply's servt
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        AppGlobalVariables.MobileUI = _mobileUI;
        ConfigLord.LevelDictionary.Clear();
        // Syncing with the client's own tick brings server time back into line with the client
        // clock for later tests.
        AppGlobalVariables.SyncWithServerTime(AppGlobalVariables.ClientTick);
        AppFacade.DestroyMonoSingleton();
        BaseLogin.LogOut();
    }

    private static MissionsModel Missions { get { return PlayerModel.CurrPlayer.Missions; } }
    private static GameObject ActivePopUp { get { return PopUpController.Instance.getActivePopUp(); } }

    // The create command's reply names the new mission; the client asks for it (1305) and gets it.
    private MissionInfo Created(ServerCommand create, string id, MissionType type, string fields)
    {
        // The create reply gives only the id and an update time well past the synced server time.
        // The client then sends MissionGetSingle for that id, which the next lines check and
        // answer.
        BaseLogin.Answer(_sent.Last(create), "{\"data\": {\"id\": \"" + id + "\", \"nextUpdateDate\": 4102444800000}}");
        CommandData get = _sent.Last(ServerCommand.MissionGetSingle);
        Assert.Equal(id, get.GetString("missionId"));
        // The fields argument starts with a comma and is spliced in after sourceBase, so each test
        // supplies the destination and the rest of the body its mission type needs; status is 0
        // every time.
        BaseLogin.Answer(get, "{\"data\": {\"id\": \"" + id + "\", \"type\": " + (int)type + ", \"status\": 0, \"accelerated\": false, \"canceled\": false, \"nextUpdateDate\": 4102444800000,"
            + " \"ownership\": {\"type\": 0}, \"sourceBase\": {\"id\": 1}" + fields + "}}");
        // The mission comes from the model rather than the reply, so the IsType checks show which
        // MissionInfo subclass the model built for each type.
        return Missions.getMissionById(id);
    }

    private static DiplomacyBaseInfo BaseOf(string user, long baseId)
    {
        // Looks the base up in the player's diplomacy relation with that user, as loaded from
        // ServerReady.
        return DiplomacyService.instance.getRelation(user).baseById(baseId);
    }

    [Fact]
    public void AnAcceleratedPirateRaidIsConfirmedSentChargedAndShown()
    {
        // The accelerated send asks to confirm the spending first; only Yes sends the raid.
        SendMissionWithCyborgsPopup.ShowSendPirateRaid(1);
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendAcceleratedPressed();
        ActivePopUp.GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        CommandData raid = _sent.Last(ServerCommand.MissionCreatePirateRaid);

        MissionInfo mission = Created(ServerCommand.MissionCreatePirateRaid, "m-new-pirate", MissionType.PIRATE_RAID, ", \"spies\": 5, \"destination\": {\"username\": \"Pirates\", \"base\": {\"id\": 9}}");

        Assert.Equal(5, raid.GetInt("spies"));
        Assert.True(raid.GetBool("accelerated"));
        Assert.IsType<PirateMissionInfo>(mission);
        // The spending shows in the player's Deuterium: 10 at login, less the price of 2.
        Assert.Equal(10 - 2, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium)); // ConfigMissons: PIRATE_RAID 2
        Assert.Null(ActivePopUp);
    }

    // The radar of base 1, asked for at login (OortModel2.UpdateObservedRadars, RadarGetDynamicContent): Enemy's base 7 in range.
    private void LoadRadar()
    {
        // Answers the radar request that the login sent for base 1. Only hex 2 holds an item
        // naming Enemy's base 7, so base 7 is in range and other bases are not.
        BaseLogin.Answer(_sent.Find(c => c.GetServerCommand() == ServerCommand.RadarGetDynamicContent && c.GetLong("baseId") == 1),
            "{\"data\": {\"radarRange\": 2, \"hexes\": ["
            + "{\"id\": 2, \"index\": 2, \"items\": [{\"type\": 10, \"username\": \"Enemy\", \"baseId\": 7}]},"
            + "{\"id\": 3, \"index\": 3, \"items\": [{\"type\": 0}]}]}}");
    }

    [Fact]
    public void SpiesGoInRadarRangeAsTheyAreAndOutOfItAfterThePriceIsConfirmed()
    {
        LoadRadar();
        SendMissionWithCyborgsPopup.ShowSendEspionage(1, BaseOf("Enemy", 7));
        // Base 17 is not on the radar, so the send needs the price confirmed and goes as
        // MissionCreateEspionageOutOfRadarRange.
        ActivePopUp.transform.Find("_destAsterSelection/_itemsGrid/001").SendMessage("OnClick"); // the list's base 17
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        ActivePopUp.GetComponent<SpendingConfirmationPopup>().OnYesPressed(); // ConfigMissons' out-of-range price
        CommandData far = _sent.Last(ServerCommand.MissionCreateEspionageOutOfRadarRange);
        MissionInfo mission = Created(ServerCommand.MissionCreateEspionageOutOfRadarRange, "m-new-esp", MissionType.ESPIONAGE, ", \"spies\": 5, \"destination\": {\"username\": \"Enemy\", \"base\": {\"id\": 17}}");

        Assert.Equal(17, far.GetCommandData("destination").GetLong("baseId"));
        Assert.IsType<EspionageMissionInfo>(mission);
        Assert.Equal(5 - 5, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium));
        // The out-of-range send must not also send the in-range command.
        Assert.Null(_sent.Last(ServerCommand.MissionCreateEspionage));

        SendMissionWithCyborgsPopup.ShowSendEspionage(1, BaseOf("Enemy", 7));
        // Base 7 is on the radar, so pressing Send goes straight to MissionCreateEspionage with no
        // confirmation step.
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();

        Assert.Equal(7, _sent.Last(ServerCommand.MissionCreateEspionage).GetCommandData("destination").GetLong("baseId"));
        Assert.Equal(5, _sent.Last(ServerCommand.MissionCreateEspionage).GetInt("spies"));
    }

    [Fact]
    public void SpiesGoFromThePopupsSourceBaseWhileAnotherBaseIsShown()
    {
        LoadRadar();
        Assets.Scripts.Base.Logic.BaseModel.SelectBase(2); // the player looks at the Outpost (no spies)
        try
        {
            SendMissionWithCyborgsPopup.ShowSendEspionage(1, BaseOf("Enemy", 7));
            // The slider starts at 5, and decreasing it by 2 leaves the 3 spies asserted below.
            ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSliderDecreased(2); // 5 of base 1's 10, less 2
            ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        }
        finally { Assets.Scripts.Base.Logic.BaseModel.SelectBase(1); } // the shown base outlives the login
        CommandData espionage = _sent.Last(ServerCommand.MissionCreateEspionage);

        Assert.NotNull(espionage);
        // The source base is the one passed to the popup (1), not the base selected for display
        // (2).
        Assert.Equal(1, espionage.GetLong("baseId"));
        Assert.Equal(3, espionage.GetInt("spies"));
    }

    [Fact]
    public void ExplorersAreSentToTheSectorFromThePhonePopup()
    {
        // Opens from base 1 toward sector 3, the sectorId asserted below; the phone popup sends 3
        // pilots.
        SendMissionWithCyborgsPopup.ShowSendExplorers(1, 3);
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        CommandData explore = _sent.Last(ServerCommand.MissionCreateExploration);

        MissionInfo mission = Created(ServerCommand.MissionCreateExploration, "m-new-exp", MissionType.EXPLORATION, ", \"pilots\": 3, \"destination\": {\"id\": 3, \"index\": 3, \"location\": {\"lng\": 1, \"lat\": 1}}");

        Assert.Equal(3, explore.GetInt("pilots"));
        Assert.Equal(3, explore.GetLong("sectorId"));
        Assert.IsType<ExplorationMissionInfo>(mission);
        Assert.Null(ActivePopUp);
    }

    [Fact]
    public void TheDesktopsExplorersTeleportAsksTheDeuteriumPriceAndSendsOnlyOnYes()
    {
        AppGlobalVariables.MobileUI = false;
        OortModel oort = new OortModel { selectedSector = new RadarSectorInfo(3, 3) }; // the cloud's selected hex, as its scene's controller holds it
        SendMissionWithCyborgsPopup.ShowSendExplorers(1, 3);
        SendExplorersPopUpDataBehaviour explorers = ActivePopUp.GetComponent<SendExplorersPopUpDataBehaviour>();
        // On the desktop popup the pilot count is typed into its input.
        explorers.OnSendPilotsInput("3");
        explorers.onTeleportPilotsPopUpClick();
        // Answering No leaves the explorers popup active and sends nothing, as the next two
        // asserts check.
        ActivePopUp.GetComponent<SpendingConfirmationPopup>().OnNoPressed();

        Assert.Same(explorers.gameObject, ActivePopUp);
        Assert.Null(_sent.Last(ServerCommand.MissionCreateExploration));

        explorers.onTeleportPilotsPopUpClick();
        ActivePopUp.GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        CommandData explore = _sent.Last(ServerCommand.MissionCreateExploration);

        Assert.True(explore.GetBool("accelerated"));
        Assert.Equal(3, explore.GetInt("pilots"));
        Assert.IsType<ExplorationMissionInfo>(Created(ServerCommand.MissionCreateExploration, "m-new-exp", MissionType.EXPLORATION, ", \"pilots\": 3, \"destination\": {\"id\": 3, \"index\": 3, \"location\": {\"lng\": 1, \"lat\": 1}}"));
        Assert.Equal(10 - 2, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium)); // ConfigMissons: EXPLORATION 2
        // The OortModel was created only to hold the selected sector and is released at the end.
        oort.Dealloc();
    }

    [Fact]
    public void CounterEspionageBanishesTheSpiesOnTheBaseAndForAnAllySendsSpiesToItsBase()
    {
        // With no target base given, the counter-espionage acts on base 1 itself and names ENEMY
        // as the interacting user.
        SendMissionWithCyborgsPopup.ShowCounterEspionage(1, null);
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        CommandData banish = _sent.Last(ServerCommand.DiplomacyCounterEspionage);
        BaseLogin.Answer(banish, "{\"data\": {\"lostedSpies\": 1, \"enemyLostedSpies\": 2}}");

        Assert.Equal("ENEMY", banish.GetString("interactingUserName").ToUpper());
        Assert.Equal(5, banish.GetInt("spies"));
        // The reply reports 1 spy lost, so base 1 keeps 9 of its 10.
        Assert.Equal(10 - 1, PlayerModel.CurrPlayer.GetBaseModel(1).EntitiesCountOnBase(EntityType.Spy));
        PopUpController.Instance.closeAllPopups();

        SendMissionWithCyborgsPopup.ShowSendCounterEspionageToAlly(1, BaseOf("Ally", 8));
        // The ally's popup first asks the server who is spying on the ally. The reply names Enemy
        // with 3 spies, and that name is what the help command later sends as the user to banish.
        BaseLogin.Answer(_sent.Last(ServerCommand.EspionageGetCounterEspionageTarget), "{\"data\": {\"username\": \"Enemy\", \"spies\": 3}}");
        ActivePopUp.GetComponent<SendMissionWithCyborgsPopup>().OnSendPressed();
        CommandData help = _sent.Last(ServerCommand.MissionCreateUnionCounterEspionage);

        MissionInfo mission = Created(ServerCommand.MissionCreateUnionCounterEspionage, "m-new-counter", MissionType.COUNTER_ESPIONAGE_ON_ALLY, ", \"spies\": 4, \"destination\": {\"username\": \"Ally\", \"base\": {\"id\": 8}}");

        Assert.IsType<CounterEspionageOnAllyMissionInfo>(mission);
        Assert.Equal("ENEMY", help.GetString("banishingUserName"));
        Assert.Equal(8, help.GetCommandData("destination").GetLong("baseId"));
    }

    [Fact]
    public void TheDesktopsResultsOfAnArrivedPirateRaidShowItAndItsAttackGoesToTheSpiedBase()
    {
        AppGlobalVariables.MobileUI = false;
        PopUpController.Instance.PopupsInitedNotBetweenScene = true; // as the base scene's loading leaves it
        // Pushes the file's pirate-raid-arrived notification. Answer with no text replies to the
        // reload from the server's own file, and the results popup then shows m-pirate-1.
        BaseLogin.Push("MissionNotificationPirateRaidArrived");
        BaseLogin.Answer(_sent.Last(ServerCommand.MissionGetSingle));
        EspionageArrivedPopUpObserver results = ActivePopUp.GetComponent<EspionageArrivedPopUpObserver>();

        Assert.Equal("m-pirate-1", results.GetData.id);

        results.onAttackClick(results.GetData);
        // Attacking from the results opens the captains popup aimed at the raided base, 9.
        CaptainsPopup.OnSendPressed();

        Assert.Equal(9, _sent.Last(ServerCommand.MissionCreateRobbery).GetCommandData("destination").GetLong("baseId"));
    }

    /// <summary>
    /// Read fresh each time from whichever popup is active.
    /// </summary>
    private SendMissionWithCaptainsPopup CaptainsPopup { get { return ActivePopUp.GetComponent<SendMissionWithCaptainsPopup>(); } }

    [Fact]
    public void AnAttackAndACaptureGoFromTheCaptainsPopupWithTheFirstCaptainSelected()
    {
        SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo("Enemy", PlayerType.USER, BaseOf("Enemy", 7)));
        CaptainsPopup.OnSendPressed();
        CommandData rob = _sent.Last(ServerCommand.MissionCreateRobbery);
        MissionInfo robbery = Created(ServerCommand.MissionCreateRobbery, "m-new-rob", MissionType.ROBBERY, ", \"destination\": {\"username\": \"Enemy\", \"base\": {\"id\": 7}}, \"lords\": []");

        Assert.Equal(7, rob.GetCommandData("destination").GetLong("baseId"));
        // The lords array may hold int or long values, so each one is converted to long before
        // comparing.
        Assert.Equal(new object[] { 1L }, rob.GetArray("lords").Cast<object>().Select(Convert.ToInt64).Cast<object>().ToArray());
        Assert.IsType<RobberyMissionInfo>(robbery);
        Assert.Null(ActivePopUp);

        // A station (not a main or secondary base) may be robbed or captured: the popup offers both.
        SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo("Enemy", PlayerType.USER, BaseOf("Enemy", 17)));
        // Index 1 of the type list is the second entry, the capture. OnMissionTypeChanged is then
        // called by hand so the popup takes up the new index.
        ActivePopUp.transform.Find("_accessibleMissionTypes").GetComponent<PopupListWithIcons>().SelectedInd = 1;
        CaptainsPopup.OnMissionTypeChanged();
        CaptainsPopup.OnSendPressed();

        Assert.Equal(17, _sent.Last(ServerCommand.MissionCreateCapture).GetCommandData("destination").GetLong("baseId"));
        // A capture reply is built as a RobberyMissionInfo too.
        Assert.IsType<RobberyMissionInfo>(Created(ServerCommand.MissionCreateCapture, "m-new-capture", MissionType.CAPTURE, ", \"destination\": {\"username\": \"Enemy\", \"base\": {\"id\": 17}}, \"lords\": []"));
    }

    [Fact]
    public void AnAllysAttackIsAssistedWithoutAccelerationAndItIsSupportedWithTheLongestStay()
    {
        MissionUIController.ShowJoinMissionWindow(Missions.getMissionById("m-ally-rob") as RobberyMissionInfo); // the list's "join"
        Assert.True(ActivePopUp.transform.Find("_accelerationBlocker").gameObject.activeSelf); // ConfigMissons prices no assist
        CaptainsPopup.OnSendPressed();
        CommandData assist = _sent.Last(ServerCommand.MissionCreateAssistance);
        MissionInfo assisting = Created(ServerCommand.MissionCreateAssistance, "m-new-assist", MissionType.ATTACK_ASSISTANCE, ", \"destination\": {\"username\": \"Enemy\", \"base\": {\"id\": 7}}, \"lords\": []");

        // The assist refers to the ally's mission by its id and carries one lord.
        Assert.Equal("m-ally-rob", assist.GetString("missionId"));
        Assert.Equal(1, assist.GetArray("lords").Count);
        Assert.IsType<AssistMissionInfo>(assisting);

        DiplomacyController.ShowUnionTransportLordsPopup((UnionInfo)DiplomacyService.instance.getRelation("Ally"));
        Assert.False(ActivePopUp.transform.Find("_accelerationBlocker").gameObject.activeSelf);
        CaptainsPopup.OnSendPressed();
        CommandData help = _sent.Last(ServerCommand.MissionCreateHelp);
        MissionInfo support = Created(ServerCommand.MissionCreateHelp, "m-new-support", MissionType.SUPPORT, ", \"destination\": {\"username\": \"Ally\", \"base\": {\"id\": 8}}, \"lords\": [7], \"retreatPercentage\": 0, \"assistanceTime\": 0");

        Assert.Equal(8, help.GetCommandData("destination").GetLong("baseId"));
        // The help is sent with the last entry of ConfigGeneralVisualization's SupportDurations.
        Assert.Equal(ConfigGeneralVisualization.Instance.SupportDurations.Last(), help.GetLong("assistanceTime"));
        Assert.IsType<SupportMissionInfo>(support);
    }

    [Fact]
    public void AMissionIsCancelledAndAFinishedOneDeletedFromTheList()
    {
        // The desktop mission list is placed under UI Root, and two frames let it start before it
        // is used.
        var list = StandInEngine.Place<MissionController>("UI Root/MissionsWindow"); // the desktop list
        StandInEngine.RunFrames(2, 0.02f);
        list.cancelMission(Missions.getMissionById("m-esp-1"));
        // As in MissionJobTests, the cancel reply makes the client reload the mission. The reload
        // answered here carries canceled true, and that flag is what the model then shows.
        BaseLogin.Answer(_sent.Last(ServerCommand.MissionCancel), "{\"data\": {\"nextUpdateDate\": 4102444800000}}");
        CommandData reload = _sent.Last(ServerCommand.MissionGetSingle);
        BaseLogin.Answer(reload, "{\"data\": {\"id\": \"m-esp-1\", \"type\": 1, \"status\": 1, \"accelerated\": false, \"canceled\": true, \"nextUpdateDate\": 4102444800000,"
            + " \"ownership\": {\"type\": 0}, \"sourceBase\": {\"id\": 1}, \"destination\": {\"username\": \"Enemy\", \"base\": {\"id\": 7}}}}");

        Assert.Equal("m-esp-1", _sent.Last(ServerCommand.MissionCancel).GetString("missionId"));
        Assert.Equal("m-esp-1", reload.GetString("missionId"));
        Assert.True(Missions.getMissionById("m-esp-1").canceled);

        list.removeMission(Missions.getMissionById("m-pirate-1"));
        BaseLogin.Answer(_sent.Last(ServerCommand.MissionRemove), "{}");
        // The list is destroyed and one frame runs before the asserts.
        UnityEngine.Object.Destroy(list.gameObject);
        StandInEngine.RunFrames(1, 0.02f);

        Assert.Equal(new object[] { "m-pirate-1" }, _sent.Last(ServerCommand.MissionRemove).GetArray("missions").ToArray());
        Assert.Null(Missions.getMissionById("m-pirate-1"));
        // Only the id that was sent is removed; other missions such as m-rob-1 stay.
        Assert.NotNull(Missions.getMissionById("m-rob-1"));
    }

    // The list's details of a finished robbery ask for its battle's replay (PlayBattleRepeat), which plays as the profile's do.
    [Fact]
    public void AFinishedRobberysReplayIsAskedFromItsDetailsInTheList()
    {
        MissionsPopup.Show(Missions.getMissionById("m-rob-done"));
        ActivePopUp.transform.Find("_details").GetComponent<MissionView2>().OnPlayReplayPressed();

        // The replay request names the battle B1 from the finished robbery's data in the login.
        Assert.Equal("B1", _sent.Last(ServerCommand.PlayBattleRepeat).GetString("battleId"));
    }

    [Fact]
    public void LordsAreRelocatedToTheOtherOwnBase()
    {
        // No target is given, so the relocation goes from base 1 to the player's other base, 2.
        SendMissionWithCaptainsPopup.Show(MissionType.LORDS_RELOCATION, 1, null, null); // the cloud's own asteroid panel
        CaptainsPopup.OnSendPressed();
        CommandData relocate = _sent.Last(ServerCommand.MissionCreateLordsRelocation);
        MissionInfo mission = Created(ServerCommand.MissionCreateLordsRelocation, "m-new-reloc", MissionType.LORDS_RELOCATION, ", \"destination\": {\"id\": 2, \"name\": \"Outpost\"}, \"lords\": [7]");

        Assert.Equal(2, relocate.GetLong("destinationBaseId"));
        Assert.Equal(1, relocate.GetArray("lords").Count);
        Assert.Equal(MissionType.LORDS_RELOCATION, mission.type);
        Assert.Null(ActivePopUp);
    }

    [Fact]
    public void SpiesAreEvacuatedFromAnEnemyBaseAndKilledThereWhenItsStarbaseIsDown()
    {
        DiplomacyRelationView.ShowRelation(DiplomacyService.instance.getRelation("Enemy")); // 2 spies on base 7 (ServerReady)
        ActivePopUp.GetComponent<DiplomacyRelationView>().OnEvacuationPressed();
        ActivePopUp.GetComponent<ConfirmationPopup>().OnYesPressed();
        CommandData evacuate = _sent.Last(ServerCommand.MissionCreateSpiesEvacuation);
        // The refusal is built by hand so it can carry success false with the evacuation's cmd and
        // messageId, which lets the processor match it to that request.
        CommandData refused = BaseLogin.Reply("{\"error\": \"OTHER_USER_STARBASE_DISABLED\"}");
        refused.SetBool("success", false);
        refused.SetInt("cmd", evacuate.GetInt("cmd"));
        refused.SetString("messageId", evacuate.GetString("messageId"));
        NetworkCommandsProcessor.Instance.ProcessServerCommand(refused);
        // The refusal opens a second confirmation under UI Root; its Yes sends the kill-evacuation
        // for the same source.
        StandInEngine.Find("UI Root/General/ConfirmPopup").GetComponent<ConfirmationPopup>().OnYesPressed(); // kill them instead (under the refusal's alert)
        CommandData kill = _sent.Last(ServerCommand.MissionCreateSpiesKillEvacuation);

        Assert.Equal(7, evacuate.GetCommandData("source").GetLong("baseId"));
        Assert.Equal(7, kill.GetCommandData("source").GetLong("baseId"));
        // The player name is compared in upper case, so either casing of Enemy passes.
        Assert.Equal("ENEMY", kill.GetCommandData("source").GetString("playerName").ToUpper());
    }

    [Fact]
    public void ASabotageIsSentAgainstTheChosenTargetOfAWarBase()
    {
        SabotagePopUpObserver.Show((AstroLords.Domain.Diplomacy.WarBaseInfo)BaseOf("Enemy", 7));
        var popup = ActivePopUp.GetComponent<SabotagePopUpObserver>();
        // Choosing minerals sets the sabotage type that is sent as MINERALS_PRODUCTION.
        popup.OnSabotageMineralsPressed();
        popup.OnSendClick();
        CommandData sabotage = _sent.Last(ServerCommand.DiplomacyCreateSabotage);
        BaseLogin.Answer(sabotage, "{}");

        Assert.Equal(7, sabotage.GetCommandData("destination").GetLong("baseId"));
        Assert.Equal((int)SabotageType.MINERALS_PRODUCTION, sabotage.GetInt("type"));
        Assert.NotNull(_sent.Last(ServerCommand.DiplomacyDiplomacyGet)); // the diplomacy is asked again
    }

    [Fact]
    public void TheMissionBattleLobbyShowsBothSidesAndJoinsWithAServerChosenCaptain()
    {
        InGame.Missions.MissionBattleLobbyView.Show("m-in-1");
        var lobby = ActivePopUp.GetComponent<InGame.Missions.MissionBattleLobbyView>();
        // The attackers are built from the Lord text by renaming it to lord 70 "Brute" and adding
        // Enemy as its player. The defenders are our lord 7, who resolves to the player's own
        // general object, as the Same assert checks.
        BaseLogin.Answer(_sent.Last(ServerCommand.MissionGetLordsInvolvedToBattle), "{\"data\": {\"attackers\": [" + Lord.Replace("\"lordId\": 7", "\"lordId\": 70").Replace("\"Rex\"", "\"Brute\"").Replace("{\"lordId\"", "{\"playerName\": \"Enemy\", \"lordId\"")
            + "], \"defenders\": [" + Lord + "]}}");

        Assert.Equal("m-in-1", _sent.Last(ServerCommand.MissionGetLordsInvolvedToBattle).GetString("missionId"));
        Assert.Equal(70, lobby.Attackers.Single().Id);
        Assert.Same(PlayerModel.CurrPlayer.GetGeneralById(7, false), lobby.Defenders.Single());

        lobby.OnJoinPressed();
        // With no lordId in the join, the captain is left to the server.
        Assert.False(_sent.Last(ServerCommand.MissionJoinBattle).ContainsKey("lordId")); // the server picks
        Assert.Equal("m-in-1", _sent.Last(ServerCommand.MissionJoinBattle).GetString("missionId"));
    }

    // The transport popup that the scene buttons open: its type list (workers, pilots, spies, minerals, ...), amount and sends.
    private static void Transport(int type, string quantity, bool improved)
    {
        // Opens the transport popup, selects a type by its index in the list, sets the amount as
        // text, and presses the plain or improved send.
        AstroLords.UI.Oort.OortUiController.OpenTransportationPopupIfPossible();
        var popup = ActivePopUp.GetComponent<AstroLords.UI.Oort.TransportationPopUpObserver>();
        popup.transform.Find("_typeSelection").GetComponent<PopupListWithIcons>().SetSelected(type);
        popup.transform.Find("_quantityInput").GetComponent<UIInput>().text = quantity;
        if (improved) popup.OnSendImprovedPressed();
        else popup.OnSendPressed();
    }

    [Fact]
    public void SpiesTravelToTheOtherBaseAsAMissionAndMineralsGoAtOnce()
    {
        // Index 2 is spies. They travel as a cyborgs-transportation mission from base 1 to base 2.
        Transport(2, "3", false);
        CommandData cyborgs = _sent.Last(ServerCommand.MissionCreateCyborgsTransportation);
        MissionInfo mission = Created(ServerCommand.MissionCreateCyborgsTransportation, "m-new-cyb", MissionType.CYBORGS_TRANSPORTATION, ", \"destination\": {\"id\": 2}, \"cyborgs\": [{\"type\": 22, \"quantity\": 3}]");

        Assert.Equal(new long[] { 1, 2 }, new[] { cyborgs.GetLong("sourceBaseId"), cyborgs.GetLong("destinationBaseId") });
        Assert.Equal(3, ((CommandData)cyborgs.GetArray("cyborgs")[0]).GetInt("quantity"));
        Assert.IsType<CyborgsTransportationInfo>(mission);
        // The 3 spies leave base 1 at once, so 7 of its 10 remain.
        Assert.Equal(10 - 3, AppUtils.entityCountByBase(1, EntityType.Spy));
        Assert.Null(_sent.Last(ServerCommand.BaseTransportResources));

        // Index 3 is minerals, sent with the improved button. They go as a single
        // BaseTransportResources command with no mission created, and the popup closes.
        Transport(3, "100", true);
        CommandData goods = _sent.Last(ServerCommand.BaseTransportResources);
        Assert.True(goods.GetBool("improved"));
        Assert.Equal((int)EntityType.Minerals, ((CommandData)goods.GetArray("resources")[0]).GetInt("type"));
        Assert.Null(ActivePopUp);
    }

    [Fact]
    public void AnAllysLordSupportingTheBaseIsSentBackFromItsCaptainPopup()
    {
        // The ally's support mission from ServerReady holds exactly one lord, so Single succeeds.
        var support = (SupportMissionInfo)Missions.getMissions.First(m => m.id == "m-ally-sup");
        CaptainView.OnCaptainPressed(support.Lords.Single()); // the lord's view in the support mission's row
        ActivePopUp.GetComponentInChildren<StatisticsPanel>().OnBanishAllyClick();

        CommandData banish = _sent.Last(ServerCommand.MissionBanishSupportLord);
        Assert.Equal("m-ally-sup", banish.GetString("missionId"));
        // Both the mission and the lord (41) come from the ally's support mission in ServerReady.
        Assert.Equal(41, banish.GetLong("lordId"));
    }
}
