using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using Xunit;

// Jobs of the starbase's cannons and cards, a captain's training and the server's buffs, on the stand-in's
// ServerReady (BaseLogin) with a captain (lord 7) on base 1, an improve card and some deuterium.
[Collection("Engine")]
public class HangarJobTests : IDisposable
{
    private const string Lord = "{\"lordId\": 7, \"exp\": 0, \"type\": \"LORD\", \"level\": 1, \"name\": \"Rex\", \"freeSkillPoints\": 0, \"skills\": {},"
        + " \"officers\": {\"capacity\": 1, \"data\": []}, \"artifacts\": {\"capacity\": 1, \"data\": []}, \"improves\": {\"capacity\": 1, \"data\": []},"
        + " \"ship\": {}, \"position\": {\"type\": 1, \"baseId\": 1}}";

    private CommandData _sent;

    public HangarJobTests()
    {
        LogIn(text => text);
    }

    private void LogIn(Func<string, string> edit)
    {
        BaseLogin.LogIn(text => edit(text.Replace("\"personalData\"", "\"lords\": [" + Lord + "], \"personalData\"")
            .Replace("\"DEUTERIUM\": 10", "\"DEUTERIUM\": 10, \"IMPROVE\": [{\"id\": 5, \"name\": \"armor\", \"duration\": 300}]")));
        NetworkCommandsProcessor.onCommandSent = data => _sent = data;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        ConfigLord.LevelDictionary.Clear();
        BaseLogin.LogOut();
    }

    private void Reply(string json)
    {
        CommandData reply = BaseLogin.Reply(json);
        reply.SetInt("cmd", _sent.GetInt("cmd"));
        reply.SetString("messageId", _sent.GetString("messageId"));
        NetworkCommandsProcessor.Instance.ProcessServerCommand(reply);
    }

    private static IReadonlyStarbaseModel Starbase { get { return PlayerModel.CurrPlayer.GetBaseModel(1).Starbase; } }

    private static void RunFor(long milliseconds)
    {
        long end = AppGlobalVariables.ServerTick + milliseconds;
        StandInEngine.RunUntil(() => AppGlobalVariables.ServerTick > end, 5f, 0.05f);
        StandInEngine.Frame(0.02f);
    }

    [Fact]
    public void ShellsLoadedOnAStarbaseCannonAddUpAndUnloadingTakesThemOff()
    {
        HangarService.Instance.SetStarbaseWeapon(1, 0, EntityType.Hedgehog, 5);
        Assert.Equal(2803, _sent.GetInt("cmd"));
        Reply("{}");
        HangarService.Instance.SetStarbaseWeapon(1, 0, EntityType.Hedgehog, 3);
        Reply("{}");
        HangarService.Instance.SetStarbaseWeapon(1, 0, EntityType.Hedgehog, -2);
        Assert.Equal(2804, _sent.GetInt("cmd"));
        Assert.Equal(2, _sent.GetInt("quantity"));
        Reply("{}");

        Assert.Equal(EntityType.Hedgehog, Starbase.GetCannonByIndex(0).weaponType);
        Assert.Equal(6, Starbase.GetCannonByIndex(0).quantity);
    }

    [Fact]
    public void ACardPutOnTheStarbaseLeavesTheStoreAndTheClientTickTakesItOffWhenItsTimeIsUp()
    {
        HangarService.Instance.StarbaseChangeCard(new EnhancementSlot(PlayerModel.CurrPlayer.GetCard(5), true));
        Assert.Equal((int)ServerCommand.StarbaseSetCard, _sent.GetInt("cmd"));
        Reply("{}");
        Assert.NotNull(Starbase.CardsHolder.GetCard(5));
        Assert.Null(PlayerModel.CurrPlayer.GetCard(5));

        RunFor(350);

        Assert.Null(Starbase.CardsHolder.GetCard(5));
    }

    [Fact]
    public void ATrainingIsPaidPerIntervalAndTheClientTickFinishesItWithTheExperienceAndLevel()
    {
        new ConfigLord(JobConfigs.Json("{\"nameMaxLength\": 20, \"PriceWithScience\": {}, \"PriceWithoutScience\": {}, \"levelsConfig\": {"
            + "\"1\": {\"requirements\": {\"experience\": 0}}, \"2\": {\"requirements\": {\"experience\": 20}}}}"));
        new ConfigLordExperience(JobConfigs.Json("{\"timedExperiences\": [], \"experiences\": {\"ARENA_FIRST_BATTLE_DEFAULT\": {\"factor\": 1},"
            + " \"TRAINING\": {\"base\": 10, \"multiplier\": 1, \"factor\": 1}}, \"training\": {\"interval\": 200, \"pricePerInterval\": {\"DEUTERIUM\": 3}, \"intervalsMaxCount\": 24}}"));
        StandInEngine.Place<FlurryController>("FlurryController"); // the game's scene holds it; a level-up reports to it
        LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(7);
        bool? started = null;

        GeneralTrainingController.Instance.SendHangarTraining(lord, 2, ok => started = ok);
        Assert.Equal((int)ServerCommand.HangarStartTraining, _sent.GetInt("cmd"));
        Reply("{}");
        Assert.True(started);
        Assert.Equal(10 - 2 * 3, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));

        RunFor(450);

        Assert.Null(lord.Training);
        Assert.Equal((10 + 1) * 2, lord.exp);
        Assert.Equal(2, lord.level);
    }

    [Fact]
    public void BuffsTheServerSendsCompressedRaiseTheBasesCapacity()
    {
        BaseLogin.LogOut();
        LogIn(text => text.Replace("\"personalData\"", "\"buffsCompressed\": \""
            + Compress("{\"buffs\": [{\"predicate\": \"/BASE_ID/1/CATEGORY/RESOURCE/CAPACITY/\", \"addition\": 700}]}") + "\", \"personalData\""));

        Assert.Equal(5000 + 700, PlayerModel.CurrPlayer.GetBaseModel(1).GetStorageCapacity(EntityCategory.Resource));
    }

    // What the server sends: GZip, then base64.
    private static string Compress(string json)
    {
        var buffer = new MemoryStream();
        using (var gzip = new GZipStream(buffer, CompressionMode.Compress))
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            gzip.Write(bytes, 0, bytes.Length);
        }
        return Convert.ToBase64String(buffer.ToArray());
    }
}
