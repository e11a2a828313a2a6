/*
 * Adds idle, moving and defending animation clips to ShipView for a boss ship. Movement calls
 * cross-fade between the looping idle and moving clips, and a large enough HP drop plays the
 * defending clip, from which Update returns to moving or idle.
 */
using UnityEngine;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

public class Boss3View : ShipView
{
	[SerializeField]
	private AnimationClip _idleAnimation;
	[SerializeField]
	private AnimationClip _movingAnimation;
	[SerializeField]
	private AnimationClip _defendingAnimation;
	[SerializeField]
	private Animation _animation;
	[SerializeField]
    private int _minGroupingAnimationDamage = 30;

	protected override void InitAnimations()
	{
		base.InitAnimations();
		if (_idleAnimation == null)
		{
			return;
		}
		_animation[_idleAnimation.name].wrapMode = WrapMode.Loop;
		_animation[_movingAnimation.name].wrapMode = WrapMode.Loop;
		// ClampForever lets normalizedTime keep growing past 1, which Update relies on to end the
		// clip.
		_animation[_defendingAnimation.name].wrapMode = WrapMode.ClampForever;

		_animation.Play(_idleAnimation.name);
	}

	public override void PrepareToMove(int angle)
	{
		base.PrepareToMove(angle);
		if (_movingAnimation == null)
		{
			return;
		}
		_animation.CrossFade(_movingAnimation.name);
	}

	public override void StopMoving()
	{
		base.StopMoving();
		if (_idleAnimation == null)
		{
			return;
		}
		_animation.CrossFade(_idleAnimation.name);
	}

	public override void SetHP(int hp)
	{
		base.SetHP(hp);
		if (_defendingAnimation == null)
		{
			return;
		}
		// E.g. shown HP 500 and new hp 460 give 40, at least the default 30, so the defending clip
		// plays.
		int damage = _currVisualHP.IntValue - hp;
		if (damage < _minGroupingAnimationDamage)
		{
			return;
		}
		_animation.CrossFade(_defendingAnimation.name);
	}


	protected override void Update()
	{
		base.Update();
		if (_defendingAnimation == null)
		{
			return;
		}
		// Past 2 means the clip's length has elapsed twice.
		if (_animation.IsPlaying(_defendingAnimation.name) && _animation[_defendingAnimation.name].normalizedTime > 2)
		{
			if (_shipBase.IsMoving)
			{
				_animation.CrossFade(_movingAnimation.name);
			}
			else
			{
				_animation.CrossFade(_idleAnimation.name);
			}
		}
	}
}
