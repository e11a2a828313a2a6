/*
 * Provides a pollable completion object for coroutines: subclasses override IsFinished, and Finish
 * or Cancel raise OnFinished at most once. TaskHelpers and WaitForAnimation build on it to wait
 * until a legacy animation clip reaches a normalized time or a blend weight.
 */
using UnityEngine;

public abstract class CoroutineReturn
{
	public delegate void CoroutineReturnEventsHandler();
	public event CoroutineReturnEventsHandler OnFinished;

	/// <summary>
	/// Finish does not set this; each subclass decides when it is done.
	/// </summary>
	public virtual bool IsFinished { get; protected set; }
	protected virtual bool IsCancel { get; set; }

	// if main coroutine finished - all children not finished, but must be canceled
	private bool _canceled;

	// to prevent calling event twice
	private bool _finishCalled;

	protected CoroutineReturn()
	{
		_canceled = false;
		_finishCalled = false;
	}

	/// <summary>
	/// Task layer. Tasks with the lowest layer will be executed first.
	/// </summary>
	/// <value>
	/// The layer.
	/// </value>
	public virtual int Layer { get { return 0; } }

	/// <summary>
	/// Gets a value indicating whether actions was canceled
	/// </summary>
	public bool IsCanceled { get { return IsCancel || _canceled; } }

	public void Cancel()
	{
		// Marks the task as canceled before firing OnFinished, so handlers can already check
		// IsCanceled.
		_canceled = true;
		Finish();
	}

	public void Finish()
	{
		// Makes repeated Finish or Cancel calls fire the event only once; a Cancel after Finish
		// still sets the canceled flag but raises nothing.
		if (_finishCalled)
			return;

		_finishCalled = true;

		if (OnFinished != null)
			OnFinished();
	}
}

/// <summary>
/// Task helpers, that allow you to wait for animation, and more
/// in the future.
/// </summary>
public static class TaskHelpers
{
	/// <summary>
	/// This task will wait for animation to complete.
	/// </summary>
	/// <param name='go'>
	/// GO that holds animation.
	/// </param>
	/// <param name='name'>
	/// Name of animation.
	/// </param>
	/// <param name='time'>
	/// Normalized time. E.g. 1 = once, 0.5 = half the animation time, 1.5 = 1 and half the animation time.
	/// </param>
	public static WaitForAnimation WaitForAnimation(this GameObject go, string name, float time = 1.0f)
	{
		return new WaitForAnimation(go, name, time);
	}

	/// <summary>
	/// Wait for animation to reach specific weight;
	/// </summary>
	/// <param name='go'>
	/// GO
	/// </param>
	/// <param name='name'>
	/// Animation name.
	/// </param>
	/// <param name='weight'>
	/// Weight. Default = 0. If more than 0.5 - will wait for >= weight.
	/// </param>
	public static WaitForAnimation WaitForAnimationWeight(this GameObject go, string name, float weight = 0.0f)
	{
		// Time 0 with a weight of 0 or more selects weight mode, rather than the time mode used
		// while the weight stays at -1.
		return new WaitForAnimation(go, name, 0.0f, weight);
	}
}

public class WaitForAnimation : CoroutineReturn
{
	GameObject _go;
	string _name;
	float _time;
	float _weight;
	int startFrame; // must wait at least for 1 frame for animation to start

	public WaitForAnimation(GameObject go, string name, float time = 1.0f, float weight = -1)
	{
		startFrame = Time.frameCount;
		_go = go;
		_name = name;
		_time = Mathf.Max(0.0f, time);
		_weight = weight;
	}

	public string name
	{
		get
		{
			return _name;
		}
	}

	public override bool IsFinished
	{
		get
		{
			// An object built at frame 10 reports false at frames 10 and 11 and starts checking at
			// frame 12, which gives the clip time to start.
			if (Time.frameCount <= startFrame + 1)
				return false;

			// In time mode, a disabled clip, a reached normalized time, a zero weight or a zero
			// speed each counts as done.
			if (_weight == -1)
				return !_go.animation[_name].enabled || _go.animation[_name].normalizedTime >= _time || _go.animation[_name].weight == 0.0f || _go.animation[_name].speed == 0.0f;

			// Below 0.5 it waits for the clip to fade down to the weight, so 0 waits for a full
			// fade-out; from 0.5 up it waits for the clip to blend in to at least that weight, so
			// 1 waits for full weight.
			if (_weight < 0.5)
				return _go.animation[_name].weight <= Mathf.Clamp01(_weight);

			return _go.animation[_name].weight >= Mathf.Clamp01(_weight);
		}

		protected set
		{
			base.IsFinished = value;
		}
	}
}
