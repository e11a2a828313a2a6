/*
 * Asks for inspection data about another player and keeps the raw reply in the public data field
 * when the response is processed.
 */
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Commands.Diplomacy
{
	public class DiplomacyGetInspectionDataCommand : TimeoutCommand
	{
		public readonly string interactingUserName;
		
		/// <summary>
		/// Stays null until DoProcessResponse runs.
		/// </summary>
		public CommandData data = null;
		
		public DiplomacyGetInspectionDataCommand(string interactingUserName) : base((int)ServerCommand.DiplomacyGetInspectionData)
		{
			this.interactingUserName = interactingUserName;
		}
		
		/// <summary>
		/// Lets subclasses reuse this request layout under a different command id.
		/// </summary>
		protected DiplomacyGetInspectionDataCommand(string interactingUserName, ServerCommand command) : base((int)command)
		{
			this.interactingUserName = interactingUserName;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("interactingUserName", interactingUserName);
			base.DoPrepareRequest(data);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			this.data = data;
			return base.DoProcessResponse(data);
		}
	}
}
