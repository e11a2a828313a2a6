/*
 * Exercises the profile, event and quest services the way their screens do: each test calls a
 * controller or service, takes the request it produced from _sent, answers it with
 * BaseLogin.Answer and then checks both the sent fields and the models. Pushes enter through
 * BaseLogin.Push and reach whatever is subscribed to them. The fixed amounts in the asserts, such
 * as 10 deuterium and 1000 minerals on base 1, are the login's starting values, so every test
 * relies on the fresh login of the constructor and the logout in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Services;
using UnityEngine;
using Xunit;

// Jobs of the profile, events and quests, on the state the stand-in's ServerReady leaves (BaseLogin), with
// requests answered through NetworkCommandsProcessor by their messageId and pushes sent as the server does.
[Collection("Engine")]
public class ProfileQuestJobTests : IDisposable
{
    /// <summary>
    /// Requests sent after the login, in order; Last(command) gives the newest of one kind for
    /// Answer to reply to.
    /// </summary>
    private readonly List<CommandData> _sent = new List<CommandData>();

    public ProfileQuestJobTests()
    {
        BaseLogin.LogIn(); // the stand-in's ServerReady holds event e1 and quests 31 (completed), 32 (started), 33
        StandInEngine.RunFrames(2, 0.02f); // the services start (and subscribe to pushes) on the engine's frames
        // Hooked after the frames, so the requests made while the services start stay out of
        // _sent.
        NetworkCommandsProcessor.onCommandSent = _sent.Add;
    }

    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        BaseLogin.LogOut();
    }

    /// <summary>
    /// The name given as Rival goes out upper-cased, and the answered profile is kept under RIVAL,
    /// so PlayerModel and ProfileController2 are both looked up by the upper-case name.
    /// </summary>
    [Fact]
    public void AnotherPlayersProfileIsFetchedByTheUpperCaseNameAndKeptWithItsGifts()
    {
        ProfileController2.GetOtherProfile("Rival");
        CommandData get = _sent.Last(ServerCommand.ProfileGetOtherProfile);
        BaseLogin.Answer(get, "{\"data\": {\"statistics\": {}, \"gifts\": [{\"type\": \"ROSE\", \"senderUserName\": \"PILOT\", \"text\": \"hi\"}]}}");

        Assert.Equal("RIVAL", get.GetString("interactingUserName"));
        Assert.NotNull(PlayerModel.GetPlayer("RIVAL"));
        Assert.Equal("hi", ProfileController2.GetProfileData("RIVAL").Gifts.Single().text);
    }

    /// <summary>
    /// SendUserGift runs on a ProfileController placed under UI Root/Profile; the 3 passed last is
    /// what deuterium drops by after the empty reply, 10 becoming 7.
    /// </summary>
    [Fact]
    public void ASentGiftIsPaidInDeuterium()
    {
        ProfileController profile = StandInEngine.Place<ProfileController>("UI Root/Profile");

        profile.SendUserGift("RIVAL", "ROSE", default(GiftCategory), "hi", 3);
        CommandData gift = _sent.Last(ServerCommand.ProfileSendUserGift);
        BaseLogin.Answer(gift, "{}");

        Assert.Equal("RIVAL", gift.GetString("interactingUserName"));
        Assert.Equal(10 - 3, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium));
    }

    /// <summary>
    /// Show(false) opens the events tab, whose table builds one slot per event, here only e1 from
    /// the login.
    /// </summary>
    [Fact]
    public void TheEventsTabListsTheEventsAndDeletesTheOnesSelectedInItsEditMode()
    {
        EventsQuestsView.Show(false); // the events tab
        Transform table = EventsQuestsView.Instance.EventsTab.transform.Find("_tabBuilder");
        Assert.Equal(new[] { "e1" }, table.GetComponentsInChildren<AstroLords.UI.Events.EventSlotObserverBuilder>().Select(s => s.EventId));

        // Deleting goes through edit mode: switch it on, tick the first row's _selection checkbox,
        // then press delete, which sends EventDelete with the ticked id.
        EditModeView edit = table.Find("_editModeView").GetComponent<EditModeView>();
        edit.OnEditPressed();
        table.Find("_parent/000/_selection").GetComponent<UICheckbox>().isChecked = true;
        edit.OnDeletePressed();
        CommandData delete = _sent.Last(ServerCommand.EventDelete);
        BaseLogin.Answer(delete, "{}");

        Assert.Equal("e1", delete.GetArray("events")[0]);
        Assert.Empty(table.GetComponentsInChildren<AstroLords.UI.Events.EventSlotObserverBuilder>());
    }

    /// <summary>
    /// A gift push both raises ProfileService.OnGiftReceived and adds an event ahead of e1;
    /// deleting e1 through the service and answering then leaves only e2.
    /// </summary>
    [Fact]
    public void AGiftPushReachesTheProfileAndTopsTheEventsAndADeletedEventLeavesTheList()
    {
        ProfileGift received = null;
        Action<ProfileGift> onGift = g => received = g;
        ProfileService.OnGiftReceived += onGift;
        try
        {
            // The push's id, e2, is the one the event list then shows.
            BaseLogin.Push(ServerCommand.ProfileGiftNotification, "{\"data\": {\"id\": \"e2\", \"type\": 22, \"time\": 20, \"senderUserName\": \"RIVAL\", \"text\": \"hello\"}}");
            Assert.Equal("RIVAL", received.senderUserName);
            Assert.Equal(new[] { "e2", "e1" }, EventService.instance.Events.Select(e => e.id));

            EventService.instance.deleteEvent("e1");
            CommandData delete = _sent.Last(ServerCommand.EventDelete);
            BaseLogin.Answer(delete, "{}");

            Assert.Equal("e1", delete.GetArray("events")[0]);
            Assert.Equal(new[] { "e2" }, EventService.instance.Events.Select(e => e.id));
        }
        finally { ProfileService.OnGiftReceived -= onGift; }
    }

    /// <summary>
    /// Quest 31 is the completed one from the login; after the empty reply its reward of 250
    /// minerals is added to base 1's 1000 and the quest reads Claimed.
    /// </summary>
    [Fact]
    public void ClaimingACompletedQuestGivesItsRewardToTheShownBaseAndMarksItClaimed()
    {
        QuestsController.Instance.SendClaimRewardRequest(31);
        CommandData claim = _sent.Last(ServerCommand.ClaimCompletedQuestReward);
        BaseLogin.Answer(claim, "{}");

        Assert.Equal(31, claim.GetLong("id"));
        Assert.Equal(1000 + 250, PlayerModel.CurrPlayer.EntitiesCount(EntityType.Minerals, 1));
        Assert.Equal(QuestStatus.Claimed, QuestsModel.Instance.GetQuestById(31).Status);
    }

    /// <summary>
    /// A state push turns quest 32 to Completed at once, while the viewed marks are only queued;
    /// the two frames let the controller send both ids in a single SetQuestViewed.
    /// </summary>
    [Fact]
    public void AQuestStatePushChangesTheQuestAndTheViewedMarksGoOutInOneRequestOnTheTick()
    {
        BaseLogin.Push(ServerCommand.QuestStateChangeNotification, "{\"data\": {\"id\": 32, \"status\": " + (int)QuestStatus.Completed + "}}");
        Assert.Equal(QuestStatus.Completed, QuestsModel.Instance.GetQuestById(32).Status);

        QuestsController.Instance.EnqueueQuestViewedRequest(31);
        QuestsController.Instance.EnqueueQuestViewedRequest(32);
        StandInEngine.RunFrames(2, 0.02f);
        CommandData viewed = _sent.Last(ServerCommand.SetQuestViewed);
        BaseLogin.Answer(viewed, "{}");

        Assert.Equal(2, viewed.GetArray("ids").Count);
        Assert.True(QuestsModel.Instance.GetQuestById(31).Viewed && QuestsModel.Instance.GetQuestById(32).Viewed);
    }

    /// <summary>
    /// Accepting quest 33 sends SetQuestState with the Started status; activating quest card 6
    /// sends ProfileActivateQuest, and its reply removes one card from the player.
    /// </summary>
    [Fact]
    public void AnOfferedQuestIsAcceptedAndAQuestCardIsActivatedAndLeavesTheCards()
    {
        QuestsController.Instance.AcceptQuest(33);
        CommandData accept = _sent.Last(ServerCommand.SetQuestState);
        BaseLogin.Answer(accept, "{}");
        Assert.Equal((int)QuestStatus.Started, accept.GetInt("status"));
        Assert.Equal(QuestStatus.Started, QuestsModel.Instance.GetQuestById(33).Status);

        int cards = PlayerModel.CurrPlayer.Cards.Count;
        AppService.ProfileService.ActivateQuest(6);
        CommandData card = _sent.Last(ServerCommand.ProfileActivateQuest);
        BaseLogin.Answer(card, "{}");
        Assert.Equal(6, card.GetLong("id"));
        Assert.Equal(cards - 1, PlayerModel.CurrPlayer.Cards.Count);
    }

    /// <summary>
    /// Showing the own profile sends the personal-data and profile-data requests on the next
    /// frames; the overall-rating label then shows the answered playerPlace, 2, as text.
    /// </summary>
    [Fact]
    public void TheOwnProfileShowsTheOwnDataAndAChosenAvatarReachesTheOwnAvatarViews()
    {
        ProfileController.Show(PlayerModel.CurrPlayer.Name);
        StandInEngine.RunFrames(2, 0.02f);
        BaseLogin.Answer(_sent.Last(ServerCommand.ProfileGetPersonalData), "{\"data\": {\"name\": \"Pilot\", \"email\": \"pilot@127.0.0.1\"}}");
        BaseLogin.Answer(_sent.Last(ServerCommand.ProfileGetProfileData), "{\"data\": {\"statistics\": {\"playerPlace\": 2, \"clanName\": \"\"}, \"awards\": [], \"gifts\": []}}");
        Assert.True(ProfileController.Instance.IsOwnProfile);
        Assert.Equal("2", PopUpController.Instance.getActivePopUp().transform.Find("_overallRating").GetComponent<UILabel>().text);

        // Counts OnOwnAvatarChanged calls; choosing avatar 5 must end in exactly one, told only
        // after the refetch of the own short info is answered.
        int changes = 0;
        Action onChanged = () => changes++;
        PlayerShortInfoManager.OnOwnAvatarChanged += onChanged;
        try
        {
            ChangeAvatarController.SelectAvatar("5", null);
            BaseLogin.Answer(_sent.Last(ServerCommand.ProfileChangeUserAvatar), "{}");
            // the own short info is asked for anew, then the new avatar is kept and told
            Assert.True(StandInEngine.RunUntil(() => _sent.Last(ServerCommand.ProfileGetOtherUserAvatars) != null, 3f));
            BaseLogin.Answer(_sent.Last(ServerCommand.ProfileGetOtherUserAvatars), "{\"data\": [{\"name\": \"Pilot\", \"avatar\": \"1\"}]}");
            Assert.True(StandInEngine.RunUntil(() => changes == 1, 3f));
            // The checked avatar is the one sent, 5, not the value in the short-info reply.
            Assert.Equal("5", _sent.Last(ServerCommand.ProfileChangeUserAvatar).GetString("avatar"));
            Assert.Equal(1, changes);
        }
        finally { PlayerShortInfoManager.OnOwnAvatarChanged -= onChanged; }
    }
}
