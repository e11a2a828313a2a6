/*
 * Send calls the method named at the same index on each target, passing this GameObject. Targets
 * without a receiver are skipped silently.
 */
using UnityEngine;
using System.Collections.Generic;

public class SendMessageHub : MonoBehaviour {
	public List<GameObject> Targets; // Should be the same length as FunctionNames.
	public List<string> FunctionNames;

	public void Send()
	{
		// FunctionNames needs at least Targets.Count entries.
		for(int i = 0; i < Targets.Count; i++)
		{
			Targets[i].SendMessage(this.FunctionNames[i], this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
