/*
 * Runs whole flows from their screens: science, the auction, the market, the shop, premium
 * services, promo codes, the tritium converter and the daily prize. Each test presses a view's own
 * handler, confirms any spending popup and answers the request that went out, usually by naming
 * the command's reply instead of giving JSON text. Balances are asserted as arithmetic on the
 * login's amounts (10 deuterium, 1000 credits, 1000 minerals on base 1, 5 tritium), so each
 * expected value spells out what was paid or gained. Requests and alerts are caught by hooks set
 * in the constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Services;
using AstroLords.Shop;
using AstroLords.UI;
using AstroLords.UI.DailyPrize;
using Astrolords.Datatypes;
using Host;
using UnityEngine;
using Xunit;

// Jobs of science, the auction, the market, the shop, premium and the daily prize from their screens: the
// host's popup prefabs with their scripts are registered before the login, and requests are answered with
// the server stand-in's own data files, as it answers them.
[Collection("Engine")]
public class ScreenJobTests : IDisposable
{
    private readonly List<CommandData> _sent = new List<CommandData>();
    /// <summary>
    /// Text of every log message starting with "Alert: ", with those 7 characters cut off; the
    /// promo code test looks for its alert here.
    /// </summary>
    private readonly List<string> _alerts = new List<string>();
    private readonly Action<string, string, LogType> _log;

    public ScreenJobTests()
    {
        DailyPrizeController.OnLogout(); // a controller that an earlier test's teardown made listens to no connection
        BaseLogin.LogIn();
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
        _log = (message, stack, type) => { if (message.StartsWith("Alert: ")) _alerts.Add(message.Substring(7)); };
        StandInEngine.LogMessage += _log;
    }

    public void Dispose()
    {
        StandInEngine.LogMessage -= _log;
        NetworkCommandsProcessor.onCommandSent = null;
        UnityEngine.Object.Destroy(DailyPrizeView.Instance.gameObject); // as leaving the scene does: it stops listening
        // One frame lets the deferred destroy take effect before logging out.
        StandInEngine.RunFrames(1, 0.02f);
        BaseLogin.LogOut();
    }

    /// <summary>
    /// Reads only the popup shown now, so tests call it right after the step that opens that popup.
    /// </summary>
    private static T Popup<T>() where T : Component { return PopUpController.Instance.getActivePopUp().GetComponent<T>(); }

    /// <summary>
    /// Count uses EntitiesCount without a base; Minerals is read on base 1, where this file's
    /// rewards and purchases land.
    /// </summary>
    private static int Count(EntityType type) { return PlayerModel.CurrPlayer.EntitiesCount(type); }
    private static int Minerals { get { return PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1); } }

    /// <summary>
    /// Looked up by name each time, so it always reflects the storage after the latest reply.
    /// </summary>
    private static ScienceInfo Espionage { get { return ScienceService.instance.Storage.scienceByName("espionage"); } }

    /// <summary>
    /// Shared start for the science tests: opens the science window and espionage's info popup,
    /// presses learn and answers ScienceStudy, leaving espionage as the studied science.
    /// </summary>
    private void LearnEspionageFromItsInfoPopup()
    {
        ScienceViewPopup.Show();
        ScienceItemView.ShowPopup(Espionage);
        Popup<ScienceItemView>().OnLearnPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ScienceStudy), "ScienceStudy");
    }

    [Fact]
    public void AScienceLearnedFromItsInfoPopupCompletesOnItsPushAndIsActivatedAfterTheConfirmation()
    {
        LearnEspionageFromItsInfoPopup();
        Assert.Equal("espionage", ScienceService.StudiedScience);
        StandInEngine.RunFrames(60, 0.02f); // the study's clock runs at the laboratory's rate

        // The completion push clears studiedScience but does not activate the science; activation
        // needs the popup's button, the confirmation and the ScienceActivate reply, after which
        // its level is 1.
        BaseLogin.Push("ScienceNotificationCompleteResearch");
        Assert.Null(ScienceService.instance.Storage.studiedScience);
        Assert.False(Espionage.isActivated);
        ScienceItemView.ShowPopup(Espionage);
        Popup<ScienceItemView>().OnActivatePressed();
        Popup<ConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ScienceActivate), "{}");

        Assert.Equal(1, Espionage.level);
        Assert.True(Espionage.isActivated);
    }

    /// <summary>
    /// Right after learning, the reopened popup hides _learnButtonsParent and the science reports
    /// PROGRESSING.
    /// </summary>
    [Fact]
    public void AScienceBeingStudiedIsShownByItsInfoPopupAsProgressingWithoutItsLearnButtons()
    {
        LearnEspionageFromItsInfoPopup();

        ScienceItemView.ShowPopup(Espionage);

        Assert.False(Popup<ScienceItemView>().transform.Find("_learnButtonsParent").gameObject.activeSelf);
        Assert.Equal(ScienceState.PROGRESSING, Espionage.State);
    }

    /// <summary>
    /// Names in the study queue, front first, for comparing with expected lists.
    /// </summary>
    private static List<string> Queue() { return ScienceService.instance.Storage.studiedQueue.Select(q => q.science.name).ToList(); }

    [Fact]
    public void SciencesQueuedFromTheirInfoPopupsMoveAndLeaveTheQueueAndTheAccelerationIsBoughtForTheBase()
    {
        // With espionage being studied, unions and pirateraid go into the queue one request at a
        // time, each answered before the next press.
        LearnEspionageFromItsInfoPopup();
        foreach (string name in new[] { "unions", "pirateraid" })
        {
            ScienceItemView.ShowPopup(ScienceService.instance.Storage.scienceByName(name));
            Popup<ScienceItemView>().OnEnqueuePressed();
            BaseLogin.Answer(_sent.Last(ServerCommand.ScienceUpdateQueue), "{}");
        }
        ScienceItemView.ShowPopup(ScienceService.instance.Storage.scienceByName("auction"));
        Assert.False(Popup<ScienceItemView>().transform.Find("_inQueueButton").GetComponent<UIButton>().isEnabled); // the queue is full (maxCountQueue)
        ScienceItemView.ShowPopup(ScienceService.instance.Storage.scienceByName("unions"));
        // Moving unions right puts it behind pirateraid.
        Popup<ScienceItemView>().OnMoveRightPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ScienceUpdateQueue), "{}");
        Assert.Equal(new[] { "pirateraid", "unions" }, Queue());
        ScienceItemView.ShowPopup(ScienceService.instance.Storage.scienceByName("pirateraid"));
        Popup<ScienceItemView>().OnRemoveFromQueuePressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ScienceUpdateQueue), "{}");
        Assert.Equal(new[] { "unions" }, Queue());
        // Only one item under _queueItemsParent stays active after the removal, matching the queue
        // of one.
        Assert.Equal(1, ScienceViewPopup.Instance.transform.Find("_queueItemsParent").Cast<Transform>().Count(t => t.gameObject.activeSelf));

        // The acceleration is bought for base 1 after the spending confirmation; the reply marks
        // ACCELERATE_SCIENCE active there and 2 deuterium are gone.
        ScienceViewPopup.Instance.OnBuyScienceAcceleratePressed();
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ActivatePremiumService), "{\"premiumService\": {\"id\": 5, \"name\": \"ACCELERATE_SCIENCE\", \"baseId\": 1, \"endTime\": 4102444800000}}");

        Assert.True(Assets.Scripts.Base.Logic.BaseModel.PremiumServices.IsActiveOnBase(PremiumServicesConfig.AccelerateScienceServiceName, 1));
        Assert.Equal(10 - 2, Count(EntityType.Deuterium));
    }

    /// <summary>
    /// The auction data must be loaded before the outbid push; the push then returns 20 credits and
    /// sets statistics.outBid.
    /// </summary>
    [Fact]
    public void AnOutbidPushGivesTheOwnBidBack()
    {
        Assert.NotNull(AuctionService.instance);
        // Two frames pass before the request, so the service has started on the engine's frames.
        StandInEngine.RunFrames(2, 0.02f);
        AuctionService.instance.GetAuctionData();
        BaseLogin.Answer(_sent.Last(ServerCommand.AuctionGet), "AuctionGet");

        BaseLogin.Push("AuctionOutBidNotification");

        Assert.Equal(1000 + 20, Count(EntityType.Credits));
        Assert.True(AuctionService.instance.statistics.outBid);
    }

    /// <summary>
    /// Opens the market from the building popup and answers TradeGetMarket; the returned controller
    /// holds the loaded market in model.CurrentMarket.
    /// </summary>
    private TradeController OpenMarket()
    {
        BuildingPopup.OpenMarket();
        StandInEngine.RunFrames(2, 0.02f); // the base is selected on the next frame
        BaseLogin.Answer(_sent.Last(ServerCommand.TradeGetMarket), "TradeGetMarket");
        return TradeController.Instance;
    }

    /// <summary>
    /// On a market whose minerals purchase lot has quantity 100, the extra lot, the auto-purchase
    /// slot and the global refresh are paid in deuterium, written as 2, 3 and 1 in the order of the
    /// steps, leaving 4 of 10; the refresh alone asks for a spending confirmation.
    /// </summary>
    [Fact]
    public void TheMarketOpensOnTheBaseWithAMarketAndPaysForExtraLotsAutoPurchaseSlotsAndARefresh()
    {
        TradeController trade = OpenMarket();
        Assert.Equal(100, trade.model.CurrentMarket.purchaseLotsMap[EntityType.Minerals].Single().quantity);

        trade.IncreaseExtraLotLimit(1);
        BaseLogin.Answer(_sent.Last(ServerCommand.TradeIncreaseExtraLotsQuantity), "{}");
        trade.IncreaseAutoPurchaseSlotLimit();
        BaseLogin.Answer(_sent.Last(ServerCommand.TradeIncreaseAutoPurchaseSlotLimit), "{}");
        trade.OnUpdateGlobalMarketPressed();
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.MarketGlobalLotsUpdate), "{}");

        Assert.Equal(1, trade.model.CurrentMarket.extraLots);
        Assert.Equal(10 - 2 - 3 - 1, Count(EntityType.Deuterium));
        Assert.NotNull(_sent.Last(ServerCommand.TradeGetMarket));
    }

    /// <summary>
    /// SendMessage calls OnBuyPremiumAccountClick by name, as a button would; the request names the
    /// WEEK interval and 4 deuterium leave.
    /// </summary>
    [Fact]
    public void ThePremiumAccountOfferedByTheMarketCostsItsFirstIntervalsPrice()
    {
        OpenMarket().SendMessage("OnBuyPremiumAccountClick");
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        CommandData activate = _sent.Last(ServerCommand.ActivatePremiumService);
        BaseLogin.Answer(activate, "{\"premiumService\": {\"id\": 4, \"name\": \"PREMIUM_ACCOUNT\", \"endTime\": 4102444800000}}");

        Assert.Equal("WEEK", activate.GetString("intervalName"));
        Assert.Equal(10 - 4, Count(EntityType.Deuterium)); // ConfigPremiumServices: PREMIUM_ACCOUNT's WEEK
    }

    /// <summary>
    /// Rows are found by their generated names, so the first purchase and selling lots are used:
    /// the buy popup's input shows 10, that quantity is sent and 20 credits are paid, and clicking
    /// the selling row cancels lot 8, emptying the selling list.
    /// </summary>
    [Fact]
    public void TheMarketsLotRowsOpenABuyPopupThatBuysTheQuantityItsLabelShowsAndCancelTheirLots()
    {
        TradeController trade = OpenMarket();
        StandInEngine.RunFrames(1, 0.02f);

        trade.transform.Find("PurchaseLots/000 _prefabItem").SendMessage("OnClick");
        var buy = Popup<AstroLords.UI.Oort.MakePurchasePopUpObserver>();
        Assert.Equal("10", buy.transform.Find("_input").GetComponent<UILabel>().text);
        buy.OnProcessPurchase();
        BaseLogin.Answer(_sent.Last(ServerCommand.TradeMakePurchase), "{}");
        trade.transform.Find("SellingLots/000 _prefabItem").SendMessage("OnClick");
        BaseLogin.Answer(_sent.Last(ServerCommand.TradeCancelMarketLot), "{}");

        Assert.Equal(10, _sent.Last(ServerCommand.TradeMakePurchase).GetLong("quantity"));
        Assert.Equal(1000 - 20, Count(EntityType.Credits));
        Assert.Equal(8, _sent.Last(ServerCommand.TradeCancelMarketLot).GetLong("lotId"));
        Assert.Empty(trade.model.CurrentMarket.sellingLots);
    }

    /// <summary>
    /// One full press of the plus button, down then up, sets the popup to 10, one pack; the reply
    /// adds slot 21 after the market's slot 3.
    /// </summary>
    [Fact]
    public void TheMarketsAddAutoPurchaseButtonOpensItsPopupWhoseDataButtonMakesTheSlot()
    {
        TradeController trade = OpenMarket();
        trade.SendMessage("OnAddAutoPurchaseLotClick");
        var order = StandInEngine.Find("UI Root/Market/MarketAutopurchasePopup").transform; // under the mobile UI's product selection
        GameObject plus = order.Find("_countPlusMinus/_plusButton").gameObject;
        plus.SendMessage("OnPress", true);
        plus.SendMessage("OnPress", false);
        order.Find("_listeners0").SendMessage("OnClick"); // the popup's button: no target, so the scene's receiver
        CommandData sent = _sent.Last(ServerCommand.TradeAddAutoPurchaseSlot);
        BaseLogin.Answer(sent, "TradeAddAutoPurchaseSlot");

        Assert.Equal(10, sent.GetLong("quantity"));
        // The price is read back from the request, so exactly that amount must leave the credits.
        Assert.Equal(1000 - (int)sent.GetLong("price"), Count(EntityType.Credits)); // one pack of 10
        Assert.Equal("3,21", string.Join(",", trade.model.CurrentMarket.autoLots.Select(l => l.id.ToString()).ToArray()));
    }

    /// <summary>
    /// The chat-mode switch buys UNLIMITED_CHAT_MODE on its first click and suspends it on its
    /// second; prolonging from the activated item's manage popup adds one DAY interval to the
    /// reply's end time, and buying and prolonging cost 2 deuterium each.
    /// </summary>
    [Fact]
    public void AServiceBoughtFromThePremiumWindowsSwitchIsSuspendedByItAndProlongedFromItsItem()
    {
        PremiumServicesView.Show();
        StandInEngine.RunFrames(1, 0.02f);
        GameObject window = PopUpController.Instance.getActivePopUp();
        GameObject chatMode = window.transform.Find("ChatModeSwitch").gameObject;

        chatMode.SendMessage("OnClick");
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ActivatePremiumService), "{\"premiumService\": {\"id\": 6, \"name\": \"UNLIMITED_CHAT_MODE\", \"endTime\": 4102444800000}}");
        // Fetched by the reply's id 6 and cast to DurablePremiumService to read Active,
        // IsSuspended and EndTime.
        var service = (DurablePremiumService)BaseModel.PremiumServices.GetService(6);
        Assert.True(service.Active);
        chatMode.SendMessage("OnClick");
        BaseLogin.Answer(_sent.Last(ServerCommand.ChangePremiumServiceSuspendState), "{}");
        window.GetComponentInChildren<PremiumServiceActivatedItemView>().OnManageClicked();
        Popup<ManagePremiumServicePopup>().OnProlongPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ProlongPremiumService), "{}");

        Assert.True(service.IsSuspended);
        Assert.Equal(4102444800000 + DurablePremiumService.GetIntervalDuration("DAY"), service.EndTime);
        Assert.Equal(10 - 2 - 2, Count(EntityType.Deuterium));
    }

    /// <summary>
    /// Buy all sends one ShopBuy now and another after two frames; the replies add 50 and 30
    /// minerals to base 1 while 100 and 60 credits leave, and renewing the assortment costs 1
    /// deuterium and brings lot 13.
    /// </summary>
    [Fact]
    public void TheShopWindowBuysAllItsLotsAndRenewsItsAssortmentForDeuterium()
    {
        ShopView2.Show();
        BaseLogin.Answer(_sent.Last(ServerCommand.ShopGet), "ShopGet");
        Popup<ShopView2>().OnBuyAllPressed();
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ShopBuy), "{\"resources\": {\"MINERALS\": 50}}");
        StandInEngine.RunFrames(2, 0.02f);
        BaseLogin.Answer(_sent.Last(ServerCommand.ShopBuy), "{\"resources\": {\"MINERALS\": 30}}");
        Assert.Equal(1000 + 80, Minerals);
        Assert.Equal(1000 - 100 - 60, Count(EntityType.Credits));

        Popup<ShopView2>().OnUpdateAssortmentPressed();
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ShopUpdate), "ShopUpdate");

        Assert.NotNull(ShopModel2.Instance.GetLotById(13));
        Assert.Equal(10 - 1, Count(EntityType.Deuterium));
    }

    /// <summary>
    /// The surprise box opens after a spending confirmation, and its 25 minerals go to base 1.
    /// </summary>
    [Fact]
    public void AnOpenedSurpriseBoxAddsItsContentToTheShownBase()
    {
        InventorySlot.OnActivateSurprizeClick();
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ProfileActivateSerprise), "ProfileActivateSerprise");

        Assert.Equal(1000 + 25, Minerals);
    }

    /// <summary>
    /// The code is sent trimmed, " GIFT " becoming GIFT, and the reply's activation shows up as an
    /// alert caught by _log.
    /// </summary>
    [Fact]
    public void APromoCodeIsSentAndItsActivationAlerted()
    {
        PremiumServicesController.Instance.ApplyPromocode(" GIFT ");
        CommandData sent = _sent.Last(ServerCommand.PromocodeActivate);
        BaseLogin.Answer(sent, "PromocodeActivate");

        Assert.Equal("GIFT", sent.GetString("code"));
        Assert.Contains("PREMIUM_PROMOCODE_ACTIVATED", _alerts);
    }

    // The converter with 3 tritium typed and OK clicked.
    private static TritiumToDeuteriumConverter ConvertThreeTritium()
    {
        var converter = StandInEngine.Place<TritiumToDeuteriumConverter>("UI Root/TritiumConverter");
        // A frame passes so the converter has started before the amount is typed.
        StandInEngine.RunFrames(1, 0.02f);
        converter.transform.Find("_inputText").GetComponent<UIInput>().text = "3";
        converter.transform.Find("_okButton").gameObject.SendMessage("OnClick");
        return converter;
    }

    /// <summary>
    /// Of the 5 tritium 3 are spent and 30 deuterium gained, ten per tritium at the rate the reply
    /// applies.
    /// </summary>
    [Fact]
    public void TritiumTypedInTheConverterBecomesDeuteriumAtTheConfiguredRate()
    {
        ConvertThreeTritium();
        BaseLogin.Answer(_sent.Last(ServerCommand.ConverTritiumToDeuterium), "ConverTritiumToDeuterium");

        Assert.Equal(3, _sent.Last(ServerCommand.ConverTritiumToDeuterium).GetInt("tritium"));
        Assert.Equal(5 - 3, Count(EntityType.Tritium));
        Assert.Equal(10 + 30, Count(EntityType.Deuterium));
    }

    /// <summary>
    /// The conversion uses the tritium of the sent request, not the input the reopen reset, so the
    /// amounts match the plain conversion above.
    /// </summary>
    [Fact]
    public void AConversionAnsweredAfterTheConverterIsReopenedConvertsTheSentTritium()
    {
        var converter = ConvertThreeTritium();
        converter.gameObject.SetActive(false); // reopened before the reply: OnEnable resets the amount
        converter.gameObject.SetActive(true);
        BaseLogin.Answer(_sent.Last(ServerCommand.ConverTritiumToDeuterium), "ConverTritiumToDeuterium");

        Assert.Equal(5 - 3, Count(EntityType.Tritium));
        Assert.Equal(10 + 30, Count(EntityType.Deuterium));
    }

    // The daily prize window that the login opens.
    private static DailyPrizeView DailyPrize()
    {
        DailyPrizeView view = DailyPrizeView.Instance;
        // Five frames of 0.1 let the window the login opens come up before its buttons are
        // pressed.
        StandInEngine.RunFrames(5, 0.1f);
        return view;
    }

    /// <summary>
    /// Roll, buy the first multiplier for 1 deuterium, reroll for 1 deuterium, then collect, with
    /// 100 frames between the steps; the collected prizes count twice, 60 minerals and 8 credits
    /// each doubled.
    /// </summary>
    [Fact]
    public void TheDailyPrizeWindowRollsMultipliesRerollsAndCollectsTheMultipliedPrizes()
    {
        DailyPrizeView view = DailyPrize();
        view.OnRollPressed();
        StandInEngine.RunFrames(100, 0.1f);
        view.OnMultiplier0Pressed();
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.DailyGiftMultiply), "DailyGiftMultiply");
        StandInEngine.RunFrames(100, 0.1f);
        view.OnRollAgainPressed();
        Popup<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.DailyBonusReroll), "DailyBonusReroll");
        StandInEngine.RunFrames(100, 0.1f);
        view.OnCollectPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.DailyBonusCollect), "{}");

        Assert.Equal(10 - 1 - 1, Count(EntityType.Deuterium));
        Assert.Equal(1000 + 60 * 2, Minerals);
        Assert.Equal(1000 + 8 * 2, Count(EntityType.Credits));
    }

    /// <summary>
    /// Opening the next day costs 1 deuterium after the spending confirmation and raises
    /// OnNextDayActivated with that day's 3 prizes.
    /// </summary>
    [Fact]
    public void TheNextDayOpensForDeuteriumWithItsOwnPrizes()
    {
        DailyPrizeView view = DailyPrize();
        List<DailyPrizeView.Prize> prizes = null;
        Action<List<DailyPrizeView.Prize>> onNextDay = opened => prizes = opened;
        DailyPrizeController.OnNextDayActivated += onNextDay;
        try
        {
            view.OnActivateNextSlotPressed();
            Popup<SpendingConfirmationPopup>().OnYesPressed();
            BaseLogin.Answer(_sent.Last(ServerCommand.DailyBonusActivateNextDay), "DailyBonusActivateNextDay");
        }
        finally { DailyPrizeController.OnNextDayActivated -= onNextDay; }

        Assert.Equal(3, prizes.Count);
        Assert.Equal(10 - 1, Count(EntityType.Deuterium));
    }
}
