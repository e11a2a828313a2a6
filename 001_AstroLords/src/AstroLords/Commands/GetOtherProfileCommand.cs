/*
 * Fetches another player's profile by name. When the reply arrives, the response first makes sure
 * PlayerModel has an entry for that name, adding one if GetPlayer returns null. It then parses the
 * reply into ProfileData, flagged as not the current player's own profile.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class GetOtherProfileCommandResponse : Response
	{
		public readonly ProfileData profileData;
		
		public GetOtherProfileCommandResponse(Command command, CommandData data, string playerName) : base(command, data)
		{
			PlayerModel player = PlayerModel.GetPlayer(playerName);
			// The entry is created before ProfileData is built for the same name.
			if (player == null) {
				PlayerModel.AddPlayer(playerName, false, false);
			}
			profileData = new ProfileData(data, false, playerName);
		}
	}
	
	public sealed class GetOtherProfileCommand : TimeoutCommand {
		public readonly string name;
		
		public GetOtherProfileCommand(string name) : base((int)ServerCommand.ProfileGetOtherProfile) {
			this.name = name;
		}
		
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("interactingUserName", this.name);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			return new GetOtherProfileCommandResponse(this, data, name);
		}
	}
}
