/*
 * Loads the current player's profile with no request parameters. The response parses the whole
 * reply into ProfileData, flagged as the player's own and with a null player name.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Profile
{
	public sealed class ProfileGetProfileDataCommandResponse : Response
	{
		public readonly ProfileData profileData;
		
		public ProfileGetProfileDataCommandResponse(Command command, CommandData data) : base(command, data)
		{
			profileData = new ProfileData(data, true, null);
		}
	}
	
	public class ProfileGetProfileDataCommand : TimeoutCommand {
        public ProfileGetProfileDataCommand() : base((int)ServerCommand.ProfileGetProfileData) { }
		
		protected override Response DoProcessResponse(CommandData data)
		{
			return new ProfileGetProfileDataCommandResponse(this, data);
		}
	}
}
