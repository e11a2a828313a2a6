/*
 * Building placement kinds. Declaration order differs from value order, since Prebuild is 3 and
 * SevenHex is 4.
 */
namespace BaseLogic
{
	public enum BuildingPositionType
	{
		None = 0,
		SingleHex = 1,
		TripleHex = 2,
		SevenHex = 4,
		Prebuild = 3
	}
}
