/*
 * Requests the science storage with no parameters and default handling.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.Science
{
	public sealed class GetScienceStorageCommand : TimeoutCommand
	{
		public GetScienceStorageCommand() : base((int)ServerCommand.ScienceGetStorage)
		{
		}
	}
}
