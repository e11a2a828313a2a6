/*
 * Drives the base's building jobs through the client's controllers and checks the models they
 * update. Each test logs in with BasesJson and BuildingsJson loaded from a temporary folder. It
 * then sends a request through a controller, which the onCommandSent hook keeps in _sent, and
 * feeds back a server answer with Reply, which carries that request's cmd and messageId. Progress
 * the client computes on its own tick, such as construction and salvage points, production, mining
 * and spoiling, is advanced with RunFor, which runs frames until the server tick passes a
 * deadline. The asserted numbers follow from the prices, points and buffs in BuildingsJson,
 * starting from 1000 minerals and 10 deuterium.
 */
using System;
using System.IO;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Datatypes;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buildings.View;
using AstroLords.Player;
using UnityEngine;
using Xunit;

// Jobs of the base's buildings and economy. The stand-in's building configs hold no levels, so the
// tests download their own ConfigBases/ConfigBuildings through BasesConfig's own loader (file://)
// before the stand-in's ServerReady, whose base 1 holds a mine (id 11, switchable, mines minerals) and a
// minibot plant (id 12).
[Collection("Engine")]
public class BuildingJobTests : IDisposable
{
    /// <summary>
    /// Holds the asteroid lifetime rules the lifetime test checks: extending costs 100 minerals and
    /// adds ExtendedLifeTime to the current end, while rejecting costs 50 and sets the end to the
    /// reply's servt plus RejectedAsteroidLifeTime.
    /// </summary>
    private const string BasesJson = @"{""MaxNameLength"": 20, ""ExtendedLifeTime"": 86400000, ""ExtendedLifeTimePrice"": {""MINERALS"": 100},
        ""RejectedAsteroidLifeTime"": 3600000, ""RejectAsteroidPrice"": {""MINERALS"": 50},
        ""LifetimeExpireUINotificationInterval"": 0, ""LifetimeExpireUINotificationInAdvanceInterval"": 0,
        ""spoilOrder"": {""RESOURCE"": [""MINERALS""]},
        ""bases"": {""MAIN_DEFAULT"": {""mapMaxLines"": 3}, ""SECONDARY_1"": {""mapMaxLines"": 3}}}";

    // Work points are milliseconds (performance 1): the mine's level 2 takes 2 minutes 30 seconds.
    private const string BuildingsJson = @"{""instantCompletionPricePerMinute"": 2, ""buildings"": [
        {""type"": ""MAIN_BUILDING"", ""levels"": [{}]},
        {""type"": ""STARBASE"", ""levels"": [{}]},
        {""type"": ""MARKET"", ""switchable"": true, ""levels"": [{}]}, {""type"": ""LABORATORY"", ""switchable"": true, ""levels"": [{}]},
        {""type"": ""MINE"", ""switchable"": true, ""salvagePossible"": true, ""levels"": [
            {""upgrade"": {""price"": {""MINERALS"": 100}, ""points"": 200}, ""salvage"": {""points"": 300}, ""salvagePayback"": {""MINERALS"": 40},
             ""canBeMoved"": true, ""movingPrice"": {""MINERALS"": 10},
             ""buffs"": [{""predicate"": ""/BASE_ID/${BASE_ID}/ENTITY_TYPE/MINERALS/INCOME/"", ""addition"": 36000},
                         {""predicate"": ""/BASE_ID/${BASE_ID}/CATEGORY/RESOURCE/CAPACITY/"", ""addition"": 5000},
                         {""predicate"": ""/BASE_ID/${BASE_ID}/SPOIL_COEFFICIENT/"", ""addition"": 0.5},
                         {""predicate"": ""/BASE_ID/${BASE_ID}/SPOIL_INTERVAL/"", ""addition"": -3599000}]},
            {""upgrade"": {""price"": {""MINERALS"": 300}, ""points"": 150000}}]},
        {""type"": ""MINIBOTS_PLANT"", ""salvagePossible"": true, ""levels"": [
            {""upgrade"": {""price"": {""MINERALS"": 50}, ""points"": 100}, ""salvage"": {""points"": 300}, ""salvagePayback"": {""MINERALS"": 40},
             ""conveyorSlots"": {""MINIBOT"": {""product"": {""price"": {""MINERALS"": 20}, ""points"": 200}}}},
            {""upgrade"": {""price"": {""MINERALS"": 80}, ""points"": 100000}}]},
        {""type"": ""ROCKET_PLANT"", ""branchRoot"": ""MINIBOTS_PLANT"", ""levels"": [{}, {""upgrade"": {""price"": {""MINERALS"": 70}, ""points"": 100}}]},
        {""type"": ""LABORATORY"", ""levels"": [{}]}, {""type"": ""MARKET"", ""levels"": [{}]}]}";

    /// <summary>
    /// Holds the last request the client sent, kept by the onCommandSent hook; Reply copies its cmd
    /// and messageId, so a reply always answers the most recent request.
    /// </summary>
    private CommandData _sent;

    /// <summary>
    /// Every test starts logged in with the unedited login data; the identity edit leaves the text
    /// as it is.
    /// </summary>
    public BuildingJobTests()
    {
        LogIn(text => text);
    }

    /// <summary>
    /// Loads the base configs inside the login's edit callback, so they are in place by the time
    /// the edited login text is returned. The send hook is set after BaseLogin.LogIn returns, so
    /// requests the login makes itself are not kept in _sent.
    /// </summary>
    private void LogIn(Func<string, string> edit)
    {
        BaseLogin.LogIn(text =>
        {
            LoadBaseConfigs(BasesJson, BuildingsJson);
            return edit(text);
        });
        NetworkCommandsProcessor.onCommandSent = data => _sent = data;
    }

    /// <summary>
    /// Used by tests that need other starting data. The edit rewrites the login text, for example
    /// the minerals from 1000 to 6000, and the configs are loaded again with the new login.
    /// </summary>
    private void LogOutAndIn(Func<string, string> edit)
    {
        BaseLogin.LogOut();
        LogIn(edit);
    }

    /// <summary>
    /// Undoes the statics the tests change: the send hook, MobileUI (which the popup tests set to
    /// false) and the login.
    /// </summary>
    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        AppGlobalVariables.MobileUI = true;
        BaseLogin.LogOut();
    }

    // The configs go through the program's own download and parse, from a folder of the test's files.
    private static void LoadBaseConfigs(string bases, string buildings)
    {
        // The folder is named by a fresh GUID, so separate runs do not share files.
        string dir = Path.Combine(Path.GetTempPath(), "buildingjobs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // The configured server is saved here and restored in finally, so later tests see it
        // unchanged even when the download times out.
        string server = AppGlobalVariables.ConfigServer;
        try
        {
            File.WriteAllText(Path.Combine(dir, BasesConfig.BasesFileName), bases);
            File.WriteAllText(Path.Combine(dir, BasesConfig.BuildingsFileName), buildings);
            // DownloadConfigs reads from ConfigServer, so pointing it at the folder's file URI
            // makes the program's own loader read the two files written above.
            AppGlobalVariables.ConfigServer = new Uri(dir).AbsoluteUri;
            // The instance is cleared before each download, because every login loads the configs
            // again.
            BasesConfig.Instance.Clear();
            bool done = false;
            BasesConfig.Instance.DownloadConfigs(null, () => done = true);
            // The download reports completion only through its callback, so frames run until done
            // is set. RunUntil returns false at its time limit, and the load then fails with a
            // TimeoutException instead of parsing nothing.
            if (!StandInEngine.RunUntil(() => done, 10f, 0.01f)) throw new TimeoutException("base configs");
            // Parsing runs only after the download has finished.
            BasesConfig.Instance.ParseConfigs();
        }
        finally
        {
            AppGlobalVariables.ConfigServer = server;
            // The folder is deleted in finally along with the server restore; by then the configs
            // are already parsed.
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// Answers the last request. BaseLogin.Reply builds a reply from the JSON, and copying the
    /// request's cmd and messageId lets NetworkCommandsProcessor route it to the command that waits
    /// for it.
    /// </summary>
    private void Reply(string json)
    {
        CommandData reply = BaseLogin.Reply(json);
        reply.SetInt("cmd", _sent.GetInt("cmd"));
        reply.SetString("messageId", _sent.GetString("messageId"));
        NetworkCommandsProcessor.Instance.ProcessServerCommand(reply);
    }

    /// <summary>
    /// The getter reads the model on every use, so asserts see the model as it is after each reply
    /// or run.
    /// </summary>
    private static IReadonlyBaseModel Base { get { return PlayerModel.CurrPlayer.GetBaseModel(1); } }
    /// <summary>
    /// Counts the minerals on base 1; each test starts from 1000 unless the login is edited.
    /// </summary>
    private static int Minerals { get { return Base.EntitiesCountOnBase(EntityType.Minerals); } }
    private static long PlayerId { get { return PlayerModel.CurrPlayer.Id; } }

    // A main building slot working on the building: in the line, or waiting in the queue.
    private static string Slot(long slotId, long buildingId, string process, string list = "line")
    {
        // Builds the conveyer part of a reply, with one slot in the given list, either "line" or
        // "queue". Points start at 0 and lastUpdateTime is the current server tick, so the client
        // tick counts the slot's progress from now. For example, Slot(90, 9, "CONSTRUCTION") gives
        // slot 90 working on building 9.
        return "\"conveyer\": {\"" + list + "\": [{\"id\": " + slotId + ", \"buildingId\": " + buildingId + ", \"processType\": \""
            + process + "\", \"points\": 0, \"lastUpdateTime\": " + AppGlobalVariables.ServerTick + "}]}";
    }

    private static void RunFor(long milliseconds)
    {
        // The deadline is in server milliseconds, which are also the unit of work points at
        // performance 1. So RunFor(150) covers a job of 100 points but not one of 200.
        long end = AppGlobalVariables.ServerTick + milliseconds;
        // RunUntil's result is ignored; if the tick never passes end within the limit, the asserts
        // that follow fail instead.
        StandInEngine.RunUntil(() => AppGlobalVariables.ServerTick > end, 5f, 0.05f);
        // One more frame runs after the deadline has passed, before the test asserts.
        StandInEngine.Frame(0.02f);
    }

    [Fact]
    public void ABuildingOrderedOnAHexIsPaidForAndTheClientTickRaisesItToLevelOne()
    {
        // Orders a minibot plant on hex (2, 0) of base 1.
        BuildingModificationConveyorController.SendBuildBuilding(1, PlayerId, EntityType.MinibotsPlant, new[] { new HexCoo(2, 0) });
        // The request carries its hexes under position; the first hex's line is 2, from HexCoo(2,
        // 0).
        CommandData hex = (CommandData)_sent.GetCommandData("position").GetArray("hexes")[0];
        Assert.Equal((int)ServerCommand.BuildBuilding, _sent.GetInt("cmd"));
        Assert.Equal(2, hex.GetInt("line"));
        // The answer holds the new building 9 at level 0 and a CONSTRUCTION slot 90 on the line.
        Reply("{\"building\": {\"id\": 9, \"buildingType\": 106, \"level\": 0, \"position\": {\"hexes\": [{\"line\": 2, \"linePosition\": 0}]}}, "
            + Slot(90, 9, "CONSTRUCTION") + "}");

        Assert.Equal(ProcessType.CONSTRUCTION, Base.GetBuildingById(9).CurrentProcessType);
        Assert.True(Base.ConstructionLine.LineContains(9));
        // 1000 - 50: the plant's first level entry prices its construction at 50 minerals.
        Assert.Equal(950, Minerals);

        // That entry's 100 points need 100 ms, so 150 ms completes the construction.
        RunFor(150);

        // Level 1 and a NORMAL process show that the client finished the slot and took it off the
        // line.
        Assert.Equal(1, Base.GetBuildingById(9).Level);
        Assert.Equal(ProcessType.NORMAL, Base.GetBuildingById(9).CurrentProcessType);
        Assert.False(Base.ConstructionLine.LineContains(9));
    }

    [Fact]
    public void AnUpgradeWaitingInTheQueueTakesTheLineWhenTheOneBeforeItIsFinishedForDeuterium()
    {
        // Upgrades mine 11 to level 2, a job of 150000 points from the mine's second level entry.
        BuildingModificationConveyorController.SendUpgradeBuilding(11, 1, PlayerId);
        Assert.Equal((int)ServerCommand.UpgradeBuilding, _sent.GetInt("cmd"));
        // The mine's slot 30 goes on the line.
        Reply("{" + Slot(30, 11, "UPGRADE") + "}");
        BuildingModificationConveyorController.SendUpgradeBuilding(12, 1, PlayerId);
        // The plant's upgrade gets slot 40 in the queue, behind the mine.
        Reply("{" + Slot(40, 12, "UPGRADE", "queue") + "}");
        Assert.True(Base.ConstructionLine.QueueContains(12));
        // 1000 - 300 - 80: the upgrade prices in the second level entries of the mine and the
        // plant.
        Assert.Equal(620, Minerals);

        // Finishing instantly names the mine's slot, 30, as the next asserts check.
        BuildingModificationConveyorController.SendFinishBuildingInstantly(11, 1, PlayerId, null);
        Assert.Equal((int)ServerCommand.FinishBuilding, _sent.GetInt("cmd"));
        Assert.Equal(30L, _sent.GetLong("slotId"));
        // The reply is empty, so the level, the deuterium and the queue shift asserted below are
        // all applied by the client.
        Reply("{}");

        Assert.Equal(2, Base.GetBuildingById(11).Level);
        Assert.Equal(10 - 3 * 2, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium)); // 150 s left: 3 started minutes
        Assert.True(Base.ConstructionLine.LineContains(12));
        // The queue is empty again because its only entry moved to the line.
        Assert.Equal(0, Base.ConstructionLine.BuildingsInQueueCount);
    }

    [Fact]
    public void APausedConstructionGathersNoPointsAndCancellingItTakesTheBuildingAway()
    {
        BuildingModificationConveyorController.SendBuildBuilding(1, PlayerId, EntityType.MinibotsPlant, new[] { new HexCoo(2, 0) });
        // This reply gives the building without a position.
        Reply("{\"building\": {\"id\": 9, \"buildingType\": 106, \"level\": 0}, " + Slot(90, 9, "CONSTRUCTION") + "}");
        // False as the last argument asks for a pause, as the paused slot asserted below shows.
        BuildingModificationConveyorController.SendPauseResumeConveyor(90, 9, 1, PlayerId, false);
        Assert.Equal((int)ServerCommand.PauseResumeConveyor, _sent.GetInt("cmd"));
        Assert.Equal(1L, _sent.GetLong("buildingId")); // the main building runs the slot
        Reply("{}");

        // The 150 ms that complete the construction in the first test leave it at level 0 while it
        // is paused.
        RunFor(150);
        Assert.Equal(0, Base.GetBuildingById(9).Level);
        Assert.True(Base.GetBuildingById(9).CurrProcessConveyor.IsPaused);

        // Cancels the paused construction slot 90 of building 9.
        BuildingModificationConveyorController.SendCancelConveyor(90, 9, 1, PlayerId);
        Assert.Equal((int)ServerCommand.CancelConveyor, _sent.GetInt("cmd"));
        Reply("{}");

        Assert.Null(Base.GetBuildingById(9));
        Assert.False(Base.ConstructionLine.LineContains(9));
    }

    [Fact]
    public void AMovedBuildingTakesItsNewHexForItsPriceAndASalvagedOneLeavesTheBaseWithItsPaybackOnce()
    {
        // The mine's first level entry allows moving it for 10 minerals.
        BuildingModificationConveyorController.SendMoveBuilding(1, PlayerId, 11, new[] { new HexCoo(2, 3) }, null);
        Assert.Equal((int)ServerCommand.MoveBuilding, _sent.GetInt("cmd"));
        Reply("{}");
        // The single hex is compared by its ToString text.
        Assert.Equal(new HexCoo(2, 3).ToString(), Base.GetBuildingById(11).Positions.Single().ToString());
        // 1000 - 10, the mine's movingPrice.
        Assert.Equal(990, Minerals);

        BuildingModificationConveyorController.SendSalvageBuilding(12, 1, PlayerId);
        Assert.Equal((int)ServerCommand.SalvageBuilding, _sent.GetInt("cmd"));
        // Salvaging the plant is slot 41, of 300 points from its salvage entry.
        Reply("{" + Slot(41, 12, "SALVAGE") + "}");
        // 350 ms passes the 300 salvage points.
        RunFor(350);

        Assert.Null(Base.GetBuildingById(12));
        Assert.InRange(Minerals, 990 + 40, 990 + 40 + 9); // the payback once, and what the mine made meanwhile
    }

    [Fact]
    public void DestroyingABuildingTakesItOffTheBase()
    {
        // Destroying has no slot: the empty reply alone takes plant 12 off the base.
        BuildingModificationConveyorController.SendDestroyBuilding(12, 1, PlayerId);
        Assert.Equal((int)ServerCommand.DestroyBuilding, _sent.GetInt("cmd"));
        Reply("{}");

        Assert.Null(Base.GetBuildingById(12));
    }

    [Fact]
    public void AFactoryOrderIsPaidPerUnitAndTheClientTickDeliversTheWholeOrderToTheBase()
    {
        // The count is taken before the order, since the base may already hold minibots.
        int minibots = Base.EntitiesCountOnBase(EntityType.Minibot);
        // Orders three minibots from plant 12 of base 1.
        FactoryController.SendProduce(12, 1, 0, PlayerId, EntityType.Minibot, 3);
        Assert.Equal((int)ServerCommand.Produce, _sent.GetInt("cmd"));
        Assert.Equal(3, _sent.GetInt("quantity"));
        // The reply assigns slot 41, with quantity 3, to the plant's conveyor, starting at the
        // current tick.
        Reply("{\"conveyer\": {\"slots\": [{\"id\": 41, \"type\": 7, \"quantity\": 3, \"points\": 0, \"lastUpdateTime\": "
            + AppGlobalVariables.ServerTick + "}]}}");
        var plant = (IReadonlyProducingBuildingModel)Base.GetBuildingById(12);
        Assert.True(plant.GetProducingConveyor(EntityType.Minibot).IsAssigned);
        // 1000 - 3 × 20, the per-unit product price in the plant's conveyorSlots.
        Assert.Equal(940, Minerals);

        // Each minibot takes 200 points, 600 for the three, so 650 ms delivers the whole order.
        RunFor(650);

        Assert.Equal(minibots + 3, Base.EntitiesCountOnBase(EntityType.Minibot));
        // Once the order is delivered, the conveyor is no longer assigned.
        Assert.False(plant.GetProducingConveyor(EntityType.Minibot).IsAssigned);
    }

    [Fact]
    public void TheMineCreditsMineralsOnTheClientTickUntilItIsPausedByHand()
    {
        // This is the value of the mine's INCOME buff, 36000.
        Assert.Equal(36000L, Base.MineralsIncomePerHour); // ten a second
        RunFor(1100);
        int mined = Minerals;
        // At ten a second, 1100 ms makes about 11 minerals; the range allows for frames that run
        // past the deadline.
        Assert.InRange(mined, 1005, 1030);

        // Switches mine 11 off; the request's hasToWork is false.
        ManualPausingController.SendPauseResumeBuilding(1, 11, PlayerId, false);
        Assert.Equal((int)ServerCommand.PauseResumeBuilding, _sent.GetInt("cmd"));
        Assert.False(_sent.GetBool("hasToWork"));
        Reply("{}");
        // Runs another 1100 ms with the mine paused.
        RunFor(1100);

        Assert.True(((IReadonlySwitchableBuildingModel)Base.GetBuildingById(11)).Paused);
        // Pausing takes the mine's buff out of the income.
        Assert.Equal(0L, Base.MineralsIncomePerHour);
        // At most 10 more minerals are allowed, which is less than a second's mining.
        Assert.InRange(Minerals, mined, mined + 10);
    }

    [Fact]
    public void ResourcesOverTheStorageCapacitySpoilOnTheClientTick()
    {
        // Starts with 6000 minerals, over the 5000 capacity that the mine's CAPACITY buff gives.
        LogOutAndIn(text => text.Replace("\"MINERALS\": 1000", "\"MINERALS\": 6000"));
        Assert.Equal(5000, Base.GetStorageCapacity(EntityCategory.Resource));

        // In 1050 ms one spoiling cycle happens, with the mine's SPOIL_COEFFICIENT addition of
        // 0.5.
        RunFor(1050);

        Assert.Equal(5000 + 1000 / 2, Minerals); // one spoiling cycle took half the excess
    }

    [Fact]
    public void AnExcessWhoseSpoiledShareIsExactlyOneUnitLosesThatUnitOnTheClientTick()
    {
        // The capacity stays 5000, so the excess is 2.
        LogOutAndIn(text => text.Replace("\"MINERALS\": 1000", "\"MINERALS\": 5002"));

        RunFor(1050);

        Assert.Equal(5002 - 2 / 2, Minerals); // one spoiling cycle took half the excess of 2
    }

    [Fact]
    public void ExtendingTheAsteroidsLifePaysAndMovesItsEndWhileRejectingItBringsTheEndCloser()
    {
        // Edits the base's type from 0 to 4 and gives it expireAt 10000000, the end the extension
        // moves.
        LogOutAndIn(text => text.Replace("\"type\": 0,", "\"type\": 4, \"expireAt\": 10000000,"));
        // Both stay null until their callbacks run, so an unanswered request fails Assert.True.
        bool? extended = null, rejected = null;

        BaseController2.ExtendLifeTime(1, ok => extended = ok);
        Assert.Equal((int)ServerCommand.BaseExtendLifeTime, _sent.GetInt("cmd"));
        Reply("{\"servt\": 5000}");
        Assert.True(extended);
        // Extending adds ExtendedLifeTime to the old end: 10000000 + 86400000, whatever the
        // reply's servt is.
        Assert.Equal(10000000L + 86400000L, Base.ExpirationTime);
        // 1000 - 100, the ExtendedLifeTimePrice.
        Assert.Equal(900, Minerals);

        BaseController2.SendDestroyAsteroid(1, ok => rejected = ok);
        Assert.Equal((int)ServerCommand.BaseRejectAction, _sent.GetInt("cmd"));
        // The reject sets the end from this servt: 5000 + RejectedAsteroidLifeTime of 3600000.
        Reply("{\"servt\": 5000}");
        Assert.True(rejected);
        Assert.Equal(5000L + 3600000L, Base.ExpirationTime);
        // 900 - 50, the RejectAsteroidPrice.
        Assert.Equal(850, Minerals);
    }

    [Fact]
    public void AChangedBranchIsPaidAndTheClientTickTurnsThePlantIntoTheBranch()
    {
        // Asks to turn plant 12 into a rocket plant, whose config names MINIBOTS_PLANT as its
        // branchRoot.
        BuildingModificationConveyorController.SendChangeBranch(12, 1, PlayerId, EntityType.RocketPlant);
        Assert.Equal((int)ServerCommand.ChangeBuildingBranch, _sent.GetInt("cmd"));
        Assert.Equal((int)EntityType.RocketPlant, _sent.GetInt("type"));
        // Unlike the output of Slot, this slot has a type and no lastUpdateTime.
        Reply("{\"conveyer\": {\"line\": [{\"id\": 45, \"buildingId\": 12, \"processType\": \"CHANGE_BRANCH\", \"type\": 110, \"points\": 0}]}}");
        Assert.Equal(ProcessType.CHANGE_BRANCH, Base.GetBuildingById(12).CurrentProcessType);
        // 1000 - 70, the upgrade price in the rocket plant's second level entry.
        Assert.Equal(930, Minerals);

        // That entry's 100 points pass within 150 ms.
        RunFor(150);

        Assert.Equal(EntityType.RocketPlant, Base.GetBuildingById(12).BuildingType);
        // A second level entry prices the way to level 2, just as the mine's second entry holds
        // its level 2 upgrade.
        Assert.Equal(2, Base.GetBuildingById(12).Level);
        Assert.False(Base.ConstructionLine.LineContains(12));
    }

    [Fact]
    public void SwappingTwoWaitingUpgradesReordersTheConstructionQueue()
    {
        BuildingModificationConveyorController.SendUpgradeBuilding(11, 1, PlayerId);
        // Both upgrades wait in the queue: 11 at position 0, 12 at position 1.
        Reply("{" + Slot(30, 11, "UPGRADE", "queue") + "}");
        BuildingModificationConveyorController.SendUpgradeBuilding(12, 1, PlayerId);
        Reply("{" + Slot(40, 12, "UPGRADE", "queue") + "}");

        // Swaps queue positions 0 and 1 of base 1; the request's oldPosition is 1.
        ConstructionLineController.SendSwapItemsInQueue(1, 0, 1, PlayerId);
        Assert.Equal((int)ServerCommand.ChangeBuildingQueue, _sent.GetInt("cmd"));
        Assert.Equal(1, _sent.GetInt("oldPosition"));
        Reply("{}");

        Assert.Equal(12L, Base.ConstructionLine.GetBuildingInQueue(0));
        Assert.Equal(11L, Base.ConstructionLine.GetBuildingInQueue(1));
    }

    // The upgrade popup that still shows the first building's upgrade is shown again for the second one.
    [Fact]
    public void TheUpgradePopupReopenedForASecondBuildingSendsItsUpgrade()
    {
        AppGlobalVariables.MobileUI = false; // the host's desktop interface
        AtlasManager.PreloadAtlases();
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();
        // Opens the popup for mine 11, then again for plant 12 while it still shows the first.
        // Each click must send the upgrade of the building the popup was shown for.
        foreach (long id in new long[] { 11, 12 })
        {
            BuildingPopup.ShowUpgradeOrChangeBranch(id); // as BuildingPopup.UpgradeButtonClick does
            // The popup gets two frames before its button is clicked.
            StandInEngine.RunFrames(2, 0.02f);
            // Calls the view's OnUpgradeButtonClick by name through Unity's SendMessage.
            UpgradeBuildingView.Instance.GetComponentInChildren<BuildingModificationView>().SendMessage("OnUpgradeButtonClick");
            Assert.Equal((int)ServerCommand.UpgradeBuilding, _sent.GetInt("cmd"));
            Assert.Equal(id, _sent.GetLong("buildingId"));
            // Slot ids are 31 and 32; the first upgrade takes the line and the second waits in the
            // queue.
            Reply("{" + Slot(20 + id, id, "UPGRADE", id == 11 ? "line" : "queue") + "}");
            StandInEngine.RunFrames(2, 0.02f);
        }

        Assert.True(Base.ConstructionLine.QueueContains(12));
    }

    [Fact]
    public void TheUpgradePopupOpenedForANewBuildingsTypeShowsItsFirstLevelAgainstNothing()
    {
        AppGlobalVariables.MobileUI = false; // the host's desktop interface
        AtlasManager.PreloadAtlases();
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();

        UpgradeBuildingView.Show(EntityType.Mine); // as UIConstructionWindow.OnBuildingClick does

        // Collects each parameter row of the popup.
        var parameters = UpgradeBuildingView.Instance.GetComponentsInChildren<ParameterUpgradeView>();
        Assert.NotEmpty(parameters);
        // Shown for a type and not for a building, the popup has no current level to compare, so
        // each _currentValue label is the empty string.
        Assert.All(parameters, view => Assert.Equal("", view.transform.Find("_currentValue").GetComponent<UILabel>().text));
    }

    // NGUI's camera sends OnClick to the building clicked on the base.
    [Fact]
    public void ClickingABuildingOfTheBaseOpensItsPopupAndTellsTheTutorial()
    {
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();
        // A building view for building 11 on a new GameObject; InitView ties it to base 1 of the
        // player.
        var building = new GameObject("Building_11").AddComponent<Assets.Scripts.Base.Building>();
        building.InitView(11, 1, PlayerId);
        long clicked = -1;
        // The delegate is kept in a variable so the same one can be removed from the static event.
        Action<long> onClick = id => clicked = id;
        BaseClient.OnBuildingClicked += onClick;
        // The handler is removed in finally, so later tests do not receive it even if OnClick
        // throws.
        try { building.SendMessage("OnClick"); }
        finally { BaseClient.OnBuildingClicked -= onClick; }

        // BaseClient.OnBuildingClicked was raised with id 11.
        Assert.Equal(11, clicked);
        // The active popup is a BuildingPopup, and it shows building 11.
        Assert.NotNull(PopUpController.Instance.getActivePopUp().GetComponent<BuildingPopup>());
        Assert.Equal(11, BuildingPopup.ShownBuilding.Id);
    }
}
