/*
 * Wraps an auction event for display, passing its tritium amount as the only localization
 * argument.
 */
using AstroLords.Domain.Events;

namespace AstroLords.UI.Events
{
	public sealed class AuctionEventItemData : BaseEventItemData
	{
		public AuctionEventItemData(AuctionEventInfo eventInfo) : base(eventInfo)
		{
			localizationInfo = GetLocalizationInfo(new object[] { eventInfo.tritium });
		}
	}
}
