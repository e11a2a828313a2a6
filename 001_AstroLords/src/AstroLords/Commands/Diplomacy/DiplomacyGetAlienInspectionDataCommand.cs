/*
 * Inspection request variant with its own command id; it also sends the user name under
 * "playerName", alongside the "interactingUserName" that the base class writes.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.Diplomacy
{
	public class DiplomacyGetAlienInspectionDataCommand : DiplomacyGetInspectionDataCommand
	{
		public DiplomacyGetAlienInspectionDataCommand(string playerName) : base(playerName, ServerCommand.DiplomacyGetAlienInspectionData)
		{
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("playerName", interactingUserName);
			base.DoPrepareRequest(data);
		}
	}
}
