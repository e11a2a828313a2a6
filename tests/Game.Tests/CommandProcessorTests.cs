/*
 * Checks how NetworkCommandsProcessor.ProcessServerCommand routes an arrival. One that carries a
 * messageId goes to the command that sent that id; one without a messageId goes to the handler
 * registered for its cmd. Dispose clears the send hook and resets CommandProcessor, so registered
 * handlers and waiting commands do not reach the next test.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using Xunit;

// Replies that arrive through NetworkCommandsProcessor reach the command that sent them (by
// messageId); pushes reach the handler registered for their cmd.
[Collection("Engine")]
public class CommandProcessorTests : IDisposable
{
    public void Dispose()
    {
        NetworkCommandsProcessor.onCommandSent = null;
        CommandProcessor.Instance.Reset();
    }

    /// <summary>
    /// Builds a successful arrival of the given cmd; a null messageId makes it a push.
    /// </summary>
    private static CommandData Arrival(ServerCommand cmd, string messageId)
    {
        var data = new CommandData(cmd);
        data.SetBool("success", true);
        if (messageId != null) data.SetString("messageId", messageId);
        return data;
    }

    [Fact]
    public void AReplyReachesTheCommandWhoseMessageIdItCarries()
    {
        string sentId = null;
        // Each Execute overwrites sentId, so after both calls it holds the second command's id.
        NetworkCommandsProcessor.onCommandSent = request => sentId = request.GetString("messageId");
        Response first = null, second = null;
        Command.Execute(new Command((int)ServerCommand.ScienceHasActiveResearch)).AddResponder(r => first = r);
        string firstId = sentId;
        var command = new Command((int)ServerCommand.ScienceHasActiveResearch);
        Command.Execute(command).AddResponder(r => second = r);

        // Both commands share one cmd and the reply carries only the second's id, so the routing
        // rests on the messageId alone.
        NetworkCommandsProcessor.Instance.ProcessServerCommand(Arrival(ServerCommand.ScienceHasActiveResearch, sentId));

        Assert.NotEqual(firstId, sentId);
        Assert.Null(first);
        Assert.Same(command, second.command);
    }

    [Fact]
    public void APushReachesTheHandlerRegisteredForItsCmd()
    {
        CommandData pushed = null;
        // The handler keeps the data of the result it is given.
        CommandProcessor.Instance.RegisterHandler(ServerCommand.TradeNotificationSale,
            new CommandHandler<BasicCommandResult>(result => pushed = result.data));
        CommandData push = Arrival(ServerCommand.TradeNotificationSale, null);

        NetworkCommandsProcessor.Instance.ProcessServerCommand(push);

        // The handler receives the very object that was processed.
        Assert.Same(push, pushed);
    }
}
