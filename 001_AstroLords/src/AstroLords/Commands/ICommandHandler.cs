/*
 * Callbacks for a command: result data on success, an Exception on failure.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	public interface ICommandHandler
	{
		void OnCommandResult(CommandData commandData);
		void OnCommandFail(Exception exception);
	}
}
