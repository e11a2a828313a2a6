/*
 * Oort base filter bits that can be combined. There is no zero member, and All is a bit of its
 * own.
 */
using System;

namespace AstroLords.UI
{
	[Flags]
	public enum FilterOortBasesFlags
	{
		Own = 1 << 0,
		Enemy = 1 << 1,
		Ally = 1 << 2,
		Agression = 1 << 3,
		Clan = 1 << 4,
		AsteroidNames = 1 << 5,
		AstrlordNames = 1 << 6,
		Coordinates = 1 << 7,
		Ai = 1 << 8,
		All = 1 << 9,
		Neutral = 1 << 10,
		Grid = 1 << 11,
	}
}
