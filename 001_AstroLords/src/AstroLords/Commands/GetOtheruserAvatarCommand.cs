/*
 * Sends a list of user names and collects the name field of each entry in the reply's data array.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class GetOtheruserAvatarCommandResponse : Response
	{
		/// <summary>
		/// Filled in reply order, one name per element of the data array. An empty array yields an
		/// empty list.
		/// </summary>
		public List<string> Contacts;
		
		public GetOtheruserAvatarCommandResponse(Command command, CommandData data) : base(command, data)
		{
			Contacts = new List<string>();
			foreach(CommandData cData in data.GetArray("data")) {
				// Only the name is kept from each entry; any other fields are ignored.
				Contacts.Add(cData.GetString("name"));
			}
		}
	}
	
	public sealed class GetOtheruserAvatarCommand : TimeoutCommand {
		public readonly ArrayList names;
		
		public GetOtheruserAvatarCommand(ArrayList names) : base((int)ServerCommand.ProfileGetOtherUserAvatars) {
			this.names = names;
		}
		
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetArray("users", this.names);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			return new GetOtheruserAvatarCommandResponse(this, data);
		}
	}
}
