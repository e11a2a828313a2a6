/*
 * Two ship health states, with DAMAGED as the default 0.
 */
namespace AstroLords.Domain
{
	public enum ShipHealthState
	{
		DAMAGED,
		FIXED
	}
}
