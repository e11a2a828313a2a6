/*
 * On Start the object registers with the scene's BillboardManager, or logs an error and stays
 * unregistered if none exists. On destruction it raises Destroyed so the manager can drop its
 * transform.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
    public event EventHandler Destroyed;
    
    private void Start()
    {
        if (BillboardManager.instance == null)
        {
            Debug.LogError("There is no Billboard managers in scene");
            return;
        }
        
        BillboardManager.instance.AddBillboard(this);
    }
    
    private void OnDestroy()
    {
        EventHandler handler = Destroyed;
        if (handler != null)
        {
            handler.Invoke(this, EventArgs.Empty);
        }
    }
}
