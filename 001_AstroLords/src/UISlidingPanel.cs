/*
 * Slides a panel between a shown and a hidden local position with its TweenPosition, toggled by
 * _buttonSlide. Awake snaps the panel and the button scale to the serialized start state. Show and
 * Hide start a 0.2 s ease-out tween and set the state to Moving. When the tween finishes, they
 * apply the button scale, store the final state and raise onShown or onHidden.
 */
using System;
using UnityEngine;



[RequireComponent(typeof(TweenPosition))]
public class UISlidingPanel : MonoBehaviour
{
	public enum State
	{
		Shown,
		Hidden,
		Moving
	}

	public State state { get { return _state; } }

	public event Action onShown;
	public event Action onHidden;

	[SerializeField]
	private UIEventListener _buttonSlide;

	private TweenPosition _slideTweener;

	[SerializeField]
	private State _state;

	[SerializeField]
	private Vector3 _shownPosition = Vector3.zero;

	[SerializeField]
	private Vector3 _hiddenPosition = Vector3.zero;

	[SerializeField]
	private Vector3 _shownButtonScale = Vector3.one;

	[SerializeField]
	private Vector3 _hiddenButtonScale = Vector3.one;


	private void Awake()
	{
		_slideTweener = GetComponent<TweenPosition>();
		_slideTweener.method = UITweener.Method.EaseOut;
		_slideTweener.duration = 0.2f;

		// The serialized start state must be Shown or Hidden; Moving throws here.
		switch (_state)
		{
			case State.Hidden:
				transform.localPosition = _hiddenPosition;
				_buttonSlide.transform.localScale = _hiddenButtonScale;
				break;
			case State.Shown:
				transform.localPosition = _shownPosition;
				_buttonSlide.transform.localScale = _shownButtonScale;
				break;
			default:
				throw new InvalidOperationException("state");
		}

		_slideTweener.Reset();

		// A click during a slide only logs a warning, so a running tween is never restarted
		// midway.
		_buttonSlide.onClick += (go) =>
		{
			switch (_state)
			{
				case State.Shown:
					Hide();
					break;
				case State.Hidden:
					Show();
					break;
				default:
					Debug.LogWarning("Invalid current panel state");
					break;
			}
		};
	}

	private void StartSliding(Vector3 from, Vector3 to)
	{
		_state = State.Moving;

		_slideTweener.from = from;
		_slideTweener.to = to;
		_slideTweener.Reset();
		_slideTweener.Play(true);
	}

	public void Show()
	{
		if (_state == State.Shown || _state == State.Moving)
			return;

		// onFinished is reassigned rather than added to, so the tweener carries exactly one
		// completion callback at a time.
		_slideTweener.onFinished = (tween) =>
		{
			_buttonSlide.transform.localScale = _shownButtonScale;
			_state = State.Shown;
			if (onShown != null)
			{
				onShown();
			}
		};
		StartSliding(_hiddenPosition, _shownPosition);
	}

	public void Hide()
	{
		if (_state == State.Hidden || _state == State.Moving)
			return;

		_slideTweener.onFinished = (tween) =>
		{
			_buttonSlide.transform.localScale = _hiddenButtonScale;
			_state = State.Hidden;
			if (onHidden != null)
			{
				onHidden();
			}
		};
		StartSliding(_shownPosition, _hiddenPosition);
	}
}
