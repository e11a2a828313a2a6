/*
 * Exercises MissionsModel without a scene or server. Each test builds the model from a missions
 * JSON, hands it to the current player, and calls a mission action or lets GlobalClassesUpdater
 * tick. It then takes the matching command from those recorded through onCommandSent and answers
 * it with BaseLogin.Answer, which feeds a reply with the sent messageId back to the client. The
 * assertions check both the command's fields and how the model changes once the reply is applied.
 * The constructor resets the player to "PILOT", and Dispose destroys the model before clearing the
 * player and pending commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Configs;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using UnityEngine;
using Xunit;

// Missions of the logged-in player: MissionsModel built from the login data as PlayerModelDeserializer
// builds it, commands sent through NetworkCommandsProcessor, replies fed back with the sent messageId.
[Collection("Engine")]
public class MissionJobTests : IDisposable, IClassFixture<JobConfigs>
{
    /// <summary>
    /// Each command sent during the test; _sent.Last(cmd) picks the latest of one kind, or null if
    /// none was sent.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();
    /// <summary>
    /// Null until LogIn runs; Dispose destroys it only if a test created it.
    /// </summary>
    private MissionsModel _missions;

    public MissionJobTests()
    {
        // A clean engine with only the MonoBehaviourInstance and SoundController objects, and a
        // fresh player whose name matches the owner passed to MissionsModel.
        StandInEngine.Reset();
        StandInEngine.Place<MonoBehaviourInstance>("MonoBehaviourInstance");
        StandInEngine.Place<SoundController>("SoundController");
        PlayerModel.Reset("PILOT");
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        if (_missions != null) _missions.Destroy();
        PlayerModel.DestroyAll();
        CommandProcessor.Instance.Reset();
        StandInEngine.Reset();
    }

    private static string Espionage(string id, SpionMissionStatus status, long nextUpdate)
    {
        // Builds one espionage mission with 5 spies, from base 1 to "enemy"'s base 7, with the
        // status written as its enum's integer value. The text always ends in "}}}", which the
        // tick test relies on when it splices in a result.
        return "{\"id\":\"" + id + "\",\"type\":1,\"accelerated\":false,\"canceled\":false,\"spies\":5,\"status\":" + (int)status + ",\"nextUpdateDate\":" + nextUpdate +
               ",\"ownership\":{\"type\":0},\"sourceBase\":{\"id\":1},\"destination\":{\"username\":\"enemy\",\"base\":{\"id\":7}}}";
    }

    private void LogIn(params string[] missions)
    {
        // The missions are joined into one array inside a {"missions":[...]} object. An empty call
        // yields an empty list, which several tests use before creating or receiving missions.
        _missions = new MissionsModel(JobConfigs.Json("{\"missions\":[" + string.Join(",", missions) + "]}"), "PILOT");
        // The player must hold the model, because replies and pushes reach missions through
        // PlayerModel.CurrPlayer.
        PlayerModel.CurrPlayer.InitMissions(_missions);
    }

    [Fact]
    public void TheTickReloadsAMissionWhoseUpdateTimeHasComeAndAppliesTheReply()
    {
        StandInEngine.Place<GlobalClassesUpdater>("GlobalClassesUpdater");
        // m1 falls due 500 ticks after the current server tick, while m2's long.MaxValue never
        // comes, so the only reload the tick may send is for m1.
        LogIn(Espionage("m1", SpionMissionStatus.MOVING_TO_DESTINATION, AppGlobalVariables.ServerTick + 500), Espionage("m2", SpionMissionStatus.MOVING_TO_DESTINATION, long.MaxValue));
        MissionInfo changed = null;
        _missions.OnMissionsChange += m => changed = m;

        // Up to 5 seconds, stepping 0.25 seconds per frame, for the tick to send the reload.
        Assert.True(StandInEngine.RunUntil(() => _sent.Last(ServerCommand.MissionGetSingle) != null, 5f, 0.25f));
        CommandData get = _sent.Last(ServerCommand.MissionGetSingle);
        // The reply marks m1 FINISHED and adds a result. Replacing the closing "}}}" turns
        // "...{\"id\":7}}}" into "...{\"id\":7}},\"result\":{\"obtainedAccessLevel\":1}}", so
        // result becomes a field of the mission itself.
        BaseLogin.Answer(get, "{\"success\":true,\"data\":" + Espionage("m1", SpionMissionStatus.FINISHED, 0).Replace("}}}", "}},\"result\":{\"obtainedAccessLevel\":1}}") + "}");

        Assert.Equal("m1", get.GetString("missionId"));
        Assert.Same(_missions.getMissionById("m1"), changed);
        Assert.Equal(MissionResultStatus.RESULT_SUCCESS, changed.resultStatus);
        // After the reply, one mission counts as current and one as finished.
        Assert.Equal(1, _missions.getStatistics.current);
        Assert.Equal(1, _missions.getStatistics.finished);
    }

    [Fact]
    public void CancellingSendsTheMissionIdAndReloadsTheMission()
    {
        LogIn(Espionage("m1", SpionMissionStatus.MOVING_TO_DESTINATION, long.MaxValue));
        bool? answered = null;

        _missions.cancelMission("m1", ok => answered = ok);
        // Answering the cancel with a nextUpdateDate makes the model request the mission again,
        // which the last assert checks through MissionGetSingle.
        BaseLogin.Answer(_sent.Last(ServerCommand.MissionCancel), "{\"success\":true,\"data\":{\"nextUpdateDate\":5}}");

        Assert.Equal("m1", _sent.Last(ServerCommand.MissionCancel).GetString("missionId"));
        Assert.True(answered);
        Assert.Equal("m1", _sent.Last(ServerCommand.MissionGetSingle).GetString("missionId"));
    }

    [Fact]
    public void RemovingSendsTheIdsAndDropsTheMissionsOnTheReply()
    {
        LogIn(Espionage("m1", SpionMissionStatus.FINISHED, 0), Espionage("m2", SpionMissionStatus.FINISHED, 0), Espionage("m3", SpionMissionStatus.MOVING_TO_DESTINATION, long.MaxValue));

        _missions.removeMission(new List<string> { "m1", "m2" });
        CommandData remove = _sent.Last(ServerCommand.MissionRemove);
        BaseLogin.Answer(remove, "{\"success\":true}");

        // Both ids go out in a single MissionRemove, and the model drops them only once the reply
        // arrives.
        Assert.Equal(new object[] { "m1", "m2" }, remove.GetArray("missions").ToArray());
        Assert.Equal(new[] { "m3" }, _missions.getMissions.ConvertAll(m => m.id));
    }

    [Fact]
    public void AMissionTheServerNoLongerKnowsIsDroppedFromTheList()
    {
        LogIn(Espionage("m1", SpionMissionStatus.MOVING_TO_DESTINATION, long.MaxValue));

        // Forcing a reload sends MissionGetSingle at once, without waiting for the mission's
        // update time.
        _missions.ForceUpdateMission(_missions.getMissionById("m1"));
        BaseLogin.Answer(_sent.Last(ServerCommand.MissionGetSingle), "{\"success\":false,\"error\":\"MISSION_NOT_FOUND\"}");

        Assert.Null(_missions.getMissionById("m1"));
    }

    [Fact]
    public void AMissionTheServerNoLongerKnowsDoesNotStopTheTickFromReloadingTheOthers()
    {
        StandInEngine.Place<GlobalClassesUpdater>("GlobalClassesUpdater");
        // Here m1 never falls due and m2 does, so after m1 is dropped the tick must still reach
        // m2.
        LogIn(Espionage("m1", SpionMissionStatus.MOVING_TO_DESTINATION, long.MaxValue), Espionage("m2", SpionMissionStatus.MOVING_TO_DESTINATION, AppGlobalVariables.ServerTick + 500));

        _missions.ForceUpdateMission(_missions.getMissionById("m1"));
        BaseLogin.Answer(_sent.Last(ServerCommand.MissionGetSingle), "{\"success\":false,\"error\":\"MISSION_NOT_FOUND\"}");

        Assert.True(StandInEngine.RunUntil(() => _sent.Last(ServerCommand.MissionGetSingle).GetString("missionId") == "m2", 5f, 0.25f));
    }

    [Fact]
    public void SendingSpiesSendsTheDestinationAndLoadsTheNewMission()
    {
        LogIn();
        MissionInfo created = null;

        // The three-spy espionage is sent to ENEMY's base 7, and the callback receives the mission
        // only after both replies have been applied.
        _missions.createEspionage(1, 3, false, new MissionDestinationBaseInfo("ENEMY", 7), m => created = m);
        CommandData create = _sent.Last(ServerCommand.MissionCreateEspionage);
        // The create reply holds only the new id, so the model must send MissionGetSingle for m9,
        // and the next line answers it with the full mission.
        BaseLogin.Answer(create, "{\"success\":true,\"data\":{\"id\":\"m9\",\"nextUpdateDate\":0}}");
        BaseLogin.Answer(_sent.Last(ServerCommand.MissionGetSingle), "{\"success\":true,\"data\":" + Espionage("m9", SpionMissionStatus.MOVING_TO_DESTINATION, long.MaxValue) + "}");

        Assert.Equal(3, create.GetInt("spies"));
        Assert.Equal(7, create.GetCommandData("destination").GetLong("baseId"));
        Assert.Equal("m9", created.id);
        Assert.Same(created, _missions.getMissionById("m9"));
    }

    [Fact]
    public void AnIncomingAttackPushLoadsTheMissionAsIncoming()
    {
        LogIn();

        // A server-side command with no messageId is fed straight to the processor, as a push
        // would be; its ownership type makes the reload ask for the mission as INCOMING_ATTACK.
        NetworkCommandsProcessor.Instance.ProcessServerCommand(JobConfigs.Json(
            "{\"cmd\":1310,\"success\":true,\"data\":{\"missionId\":\"a1\",\"ownership\":{\"type\":1}}}"));

        CommandData get = _sent.Last(ServerCommand.MissionGetSingle);
        Assert.Equal("a1", get.GetString("missionId"));
        Assert.Equal((int)MissionAccessory.INCOMING_ATTACK, get.GetInt("ownership"));
    }

    [Fact]
    public void JoiningAMissionBattleSendsTheCaptainAndAnswersTheReply()
    {
        LogIn();
        bool? joined = null;

        // Joins mission m1's battle with lord 5. The success reply records a manual-selection
        // entry for m1, which the last assert checks.
        MissionController.SendJoinMissionBattle(5, "m1", ok => joined = ok);
        CommandData join = _sent.Last(ServerCommand.MissionJoinBattle);
        BaseLogin.Answer(join, "{\"success\":true}");

        Assert.Equal(5, join.GetLong("lordId"));
        Assert.True(joined);
        Assert.True(_missions.MissionJoinBattleManualSelectionExists("m1"));
    }

    [Fact]
    public void APageBeyondTheLastIsClampedToTheLast()
    {
        // The 25 null entries stand only for the count. Three pages hold them, so setting page 7
        // clamps it to 3.
        var model = new MissionModel { filterMissions = new List<MissionInfo>(new MissionInfo[25]) };

        model.page = 7;

        Assert.Equal(3, model.page);
        Assert.Equal(3, model.maxPages);
    }
}
