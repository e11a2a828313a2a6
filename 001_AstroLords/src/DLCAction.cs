/*
 * Forms the base for download steps that run as coroutines on the DLC singleton and report
 * progress as completed steps over total steps. Composite actions sum their children's counts, so
 * nested sequences and parallel groups give one combined progress figure.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public abstract class DLCAction : CoroutineReturn
{
	protected bool _isFinished = false;
	private bool _isRunning = false;

	public int TotalNumOfActions { get; protected set; }
	public int ActionsCompleted { get; protected set; }

	public float Progress
	{
		get
		{
			return (float)ActionsCompleted / (float)TotalNumOfActions;
		}
	}
	
	public void Run()
	{
		// Needs DLC.Instance to exist; a second Run is refused with an error, so the same action
		// is never started twice.
		if (_isRunning)
		{
			Debug.LogError("Trying to start async operation that is already running!");
			return;
		}

		DLC.Instance.StartCoroutine(ExecutingAction());
		_isRunning = true;
	}

	public override bool IsFinished { get { return _isFinished; } }

	protected abstract IEnumerator ExecutingAction();
}

public abstract class DLCCompositionAction : DLCAction
{
	protected readonly DLCAction[] _actions;
	
	public DLCCompositionAction(DLCAction[] actions)
	{
		_actions = actions;

		// Children's totals are read only once, here, so each child's own constructor must already
		// have set TotalNumOfActions; a single action plus a five-step one gives 6.
		int totalNumOfActions = 0;
		foreach (DLCAction childAction in actions)
		{
			totalNumOfActions += childAction.TotalNumOfActions;
		}

		TotalNumOfActions = totalNumOfActions;
	}

	protected void UpdateNumOfActionsCompleted()
	{
		if (_actions == null)
			return;

		// Recounts completed steps across all children. With totals 1 and 5 and only the first
		// child done, Progress becomes 1/6.
		int numOfActionsCompleted = 0;
		bool allChildrenFinished = true;
		foreach (DLCAction childAction in _actions)
		{
			numOfActionsCompleted += childAction.ActionsCompleted;
			allChildrenFinished &= childAction.IsFinished;
		}

		ActionsCompleted = numOfActionsCompleted;
		_isFinished = allChildrenFinished;
	}
}
