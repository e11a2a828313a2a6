/*
 * Checks that the mail, clan and chat controllers send the right server commands and react
 * correctly to the replies. Each test calls a controller, answers the newest request in _sent with
 * BaseLogin.Answer (or builds a reply by hand), then checks the recorded commands and the callback
 * result. Replies find their request through its messageId, so a reply only works after its
 * request has been recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Astrolords.Datatypes;
using AstroLords.Clans;
using AstroLords.Commands;
using AstroLords.InternalMail;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;
using Xunit;

// Jobs of the social side: mail, clans, chat. Requests go out through NetworkCommandsProcessor;
// the server's replies come back by their messageId.
[Collection("Engine")]
public class SocialJobTests : PlayerJobTests
{
    /// <summary>
    /// Mail is logged out before the base teardown runs, including in tests that never called
    /// OnLogin.
    /// </summary>
    public override void Dispose()
    {
        MailController.OnLogout();
        base.Dispose();
    }

    [Fact]
    public void ALetterSentAfterTheStorageLoadedJoinsTheDialogWithItsAddressee()
    {
        // This answer loads the mail storage, so _sent[0] is the storage request and the letter
        // below becomes _sent[1].
        MailController.OnLogin();
        BaseLogin.Answer(_sent.Last(), "InternalMailGetStorage");
        bool? answer = null;

        MailController.SendMail("Rival", "hello", false, false, ok => answer = ok);
        BaseLogin.Answer(_sent.Last(), "{\"data\": {\"letterId\": \"L1\", \"username\": \"Rival\", \"text\": \"hello\", \"date\": 5, \"checked\": false}}");

        // Index 1, because index 0 is the storage request answered above.
        Assert.Equal(ServerCommand.InternalMailSend, _sent[1].GetServerCommand());
        Assert.Equal("Rival", _sent[1].GetString("interactingUserName"));
        Assert.True(answer);
        // The dialog is looked up as "RIVAL" even though the letter went to "Rival".
        Assert.Equal(3, MailModel.Instance.GetDialog("RIVAL").Count()); // the stand-in's two letters with Rival and this one
        Assert.Contains(MailModel.Instance.GetDialog("RIVAL"), letter => letter.Text == "hello" && !letter.Incoming);
    }

    [Fact]
    public void ACreatedClanIsAnsweredOnlyAfterTheClanStateWasFetched()
    {
        bool? answer = null;

        // The empty reply answers ClanCreate, which makes the controller send LoadBasesData. The
        // second reply answers that request.
        ClanController.SendCreate("Stars", ok => answer = ok);
        BaseLogin.Answer(_sent.Last(), "{}");
        // Records whether the callback had already fired before the state fetch was answered,
        // which must be false.
        bool answeredBeforeSync = answer.HasValue;
        BaseLogin.Answer(_sent.Last(), "{\"isPartial\": true, \"data\": [{}]}");

        Assert.Equal(ServerCommand.ClanCreate, _sent[0].GetServerCommand());
        Assert.Equal("Stars", _sent[0].GetString("clanName"));
        Assert.Equal(ServerCommand.LoadBasesData, _sent[1].GetServerCommand());
        Assert.False(answeredBeforeSync);
        Assert.True(answer);
    }

    [Fact]
    public void AFailedClanCreationAnswersFalseAndFetchesNothing()
    {
        bool? answer = null;
        ClanController.SendCreate("Stars", ok => answer = ok);
        // The reply is built by hand so it can carry success false and an error. The copied
        // messageId routes it to the pending SendCreate callback.
        CommandData reply = new CommandData(ServerCommand.ClanCreate);
        reply.SetBool("success", false);
        reply.SetString("error", "CLAN_NAME_TAKEN");
        reply.SetString("messageId", _sent[0].GetString("messageId"));

        NetworkCommandsProcessor.Instance.ProcessServerCommand(reply);

        Assert.False(answer);
        // A failed creation must not start the LoadBasesData fetch that a successful one sends.
        Assert.DoesNotContain(_sent, request => request.GetServerCommand() == ServerCommand.LoadBasesData);
    }

    [Fact]
    public void SubscribingToTheBroadcastChatSendsTheJoinMessageOnceSubscribed()
    {
        // The join message is only sent once the ChatSubscribe request has been answered.
        ChatController.SubscribeForChanel(true);
        BaseLogin.Answer(_sent.Last(), "{}");

        Assert.Equal(ServerCommand.ChatSubscribe, _sent[0].GetServerCommand());
        Assert.Equal(ServerCommand.SendMessageOnChat, _sent[1].GetServerCommand());
        Assert.Equal(ChatController.JoinMessage, _sent[1].GetString("body"));
    }
}
