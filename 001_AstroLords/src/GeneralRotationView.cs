/*
 * Logs each lord type from a hire-lord view and subscribes logging handlers to its rotation
 * events; each call adds another pair of handlers.
 */
using System.Collections.Generic;
using AstroLords.Buildings;
using UnityEngine;

public class GeneralRotationView : MonoBehaviour
{
    public void SetHireLordView(IHireLordViewForRotationView hireLordView)
    {
        List<EntityType> lordsOnposition = hireLordView.GetLordsOnPositions();
        foreach (var lordType in lordsOnposition)
        {
            Debug.Log(lordType.ToString());
        }
        hireLordView.OnRotatedLeft += () => { Debug.Log("rotated left"); };
        hireLordView.OnRotatedRight += () => { Debug.Log("rotated right"); };
    }
}
