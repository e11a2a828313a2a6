/*
 * On Awake, deactivates every listed object when the AppGlobalVariables flag is false; when it is
 * true the objects keep their state.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class CopyrightZENMETOR : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> copyRightObjects;

	private void Awake ()
	{
        if (AppGlobalVariables.ForEvvitra == false)
	    {
	        foreach (GameObject o in copyRightObjects)
	        {
	            o.SetActive(AppGlobalVariables.ForEvvitra);
	        }
	    }
	}

}
