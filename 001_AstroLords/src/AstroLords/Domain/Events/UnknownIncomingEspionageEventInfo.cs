/*
 * Espionage event from an unknown source carrying only the number of spies lost, read
 * unconditionally from "lostedSpies".
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
	public class UnknownIncomingEspionageEventInfo : EventWithBaseInfo
	{
		public readonly int lostedSpies;
		
		public UnknownIncomingEspionageEventInfo (CommandData data) : base(data)
		{
			lostedSpies = data.GetInt ("lostedSpies");
		}
	}
}
