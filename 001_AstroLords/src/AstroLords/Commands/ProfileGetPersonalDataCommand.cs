/*
 * Loads the current player's personal data with no request parameters. The whole reply is parsed
 * into PersonalData, which the response exposes as a read-only field.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Profile;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class  ProfileGetPersonalDataCommandResponse : Response {
		public readonly PersonalData personalData;
		
		public ProfileGetPersonalDataCommandResponse(Command command, CommandData data) : base( command, data ){
			personalData = new PersonalData(data);
		}
	}
	
	public class ProfileGetPersonalDataCommand : TimeoutCommand {

        public ProfileGetPersonalDataCommand() : base((int)ServerCommand.ProfileGetPersonalData) { }
		
		protected override Response DoProcessResponse(CommandData data)
		{
			return new ProfileGetPersonalDataCommandResponse(this, data);
		}
	}
}
