/*
 * Mission-list filter bits. Each value holds one distinct bit, so filters combine with bitwise OR
 * and can be tested one at a time.
 */
using System;

namespace AstroLords.Domain.Missions
{
	[Flags]
	public enum FilterMissionFlags
	{
		Unknown = 0,
		Current = 1 << 0,
		Finished = 1 << 1,
		Saved = 1 << 2,
		Allies = 1 << 3,
		Exploration = 1 << 4,
		IncomingAttacks = 1 << 5,
		MyAttacks = 1 << 6,
		Espionage = 1 << 7,
		PirateRaid = 1 << 8,
		AlliesIncomingAttacks = 1 << 9,
		CyborgTransportation = 1 << 10,
		/// <summary>
		/// All is a bit of its own (2048), not the union of the other flags.
		/// </summary>
		All = 1 << 11,
        Helps = 1 << 12,
        SpyEvacuation = 1 << 13,
        LordTransportation = 1 << 14,
        CaptureEmptyAsteroid = 1 << 15,
        CounterEspionageOnAlly = 1 << 16,
        CurrentFinished = 1 << 17
	}
}
