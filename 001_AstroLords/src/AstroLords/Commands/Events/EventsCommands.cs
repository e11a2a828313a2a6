/*
 * Two event commands: one deletes events by id, and the other sends only the EventSetFake command
 * id with no extra fields.
 */
using Astrolords.Datatypes;
using AstroLords.Services;
using System.Collections.Generic;
using System.Collections;

namespace AstroLords.Commands.Events
{
	//------------------------------------------------------------
	// EventDeleteCommand
	public class EventDeleteCommand : TimeoutCommand
	{
		public readonly List<string> ids;		
		
		public EventDeleteCommand(List<string> ids) : base((int)ServerCommand.EventDelete)
		{
			this.ids = ids;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			// The id list is copied into an ArrayList when the request is prepared, so changes
			// made to ids after construction but before sending are included.
			data.SetArray("events", new ArrayList(ids));
			
			base.DoPrepareRequest(data);
		}
	}
	
	//------------------------------------------------------------
	// EventSetFakeCommand
	public class EventSetFakeCommand : TimeoutCommand
	{
		public EventSetFakeCommand() : base((int)ServerCommand.EventSetFake)
		{

		}
	}
}
