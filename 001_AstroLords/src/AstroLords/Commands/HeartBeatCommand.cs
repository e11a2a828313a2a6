/*
 * Heartbeat command whose response is a HeartbeatCommandResponse, which parses the reply into a
 * HeartbeatInfo when it is constructed.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.Commands
{
    public sealed class HeartbeatCommandResponse : Response
	{
		public readonly HeartbeatInfo heartbeatInfo;

		public HeartbeatCommandResponse(Command command, CommandData data) : base(command, data)
		{
			heartbeatInfo = new HeartbeatInfo();
			heartbeatInfo.ApplyCommandData(data);
		}
	}

	public class HeartbeatCommand : TimeoutCommand
    {
		public HeartbeatCommand()
		{
		}
		
		/// <summary>
		/// Overriding this gives responders the typed response instead of a plain Response.
		/// </summary>
		protected override Response DoProcessResponse(CommandData data)
		{
			return new HeartbeatCommandResponse(this, data);
		}
    }
}
