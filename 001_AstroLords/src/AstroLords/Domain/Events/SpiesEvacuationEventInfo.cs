/*
 * Spy evacuation event; isConnected stays false unless the "connected" key is present and true.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
	public class SpiesEvacuationEventInfo: EventWithBaseInfo
	{
		public readonly bool isConnected;
		
		public SpiesEvacuationEventInfo(CommandData data): base(data)
		{
			if (data.ContainsKey("connected")) {
				isConnected = data.GetBool("connected");
			}
		}
	}
}
