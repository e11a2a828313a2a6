/*
 * Runs child actions one after another: each child is started and then yielded before the next
 * begins, and the combined completed count is refreshed after each one.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DLCSequenceAction : DLCCompositionAction
{
	public DLCSequenceAction(DLCAction[] actions) : base(actions)
	{
	}

	protected override IEnumerator ExecutingAction()
	{
		if (_actions != null)
		{
			foreach (DLCAction asyncOperation in _actions)
			{
				asyncOperation.Run();
				yield return asyncOperation;
				UpdateNumOfActionsCompleted();
			}
		}
		_isFinished = true;
	}
}
