/*
 * Opens and closes a profile toggle by playing its button tween forward or in reverse. It swaps
 * the checked sprite and the back color to match and raises OnAnimationFinished when the tween
 * ends.
 */
using System;
using UnityEngine;

/// <summary>
/// Toggle profile item. Plays animation by clicking.
/// </summary>
public class ProfileToggleItem : MonoBehaviour
{
	/// <summary>
	/// Raised with this item each time the tween finishes, whether it opened or closed.
	/// ProfileToggleContainer uses it to chain the next open.
	/// </summary>
	public Action<ProfileToggleItem> OnAnimationFinished;

	[SerializeField] private string _openSpriteName;

	[SerializeField] private string _closeSpriteName;

	[SerializeField] private UISlicedSprite _back;

	[SerializeField] private UISprite _chackedSprite;

	[SerializeField] private UIButtonTween _tween;

	private bool _open;

	private Color _uncheckedColor;
	private Color _checkedColor;

	public UISlicedSprite BackSprite {
		get { return _back; }
	}

	private void	Awake()
	{
		if (_tween == null) {
			_tween = gameObject.GetComponent<UIButtonTween>();
		}

		// The tween must be found here, either assigned in the inspector or on the same object,
		// before OnSlotClick can play it.
		_tween.onFinished = OnFinish;
	}

	/// <summary>
	/// Until this is called, both colors keep Color's default value.
	/// </summary>
	public void SetColors(Color check, Color uncheck)
	{
		_checkedColor = check;
		_uncheckedColor = uncheck;
	}


	public void OnSlotClick(bool forward)
	{
		// An open item always closes, whatever forward says. A closed item opens only when forward
		// is true.
		if (_open) {
			_tween.playDirection = AnimationOrTween.Direction.Reverse;
			_tween.Play(true);
			_open = false;
			if (_chackedSprite != null) {
				_chackedSprite.spriteName = _closeSpriteName;
			}

			if (_back != null) {
				_back.color = _uncheckedColor;
			}
		}
		else if (forward) {
			_tween.playDirection = AnimationOrTween.Direction.Forward;
			_tween.Play(true);
			_open = true;
			if (_chackedSprite != null) {
				_chackedSprite.spriteName = _openSpriteName;
			}

			if (_back != null) {
				_back.color = _checkedColor;
			}
		}
	}

	private void OnFinish(UITweener tweener)
	{
		if (OnAnimationFinished != null) {
			OnAnimationFinished.Invoke(this);
		}
	}
}
