using System;

using UnityEngine;

/// <summary>
/// Destroys its GameObject on click after raising the static close event.
/// </summary>
public class AutoClose : MonoBehaviour
{
    public static event Action CloseAllertEvent;

	void Start ()
    {
	
	}
	
	void Update () 
    {
	
	}

    void OnEnable()
    {

    }

	void OnClick()
	{
        // With no subscribers, a warning is logged but the object is still destroyed.
        if (CloseAllertEvent == null)
        {
            Debug.LogWarning("No handler for autoclose");
        }
        else
        {
            CloseAllertEvent();
        }
        
		Destroy(gameObject);
	}
}
