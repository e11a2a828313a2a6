/*
 * Tests the arena's battle list and battle requests with configs but no login. Each test resets
 * the engine, a player named PILOT and the arena, records sent commands in _sent, and answers one
 * with a JSON reply through BaseLogin.Answer, which copies the request's cmd and messageId.
 * Dispose logs the arena out and resets its model, the players, the command processor and the
 * engine, so tests share no state.
 */
using System;
using System.Collections.Generic;
using Arena;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using Xunit;

// The arena lobby (ArenaController → ArenaModel) and battle requests, with replies fed back through
// NetworkCommandsProcessor under the messageId of the request.
[Collection("Engine")]
public class BattleJobTests : IDisposable, IClassFixture<JobConfigs>
{
    /// <summary>
    /// Filled through onCommandSent from the constructor on; tests read the last request of a
    /// command from it.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();

    public BattleJobTests()
    {
        StandInEngine.Reset();
        StandInEngine.Place<MonoBehaviourInstance>("MonoBehaviourInstance");
        StandInEngine.Place<SoundController>("SoundController");
        PlayerModel.Reset("PILOT");
        ArenaController.OnLogin();
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        ArenaController.OnLogout();
        ArenaModel.Reset();
        PlayerModel.DestroyAll();
        CommandProcessor.Instance.Reset();
        StandInEngine.Reset();
    }

    /// <summary>
    /// Sends the list request and answers it with the given comma-separated battles wrapped in a
    /// data array.
    /// </summary>
    private void ListBattles(string battles)
    {
        ArenaController.UpdateBattles();
        BaseLogin.Answer(_sent.Last(ServerCommand.GetBattles), "{\"success\":true,\"data\":[" + battles + "]}");
    }

    [Fact]
    public void TheBattleListSplitsArenaAndQuestBattles()
    {
        // Types 0 and 1 count as arena battles, type 11 as a quest battle, which is keyed by its
        // battleTeamId.
        ListBattles("{\"battleId\":\"b1\",\"type\":0},{\"battleTeamId\":\"q1\",\"type\":11},{\"battleId\":\"b2\",\"type\":1}");

        Assert.Equal(2, ArenaModel.ArenaBattlesCount);
        Assert.Equal(1, ArenaModel.QuestBattlesCount);
        Assert.Equal("q1", ArenaModel.GetQuestBattle(0).ExistingId);
    }

    [Fact]
    public void TheClientTickDropsBattlesPastTheirEndTime()
    {
        // "old" ends one tick before the current server tick, so the next controller tick removes
        // it while "new", with no end time, stays.
        ListBattles("{\"battleId\":\"old\",\"type\":0,\"endTime\":" + (AppGlobalVariables.ServerTick - 1) + "},{\"battleId\":\"new\",\"type\":0}");

        ArenaController.Update();

        Assert.Equal(1, ArenaModel.ArenaBattlesCount);
        Assert.Equal("new", ArenaModel.GetArenaBattle(0).ExistingId);
    }

    [Fact]
    public void JoiningAListedBattleSendsItsIdAndMakesItTheJoinedBattle()
    {
        ListBattles("{\"battleId\":\"b1\",\"type\":0}");
        bool? joined = null;

        ArenaController.JoinBattle("b1", ok => joined = ok);
        CommandData join = _sent.Last(ServerCommand.JoinBattle);
        BaseLogin.Answer(join, "{\"success\":true,\"battleId\":\"b1\",\"type\":0}");

        Assert.Equal("b1", join.GetString("battleId"));
        Assert.True(joined);
        Assert.Equal("b1", ArenaModel.JoinedBattle.ExistingId);
    }

    [Fact]
    public void ABossCardStaysWithThePlayerWhenTheServerRefusesToCreateItsBattle()
    {
        // A boss card with id 7, created and added to the player before the server refuses its
        // battle.
        var boss = (AstroLords.Cards.BossCardModel)AstroLords.Cards.CardModel.CreateCard(EntityType.Boss, JobConfigs.Json("{\"id\":7,\"name\":\"BOSS\",\"level\":3}"), false);
        PlayerModel.CurrPlayer.AddCard(boss);
        bool? created = null;

        ArenaController.CreateBattle(boss, ok => created = ok); // the boss cards window's slot
        BaseLogin.Answer(_sent.Last(ServerCommand.BattleCreateFromCard), "{\"success\":false,\"error\":\"ALREADY_IN_BATTLE\"}");

        Assert.False(created);
        Assert.Null(ArenaModel.JoinedBattle);
        // Same instance: the refusal leaves the card with the player.
        Assert.Same(boss, PlayerModel.CurrPlayer.GetCard(7));
    }

    [Fact]
    public void RetreatNamesTheCaptainChosenForTheBattle()
    {
        // With no battle entered, the captain set for the battle alone supplies the retreat's
        // lordId of 42.
        ArenaController.SetGeneralForBattle(42);

        BattleClient.SendRetreat();

        Assert.Equal(42, _sent.Last(ServerCommand.RetreatFromBattle).GetLong("lordId"));
    }
}
