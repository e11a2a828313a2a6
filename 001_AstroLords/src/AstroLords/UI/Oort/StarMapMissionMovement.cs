/*
 * Star map mission path: start and end points, plus k and a flag for whether the mission is
 * returning.
 */
using UnityEngine;

namespace AstroLords.UI.Oort
{
	public struct StarMapMissionMovement
	{
		public Vector3 startPosition;
		public Vector3 endPosition;
		public float k;
		public bool isReturning;
	}
}
