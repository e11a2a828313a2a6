/*
 * Serializable description of a star map object: a normal and a zoomed type and prefab, starbase
 * state for the zoomed view, a custom sector, a radius and location info for both views.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using AstroLords.Domain;
using AstroLords.Domain.OortCloud;

namespace AstroLords.UI.Oort
{
	[Serializable]
	public class StarMapResource
	{
        public StarMapEntity type = StarMapEntity.UNKNOWN;
        public StarMapEntity zoomedType = StarMapEntity.UNKNOWN;
        [HideInInspector] public StarMapEntity zoomedStarbaseType = StarMapEntity.UNKNOWN;
        [HideInInspector] public HashSet<int> zoomedStarbaseDamagedCannons = new HashSet<int>();
        [HideInInspector] public CustomSectorEntity customSector;
		public Transform    prefab;
        public Transform    zoomedPrefab;
        /// <summary>
        /// OortCloudCellBehaviour uses this as the sphere radius of a marker line's outer end, and
        /// takes the longitude and latitude from locationInfo.
        /// </summary>
        [HideInInspector] public float radius;

        /// <summary>
        /// Reads and writes the prefab's local position, so prefab must be assigned before location
        /// is used.
        /// </summary>
        public Vector3 location { get { return prefab.localPosition; } set { prefab.localPosition = value; } }
        [HideInInspector] public AstroLords.Domain.Base.BaseLocationInfo locationInfo;
        [HideInInspector] public AstroLords.Domain.Base.BaseLocationInfo zoomedLocationInfo;
	}
}
