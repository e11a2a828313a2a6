/*
 * Gift event whose only addition to the base event data is the message from the "text" key.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
	public class GiftEventInfo : BaseEventInfo
	{
		public readonly string message;
		
		public GiftEventInfo(CommandData data): base (data)
		{
			this.message = data.GetString("text");
 		}
	}
}
