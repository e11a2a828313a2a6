/*
 * Base reply object that pairs the command that was sent with the CommandData the server returned.
 * Subclasses parse the data further into typed fields.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Services
{
	public class Response
	{
		public readonly CommandData data;
		public readonly Command command;
		
		public Response(Command command, CommandData data)
		{
			this.command = command;
			this.data = data;
		}
	}
}
