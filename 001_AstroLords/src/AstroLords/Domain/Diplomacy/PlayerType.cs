/*
 * Player kinds numbered by declaration order; LORD follows NONE as 4.
 */
namespace AstroLords.Domain.Diplomacy
{
	public enum PlayerType
	{
		USER,
		ALIEN,
		ANY,
		NONE,
		LORD
	}
}
