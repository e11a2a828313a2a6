/*
 * Asks for the counter-espionage target for a given user's base and, on a response, parses the
 * reply's "data" object into targetActivity.
 */
using AstroLords.Domain.Espionage;
using Astrolords.Datatypes;

namespace AstroLords.Commands.Diplomacy
{
	public class GetUnionCounterEspionageTargetCommand : TimeoutCommand
	{
		/// <summary>
		/// Stays null when the reply has no "data" key.
		/// </summary>
		public EspionageActivityInfo targetActivity;
		
		public readonly string userName;
		public readonly long baseId;
	
		public GetUnionCounterEspionageTargetCommand(string userName, long baseId) : base((int)ServerCommand.EspionageGetCounterEspionageTarget)
		{
			this.baseId = baseId;
			this.userName = userName;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			CommandData destination = new CommandData();
			destination.SetLong("baseId", baseId);
			destination.SetString("username", userName);
			data.SetCommandData("destination", destination);
		}

		/// <summary>
		/// Fills targetActivity before building the base response, so responders can read it from
		/// the command.
		/// </summary>
		protected override AstroLords.Services.Response DoProcessResponse (CommandData data)
		{
			if(data.ContainsKey("data"))
			    targetActivity = new EspionageActivityInfo(data.GetCommandData("data"));

			return base.DoProcessResponse (data);
		}
	}
}
