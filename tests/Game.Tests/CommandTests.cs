/*
 * Calls Command.OnCommandResult directly with a built reply, sending nothing, and checks which
 * responder on the AsyncToken receives it. Listened records the response and the fault in fields,
 * so each test asserts that one is set and the other stays null. A reply whose success is false,
 * and a reply the command's own reading step cannot read, both go to the fault handler.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Commands.Science;
using AstroLords.Services;
using Xunit;

// A command's reply reaches the responders on its AsyncToken as a response or as a fault.
[Collection("Engine")]
public class CommandTests
{
    private Response _response;
    private ServiceException _fault;

    /// <summary>
    /// Must be called before OnCommandResult, so the responders are in place when the reply is
    /// delivered.
    /// </summary>
    private Command Listened(Command command)
    {
        command.AsyncToken.AddResponder(r => _response = r, e => _fault = e);
        return command;
    }

    /// <summary>
    /// A reply of ScienceHasActiveResearch with only success set, so it has no data field.
    /// </summary>
    private static CommandData Reply(bool success)
    {
        var reply = new CommandData(ServerCommand.ScienceHasActiveResearch);
        reply.SetBool("success", success);
        return reply;
    }

    [Fact]
    public void ASuccessfulReplyReachesTheResultHandler()
    {
        Command command = Listened(new Command((int)ServerCommand.ScienceHasActiveResearch));
        CommandData reply = Reply(true);
        command.OnCommandResult(reply);
        Assert.Null(_fault);
        Assert.Same(command, _response.command);
        Assert.Same(reply, _response.data);
    }

    [Fact]
    public void AFailedReplyReachesTheFaultHandlerWithTheServersError()
    {
        Command command = Listened(new Command((int)ServerCommand.ScienceHasActiveResearch));
        CommandData reply = Reply(false);
        reply.SetString("error", "NOT_ENOUGH_RESOURCES");
        command.OnCommandResult(reply);
        Assert.Null(_response);
        // The server's error string becomes the exception's Message, and the reply can still be
        // reached through commandException.data.
        Assert.Equal("NOT_ENOUGH_RESOURCES", _fault.Message);
        Assert.Same(reply, _fault.commandException.data);
    }

    [Fact]
    public void AReplyItsCommandCannotReadReachesTheFaultHandler()
    {
        // ScienceHasActiveResearchCommand reads "data", which this reply lacks.
        Command command = Listened(new ScienceHasActiveResearchCommand());
        command.OnCommandResult(Reply(true));
        Assert.Null(_response);
        // The read failure arrives wrapped: an ApplyCommandException with the KeyNotFoundException
        // inside.
        Assert.IsType<ApplyCommandException>(_fault.commandException);
        Assert.IsType<System.Collections.Generic.KeyNotFoundException>(_fault.commandException.InnerException);
    }
}
