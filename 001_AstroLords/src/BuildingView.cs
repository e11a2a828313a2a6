/*
 * Drives one pooled building's animations: a timed start-to-end sequence through
 * StartEndAnimationManager, then a looping idle clip whose phase follows server time.
 * PlayAnimation restarts the timing only when the start or end changes, and Update switches to
 * idle on the frame the end time passes. Init stores the fields that EqualsTo compares when the
 * pool matches items.
 */
using UnityEngine;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

public class BuildingView : PoolItem {
	private const string idleAnimationName = "_idle";
	#region serialized
	[SerializeField] StartEndAnimationManager _animationView;
	[SerializeField] Animation _animation;
	#endregion
	public bool AnimationExists {
		get {
			// True only with an animation manager and a non-negative upgrade index from Init.
			return _animationView != null && _upgradeInd >= 0;
		}
	}

	#region private
	private bool _paused;
	private long _startTime;
	private long _endTime;
	private long _idleStartTime;
	bool _prevAnimationNotFinished;
	#endregion
	void Awake() {
		_prevAnimationNotFinished = true;
	}
    public bool Paused {
        get { 
			return _paused;
		}
        set { 
			_paused = value;
			if(_animationView != null) {
				_animationView.IsPaused = _paused;
			}
			if(_animation != null) {
				_animation.enabled = !_paused;
			}
		}
    }

	public void PlayAnimation(long startTime, long endTime, bool paused, long idleStartTime) {
		// Equal times mean the animation is already set up, so only a pause change is applied and
		// repeated calls do not restart it.
		if (_startTime == startTime && _endTime == endTime) {
			if (paused == _paused) {
				return;
			}
			Paused = paused;
			return;
		}

		_startTime = startTime;
		_endTime = endTime;
		_idleStartTime = idleStartTime;
		if (_animationView != null) {
			// InitAnimation receives the previous pause state; the new one reaches both components
			// through the Paused setter just after.
			_animationView.InitAnimation(startTime, endTime, _paused);
		}
		_prevAnimationNotFinished = true;
        Paused = paused;
	}
	void Update () {
		if (_animationView == null) {
			return;
		}
		// This is true while _endTime is still ahead. Idle starts once, on the
		// first frame it turns false. Awake seeds the previous value as true, so an already
		// finished animation goes idle on the first Update.
		bool nowAnimationNotFinished = _endTime > AppGlobalVariables.ServerTick;
		if (!nowAnimationNotFinished && _prevAnimationNotFinished) {
			SetIdleState(_idleStartTime);
		}
		_prevAnimationNotFinished = nowAnimationNotFinished;
	}

	public void SetIdleState(long idleStartTime) {
		_idleStartTime = idleStartTime;
		if (_animation == null || _animation[idleAnimationName] == null) {
			return;
		}
		if (_animation[idleAnimationName].length > float.Epsilon) {
			// Elapsed ticks times 0.0001, wrapped by the clip length, so the loop phase follows
			// server time; the length check avoids a modulo by zero. Example: 25000 elapsed ticks
			// give 2.5, which on a clip of length 2 starts at 0.5.
			_animation[idleAnimationName].time = ((AppGlobalVariables.ServerTick - _idleStartTime) * 0.0001f) % (_animation[idleAnimationName].length);
		}
		_animation.Play(idleAnimationName);
	}

	EntityType _buildingType;
	int _upgradeInd;
	Assets.Scripts.Clean.Configuration.BasesConfig.BaseType _baseType;
	bool _isHologram;

	public void Init(EntityType buildingType, int upgradeInd, Assets.Scripts.Clean.Configuration.BasesConfig.BaseType baseType, bool isHologram) {
		_buildingType = buildingType;
		_upgradeInd = upgradeInd;
		_baseType = baseType;
		_isHologram = isHologram;
	}

	/// <summary>
	/// Two views match only when building type, upgrade index, base type and hologram flag are all
	/// equal.
	/// </summary>
	public override bool EqualsTo (PoolItem item)
	{
		BuildingView bv = item as BuildingView;
		return bv != null 
			&& bv._buildingType == _buildingType 
			&& bv._upgradeInd == _upgradeInd
			&& bv._baseType == _baseType
			&& _isHologram == bv._isHologram;
	}

	public override void Activate ()
	{
		base.Activate ();
		this.gameObject.SetActive (true);
	}

	public override void Deactivate ()
	{
		base.Deactivate ();
		this.gameObject.SetActive (false);
	}
}
