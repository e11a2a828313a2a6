/*
 * Bit flags, where four choose what to show and two note how near the camera is.
 */
using System;

namespace AstroLords.UI
{
	[Flags]
	public enum OortDistanceState
	{
		ShowOort = 1 << 0,
		ShowRadar = 1 << 1,
		ShowSector = 1 << 2,
		ShowZoomedPrefab = 1 << 3,

		IsCameraNearLocation = 1 << 4,
		IsCameraNearZoomedLocation = 1 << 5
	}
}
