/*
 * Drives rating, diplomacy, news, quests, tutorial, clans, mail and chat through their views and
 * controllers after a full login, and checks the requests they send and the models they update.
 * Every request is kept in _sent in the order it was sent. A test picks the latest request of a
 * command with _sent.Last and hands it to BaseLogin.Answer, sometimes with a reply JSON of its
 * own, while BaseLogin.Push delivers a server push by name. Follow-up requests, such as the
 * diplomacy overview or the clan sync LoadBasesData, are either answered in turn or only counted.
 * Dispose removes the send hook and logs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Clans;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.News;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Services;
using AstroLords.Tutorial;
using AstroLords.UI.InternalMail;
using AstroLords.UI.Rating;
using UnityEngine;
using Xunit;

// Jobs of the rating, diplomacy, news, quests and tutorial from their screens and controllers, on the state the
// stand-in's ServerReady leaves (BaseLogin); each request is answered as the server stand-in answers it: the
// request's own fields, then those of the command's data file.
[Collection("Engine")]
public class CommunityJobTests : IDisposable
{
    /// <summary>
    /// Holds all requests in the order they were sent; tests count them by cmd and take the latest
    /// one.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();

    public CommunityJobTests()
    {
        NetworkCommandsProcessor.onCommandSent = _sent.Add; // the login's own requests (mail storage, news) too
        BaseLogin.LogIn();
        // Two frames run before the mail storage requests are picked out of _sent.
        StandInEngine.RunFrames(2, 0.02f);
        // ToList copies the matches first, so answers that send further requests do not change the
        // list while it is being walked.
        foreach (CommandData storage in _sent.Where(c => c.GetServerCommand() == ServerCommand.InternalMailGetStorage).ToList())
        {
            BaseLogin.Answer(storage); // asked at login by the mail and by the news
        }
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        BaseLogin.LogOut();
    }

    /// <summary>
    /// Returns the text of a named child label in one row of the rating grid.
    /// </summary>
    private static string RowLabel(RatingView view, int row, string field)
    {
        return view.RowsGrid.transform.GetChild(row).Find(field).GetComponent<UILabel>().text;
    }

    [Fact]
    public void TheRatingOpensOnThePlayersPageThenPagesFiltersSortsAndFindsAPlayer()
    {
        // Places a RatingController at that path before the view asks for the rating.
        StandInEngine.Place<RatingController>("RatingController");
        RatingView.Show(null);
        // Answering the request for the player's own position fills the first page.
        BaseLogin.Answer(_sent.Last(ServerCommand.GetCurrentUserInRating));
        RatingView view = RatingView.Instance;
        Assert.Equal("3", view.PagesCountLabel.text);
        Assert.Equal("1520", RowLabel(view, 0, "_tabRow"));
        Assert.Equal("Stars", RowLabel(view, 0, "_clanName"));
        Assert.True(view.RowsGrid.transform.GetChild(1).Find("_highlightSprite").gameObject.activeSelf); // the player's own row

        // The next page asks for a range that starts at position 14.
        view.OnNextPagePressed();
        CommandData range = _sent.Last(ServerCommand.GetRatingRange);
        BaseLogin.Answer(range);
        Assert.Equal(14, range.GetInt("startPosition"));
        Assert.Equal("2", view.ShownPageLabel.text);

        // Sets the checkbox and then calls its handler, as a click would.
        view.FilterEnemiesCheckbox.isChecked = true;
        view.OnFilterEnemiesPressed();
        CommandData filtered = _sent.Last(ServerCommand.GetCurrentUserInRating);
        BaseLogin.Answer(filtered);
        Assert.Equal((int)RatingFilter.ENEMIES, filtered.GetInt("ratingFilter"));

        // The victories tab sorts by ARENA_WINS; row 0 then shows 9.
        view.OnVictoriesTabPressed();
        CommandData sorted = _sent.Last(ServerCommand.GetCurrentUserInRating);
        BaseLogin.Answer(sorted);
        Assert.Equal((int)RatingField.ARENA_WINS, sorted.GetInt("sortingFieldId"));
        Assert.Equal("9", RowLabel(view, 0, "_tabRow"));

        // The typed "riv" goes out upper-cased as RIV, and picking Rival asks for the pointed user
        // RIVAL.
        view.OnSearchNamePressed();
        SearchView search = SearchView.Instance;
        search.userName.text = "riv";
        search.OnFindContactsClick();
        BaseLogin.Answer(_sent.Last(ServerCommand.ProfileFindUserNamesByPattern));
        search.OnSearchItemClick("Rival");
        CommandData found = _sent.Last(ServerCommand.GetPointedUserInRating);
        BaseLogin.Answer(found);

        Assert.Equal("RIV", _sent.Last(ServerCommand.ProfileFindUserNamesByPattern).GetString("name"));
        Assert.Equal("RIVAL", found.GetString("name"));
        Assert.True(view.RowsGrid.transform.GetChild(0).Find("_highlightSprite").gameObject.activeSelf); // the found player's row
    }

    [Fact]
    public void AUnionOfferFromTheDiplomacyScreenRefreshesItsOverviewAndAnAcceptedOfferPushAsksAgain()
    {
        // Places the controller at that path, and two frames let it start.
        var diplomacy = StandInEngine.Place<DiplomacyController>("UI Root/Diplomacy");
        StandInEngine.RunFrames(2, 0.02f);

        // Offers a union to Drifter, shown as a neutral user.
        diplomacy.OnUnionOfferBtn(new DiplomacyRelationInfo("Drifter", PlayerType.USER, DiplomacyRelationship.NEUTRAL));
        CommandData offer = _sent.Last(ServerCommand.DiplomacyCreateUnionOffer);
        // The answered offer is followed by an overview request, which is answered next.
        BaseLogin.Answer(offer);
        BaseLogin.Answer(_sent.Last(ServerCommand.DiplomacyDiplomacyGet));

        Assert.Equal("Drifter", offer.GetString("interactingUserName"));
        // Names come back upper-cased from the answers, and the player's own offer to DRIFTER is
        // not marked as an offer to the player.
        Assert.Equal(new[] { "RIVAL", "ALLY" }, diplomacy.model.unions.Select(u => u.userName));
        Assert.Contains(diplomacy.model.unionOffers, o => o.Username == "DRIFTER" && !o.OfferToMe);
        Assert.Equal(new[] { "RAIDER", "ENEMY" }, diplomacy.model.wars.Select(w => w.userName));
        Assert.Equal(4, diplomacy.model.unionsAndPropositionsCount);
        Assert.Equal(DiplomacyRelationship.UNION, DiplomacyService.instance.getDiplomacyRelation("RIVAL").relationship);

        // Overview requests are counted before the push, so the one the push sends can be told
        // apart.
        int asked = _sent.Count(c => c.GetServerCommand() == ServerCommand.DiplomacyDiplomacyGet);
        BaseLogin.Push("UnionNotificationAcceptOffer");
        Assert.Equal(asked + 1, _sent.Count(c => c.GetServerCommand() == ServerCommand.DiplomacyDiplomacyGet));
        // The push also puts its event U2 first in EventService.
        Assert.Equal("U2", EventService.instance.Events[0].id);
    }

    // The union button of a contact's profile (ProfileView2) offers him a union; of an offer the server refuses the
    // alert tells the refusal, not PROFILE_UNION_SEND.
    [Fact]
    public void AUnionOfferFromAContactsProfileThatTheServerRefusesIsNotToldAsSent()
    {
        // Opens Rival's profile; its reply is given inline, with empty statistics, awards and
        // gifts.
        ProfileController.Show("Rival");
        BaseLogin.Answer(_sent.Last(ServerCommand.ProfileGetOtherProfile), "{\"data\": {\"statistics\": {}, \"awards\": [], \"gifts\": []}}");

        // Calls the profile popup's union button handler by name.
        PopUpController.Instance.getActivePopUp().SendMessage("OnOfferUnionClick");
        CommandData offer = _sent.Last(ServerCommand.DiplomacyCreateUnionOffer);
        // The server refuses the offer with INTERNAL_ERROR.
        BaseLogin.Answer(offer, "{\"success\":false,\"error\":\"INTERNAL_ERROR\"}");

        Assert.Equal("RIVAL", offer.GetString("interactingUserName"));
        // The alert shows that error's localized text.
        Assert.Equal(AstroLordsLocalization.getValue("INTERNAL_ERROR"), PopUpController.Instance.getActivePopUp().transform.Find("_alertLabel").GetComponent<UILabel>().text);
    }

    [Fact]
    public void TheNewsLetterOfTheMailStorageOpensTheNewsAfterLoginAndShowingItMarksItViewed()
    {
        PopUpController.Instance.PopupsInitedNotBetweenScene = true; // as LoadingSceneController sets it once the base is in
        // Waits for the popup that the news letter opens with no click.
        Assert.True(StandInEngine.RunUntil(() => PopUpController.Instance.getActivePopUp() != null, 3f));
        GameObject popUp = PopUpController.Instance.getActivePopUp();
        popUp.GetComponent<NewsView>(); // the news prefab's script
        // Showing the news sent InternalMailSetChecked for letter N1 of the NEWS box.
        CommandData viewed = _sent.Last(ServerCommand.InternalMailSetChecked);
        BaseLogin.Answer(viewed);

        Assert.Equal("Sector news", popUp.transform.Find("_title").GetComponent<UILabel>().text);
        Assert.Equal("N1", viewed.GetString("letterId"));
        Assert.Equal((int)AstroLords.MailBoxType.NEWS, viewed.GetInt("mailBoxTypeId"));
        // Once that request is answered, no unviewed news is left.
        Assert.False(NewsModel.Instance.UnviewedExist);
    }

    [Fact]
    public void FinishingAStartedQuestNowFromItsViewPaysItsPriceOnceConfirmedAndCompletesIt()
    {
        // A quest view placed for quest 32.
        var view = StandInEngine.Place<QuestView>("UI Root/Quests/Quest");
        view.SetQuest(QuestsModel.Instance.GetQuestById(32));

        view.OnFinishNowPressed();
        // Confirming the spending is what sends CompleteQuestForMoney.
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        CommandData finish = _sent.Last(ServerCommand.CompleteQuestForMoney);
        BaseLogin.Answer(finish);

        Assert.Equal(32, finish.GetLong("id"));
        Assert.True(finish.GetBool("deuterium"));
        // 10 deuterium at login, minus the 2 paid for the quest.
        Assert.Equal(10 - 2, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
        Assert.Equal(QuestStatus.Completed, QuestsModel.Instance.GetQuestById(32).Status);
    }

    [Fact]
    public void TheTutorialWaitsForItsButtonsSavesEachMilestoneAndEndsWithTheAdvisorsPopup()
    {
        PopUpController.Instance.PopupsInitedNotBetweenScene = true;
        // The Id and Name set on the controls placed next tie each one to a step of this chapter.
        Assert.Equal("OPEN_QUESTS", TutorialController.PlayedChapter.CurrentStep.Name);
        var questsButton = StandInEngine.Place<TutorialButtonControl>("UI Root/SceneButtons/Quests");
        questsButton.Id = 1;
        var questItem = StandInEngine.Place<TutorialControl>("UI Root/Quests/BUILD_MINE");
        questItem.Id = 10;
        questItem.Name = "BUILD_MINE";

        // The quests button moves the chapter to PICK_QUEST, and the quest item's click goes on
        // from there.
        questsButton.SendMessage("OnClick");
        Assert.Equal("PICK_QUEST", TutorialController.PlayedChapter.CurrentStep.Name);
        questItem.SendMessage("OnClick");
        StandInEngine.RunFrames(3, 0.02f);

        // Each milestone is saved as TutorialSetStep, with steps 1, 2 and 3 in that order.
        Assert.Equal(new[] { 1, 2, 3 }, _sent.Where(c => c.GetServerCommand() == ServerCommand.TutorialSetStep).Select(c => c.GetInt("tutorialStep")));
        Assert.False(TutorialController.IsPlaying); // the advisor's popup was the last step
        Assert.NotNull(PopUpController.Instance.getActivePopUp().GetComponent<TutorialPopupView>());
    }

    [Fact]
    public void AClanCreatedAtItsPriceIsFilledByTheClanSyncAndASkillBoughtFromTheClanPopupSyncsAgain()
    {
        // Names the clan Stars and confirms the price before the request goes out.
        CreateClanView create = StandInEngine.Place<CreateClanView>("UI Root/Clan/ClanCreationPopup");
        create.transform.Find("_name").GetComponent<UIInput>().text = "Stars";
        create.OnCreatePressed();
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ClanCreate));
        // The creation is followed by the clan sync LoadBasesData, whose answer fills CurrClan.
        BaseLogin.Answer(_sent.Last(ServerCommand.LoadBasesData));

        ClanModel clan = ClansModel.Instance.CurrClan;
        Assert.Equal("Stars", _sent.Last(ServerCommand.ClanCreate).GetString("clanName"));
        Assert.Equal("PILOT", clan.LeaderName);
        // Incoming invites come from the sync and are compared upper-cased.
        Assert.Equal(new[] { "COMETS" }, ClansModel.Instance.InvitesIncoming.Select(n => n.ToUpper()));

        ClanView.Show(clan);
        // Buys additionalMembers from the clan popup, again confirmed first.
        PopUpController.Instance.getActivePopUp().GetComponent<ClanView>().OnEnlargeClanClick();
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        CommandData buy = _sent.Last(ServerCommand.ClanBuySkill);
        BaseLogin.Answer(buy);
        // Two syncs are counted: one after the creation and one after the purchase, and the second
        // is not answered.
        int syncs = _sent.Count(c => c.GetServerCommand() == ServerCommand.LoadBasesData);

        Assert.Equal("additionalMembers", buy.GetString("skillName"));
        Assert.Equal(2, syncs);
    }

    [Fact]
    public void TheMailPopupMarksADialogViewedIgnoresAndDeletesItAndANewLetterPushStartsItAgain()
    {
        // The mail popup lists its dialogs under _dialogsTable; 000 is the first.
        AstroLords.InternalMail.MailPopupView.Show();
        GameObject popUp = PopUpController.Instance.getActivePopUp();
        var dialog = popUp.transform.Find("_dialogsTable/000").GetComponent<AstroLords.InternalMail.MailDialogView>();

        // Opening the details sends InternalMailSetChecked for letter L1.
        dialog.OnDetailsPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.InternalMailSetChecked));
        var details = popUp.transform.Find("_dialogDetails").GetComponent<AstroLords.InternalMail.MailDialogView>();
        // Ignoring the dialog's player sends InternalMailAddContact, after which RIVAL is on the
        // ignore list.
        details.OnAddToIgnorePressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.InternalMailAddContact));
        popUp.GetComponent<AstroLords.InternalMail.MailPopupView>().ShowDialogs();
        popUp.GetComponent<AstroLords.InternalMail.MailPopupView>().OnEditPressed();
        // In edit mode, the dialog's selection checkbox marks it for deletion.
        dialog.transform.Find("_selection").GetComponent<UICheckbox>().isChecked = true;
        popUp.GetComponent<AstroLords.InternalMail.MailPopupView>().OnDeletePressed();
        // Two answers are given for the deletion, whose two InternalMailDelete requests are
        // counted below.
        BaseLogin.Answer(_sent.Last(ServerCommand.InternalMailDelete));
        BaseLogin.Answer(_sent.Last(ServerCommand.InternalMailDelete));

        Assert.Equal("L1", _sent.Last(ServerCommand.InternalMailSetChecked).GetString("letterId"));
        Assert.Contains("RIVAL", AstroLords.InternalMail.MailModel.Instance.IgnoreList);
        Assert.Equal(2, _sent.Count(c => c.GetServerCommand() == ServerCommand.InternalMailDelete));
        Assert.Empty(AstroLords.InternalMail.MailModel.Instance.DialogPlayerNames);
        Assert.False(dialog.gameObject.activeSelf); // the window heard of it

        // A new letter push from RIVAL starts the dialog again with one letter.
        BaseLogin.Push("InternalMailNotification");
        Assert.Equal("A letter for you", AstroLords.InternalMail.MailModel.Instance.GetDialog("RIVAL").Single().Text);
    }

    [Fact]
    public void TheMailContactsPanelAddsAFoundContactAndDeletesFromTheIgnoreListItShows()
    {
        AstroLords.InternalMail.MailPopupView.Show();
        // Switches the mail popup to its contacts panel.
        PopUpController.Instance.getActivePopUp().GetComponent<AstroLords.InternalMail.MailPopupView>().OnContactsPressed();
        var contacts = PopUpController.Instance.getActivePopUp().GetComponentInChildren<AstroLords.InternalMail.MailContactsView>();
        contacts.OnAddContactPressed();
        // Picks Drifter from the search; the name goes out in that case and is kept so in
        // Contacts.
        SearchView.Instance.OnSearchItemClick("Drifter");
        BaseLogin.Answer(_sent.Last(ServerCommand.InternalMailAddContact));
        contacts.transform.Find("_contactsTypeSelection/_itemsGrid/002").SendMessage("OnClick"); // the type list's IGNORE item
        // Turns on edit mode for the ignore list, then selects ROOKIE's row and deletes it.
        contacts.OnEditPressed();
        contacts.transform.Find("_contactsGrid/000/_selection").GetComponent<UICheckbox>().isChecked = true; // ROOKIE's row
        contacts.OnDeletePressed();
        CommandData removed = _sent.Last(ServerCommand.InternalMailDeleteContact);
        BaseLogin.Answer(removed);

        Assert.Equal(new[] { "RIVAL", "Drifter" }, AstroLords.InternalMail.MailModel.Instance.Contacts.ToArray());
        // The deletion request names the IGNORE list.
        Assert.Equal((int)AstroLords.ContactListType.IGNORE, removed.GetInt("contactListTypeId"));
        Assert.Empty(AstroLords.InternalMail.MailModel.Instance.IgnoreList);
    }

    [Fact]
    public void TheDiplomacyOverviewShowsTheAllysBaseLoadedWithTheDiplomacyAndTheRelationsAfterIt()
    {
        // Gives the popup two frames to fill its rows.
        DiplomacyPopup.Show();
        StandInEngine.RunFrames(2, 0.02f);
        Transform items = PopUpController.Instance.getActivePopUp().transform.Find("_itemsParent");

        // The ally's base 8 came with the diplomacy data.
        Assert.True(PlayerModel.GetPlayer("ALLY").ContainsBaseModel(8));
        Assert.Equal("ALLY", items.Find("001/_playerInfo").GetComponent<AvatarView>().Username);
        Assert.Equal("0", items.Find("001/_starbaseLvl").GetComponent<UILabel>().text); // the ally's base model, no starbase built
        // Row 006 holds ENEMY, from the relations listed after the ally.
        Assert.Equal("ENEMY", items.Find("006/_playerInfo").GetComponent<AvatarView>().Username);
    }

    [Fact]
    public void ALetterToTheAdministrationAndAMassLetterGoOutUnderTheirOwnCommands()
    {
        // Sends a spam complaint to the administration and answers it; the mass letter is only
        // checked as sent.
        AstroLords.InternalMail.MailController.SendMailToAdmins("spam", "IMAIL_COMPLAINT_SPAM", null);
        CommandData admins = _sent.Last(ServerCommand.InternalMailAdministration);
        BaseLogin.Answer(admins);
        AstroLords.InternalMail.MailController.SendMassMail("to all", null);
        CommandData mass = _sent.Last(ServerCommand.InternalMailFromAdministration);

        Assert.Equal("IMAIL_COMPLAINT_SPAM", admins.GetString("destinationType"));
        Assert.Equal("ADMINISTRATION", admins.GetString("interactingUserName"));
        // The sent complaint is kept as one letter in the ADMINISTRATION dialog.
        Assert.Single(AstroLords.InternalMail.MailModel.Instance.GetDialog("ADMINISTRATION"));
        Assert.True(mass.GetBool("massMailing"));
    }

    [Fact]
    public void APrivateChatSendsToItsPlayerAndTheBroadcastPastItsRateOffersTheUnlimitedChatWhichThenSends()
    {
        BaseLogin.Answer(_sent.Last(ServerCommand.ChatSubscribe)); // the login's subscription to the broadcast chat
        // Opens a private chat with Rival, which the chat popup then shows.
        ChatController.CreatePrivateChat("Rival");
        ChatView.Show();
        var chat = PopUpController.Instance.getActivePopUp().GetComponent<ChatView>();
        UIInput input = chat.transform.Find("_input").GetComponent<UIInput>();
        input.text = "hi";
        chat.OnSendPressed();
        // The addressee goes out upper-cased.
        Assert.Equal("RIVAL", _sent.Last(ServerCommand.SendMessageOnChat).GetString("to"));
        // Rival's reply push lands in the selected private channel.
        BaseLogin.Push("PushChatMessagePrivate");
        Assert.Equal("A word in private", ChatModel.SelectedChatChanel.MessagesList.Last().TextMessage);

        ChatModel.SelectedChatChanel = ChatModel.GetChannel(ChatController.ChatType.Broadcast); // its tab
        for (int i = 0; i < 10; i++) BaseLogin.Push("PushChatMessage"); // ten messages in the last minute: the broadcast's limit
        // Counts the chat requests before the attempt over the limit.
        int sent = _sent.Count(c => c.GetServerCommand() == ServerCommand.SendMessageOnChat);
        input.text = "more";
        chat.OnSendPressed();
        // The message over the limit sends nothing and opens a spending confirmation for the
        // unlimited chat.
        Assert.Equal(sent, _sent.Count(c => c.GetServerCommand() == ServerCommand.SendMessageOnChat));
        PopUpController.Instance.getActivePopUp().GetComponent<SpendingConfirmationPopup>().OnYesPressed();
        // Confirming activates UNLIMITED_CHAT_MODE until a minute past the current tick.
        BaseLogin.Answer(_sent.Last(ServerCommand.ActivatePremiumService), "{\"premiumService\": {\"id\": 7, \"name\": \"UNLIMITED_CHAT_MODE\", \"endTime\": " + (AppGlobalVariables.ServerTick + 60000) + "}}");
        input.text = "more";
        chat.OnSendPressed();

        Assert.Equal("more", _sent.Last(ServerCommand.SendMessageOnChat).GetString("body"));
        // The blocked attempt sent nothing, so only this one went out.
        Assert.Equal(sent + 1, _sent.Count(c => c.GetServerCommand() == ServerCommand.SendMessageOnChat));
    }

    [Fact]
    public void AnAdministratorsBroadcastOfALoneHashIsShownAsItIs()
    {
        // the config's administrators' notices, "#text#", from game masters
        ConfigGeneralVisualization.Instance.SpecialMessage = new ConfigGeneralVisualization.SpecialMessages(JobConfigs.Json("{\"InformMessages\":{\"allowedRoles\":[\"GAME_MASTER\"]}}"));

        // Catches the message that ChatController raises for the push.
        ChatMessage shown = null;
        Action<ChatMessage> onNewMessage = m => shown = m;
        ChatController.OnNewMessage += onNewMessage;
        // The message comes from Admin, with role 2 and a body of only "#".
        BaseLogin.Push(ServerCommand.PushChatMessage, "{\"type\":0,\"from\":\"Admin\",\"role\":2,\"body\":\"#\"}");
        // The handler is removed right after the push, so the static event keeps no handler.
        ChatController.OnNewMessage -= onNewMessage;

        Assert.Equal("#", shown.TextMessage); // an ordinary message of the broadcast chat
        Assert.False(shown.SpecialNotificationsFromAdministrator);
    }

    [Fact]
    public void AnOwnPrivateMessageEchoedByTheServerGoesToTheOpenPrivateChatOfItsAddressee()
    {
        // A private chat with Rival is opened first, and the channel count is kept.
        ChatController.CreatePrivateChat("Rival");
        int channels = ChatModel.ChannelsCount;

        // The server echoes the player's own message: type 1, from Pilot to Rival.
        BaseLogin.Push(ServerCommand.PushChatMessage, "{\"type\":1,\"from\":\"Pilot\",\"to\":\"Rival\",\"role\":0,\"body\":\"hi\"}");

        // No channel opens for Pilot; the message joins RIVAL's channel.
        Assert.Equal(channels, ChatModel.ChannelsCount);
        Assert.Equal("hi", ChatModel.GetChannel("RIVAL").MessagesList.Last().TextMessage);
    }

    [Fact]
    public void AnOfferedUnionIsAcceptedAnOwnOfferWithdrawnAndAUnionBrokenEachFollowedByTheOverview()
    {
        // Places the controller and an offer row, and gives them two frames to start.
        var diplomacy = StandInEngine.Place<DiplomacyController>("UI Root/Diplomacy");
        var offer = StandInEngine.Place<DiplomacyRelationView>("UI Root/Diplomacy/Offer");
        StandInEngine.RunFrames(2, 0.02f);

        // An offer from ROOKIE to the player; clicking it and confirming accepts it.
        offer.ShowUnionOffer("ROOKIE", true);
        offer.OnClick();
        PopUpController.Instance.getActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
        CommandData answer = _sent.Last(ServerCommand.DiplomacyUnionRespondToOffer);
        BaseLogin.Answer(answer);
        BaseLogin.Answer(_sent.Last(ServerCommand.DiplomacyDiplomacyGet));
        // The player's own offer to DRIFTER; clicking it and confirming withdraws it.
        offer.ShowUnionOffer("DRIFTER", false);
        offer.OnClick();
        PopUpController.Instance.getActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
        CommandData withdraw = _sent.Last(ServerCommand.DiplomacyCancelUnionOffer);
        BaseLogin.Answer(withdraw);
        BaseLogin.Answer(_sent.Last(ServerCommand.DiplomacyDiplomacyGet));
        // Breaks the union with RIVAL; the overview request that follows is counted but not
        // answered.
        diplomacy.OnAcceptUnionBreakClick("RIVAL");
        CommandData breaking = _sent.Last(ServerCommand.DiplomacyUnionBreak);
        BaseLogin.Answer(breaking);

        Assert.Equal("ROOKIE", answer.GetString("interactingUserName"));
        Assert.True(answer.GetBool("accepted"));
        Assert.Equal("DRIFTER", withdraw.GetString("interactingUserName"));
        Assert.Equal("RIVAL", breaking.GetString("interactingUserName"));
        // One overview request follows each of the three actions.
        Assert.Equal(3, _sent.Count(c => c.GetServerCommand() == ServerCommand.DiplomacyDiplomacyGet));
        Assert.Equal(new[] { "RIVAL", "ALLY" }, diplomacy.model.unions.Select(u => u.userName));
    }

    [Fact]
    public void AnInspectionLoadsTheOthersBasesACounterEspionageCostsItsLostSpiesAndASabotageAsksForTheOverview()
    {
        // Inspects ENEMY's bases; the answer loads his base 7 into his player model.
        AstroLords.Base.BaseController2.SendInspectBase("ENEMY", false, null); // as the diplomacy's row names him
        BaseLogin.Answer(_sent.Last(ServerCommand.DiplomacyGetInspectionData));
        Assert.Equal("Fortress", PlayerModel.GetPlayer("ENEMY").GetBaseModel(7).Name); // the base the inspection shows

        // Counter-espionage against Enemy from base 1; once answered, it costs one spy there.
        DiplomacyService.instance.CreateCounterEspionage(1, 2, "Enemy", null);
        CommandData counter = _sent.Last(ServerCommand.DiplomacyCounterEspionage);
        int spies = PlayerModel.CurrPlayer.EntitiesCount(EntityType.Spy, 1);
        BaseLogin.Answer(counter);
        Assert.Equal("Enemy", counter.GetString("interactingUserName"));
        Assert.Equal(spies - 1, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Spy, 1));
        BaseLogin.Answer(_sent.Last(ServerCommand.DiplomacyDiplomacyGet));

        // Sabotage of Raider's base 31; once answered, it also asks for the overview.
        DiplomacyService.instance.CreateSabotage("Raider", 31, SabotageType.HABITAT);
        CommandData sabotage = _sent.Last(ServerCommand.DiplomacyCreateSabotage);
        BaseLogin.Answer(sabotage);
        Assert.Equal(31, sabotage.GetCommandData("destination").GetLong("baseId"));
        // Two overview requests: one after the counter-espionage and one after the sabotage.
        Assert.Equal(2, _sent.Count(c => c.GetServerCommand() == ServerCommand.DiplomacyDiplomacyGet));
    }

    [Fact]
    public void AMemberExpelledFromHisPopupClosesItOnceTheClanIsFetchedAndTheClanWindowStays()
    {
        // Joins Stars first, so the clan popup has members to show.
        ClanController.SendInviteAccept("Stars", null);
        BaseLogin.Answer(_sent.Last(ServerCommand.ClanInviteAccept));
        BaseLogin.Answer(_sent.Last(ServerCommand.LoadBasesData));
        ClanView.Show(ClansModel.Instance.CurrClan);
        PopUpController.Instance.getActivePopUp().GetComponentsInChildren<ClanMemberView>()[1].SendMessage("OnInfoPressed"); // Rival's row

        // Expels the member from his popup and confirms.
        PopUpController.Instance.getActivePopUp().SendMessage("OnExpellPressed");
        PopUpController.Instance.getActivePopUp().GetComponent<ConfirmationPopup>().OnYesPressed();
        BaseLogin.Answer(_sent.Last(ServerCommand.ClanMemberKick));
        BaseLogin.Answer(_sent.Last(ServerCommand.LoadBasesData));

        Assert.Equal("RIVAL", _sent.Last(ServerCommand.ClanMemberKick).GetString("interactingUserName"));
        // The member's popup has closed, and the clan popup is active again.
        Assert.NotNull(PopUpController.Instance.getActivePopUp().GetComponent<ClanView>());
    }

    [Fact]
    public void ClanInvitesAreSentWithdrawnAndAcceptedAndAKickOrALeaveFetchesTheClanAgain()
    {
        // Invites DRIFTER and then withdraws the invite; the outgoing list gains the name and then
        // loses it.
        ClanController.SendInvite("Drifter", null);
        BaseLogin.Answer(_sent.Last(ServerCommand.ClanInvite));
        Assert.Contains("DRIFTER", ClansModel.Instance.InvitesOutcoming);
        ClanController.SendInviteWithdraw("DRIFTER", null);
        BaseLogin.Answer(_sent.Last(ServerCommand.ClanInviteWithdraw));
        Assert.DoesNotContain("DRIFTER", ClansModel.Instance.InvitesOutcoming);

        bool? accepted = null;
        // The accept's callback receives true once the sync is answered.
        ClanController.SendInviteAccept("Stars", ok => accepted = ok);
        BaseLogin.Answer(_sent.Last(ServerCommand.ClanInviteAccept));
        BaseLogin.Answer(_sent.Last(ServerCommand.LoadBasesData));
        Assert.True(accepted);
        Assert.Equal("Stars", ClansModel.Instance.CurrClan.Name);

        // The kick and the leave are answered, while their syncs are only counted.
        ClanController.SendKick("Rival", null);
        BaseLogin.Answer(_sent.Last(ServerCommand.ClanMemberKick));
        ClanController.SendLeave(null);
        BaseLogin.Answer(_sent.Last(ServerCommand.ClanMemberLeave));
        Assert.Equal("Rival", _sent.Last(ServerCommand.ClanMemberKick).GetString("interactingUserName"));
        // Three syncs: one after the accept, one after the kick and one after the leave.
        Assert.Equal(3, _sent.Count(c => c.GetServerCommand() == ServerCommand.LoadBasesData));
    }
}
