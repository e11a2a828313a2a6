using System;
using System.IO;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base.Buildings;
using AstroLords.Generals;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;
using Xunit;

// Jobs of the base and its starbase, on the state the stand-in's ServerReady leaves (BaseLogin): a request
// goes out through the program's controllers, its reply comes back through NetworkCommandsProcessor, and the
// client's own tick (MonoBehaviourInstance.Update -> PlayerController -> BaseController2) finishes what ends.
[Collection("Engine")]
public class BaseJobTests : IDisposable
{
    private CommandData _sent;

    public BaseJobTests()
    {
        BaseLogin.LogIn();
        NetworkCommandsProcessor.onCommandSent = data => _sent = data;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        BaseLogin.LogOut();
    }

    private void Reply(string json)
    {
        CommandData reply = BaseLogin.Reply(json);
        reply.SetInt("cmd", _sent.GetInt("cmd"));
        reply.SetString("messageId", _sent.GetString("messageId"));
        NetworkCommandsProcessor.Instance.ProcessServerCommand(reply);
    }

    // Logs in again with a ServerReady whose text has one part replaced.
    private static void LogInWith(string part, string replacement)
    {
        BaseLogin.LogOut();
        BaseLogin.LogIn(text => text.Replace(part, replacement));
    }

    private static IReadonlyStarbaseModel Starbase { get { return PlayerModel.CurrPlayer.GetBaseModel(1).Starbase; } }

    [Fact]
    public void ServerReadyFillsThePlayersBaseWithItsBuildingsAndStarbase()
    {
        Assert.Equal("PILOT", PlayerModel.CurrPlayer.Name);
        Assert.Equal(1L, Assets.Scripts.Base.Logic.BaseModel.ShownBaseModel.BaseId);
        Assert.Equal(6, PlayerModel.CurrPlayer.GetBaseModel(1).Buildings.Count());
        Assert.Equal(2, Starbase.CannonsCount);
    }

    [Fact]
    public void DisablingTheStarbaseStartsTheSwitchAndTheClientTickCompletesIt()
    {
        bool? answered = null;
        HangarService.Instance.OnHideClick(false, false, ok => answered = ok);
        Assert.Equal((int)ServerCommand.StarbaseSwitchState, _sent.GetInt("cmd"));
        Reply("{\"servt\":" + (AppGlobalVariables.ServerTick - 60500) + "}");
        Assert.True(answered);
        Assert.True(Starbase.Switch.Switching);

        StandInEngine.RunFrames(3, 0.5f);

        Assert.False(Starbase.Switch.Switching);
        Assert.False(Starbase.Switch.Enabled);
    }

