/*
 * Sends a mission action to the server: the caller picks the command id, and the mission id is
 * written into the request as "missionId" before the base class adds its own fields.
 */
using Astrolords.Datatypes;

using AstroLords.Domain;
using AstroLords.Cards;

namespace AstroLords.Commands
{
	public class BaseMissionActionCommand : TimeoutCommand
	{
		public readonly string missionId;
		
		public BaseMissionActionCommand(string missionId, ServerCommand command):base((int)command)
		{
			this.missionId = missionId;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("missionId", missionId);
			
			base.DoPrepareRequest(data);
		}
	}
}
