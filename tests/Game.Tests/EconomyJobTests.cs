/*
 * Drives ScienceService and AuctionService as the player would and checks the commands they send
 * and how they apply the replies. The base class PlayerJobTests collects sent commands in _sent;
 * each test reads them, answers the last one with BaseLogin.Answer or sends a push with
 * BaseLogin.Push, and then checks the service or the current player's resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Configs;
using GameServerStandIn;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using Assets.Scripts.Base.Logic;
using AstroLords.Domain;
using AstroLords.Domain.Auction;
using UnityEngine;
using Xunit;

// Jobs of the economy (science, auction). Configs come from the server
// stand-in's data; replies and pushes go through NetworkCommandsProcessor as the server's would.
[Collection("Engine")]
public class EconomyJobTests : PlayerJobTests
{
    /// <summary>
    /// The argument is raw JSON placed under "sciences"; OnLogin runs before OnServerReady hands
    /// the service that data.
    /// </summary>
    private static void LoginSciences(string sciences)
    {
        ScienceService.instance.OnLogin();
        ScienceService.instance.OnServerReady(CommandDataConverter.FromJsonStringToCommandData("{\"sciences\": " + sciences + "}", "test"));
    }

    [Fact]
    public void LearningAScienceSendsItsNextLevelAndTheReplyMakesItTheStudiedOne()
    {
        LoginSciences("{}");

        ScienceService.instance.SendLearnScience("espionage");
        // The sent item is read before the reply is given, so it shows what the request carried.
        CommandData item = _sent[0].GetCommandData("scienceItem");
        BaseLogin.Answer(_sent.Last(), "{\"data\": {\"name\": \"espionage\", \"level\": 1}}");

        Assert.Equal(ServerCommand.ScienceStudy, _sent[0].GetServerCommand());
        Assert.Equal("espionage", item.GetString("name"));
        Assert.Equal(1, item.GetInt("level"));
        Assert.Equal("espionage", ScienceService.StudiedScience);
    }

    [Fact]
    public void MovingTheFirstQueuedScienceForwardIsRefusedWithoutASend()
    {
        // Espionage is being studied and unions is first in the queue, so nothing is ahead of it
        // to move past.
        LoginSciences("{\"studiedScience\": {\"name\": \"espionage\"}, \"queue\": [{\"name\": \"unions\"}]}");
        bool? answer = null;

        ScienceService.instance.SendMoveForwardInQueue("unions", ok => answer = ok);

        Assert.False(answer);
        // Any sent command whose text lacks "basesPosition" fails this check, so the refusal must
        // not reach the network.
        Assert.DoesNotContain(_sent, c => !c.ToString().Contains("basesPosition"));
    }

    /// <summary>
    /// L1 carries a last bid of 30 by PILOT; L2 has none. Both expire far ahead of any tick these
    /// tests reach.
    /// </summary>
    private const string Lots = "{\"data\": {\"lastUpdateTime\": 0, \"lots\": ["
        + "{\"lotId\": \"L1\", \"tritium\": 7, \"initialCost\": 10, \"expireAt\": 9000000000000, \"lastBid\": {\"bid\": 30, \"participant\": \"PILOT\"}},"
        + "{\"lotId\": \"L2\", \"tritium\": 3, \"initialCost\": 10, \"expireAt\": 9000000000000}]}}";

    private static void GiveCredits(int credits)
    {
        // Wraps the count as a CREDITS entry of a storage update applied to the current player.
        CommandData storage = CommandDataConverter.FromJsonStringToCommandData("{\"resources\": {\"CREDITS\": " + credits + "}}", "test");
        BaseModel.UpdateUserStorageFromCommandData(storage, false, -1, PlayerModel.CurrPlayer.Id);
    }

    // The service starts on the engine's frames (Start, then the win handler a frame later) and fetches the lots.
    private static void StartAuction()
    {
        Assert.NotNull(AuctionService.instance);
        // Two frames of 0.02 run the service's Start and then its win handler a frame later.
        StandInEngine.RunFrames(2, 0.02f);
        AuctionService.instance.GetAuctionData();
    }

    [Fact]
    public void ABidOnAnotherLotTakesTheBidOffTheCreditsAndGivesBackTheOwnBidOutbidElsewhere()
    {
        GiveCredits(1000);
        List<LotInfo> lots = null;
        AuctionService.OnAuctionUpdate = list => lots = list;
        StartAuction();
        BaseLogin.Answer(_sent.Last(), Lots);

        // Worked case: 1000 credits, the 50 bid on L2 is taken and PILOT's 30 on L1 comes back,
        // giving 980. _sent[1] is the bid and _sent[2] the AuctionGet that fetches the lots again.
        AuctionService.instance.MakeBid(lots[1], 50, null);
        CommandData bid = _sent[1];
        BaseLogin.Answer(_sent.Last(), "{}");

        Assert.Equal(ServerCommand.AuctionBid, bid.GetServerCommand());
        Assert.Equal("L2", bid.GetString("lotId"));
        Assert.Equal(50, bid.GetInt("bid"));
        Assert.Equal(1000 + 30 - 50, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits));
        Assert.Equal(ServerCommand.AuctionGet, _sent[2].GetServerCommand());
    }

    [Fact]
    public void WinningTheLotLastBidOnAddsItsTritium()
    {
        // The handler is static, so one set by another test is cleared here.
        AuctionService.OnAuctionUpdate = null;
        StartAuction();
        BaseLogin.Answer(_sent.Last(), Lots);

        // The win is for L1, the lot with the last bid, and carries its 7 tritium.
        BaseLogin.Push(ServerCommand.AuctionWinNotification, "{\"lotId\": \"L1\", \"tritium\": 7}");

        Assert.Equal(7, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium));
        Assert.True(AuctionService.instance.statistics.win);
    }
}
