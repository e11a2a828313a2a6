/*
 * Exercises the hangar's jobs from end to end: starbase cannons and cards, ship shells and
 * minibots, captain cards, training, skills, feeding, dismissal, purchases and fraction sync.
 * Every test logs in through BaseLogin, triggers a service, controller or popup, checks the
 * command caught by NetworkCommandsProcessor.onCommandSent, then answers it with Reply or a push
 * and checks the player model. _sent keeps the latest command and _all every command in order.
 * Tests that need the hangar scene register its construction with StandInEngine and load it
 * through Scene; Dispose clears the hook, the facade singleton and the lord level table and logs
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.Cards;
using AstroLords.Hangar;
using AstroLords.Shop;
using AstroLords.UI;
using AstroLords.UI.Hangar;
using UnityEngine;
using Xunit;

// Jobs of the hangar, ships, cards, lords, the starbase's cannons and cards, training, buffs and fractions, on the
// stand-in's data and ServerReady (BaseLogin): captains (lords 1 and 2) on base 1, stored cards, shells, minibots and some deuterium.
[Collection("Engine")]
public class HangarJobTests : IDisposable
{
    /// <summary>
    /// Every command sent since login, in order; lookups such as
    /// _all.Last(ServerCommand.HangarGetLords) find a request that was not the latest.
    /// </summary>
    private readonly List<CommandData> _all = new List<CommandData>();
    /// <summary>
    /// The latest command sent; Reply always answers this one.
    /// </summary>
    private CommandData _sent;

    public HangarJobTests()
    {
        // Logs in with the login data unchanged.
        LogIn(text => text);
    }

    /// <summary>
    /// edit receives the login text and returns the text to use, as when one test cuts the base's
    /// microchips to 1.
    /// </summary>
    private void LogIn(Func<string, string> edit)
    {
        BaseLogin.LogIn(edit);
        if (PopUpController.Instance == null) AppFacade.DestroyMonoSingleton(); // one an earlier test left went with the engine's objects
        // The hook is set only after login, so commands sent during login reach neither _sent nor
        // _all.
        NetworkCommandsProcessor.onCommandSent = data => { _sent = data; _all.Add(data); };
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        AppFacade.DestroyMonoSingleton();
        // Several tests build ConfigLord with their own level tables; clearing keeps one test's
        // levels from reaching the next.
        ConfigLord.LevelDictionary.Clear();
        BaseLogin.LogOut();
    }

    // The reply to the last request: the JSON given, or the stand-in's data file of that name.
    private void Reply(string jsonOrFile) { BaseLogin.Answer(_sent, jsonOrFile); }

    /// <summary>
    /// Level 1 consumes 3600 microchips per hour, one a second, with no experience required.
    /// </summary>
    private const string LordsEatingAMicrochipASecond = "{\"nameMaxLength\": 20, \"PriceWithScience\": {}, \"PriceWithoutScience\": {}, \"levelsConfig\": {"
        + "\"1\": {\"consumeMicrochipsPerHour\": 3600, \"requirements\": {\"experience\": 0}}}}";

    private static LordInfo Lord(long id) { return PlayerModel.CurrPlayer.GetGeneralById(id, false); }

    private static GameObject ActivePopUp { get { return PopUpController.Instance.getActivePopUp(); } }

    // The editor's wiring of a serialized plain object's fields: a blank child per engine-object field, no array items.
    private static void Wire(object view)
    {
        // Only null fields are filled: arrays get empty arrays, GameObject fields a new child of
        // "Hangar", and Component fields a component placed at "Hangar/" plus the field name.
        // Fields of other types stay null.
        foreach (FieldInfo field in view.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (field.GetValue(view) != null) continue;
            if (field.FieldType.IsArray) field.SetValue(view, Array.CreateInstance(field.FieldType.GetElementType(), 0));
            else if (field.FieldType == typeof(GameObject)) field.SetValue(view, new GameObject(field.Name) { transform = { parent = StandInEngine.Find("Hangar").transform } });
            else if (typeof(Component).IsAssignableFrom(field.FieldType)) field.SetValue(view, StandInEngine.Place(field.FieldType, "Hangar/" + field.Name));
        }
    }

    // The hangar scene as the base's hangar button loads it: its UI object holds the hangar's controllers and the
    // scene controller its facade finds there (UINotificationController), which makes that object the facade's receiver.
    private static HangarUiController OpenHangar()
    {
        // The builder runs when the scene loads. It places the camera, protection buttons,
        // notification controller, popup controller and UI controller, then wires the private
        // _view of a HangarController, all on "Hangar".
        StandInEngine.RegisterScene(Scene.Hangar, () =>
        {
            StandInEngine.Place<SwitchableCameraManager>("Main Camera");
            StandInEngine.Place<hangarProtectionButtons>("HangarProtectionButtons");
            StandInEngine.Place<UINotificationController>("Hangar");
            StandInEngine.Place<PopUpController>("Hangar");
            StandInEngine.Place<HangarUiController>("Hangar");
            StandInEngine.Place<HangarView2>("HangarView2");
            Wire(typeof(HangarController).GetField("_view", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StandInEngine.Place<HangarController>("Hangar")));
        });
        Scene.LoadScene(Scene.Hangar);
        // Waits up to 10 for the scene name to change and HangarUiController.Instance to exist,
        // then runs two more frames.
        Assert.True(StandInEngine.RunUntil(() => Scene.CurrentSceneName == Scene.Hangar && HangarUiController.Instance != null, 10f));
        StandInEngine.RunFrames(2, 0.02f);
        BindingHangarModel.Instance.currentLordIndex = 0; // the first captain, as the hangar's pick would (it stops at the asteroid's missing art)
        // Confirms that index 0 is the captain with id 1, whom the other assertions read as
        // Lord(1).
        Assert.Equal(1, BindingHangarModel.Instance.currentLord.Id);
        return HangarUiController.Instance;
    }

    private static IReadonlyStarbaseModel Starbase { get { return PlayerModel.CurrPlayer.GetBaseModel(1).Starbase; } }

    private static void RunFor(long milliseconds)
    {
        // Runs until ServerTick passes its start value plus the given amount, then one more 0.02
        // frame. Example: RunFor(350) from tick T stops at the first tick above T + 350.
        long end = AppGlobalVariables.ServerTick + milliseconds;
        StandInEngine.RunUntil(() => AppGlobalVariables.ServerTick > end, 5f, 0.05f);
        StandInEngine.Frame(0.02f);
    }

    [Fact]
    public void ShellsLoadedOnAStarbaseCannonAddUpAndUnloadingTakesThemOff()
    {
        // Loading 5 and then 3 hedgehogs on cannon 0 of base 1 adds up to 8.
        HangarService.Instance.SetStarbaseWeapon(1, 0, EntityType.Hedgehog, 5);
        Assert.Equal((int)ServerCommand.StarbaseSetWeapon, _sent.GetInt("cmd"));
        Reply("{}");
        HangarService.Instance.SetStarbaseWeapon(1, 0, EntityType.Hedgehog, 3);
        Reply("{}");
        // A negative count is sent as StarbaseUnSetWeapon with its size as the quantity, 2,
        // leaving 8 - 2 = 6.
        HangarService.Instance.SetStarbaseWeapon(1, 0, EntityType.Hedgehog, -2);
        Assert.Equal((int)ServerCommand.StarbaseUnSetWeapon, _sent.GetInt("cmd"));
        Assert.Equal(2, _sent.GetInt("quantity"));
        Reply("{}");

        Assert.Equal(EntityType.Hedgehog, Starbase.GetCannonByIndex(0).weaponType);
        Assert.Equal(6, Starbase.GetCannonByIndex(0).quantity);
    }

    [Fact]
    public void ACardPutOnTheStarbaseLeavesTheStoreAndTheClientTickTakesItOffWhenItsTimeIsUp()
    {
        // Card 5 leaves the player's store for the starbase's card holder once the reply comes.
        HangarService.Instance.StarbaseChangeCard(new EnhancementSlot(PlayerModel.CurrPlayer.GetCard(5), true));
        Assert.Equal((int)ServerCommand.StarbaseSetCard, _sent.GetInt("cmd"));
        Reply("{}");
        Assert.NotNull(Starbase.CardsHolder.GetCard(5));
        Assert.Null(PlayerModel.CurrPlayer.GetCard(5));

        // 350 on the server tick is past the card's time in the login data, so the client tick
        // removes it.
        RunFor(350);

        Assert.Null(Starbase.CardsHolder.GetCard(5));
    }

    [Fact]
    public void ATrainingIsPaidPerIntervalAndTheClientTickFinishesItWithTheExperienceAndLevel()
    {
        // Level 2 needs 20 experience; training costs 3 deuterium per 200 interval.
        new ConfigLord(JobConfigs.Json("{\"nameMaxLength\": 20, \"PriceWithScience\": {}, \"PriceWithoutScience\": {}, \"levelsConfig\": {"
            + "\"1\": {\"requirements\": {\"experience\": 0}}, \"2\": {\"requirements\": {\"experience\": 20}}}}"));
        new ConfigLordExperience(JobConfigs.Json("{\"timedExperiences\": [], \"experiences\": {\"ARENA_FIRST_BATTLE_DEFAULT\": {\"factor\": 1},"
            + " \"TRAINING\": {\"base\": 10, \"multiplier\": 1, \"factor\": 1}}, \"training\": {\"interval\": 200, \"pricePerInterval\": {\"DEUTERIUM\": 3}, \"intervalsMaxCount\": 24}}"));
        StandInEngine.Place<FlurryController>("FlurryController"); // the game's scene holds it; a level-up reports to it
        LordInfo lord = PlayerModel.CurrPlayer.GetGeneralById(1);
        bool? started = null;

        // Two intervals are requested, so 2 × 3 deuterium is taken from the 10 held.
        GeneralTrainingController.Instance.SendHangarTraining(lord, 2, ok => started = ok);
        Assert.Equal((int)ServerCommand.HangarStartTraining, _sent.GetInt("cmd"));
        Reply("{}");
        Assert.True(started);
        Assert.Equal(10 - 2 * 3, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));

        // 450 is past the two intervals of 200, so the training finishes; the expected 22
        // experience is over level 2's 20.
        RunFor(450);

        Assert.Null(lord.Training);
        Assert.Equal((10 + 1) * 2, lord.exp);
        Assert.Equal(2, lord.level);
    }

    [Fact]
    public void BuffsTheServerSendsCompressedRaiseTheBasesCapacity()
    {
        // The main building's 500 and the buff of the stand-in's ServerReady.
        Assert.Equal(500 + 200, PlayerModel.CurrPlayer.GetBaseModel(1).GetStorageCapacity(EntityCategory.Shell));
    }

    [Fact]
    public void TheCaptainsStatisticsTabShowsHisSkillsBuffsByCategory()
    {
        // Opens the captain popup for lord 1 and shows its statistics tab, whose buff categories
        // carry titled labels.
        CaptainView.OnCaptainPressed(Lord(1));
        ActivePopUp.GetComponent<CaptainPopup>().OnStatisticsTabShown();

        Assert.Contains("statistics_SHIP_title", ActivePopUp.GetComponentsInChildren<BuffsCategoryView>().Select(v => v.transform.Find("_title").GetComponent<UILabel>().text));
    }

    [Fact]
    public void CaptainsOnTheBaseEatItsMicrochipsOnTheClientTick()
    {
        new ConfigLord(JobConfigs.Json(LordsEatingAMicrochipASecond));
        int chips = PlayerModel.CurrPlayer.GetBaseModel(1).EntitiesCountOnBase(EntityType.Microchip);

        // Six frames of 0.2 span 1.2 of game time, enough for one microchip per captain at one a
        // second.
        StandInEngine.RunFrames(6, 0.2f);

        Assert.Equal(chips - 2, PlayerModel.CurrPlayer.GetBaseModel(1).EntitiesCountOnBase(EntityType.Microchip)); // one each for lords 1 and 2
        Assert.False(Lord(1).IsHungry);
    }

    [Fact]
    public void ACaptainLeftWithoutMicrochipsLosesOnlyHisOwnSkillBuffs()
    {
        // Logs in again with the base's microchips cut from 500 to 1, so only one captain can be
        // fed.
        BaseLogin.LogOut();
        LogIn(text => text.Replace("\"MICROCHIP\": 500", "\"MICROCHIP\": 1"));
        new ConfigLord(JobConfigs.Json(LordsEatingAMicrochipASecond));
        int fedLimit = Lord(1).ship.minibotLimit, hungryLimit = Lord(2).ship.minibotLimit; // PILOTING_1 gives each captain 50

        StandInEngine.RunFrames(6, 0.2f); // lord 1 eats the last microchip, lord 2 goes hungry

        Assert.True(Lord(2).IsHungry);
        // Only the hungry captain loses the 50 from his skill; the fed one keeps his full limit.
        Assert.Equal(hungryLimit - 50, Lord(2).ship.minibotLimit);
        Assert.Equal(fedLimit, Lord(1).ship.minibotLimit);
    }

    [Fact]
    public void ABattlesExperienceRaisesTheCaptainsLevelAndShowsTheLevelUp()
    {
        // Level 2 needs 50 experience, which the first entry of the FinishBattle data brings lord
        // 1.
        new ConfigLord(JobConfigs.Json("{\"nameMaxLength\": 20, \"PriceWithScience\": {}, \"PriceWithoutScience\": {}, \"levelsConfig\": {"
            + "\"1\": {\"requirements\": {\"experience\": 0}}, \"2\": {\"requirements\": {\"experience\": 50}}}}"));
        StandInEngine.Place<FlurryController>("FlurryController");

        GeneralController.AddExperianceFromEndOfFightCommand((CommandData)BaseLogin.Reply(BaseLogin.DataFile("FinishBattle")).GetArray("data")[0]);

        Assert.Equal(2, Lord(1).level);
        Assert.Equal(50, Lord(1).exp);
        Assert.NotNull(ActivePopUp.GetComponent<GeneralLevelUpPopup>());
    }

    private static int Deuterium { get { return PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium); } }

    // The hangar as the host places it: the shown captain's observer (GeneralObserver) unloads all his shells in one batch (9999).
    [Fact]
    public void UnloadAllTakesTheShownCaptainsShellsOffHisShip()
    {
        DLC.Instance.Init(); // the bundles' loader, which the login starts (LoginController) and the hangar's asteroid comes from
        Scene.LoadScene(Scene.Hangar);
        Assert.True(StandInEngine.RunUntil(() => Scene.CurrentSceneName == Scene.Hangar && HangarUiController.Instance != null, 10f));
        StandInEngine.RunFrames(2, 0.02f);

        // The unload-all message goes to the General object under HangarUiController, which sends
        // its unloads in a batch.
        StandInEngine.Find("HangarUiController/General").SendMessage("OnUnloadAllShellsPressed");
        // The unload is the first command inside the batch's "commands" array.
        CommandData unload = (CommandData)_sent.GetArray("commands")[0];
        Reply("{}");
        BaseLogin.Push("GeneralChangeNotificationShellsUnloaded");

        Assert.Equal((int)ServerCommand.HangarUnsetWeapon, unload.GetInt("cmd"));
        Assert.Equal(5, unload.GetInt("quantity"));
        Assert.Equal(0, Lord(1).ship.GetWeaponQuantity(0));
        Assert.Equal(55, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Missile, 1));
        Application.LoadLevel(Scene.UnitTest); // out of the hangar, whose captains panel can't log out
        StandInEngine.RunFrames(2, 0.02f);
    }

    [Fact]
    public void ShellsAndMinibotsPutOnAShipShowOnItWhenTheShipChangedPushComes()
    {
        OpenHangar();
        // Takes the first storage slot holding missiles, across all categories and rows.
        StorageSlot missiles = BindingHangarModel.Instance.storageStruct.allSlots.SelectMany(c => c.rows).SelectMany(r => r)
            .First(slot => slot.weaponType == EntityType.Missile);
        var item = StandInEngine.Place<DragDropSlotItem>("Hangar/Store/Missiles");
        // Binds the placed item to that slot, as a drag item would hold it.
        item.DataChanged(item.Key, missiles);
        Assert.True(HangarFacade.dragDropController.ShowAutomaticTargetTransactionWindow(item)); // a double click on the stored shells
        ActivePopUp.GetComponent<WeaponTransactionView>().PerformTransactionClick();
        CommandData load = _sent;
        Reply("{}");
        var answers = new List<bool>();
        // Both callbacks add to answers, in the order of the minibot load and then the shell
        // removal.
        ShipHangarController.AddMinibotsToShip(1, 5, answers.Add);
        CommandData bots = _sent;
        Reply("{}");
        ShipHangarController.RemoveAllShellsFromShip(1, answers.Add);
        CommandData batch = _sent;
        Reply("{}");
        // The ship changes only when the push comes, after all three replies.
        BaseLogin.Push("GeneralChangeNotification");

        Assert.Equal(new[] { (int)ServerCommand.HangarSetWeapon, (int)ServerCommand.HangarSetShipBots, (int)ServerCommand.CommandsBatch },
            new[] { load.GetInt("cmd"), bots.GetInt("cmd"), batch.GetInt("cmd") });
        Assert.Equal("MISSILE", load.GetString("weaponType"));
        Assert.Equal(25, load.GetInt("quantity")); // half the store, as the popup opens
        Assert.Equal(new[] { true, true }, answers);
        Assert.Equal(10, Lord(1).ship.GetWeaponQuantity(0));
        Assert.Equal(15, Lord(1).ship.minibotCurrent);
        Assert.Equal(45, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Missile, 1));
    }

    [Fact]
    public void AWeaponOfInfiniteAmmoDroppedOnAShipSlotIsSentAsInfinite()
    {
        var infinite = new CommandData();
        infinite.SetInt("type", (int)EntityType.Bazooka);
        infinite.SetInt("quantity", -1);
        // LOAD_LIMIT is static; it is set here so the ship's holder has a limit at all.
        HangarWeaponHolder.LOAD_LIMIT = 100;
        var ship = new HangarWeaponHolder();

        ship.CopyWeaponData(0, new HangarWeapon(infinite)); // as the hangar panel's drop does

        // Checks that the -1 of infinite ammo is serialized as it stands and is not capped to
        // LOAD_LIMIT.
        Assert.Equal(-1, ((CommandData)ship.Serialize()[0]).GetInt("quantity"));
    }

    [Fact]
    public void ShellsDraggedFromAShipSlotOfTheCaptainPopupToTheStorageAreUnloadedByTheTypedCount()
    {
        CaptainPopup.ShowPopup(Lord(1)); // its ship's slot 0 holds 5 missiles
        Transform popup = ActivePopUp.transform;
        // Dragging slot 0 onto the storage surface opens the transaction popup with an input
        // field.
        Host.Program.Drag(popup.Find("_captainView/_shipView/_slots0").gameObject, popup.Find("_storageDropSurface").gameObject);
        // The input gets focus so the typed text goes into it.
        UICamera.selectedObject = ActivePopUp.transform.Find("_input").gameObject;
        StandInEngine.TypeText("\b2"); // over the 5 it shows
        StandInEngine.RunFrames(1, 0.02f);
        ActivePopUp.GetComponent<WeaponTransactionView>().PerformTransactionClick();

        Assert.Equal((int)ServerCommand.HangarUnsetWeapon, _sent.GetInt("cmd"));
        // The unload names slot 0 and the typed 2.
        Assert.Equal(new[] { 0, 2 }, new[] { _sent.GetInt("slotId"), _sent.GetInt("quantity") });
    }

    [Fact]
    public void MinibotsOverTheLimitDraggedFromTheCaptainPopupToTheStorageAreUnloaded()
    {
        CaptainPopup.ShowPopup(Lord(2)); // 55 minibots over his limit of 50
        Transform popup = ActivePopUp.transform;
        Host.Program.Drag(popup.Find("_captainView/_shipView/_minibots").gameObject, popup.Find("_storageDropSurface").gameObject);
        UICamera.selectedObject = ActivePopUp.transform.Find("_input").gameObject;
        // A backspace clears the shown count and 5 is typed in its place.
        StandInEngine.TypeText("\b5");
        StandInEngine.RunFrames(1, 0.02f);
        ActivePopUp.GetComponent<WeaponTransactionView>().PerformTransactionClick();
        Assert.Equal(new[] { (int)ServerCommand.HangarUnsetShipBots, 5 }, new[] { _sent.GetInt("cmd"), _sent.GetInt("quantity") });
        Reply("{}");
        BaseLogin.Push("GeneralChangeNotificationMinibotsUnloaded");

        // The ship drops to his limit of 50 and the store counts 45 minibots on base 1.
        Assert.Equal(new[] { 50, 45 }, new[] { Lord(2).ship.minibotCurrent, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minibot, 1) });
    }

    [Fact]
    public void ACardPutOnACaptainFromItsPopupLeavesTheStoreAndTakingItOffBringsItBack()
    {
        CardModel relic = PlayerModel.CurrPlayer.GetCard(6);
        SetUnsetCardPopup.Show(relic, Lord(1));
        // The same popup and button set the card the first time; once the card is on the captain,
        // a second press unsets it.
        ActivePopUp.GetComponent<SetUnsetCardPopup>().OnSetPressed();
        Assert.Equal((int)ServerCommand.HangarSetArtifact, _sent.GetInt("cmd"));
        Reply("{}");
        Assert.NotNull(Lord(1).GetCard(6));
        Assert.Null(PlayerModel.CurrPlayer.GetCard(6));

        SetUnsetCardPopup.Show(relic, Lord(1));
        ActivePopUp.GetComponent<SetUnsetCardPopup>().OnSetPressed();
        Assert.Equal((int)ServerCommand.HangarUnsetArtifact, _sent.GetInt("cmd"));
        Reply("{}");

        Assert.Null(Lord(1).GetCard(6));
        Assert.NotNull(PlayerModel.CurrPlayer.GetCard(6));
    }

    [Fact]
    public void AContractAppliedFromItsPopupInTheHangarProlongsTheOfficerAndIsUsedUp()
    {
        OpenHangar();
        var officer = (OfficerModel)PlayerModel.CurrPlayer.GetCard(8);
        var contract = (ContractModel)PlayerModel.CurrPlayer.GetCard(9);
        long duration = officer.Duration;

        // The prefab is built by hand, given a BoxCollider on its item prefab, deactivated and
        // registered as a resource at the path the hangar's popups load from.
        GameObject prefab = StandInEngine.Place<ContractApplyPopupView>("Prefabs/PopupContractApply").gameObject; // its art is missing
        prefab.transform.Find("_identifiableItemPrefab").gameObject.AddComponent<BoxCollider>();
        prefab.SetActive(false);
        StandInEngine.AddResource(PopUpController.UIPath + "Hangar/PopupContractApply", prefab);

        // The officer slot lists this contract as the one applicable to it.
        ContractApplyPopupView.Show(new ContractSlot(contract, new OfficerSlot(officer, true, new[] { contract })));
        ActivePopUp.GetComponent<ContractApplyPopupView>().OnApplyPressed();
        Assert.Equal((int)ServerCommand.HangarApplyContractStore, _sent.GetInt("cmd"));
        Reply("{}");

        // The officer's duration grows by 3600000 and the contract card is gone from the store.
        Assert.Equal(duration + 3600000, officer.Duration);
        Assert.Null(PlayerModel.CurrPlayer.GetCard(9));
    }

    [Fact]
    public void BuyingThePremiumShipInTheHangarPaysItsPriceAndChangesTheShip()
    {
        OpenHangar();

        HangarUiController.BuyPremiumShip(Lord(1));
        Assert.Equal((int)ServerCommand.BuyPremiumShip, _sent.GetInt("cmd"));
        Reply("{}");

        // The premium ship costs 5 of the 10 deuterium; the purchase is followed by a
        // HangarGetLords sync.
        Assert.Equal(10 - 5, Deuterium);
        Assert.Equal(ShipType.PREMIUM_SCOUT, Lord(1).ship.shipType);
        Assert.Equal((int)ServerCommand.HangarGetLords, _sent.GetInt("cmd"));
    }

    [Fact]
    public void OpeningTheSurpriseCardPaysItsPriceAndStoresWhatItHeld()
    {
        Assert.Equal(1, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Surprise));
        // The surprise needs a spending confirmation before ProfileActivateSerprise is sent.
        InventorySlot.OnActivateSurprizeClick();
        ActivePopUp.GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        Assert.Equal((int)ServerCommand.ProfileActivateSerprise, _sent.GetInt("cmd"));
        // The reply comes from the data file of that name and stores card 11.
        Reply("ProfileActivateSerprise");

        Assert.Equal(10 - 2, Deuterium);
        Assert.Equal(0, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Surprise));
        Assert.NotNull(PlayerModel.CurrPlayer.GetCard(11));
    }

    [Fact]
    public void ASoldStoredCardLeavesTheStoreForItsSellPrice()
    {
        ShopController2.Instance.SendSellToShopItemRequest(1, EntityType.Improve, 1, 5, "armor", CurrencyType.CREDITS);
        // The request carries the card's id, 5; the expected 50 CreditsDiscount is the sell price.
        Assert.Equal(5, _sent.GetLong("id"));
        Reply("{}");

        Assert.Null(PlayerModel.CurrPlayer.GetCard(5));
        Assert.Equal(50, PlayerModel.CurrPlayer.EntitiesCount(EntityType.CreditsDiscount));
    }

    [Fact]
    public void SelfRepairAnswersHowManyMissionsItMendedAndThenSyncsEverything()
    {
        // A popup opens on the reply, and a ServerReady must be sent within 10 for the full sync.
        SelfRepairingController.Perform(null);
        Assert.Equal((int)ServerCommand.MissionEraseInteraction, _sent.GetInt("cmd"));
        Reply("MissionEraseInteraction");

        Assert.NotNull(ActivePopUp);
        Assert.True(StandInEngine.RunUntil(() => _all.Last(ServerCommand.ServerReady) != null, 10f, 0.1f));
    }

    [Fact]
    public void LearningASkillRaisesItsLevelSpendsItsPointsAndSyncsTheLords()
    {
        // GUNNERY at level 0 in the weapon tree, linked to lord 1, who has 2 free points.
        var gunnery = new SkillInfo(TreeSkillCategory.WEAPON, "GUNNERY", 0) { lord = Lord(1) };

        HangarUiController.LearnSkillClick(gunnery, Lord(1), null);
        Assert.Equal((int)ServerCommand.HangarLearnLordSkill, _sent.GetInt("cmd"));
        Reply("{}");

        Assert.Equal(1, Lord(1).weaponSkills.skills.Find(s => s.Name == "GUNNERY").Level);
        Assert.Equal(2 - 1, Lord(1).freeSkillPoints);
        Assert.Equal((int)ServerCommand.HangarGetLords, _sent.GetInt("cmd"));
    }

    [Fact]
    public void ADismissedCaptainIsPaidOffAndLeavesWithTheLordsSync()
    {
        bool? dismissed = null;
        // Dismissing captain 2 sends FireGeneral. The later HangarGetLords is answered from its
        // data file, which no longer holds him.
        GeneralController.DismissCaptain(2, ok => dismissed = ok);
        Assert.Equal((int)ServerCommand.FireGeneral, _sent.GetInt("cmd"));
        Reply("{}");
        BaseLogin.Answer(_all.Last(ServerCommand.HangarGetLords), "HangarGetLords");

        Assert.True(dismissed);
        // The payoff of 100 comes out of 1000 credits.
        Assert.Equal(1000 - 100, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits));
        Assert.Null(Lord(2));
        Assert.NotNull(Lord(1));
    }

    [Fact]
    public void ACancelledTrainingPaysPartOfItsPriceBackAndFreesTheCaptain()
    {
        LordInfo lord = Lord(1);
        bool? cancelled = null;
        // A training of 4 costs 4 deuterium with the login's lord config.
        GeneralTrainingController.Instance.SendHangarTraining(lord, 4, ok => { });
        Reply("{}");
        Assert.Equal(10 - 4, Deuterium);

        GeneralTrainingController.Instance.SendHangarCancelTraining(lord, ok => cancelled = ok);
        Assert.Equal((int)ServerCommand.HangarCancelTraining, _sent.GetInt("cmd"));
        Reply("{}");

        Assert.True(cancelled);
        Assert.Null(lord.Training);
        // Cancelling returns 2 of the 4 spent, leaving 8.
        Assert.Equal(10 - 4 + 2, Deuterium);
    }

    [Fact]
    public void TheFractionComesWithServerReadyAndChangesWithItsSync()
    {
        Assert.Equal("ALPHA", PlayerModel.CurrPlayer.Fraction.Name);

        SyncCommand.SendUpdateFraction();
        // A partial sync whose data holds only a fraction changes the player's fraction from ALPHA
        // to BETA.
        Reply("{\"isPartial\": true, \"data\": [{\"fraction\": {\"name\": \"BETA\"}}]}");

        Assert.Equal("BETA", PlayerModel.CurrPlayer.Fraction.Name);
    }
}
