/*
 * Two shop sectors, PERMANENT at 0 and DYNAMIC at 1.
 */
namespace AstroLords.Domain
{
	public enum ShopSector
	{
		PERMANENT,
		DYNAMIC
	}
}
