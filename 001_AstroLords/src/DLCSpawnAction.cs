/*
 * Runs child actions in parallel: all of them are started before any is awaited, so they advance
 * together. Each is then yielded in list order, and the combined completed count is refreshed
 * after each one.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DLCSpawnAction : DLCCompositionAction
{
	public DLCSpawnAction(DLCAction[] actions) : base(actions)
	{
	}

	protected override IEnumerator ExecutingAction()
	{
		Debug.Log("DLCSpawnAction: start executing.");

		// Holds only the actions that were actually started, so with a null array the wait loop
		// does nothing.
		List<DLCAction> runningAsyncOperations = new List<DLCAction>();

		if (_actions != null)
		{
			foreach (DLCAction asyncOperation in _actions)
			{
				Debug.Log("DLCSpawnAction: run asyncOperation " + asyncOperation);
				asyncOperation.Run();
				runningAsyncOperations.Add(asyncOperation);
			}
		}

		foreach (DLCAction asyncOperation in runningAsyncOperations)
		{
			yield return asyncOperation;
			Debug.Log("DLCSpawnAction: finished running asyncOperation " + asyncOperation);
			UpdateNumOfActionsCompleted();
		}

		_isFinished = true;
		Debug.Log("DLCSpawnAction: end executing.");
	}
}
