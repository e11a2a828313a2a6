/*
 * Wraps one coroutine as a one-step action: it runs the routine as a nested coroutine on the DLC
 * singleton and waits for it, so progress goes straight from 0 to 1.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DLCSingleAction : DLCAction
{
	private readonly IEnumerator _routine;
	
	public DLCSingleAction(IEnumerator routine)
	{
		_routine = routine;
		TotalNumOfActions = 1;
	}
	
	protected override IEnumerator ExecutingAction()
	{
		Debug.Log("Executing action: " + _routine.ToString());
		yield return DLC.Instance.StartCoroutine(_routine);
		ActionsCompleted = 1;
		_isFinished = true;
	}
}
