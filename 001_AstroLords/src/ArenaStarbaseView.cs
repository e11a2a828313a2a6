/*
 * Exposes the scene's portal objects through a static Instance, which is set in Awake and cleared
 * in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaStarbaseView : MonoBehaviour
{
    public List<GameObject> Portals;
    public static ArenaStarbaseView Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
