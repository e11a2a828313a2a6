/*
 * Names the kinds of asteroid a battle can hold, numbered 0 to 7 in order.
 */
namespace Battle
{
	public enum AsteroidType
	{
		ROCK,
		FIRE,
		ICE,
		RADIOACTIVE_POD,
		DIAMOND,
		METAL,
		MINE,
		SURPRISE
	}
}
