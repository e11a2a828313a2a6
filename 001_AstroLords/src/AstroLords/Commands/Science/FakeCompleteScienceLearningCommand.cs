/*
 * Sends the fake complete-science-learning command with no parameters and default response
 * handling.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.Science
{
	public class FakeCompleteScienceLearningCommand : TimeoutCommand
	{
		public FakeCompleteScienceLearningCommand() : base((int)ServerCommand.FakeCompleteScienceLearningAction)
		{
		}
	}
}
