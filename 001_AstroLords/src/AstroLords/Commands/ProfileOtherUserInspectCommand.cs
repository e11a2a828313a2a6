/*
 * Inspects another user by name and collects the bases listed in the reply. Processing fills
 * unionBases on the command itself. The response exposes the command through getCommand, so
 * handlers read the list from there.
 */
using System.Collections.Generic;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Profile;
using AstroLords.Player;
using AstroLords.Services;
using AstroLords.UI;

namespace AstroLords.Commands
{
	public sealed class ProfileOtherUserInspectResponse : Response
	{
		public ProfileOtherUserInspectResponse(Command command, CommandData data) : base(command, data)
		{
		}
		
		public ProfileOtherUserInspectCommand getCommand{
			get {
				return command as ProfileOtherUserInspectCommand;
			}
		}
	}
    public class ProfileOtherUserInspectCommand : TimeoutCommand
    {
		public readonly string interactingUserName;
		/// <summary>
		/// Created in the constructor, so it is never null. It keeps growing if the same command is
		/// processed more than once.
		/// </summary>
		public List<ProfileUnionBaseInfo> unionBases;
		
		public ProfileOtherUserInspectCommand(string interactingUserName) : base((int)ServerCommand.ProfileOtherUserInspect)
		{
			unionBases = new List<ProfileUnionBaseInfo>();
			this.interactingUserName = interactingUserName;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("interactingUserName", interactingUserName);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			// Reassigns the parameter, so the response receives the inner data object, not the
			// full reply.
			data = data.GetCommandData("data");
			foreach (CommandData bData in data.GetArray("bases"))
			{
				// Entries that carry an accessLevelId key are skipped; only bases without it
				// become ProfileUnionBaseInfo entries.
				if (!bData.ContainsKey("accessLevelId")) 
				{
					unionBases.Add(new ProfileUnionBaseInfo(bData));
				}
			}
			return new ProfileOtherUserInspectResponse(this, data);
		}
    }
}
