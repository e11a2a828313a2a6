/*
 * Wraps a Unity AsyncOperation as an action, polling it once per frame and scaling its 0 to 1
 * progress onto an estimated step count.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DLCAsyncOperationAction : DLCAction
{
	private readonly AsyncOperation _asyncOperation;

	public DLCAsyncOperationAction(AsyncOperation asyncOperation, int estimatedTotalNumOfActions)
	{
		_asyncOperation = asyncOperation;
		TotalNumOfActions = estimatedTotalNumOfActions;
	}

	protected override IEnumerator ExecutingAction()
	{
		while (!_asyncOperation.isDone)
		{
			// With 10 steps and a progress of 0.37, this gives 4.
			ActionsCompleted = Mathf.RoundToInt(_asyncOperation.progress * TotalNumOfActions);
			yield return 1;
		}
		// Completion forces the full count, whatever progress last read.
		ActionsCompleted = TotalNumOfActions;

		_isFinished = true;
	}
}
