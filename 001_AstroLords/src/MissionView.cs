/*
 * Holds the missions screen's scene references: its view objects, the block shown when the list is
 * empty, and the active sort header.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MissionView : BaseView
{
    public List<GameObject> viewObjects;
    public GameObject NoAvailableMissionsBlock;
    public MissionSortBahaviour sortBehaviour;
    
    public override void Dealloc()
    {
    }

    public override GameObject[] getViewObjects
    {
        get { return viewObjects.ToArray(); }
    }
}
