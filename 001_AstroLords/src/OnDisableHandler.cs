/*
 * Logs the GameObject's name each time this component is disabled.
 */
using UnityEngine;

public class OnDisableHandler : MonoBehaviour
{
	void OnDisable ()
    {
        Debug.Log("Disable " + gameObject.name);
    }
}
