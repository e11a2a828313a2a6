using System;
using UnityEngine;

namespace AstroLords.UI.Oort
{
	/// <summary>
	/// A prefab of the star map for one kind of object, and the scale it is shown at.
	/// </summary>
	[Serializable]
	public class StarMapPrefabResource
	{
		public StarMapEntity type = StarMapEntity.UNKNOWN;
		public Transform Prefab;
		public float scale = 1f;
	}
}