    [Fact]
    public void RepairingABrokenCannonPaysTheBaseAndTheClientTickFinishesIt()
    {
        LogInWith("\"cannons\": [ { \"index\": 0", "\"cannons\": [ { \"index\": 0, \"broken\": true, \"repairRequirement\": "
            + "{ \"points\": 1, \"consumption\": { \"energy\": 0, \"workers\": 0 }, \"price\": { \"countables\": { \"CREDITS\": 0, \"MINERALS\": 300 } } }");
        HangarService.Instance.UpdateMeliorsStarbaseModelFromNormalModel(); // as the hangar view does on opening
        long now = AppGlobalVariables.ServerTick;
        HangarService.Instance.RepairCannon(1, 0);
        Assert.Equal((int)ServerCommand.StarbaseRepairCannon, _sent.GetInt("cmd"));
        Reply("{\"data\":{\"startDate\":" + (now - 1000) + ",\"endDate\":" + (now + 300) + "}}");
        Assert.True(Starbase.GetCannonByIndex(0).repairing);

        StandInEngine.RunUntil(() => AppGlobalVariables.ServerTick > now + 400, 2f);
        StandInEngine.Frame(0.02f);

        Assert.False(Starbase.GetCannonByIndex(0).repairing);
        Assert.False(Starbase.GetCannonByIndex(0).broken);
        Assert.Equal(700, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1));
    }

    // The hangar's starbase view (its scene's StarbaseCannonsView) shows each cannon's item, whose weapon button a broken cannon hides.
    [Fact]
    public void ABrokenCannonsItemInTheHangarHidesItsWeaponButtonUntilTheClientTickFinishesItsRepair()
    {
        LogInWith("\"cannons\": [ { \"index\": 0", "\"cannons\": [ { \"index\": 0, \"broken\": true, \"repairRequirement\": "
            + "{ \"points\": 1, \"consumption\": { \"energy\": 0, \"workers\": 0 }, \"price\": { \"countables\": { \"CREDITS\": 0, \"MINERALS\": 300 } } }");
        HangarService.Instance.UpdateMeliorsStarbaseModelFromNormalModel(); // as the hangar view does on opening
        var view = StandInEngine.Place<StarbaseCannonsView>("hangarProtectionButtons/_starbaseView");
        GameObject weapon = view.transform.Find("_cannonsTable/000/_weaponBtn").gameObject;
        StandInEngine.Frame(0.02f);
        Assert.False(weapon.activeSelf);

        long now = AppGlobalVariables.ServerTick;
        HangarService.Instance.RepairCannon(1, 0);
        Reply("{\"data\":{\"startDate\":" + (now - 1000) + ",\"endDate\":" + (now + 300) + "}}");
        StandInEngine.RunUntil(() => AppGlobalVariables.ServerTick > now + 400, 2f);
        StandInEngine.RunFrames(2, 0.02f);

        Assert.False(Starbase.GetCannonByIndex(0).broken);
        Assert.True(weapon.activeSelf);
    }

    [Fact]
    public void AHiredCaptainJoinsThePlayersLordsAndCanBeRenamed()
    {
        bool hired = false, renamed = false;
        GeneralController.SendHireNewCaptain(EntityType.Lord, "Rex", ok => hired = ok);
        Assert.Equal((int)ServerCommand.HireGeneral, _sent.GetInt("cmd"));
        Reply("{\"lord\":{\"lordId\":7,\"exp\":0,\"type\":\"LORD\",\"level\":1,\"name\":\"Rex\",\"freeSkillPoints\":0,"
            + "\"skills\":{},\"officers\":{\"capacity\":1,\"data\":[]},\"artifacts\":{\"capacity\":1,\"data\":[]},"
            + "\"improves\":{\"capacity\":1,\"data\":[]},\"ship\":{},\"position\":{\"type\":1,\"baseId\":1}}}");
        GeneralController.ChangeName(7, "Max", ok => renamed = ok);
        Assert.Equal((int)ServerCommand.HangarChangeLordname, _sent.GetInt("cmd"));
        Reply("{}");

        Assert.True(hired && renamed);
        Assert.Equal("Max", PlayerModel.CurrPlayer.GetGeneralById(7).name);
    }

    [Fact]
    public void ACaptainsRenameCostsTheDeuteriumOfItsPriceAndIsRefusedWithoutIt()
    {
        bool? renamed = null;
        CaptainPopup.ChangeCaptainName(1, ok => renamed = ok);
        PopUpController.Instance.getActivePopUp().transform.Find("_input").GetComponent<UIInput>().text = "Max";
        PopUpController.Instance.getActivePopUp().GetComponent<InputStringPopup>().OnApplyClick();
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        Reply("{}");
        Assert.True(renamed);
        Assert.Equal(10 - 6, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
        _sent = null;

        CaptainPopup.ChangeCaptainName(1, ok => renamed = ok);

        Assert.False(renamed);
        Assert.Null(_sent);
    }

    [Fact]
    public void SwitchingToTheSecondBaseShowsItAndItsAsteroidCanBeRenamed()
    {
        Assets.Scripts.Base.Logic.BaseModel.SelectBase(2);
        Assert.Equal(1, Assets.Scripts.Base.Logic.BaseModel.CurrentIndexBase);

        bool? renamed = null;
        AstroLords.Buildings.View.AsteroidPopup.ShowChangeAsteroidNamePrompt("Rock", ok => renamed = ok);
        Assert.Equal((int)ServerCommand.ChangeAsteroidName, _sent.GetInt("cmd"));
        Assert.Equal(2L, _sent.GetLong("baseId"));
        Reply("{}");

        Assert.True(renamed);
        Assert.Equal("Rock", PlayerModel.CurrPlayer.GetBaseModel(2).Name);
        Assets.Scripts.Base.Logic.BaseModel.SelectBase(1);
        Assert.Equal(0, Assets.Scripts.Base.Logic.BaseModel.CurrentIndexBase);
    }

    [Fact]
    public void ALoadBasesDataReplyUpdatesTheShownBase()
    {
        SyncCommand.Send();
        Assert.Equal((int)ServerCommand.LoadBasesData, _sent.GetInt("cmd"));
        // The bases and storage as ServerReady holds them, without its missions, which the login has already made.
        Reply(BaseLogin.ServerReady().Replace("\"MINERALS\": 1000", "\"MINERALS\": 1234").Replace("\"missions\":", "\"loginMissions\":"));

        Assert.Equal(1234, PlayerModel.CurrPlayer.GetBaseModel(1).EntitiesCountOnBase(EntityType.Minerals));
    }

    // Currencies are the player's: a price in deuterium charged through the base leaves the player's balance.
    [Fact]
    public void FinishingACannonRepairAtOnceIsPaidFromThePlayersDeuterium()
    {
        HangarService.Instance.UpdateMeliorsStarbaseModelFromNormalModel(); // as the hangar view does on opening
        HangarService.Instance.RepairCannon(1, 1);
        Reply("{\"data\":{\"startDate\":0,\"endDate\":4102444800000}}");
        Assert.True(Starbase.GetCannonByIndex(1).repairing);

        HangarService.Instance.RepairCannonInstantly(1, 1, 3);
        Assert.Equal((int)ServerCommand.FinishRepairingCannonInstantly, _sent.GetInt("cmd"));
        Reply("{}");

        Assert.False(Starbase.GetCannonByIndex(1).repairing);
        Assert.Equal(10 - 3, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
        Assert.Equal(1000 - 100, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1));
    }

    // In the starbase popup's cards tab a stored card dragged onto the starbase's cards goes on it (2801), and dragged
    // back onto the store comes off (2802): each dropped item destroys itself and its list is made anew.
    [Fact]
    public void ACardDraggedOntoTheStarbasesCardsGoesOnItAndDraggedBackComesOff()
    {
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();
        AstroLords.Buildings.View.BuildingPopup.Show(2); // the mobile interface's starbase popup
        PopUpController.Instance.getActivePopUp().GetComponent<StarbasePopup>().OnCardsTabShown();
        var cards = PopUpController.Instance.getActivePopUp().GetComponentInChildren<CardsDraggingView>().transform;

        Host.Program.Drag(cards.Find("_inventoryView/_itemsParent/000").gameObject, cards.Find("_inUseDragTarget").gameObject);
        Assert.Equal((int)ServerCommand.StarbaseSetCard, _sent.GetInt("cmd"));
        long id = _sent.GetLong("cardId");
        Reply("{}");
        Assert.NotNull(Starbase.CardsHolder.GetCard(id));
        Assert.Null(PlayerModel.CurrPlayer.GetCard(id));

        Host.Program.Drag(cards.Find("_cardsInUseView/_itemsParent/000").gameObject, cards.Find("_inventoryDragTarget").gameObject);
        Assert.Equal((int)ServerCommand.StarbaseUnsetCard, _sent.GetInt("cmd"));
        Reply("{}");
        Assert.Null(Starbase.CardsHolder.GetCard(id));
        Assert.NotNull(PlayerModel.CurrPlayer.GetCard(id));
    }

    // The base screen's asteroid keeps one object per building of the shown base: a destroyed building's goes too.
    [Fact]
    public void ADestroyedBuildingLeavesTheAsteroidOfTheBaseScreen()
    {
        LogInWith("\"buildingType\": 116", "\"buildingType\": 107"); // no starbase, whose object is made from the scene's art
        var asteroid = new GameObject("Asteroid").AddComponent<Assets.Scripts.Base.BaseAsteroid>();
        asteroid.UpdateBuildingViews(); // as the base scene's ShowAsteroid does
        Assert.NotNull(asteroid.GetBuildingView(13));

        BuildingModificationConveyorController.SendDestroyBuilding(13, 1, PlayerModel.CurrPlayer.Id);
        Reply("{}");
        StandInEngine.RunFrames(1, 0.02f);

        Assert.Null(asteroid.GetBuildingView(13));
        Assert.NotNull(asteroid.GetBuildingView(12));
    }

    // The build menu lists the buildable kinds; an item opens the construction popup of its kind, whose placing
    // on a free hex orders the building.
    [Fact]
    public void AMineChosenInTheBuildMenuIsOrderedOnTheHexPicked()
    {
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();
        UIConstructionWindow.Show();
        GameObject item = PopUpController.Instance.getActivePopUp().GetComponentsInChildren<AstroLords.Buildings.View.UIBuildingPreview>()
            .Single(preview => preview.name == "MINE").gameObject;
        item.SendMessage("OnClick");
        var popup = PopUpController.Instance.getActivePopUp().GetComponent<AstroLords.Buildings.View.UpgradeBuildingView>();
        Assert.True(popup != null && popup.Building == null); // a construction, not an upgrade
        Assert.Contains(popup.GetComponentsInChildren<UISprite>(), icon => icon.name == "MINE"); // its branch icons, at level 0

        var hexes = new GameObject("Asteroid").AddComponent<HexBuilder>(); // the base screen's hex map
        hexes.Build(3);
        hexes.StartPlacing(EntityType.Mine); // as the popup's build button does through the shown asteroid
        hexes.GetHex(2, 2).SendMessage("OnClick");
        PopUpController.Instance.getActivePopUp().GetComponent<BuildingSelectPlaceView>().OnBuildPressed();
        Assert.Equal((int)ServerCommand.BuildBuilding, _sent.GetInt("cmd"));
        Assert.Equal((int)EntityType.Mine, _sent.GetInt("type"));
        Reply("{\"building\": {\"id\": 41, \"buildingType\": 102, \"level\": 0, \"position\": {\"hexes\": [{\"line\": 2, \"linePosition\": 2}]}},"
            + " \"conveyer\": {\"line\": [{\"id\": 641, \"buildingId\": 41, \"processType\": \"CONSTRUCTION\", \"points\": 0}], \"queue\": []}}");

        Assert.Equal(Assets.Scripts.Datatypes.ProcessType.CONSTRUCTION, PlayerModel.CurrPlayer.GetBaseModel(1).GetBuildingById(41).CurrentProcessType);
        Assert.Equal("2;2", PlayerModel.CurrPlayer.GetBaseModel(1).GetBuildingById(41).Positions[0].ToString());
    }

    // The asteroid panel's arrow shows the next base, and a click on the panel opens that asteroid's popup.
    [Fact]
    public void TheAsteroidPanelsArrowShowsTheNextBaseAndItsClickOpensTheAsteroidPopup()
    {
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton();
        var panel = new GameObject("AsteroidSelectionPanelView").AddComponent<AstroLords.Base.AsteroidSelectionPanelView>();
        panel.OnNextPressed();
        Assert.Equal(1, Assets.Scripts.Base.Logic.BaseModel.CurrentIndexBase);

        panel.SendMessage("OnClick");
        Assert.NotNull(PopUpController.Instance.getActivePopUp().GetComponent<AstroLords.Buildings.View.AsteroidPopup>());
        panel.OnPreviousPressed();
        Assert.Equal(0, Assets.Scripts.Base.Logic.BaseModel.CurrentIndexBase);
    }
}
