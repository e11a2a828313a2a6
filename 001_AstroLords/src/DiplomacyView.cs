/*
 * Holds the diplomacy screen's game objects and hands them to the base view as an array.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[System.Serializable]
public class DiplomacyView : BaseView
{
    public List<GameObject> viewObjects;

	public override void Dealloc()
	{
        viewObjects.Clear();
        viewObjects = null;
	}

	
    /// <summary>
    /// Each read builds a new array from the list.
    /// </summary>
    public override GameObject[] getViewObjects
	{
		get {
            return viewObjects.ToArray();
		}
	}
}
