/*
 * Requests a new user name. The response reads the deuterium value from the reply's data object.
 * It takes the new name from the command, not from the reply.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Player;

namespace AstroLords.Commands
{
	public sealed class ProfileChangeUserNameResponse : global::AstroLords.Services.Response {
		public readonly long deuterium;
		public readonly string changedName;
		
		public ProfileChangeUserNameResponse(Command command, CommandData data) : base(command, data) {
			// GetCommandData is used, not the OrNull variant, so the reply is expected to carry a
			// data object.
			CommandData cData = data.GetCommandData("data");
			deuterium = cData.GetLong("deuterium");
			// The as-cast yields null if a command of another type built this response, and
			// reading name would then throw.
			changedName = (command as ProfileChangeUserName).name;
		}
	} 
	
    public class ProfileChangeUserName : TimeoutCommand
    {
		
		public readonly string name;
		
		public ProfileChangeUserName(string name) : base((int)ServerCommand.ProfileChangeUserName)
		{
			this.name = name;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("name", name);
			
		}
		
		protected override global::AstroLords.Services.Response DoProcessResponse(CommandData data)
		{
			return new ProfileChangeUserNameResponse(this, data);
		}
    }
}
