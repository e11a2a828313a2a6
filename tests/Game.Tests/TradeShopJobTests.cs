/*
 * Exercises the market (TradeController), the shop (ShopController2) and premium services,
 * starting from BaseLogin.LogIn and recording every outgoing command through
 * NetworkCommandsProcessor.onCommandSent. Each test drives a controller or a popup, answers the
 * recorded request with BaseLogin.Answer or pushes a notification with BaseLogin.Push, then checks
 * the sent fields and the player's counts. The asserts assume the login leaves 1000 credits, 1000
 * minerals and 10 deuterium. Dispose unhooks the recorder, pulls the server time back to the
 * client tick and logs out, so one test's clock shift or session does not reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Configs;
using AstroLords.Domain.OortCloud;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Shop;
using AstroLords.UI;
using AstroLords.UI.DailyPrize;
using AstroLords.UI.Oort;
using UnityEngine;
using Xunit;

// Jobs of the market, the shop, premium services and the daily prize, on the state the stand-in's
// ServerReady leaves (BaseLogin) and its configs.
[Collection("Engine")]
public class TradeShopJobTests : IDisposable
{
    /// <summary>
    /// Filled by the onCommandSent hook set in the constructor.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();

    /// <summary>
    /// The hook is set after LogIn returns, so anything sent during LogIn is not recorded.
    /// </summary>
    public TradeShopJobTests()
    {
        BaseLogin.LogIn();
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        AppGlobalVariables.SyncWithServerTime(AppGlobalVariables.ClientTick); // a test that moved the server time
        BaseLogin.LogOut();
    }

    /// <summary>
    /// Returns the newest recorded command of that type, or null if there is none; several asserts
    /// rely on the null.
    /// </summary>
    private CommandData Last(ServerCommand cmd) { return _sent.FindLast(c => c.GetServerCommand() == cmd); }

    private static int Credits { get { return PlayerModel.CurrPlayer.EntitiesCount(EntityType.Credits); } }
    /// <summary>
    /// Minerals are read through the overload taking 1, while Credits use the single-argument
    /// overload.
    /// </summary>
    private static int Minerals { get { return PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1); } }

    // Opens the market screen as the base's market button does and answers its request with the lots given.
    private TradeController OpenMarket(string lots)
    {
        // The lots argument is a JSON fragment spliced into the single market object for baseId 1.
        // For example, "\"purchaseLots\": []" gives an empty market.
        TradeController trade = StandInEngine.Place<TradeController>("UI Root/Trade");
        StandInEngine.RunFrames(2, 0.02f); // the base is selected on the next frame
        // The market request only exists after the frames above, so it is looked up only now.
        BaseLogin.Answer(Last(ServerCommand.TradeGetMarket), "{\"data\": [{\"baseId\": 1, \"extraLots\": 0, " + lots + "}]}");
        return trade;
    }

    [Fact]
    public void BuyingFromAMarketLotPaysForTheBoughtPacksAndLeavesTheRestOfTheLot()
    {
        // The lot's base id 9 is different from the player's base 1. The location assert below
        // checks that the lot's own base is the one sent.
        TradeController trade = OpenMarket("\"purchaseLots\": [{\"id\": 5, \"type\": \"MINERALS\", \"price\": 2, \"quantity\": 100, \"username\": \"Seller\", \"base\": {\"id\": 9}}]");
        PurchaseTradeLotInfo lot = trade.model.CurrentMarket.purchaseLotsMap[EntityType.Minerals].Single();
        var purchase = new PurchasePopUpData(lot) { currentQuantity = 35 };

        trade.OnProcessPurchase(purchase);
        CommandData sent = Last(ServerCommand.TradeMakePurchase);
        BaseLogin.Answer(sent, "{}");

        // 35 was requested and 30 goes out. At price 2 this costs 60 credits, gives 30 minerals,
        // and leaves 100 - 30 = 70 in the lot.
        Assert.Equal(30, sent.GetLong("quantity"));
        Assert.Equal(9, sent.GetCommandData("location").GetLong("baseId"));
        Assert.Equal(1000 - 60, Credits);
        Assert.Equal(1000 + 30, Minerals);
        Assert.Equal(70, lot.quantity);
    }

    [Fact]
    public void APurchaseDearerThanTheCreditsIsRefusedWithoutASend()
    {
        // 60 minerals at price 20 would cost 1200, more than the 1000 credits, so nothing is sent
        // and no credits are taken.
        TradeController trade = OpenMarket("\"purchaseLots\": [{\"id\": 5, \"type\": \"MINERALS\", \"price\": 20, \"quantity\": 100}]");
        var purchase = new PurchasePopUpData(trade.model.CurrentMarket.purchaseLotsMap[EntityType.Minerals].Single()) { currentQuantity = 60 };

        trade.OnProcessPurchase(purchase);

        Assert.Null(Last(ServerCommand.TradeMakePurchase));
        Assert.Equal(1000, Credits);
    }

    [Fact]
    public void ASellingLotTakesItsQuantityAndTaxFromTheBaseAndCancellingItGivesTheQuantityBack()
    {
        TradeController trade = OpenMarket("\"purchaseLots\": []");
        var sale = new SalePopUpData(EntityType.Minerals, trade.model.CurrentBase) { currentQuantity = 100, currentPrice = 30 };
        bool? created = null;

        // The reply's lotId of 77 becomes the id of the new selling lot, which is then cancelled.
        trade.OnSellClick(sale, ok => created = ok);
        CommandData sell = Last(ServerCommand.TradeAddMarketLot);
        BaseLogin.Answer(sell, "{\"data\": {\"lotId\": 77}}");
        int afterSale = Minerals;
        SellingTradeLotInfo lot = trade.model.CurrentMarket.sellingLotsMap[EntityType.Minerals].Single();
        trade.OnCancelLotClick(lot);
        BaseLogin.Answer(Last(ServerCommand.TradeCancelMarketLot), "{}");

        Assert.True(created);
        Assert.Equal(100, sell.GetInt("quantity"));
        // Listing 100 minerals removes those 100 plus a tax of 10. Cancelling returns only the
        // 100, so the tax stays spent.
        Assert.Equal(1000 - 100 - 10, afterSale);
        Assert.Equal(77, lot.id);
        Assert.Equal(1000 - 10, Minerals);
    }

    [Fact]
    public void AnAutoPurchaseSlotPaysItsPacksUpFrontAndAnAutoPurchasePushAddsTheBoughtResources()
    {
        TradeController trade = OpenMarket("\"purchaseLots\": []");
        var order = new AutoPurchasePopUpData(EntityType.Minerals, trade.model.CurrentBase) { currentQuantity = 50, currentPrice = 4 };

        trade.OnMakeAutoPurchaseClick(order);
        // Placing the order takes 50 × 4 / 10 = 20 credits up front. The reply stores the slot's
        // price as 0.4.
        BaseLogin.Answer(Last(ServerCommand.TradeAddAutoPurchaseSlot), "{\"data\": {\"id\": 3, \"type\": " + (int)EntityType.Minerals + ", \"quantity\": 50, \"price\": 0.4, \"purchasedQuantity\": 0}}");
        // The push names slot 3. It adds its 20 minerals to the player and counts them as
        // purchased on that slot.
        BaseLogin.Push(ServerCommand.TradeNotificationAutoPurchase, "{\"purchases\": [{\"slotId\": 3, \"baseId\": 1, \"type\": \"MINERALS\", \"quantity\": 20, \"lastBuyerUserName\": \"Seller\"}]}");

        Assert.Equal(1000 - 50 * 4 / 10, Credits);
        Assert.Equal(1000 + 20, Minerals);
        Assert.Equal(20, trade.model.CurrentMarket.autoLotsMap[EntityType.Minerals].Single().purchasedQuantity);
    }

    [Fact]
    public void AtTheirLimitsTheMarketsAddButtonsSellMoreSlotsAsPremiumServicesAndTheLotsOneReloadsTheMarket()
    {
        string lot = "{\"id\": 8, \"type\": \"MINERALS\", \"price\": 3, \"quantity\": 50, \"purchasedQuantity\": 0}";
        // Five selling lots and two auto-purchase slots put both add buttons at their limits.
        TradeController trade = OpenMarket("\"sellingLots\": [" + string.Join(",", Enumerable.Repeat(lot, 5).ToArray()) + "], \"autoPurchaseSlots\": [" + lot + ", " + lot + "]");
        Assert.Equal(2, trade.model.AutoSlotsLimit); // the market building's buff

        // SendMessage calls the button handler by name. At the limit it opens a spending
        // confirmation for the premium service, and Yes sends ActivatePremiumService.
        trade.SendMessage("OnAddAutoPurchaseLotClick");
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(Last(ServerCommand.ActivatePremiumService), "{\"premiumService\": {\"id\": 7, \"name\": \"INCREASING_AUTO_PURCHASE_SLOTS_LIMIT\", \"endTime\": 4102444800000}}");
        Assert.Equal("INCREASING_AUTO_PURCHASE_SLOTS_LIMIT", Last(ServerCommand.ActivatePremiumService).GetString("name"));
        // Clearing the list means the later Last calls can only find the selling-slots activation
        // and the market reload that follows it.
        _sent.Clear();
        trade.SendMessage("OnAddSellingLotClick");
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(Last(ServerCommand.ActivatePremiumService), "{\"premiumService\": {\"id\": 8, \"name\": \"INCREASING_SELLING_SLOTS_LIMIT\", \"endTime\": 4102444800000}}");

        Assert.Equal("INCREASING_SELLING_SLOTS_LIMIT", Last(ServerCommand.ActivatePremiumService).GetString("name"));
        // The two services together take 5 of the 10 deuterium.
        Assert.Equal(10 - 3 - 2, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
        Assert.NotNull(Last(ServerCommand.TradeGetMarket));
    }

    [Fact]
    public void TheAutoPurchaseSlotsServiceBoughtAtTheLimitRaisesTheMarketsLimit()
    {
        string lot = "{\"id\": 8, \"type\": \"MINERALS\", \"price\": 3, \"quantity\": 50, \"purchasedQuantity\": 0}";
        TradeController trade = OpenMarket("\"autoPurchaseSlots\": [" + lot + ", " + lot + "]");

        trade.SendMessage("OnAddAutoPurchaseLotClick");
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        // Answered with no reply text. The assert shows the limit still goes from 2 to 3.
        BaseLogin.Answer(Last(ServerCommand.ActivatePremiumService));

        Assert.Equal(3, trade.model.AutoSlotsLimit); // ConfigPremiumServices: the service's buff adds 1
    }

    [Fact]
    public void ASalePushPaysTheProfitAndShrinksTheSoldLot()
    {
        TradeController trade = OpenMarket("\"sellingLots\": [{\"id\": 8, \"type\": \"MINERALS\", \"price\": 3, \"quantity\": 50}]");

        // Credits rise by the pushed profit of 60, and lot 8 drops from 50 to 30.
        BaseLogin.Push(ServerCommand.TradeNotificationSale, "{\"lotId\": 8, \"quantity\": 20, \"profit\": 60, \"lastBuyerUserName\": \"Buyer\"}");

        Assert.Equal(1000 + 60, Credits);
        Assert.Equal(30, trade.model.CurrentMarket.sellingLotsMap[EntityType.Minerals].Single().quantity);
    }

    /// <summary>
    /// One basic sector holding lot 11, which is 50 minerals.
    /// </summary>
    private const string ShopWithMinerals = "{\"shop\": {\"basics\": [{\"sector\": 1, \"lots\": [{\"id\": 11, \"type\": \"MINERALS\", \"quantity\": 50}]}], \"unique\": [], \"improves\": []}}";

    [Fact]
    public void BuyingAShopLotAddsWhatTheServerGaveAndPaysItsPriceAndTheLotLeavesTheShop()
    {
        ShopController2.Instance.SendUpdateRequest(null);
        BaseLogin.Answer(Last(ServerCommand.ShopGet), ShopWithMinerals);
        ShopLot lot = ShopModel2.Instance.GetLotById(11);

        ShopController2.Instance.SendBuyFromShopItemRequest(lot, 1, CurrencyType.CREDITS);
        CommandData buy = Last(ServerCommand.ShopBuy);
        // The reply carries only the resources. The 100 credits charged are taken by the client
        // without coming from either reply.
        BaseLogin.Answer(buy, "{\"resources\": {\"MINERALS\": 50}}");

        Assert.Equal(11, buy.GetLong("lotId"));
        Assert.Equal(1000 + 50, Minerals);
        Assert.Equal(1000 - 100, Credits);
        Assert.Null(ShopModel2.Instance.GetLotById(11));
    }

    [Fact]
    public void SellingToTheShopTakesTheResourcesAndPaysTheSellPriceAsCreditsDiscount()
    {
        // The CreditsDiscount rises by the same 300 that leaves the minerals.
        ShopController2.Instance.SendSellToShopItemRequest(1, EntityType.Minerals, 300, 0, null, CurrencyType.CREDITS);
        CommandData sell = Last(ServerCommand.ShopSell);
        BaseLogin.Answer(sell, "{}");

        Assert.Equal(300, sell.GetInt("value"));
        Assert.Equal(1000 - 300, Minerals);
        Assert.Equal(300, PlayerModel.CurrPlayer.EntitiesCount(EntityType.CreditsDiscount));
    }

    [Fact]
    public void TheSellPopupsSliderAtAThirdOfAFourLotSellsTwo()
    {
        ShopView2.Show();
        // The string "ShopGet" is passed as the reply rather than JSON.
        BaseLogin.Answer(Last(ServerCommand.ShopGet), "ShopGet");
        ShopSellLotPopup.Show(new ShopCountableLot(EntityType.Minerals, 4, true)); // as the storage's minerals slot does
        var popup = PopUpController.Instance.getActivePopUp().GetComponent<ShopSellLotPopup>();
        // The slider maps 0..1 onto 1..4, so 1/3 gives 1 + 3 × 1/3 = 2.
        popup.transform.Find("_quantitySlider").GetComponent<UISlider>().sliderValue = 1f / 3; // dragged: 1..4 over 0..1

        // OK opens a spending confirmation, and only its Yes sends ShopSell.
        popup.OnOkPressed();
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();

        Assert.Equal("2", popup.transform.Find("_countToSell").GetComponent<UILabel>().text);
        Assert.Equal(2, Last(ServerCommand.ShopSell).GetInt("value"));
    }

    [Fact]
    public void AnIntervalShopRefreshAnsweredWithAnErrorIsTriedAgainAfterTheNextInterval()
    {
        // Without a fresh controller, an unanswered refresh from an earlier test could block this
        // one.
        ShopController2._instance = null; // a fresh controller, as the game's start has: not one holding an earlier test's unanswered refresh
        long interval = ShopConfig.Instance.AssortmentUpdateInterval;
        // Moving the server time more than one interval ahead makes the next frame send ShopGet.
        AppGlobalVariables.SyncWithServerTime(AppGlobalVariables.ServerTick + interval + 1000); // as a reply's servt does
        StandInEngine.RunFrames(1, 0.02f);
        BaseLogin.Answer(Last(ServerCommand.ShopGet), "{\"success\": false, \"error\": \"INTERNAL_ERROR\"}");
        _sent.Clear();
        // After the error reply, two more frames at the same server time send no new request.
        StandInEngine.RunFrames(2, 0.02f);
        Assert.Null(Last(ServerCommand.ShopGet));

        // A second full interval brings the refresh back.
        AppGlobalVariables.SyncWithServerTime(AppGlobalVariables.ServerTick + interval + 1000);
        StandInEngine.RunFrames(1, 0.02f);
        Assert.NotNull(Last(ServerCommand.ShopGet));
        BaseLogin.Answer(Last(ServerCommand.ShopGet), "ShopGet"); // the refresh done, the interval starts anew
    }

    [Fact]
    public void AnActivatedPremiumServicePaysItsIntervalAndTheClientTickRemovesItOnceExpired()
    {
        Assert.True(PremiumServicesController.Instance.Activate(PremiumServicesConfig.PremiumAccountName, "WEEK"));
        // The endTime is only 300 ticks past the server time. Activation costs 4 of the 10
        // deuterium.
        BaseLogin.Answer(Last(ServerCommand.ActivatePremiumService), "{\"premiumService\": {\"id\": 4, \"name\": \"PREMIUM_ACCOUNT\", \"endTime\": " + (AppGlobalVariables.ServerTick + 300) + "}}");
        Assert.Equal(10 - 4, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
        Assert.NotNull(Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetPremiumAccountService());

        // RunUntil steps 0.1 at a time for up to 3 and returns true once the client tick has
        // removed the expired service.
        Assert.True(StandInEngine.RunUntil(() => Assets.Scripts.Base.Logic.BaseModel.PremiumServices.GetPremiumAccountService() == null, 3f, 0.1f));
    }
}
