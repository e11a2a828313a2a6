using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.UI.Oort
{
	/// <summary>
	/// The objects of the Oort cloud screen: the star map, its prefabs and cameras.
	/// </summary>
	[Serializable]
	public class OortView : BaseView
	{
		public List<GameObject> viewObjects = new List<GameObject> ();
		public Transform showedTarget;
		public Transform starMapContainer;
		public Transform nebulasContainer;
		public Transform zoomedPrefabsCamera;
		public List<StarMapPrefabResource> starMapResources = new List<StarMapPrefabResource> ();
		public List<StarMapPrefabResource> starMapZoomedResources = new List<StarMapPrefabResource> ();

		public override GameObject[] getViewObjects {
			get {
				return viewObjects.ToArray ();
			}
		}

		public override void Dealloc ()
		{
		}
	}
}
