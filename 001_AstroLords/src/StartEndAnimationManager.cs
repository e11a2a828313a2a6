/*
 * Shows a timed process (a building under construction) through an animation clip whose position
 * follows the share of the time from start to end that has passed on the server's clock.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class StartEndAnimationManager : MonoBehaviour
{
    [SerializeField]
    private Animation _animation;

    private long _startTime;
    private long _endTime;

    /// <summary>
    /// While paused the animation stays where it is.
    /// </summary>
    public bool IsPaused { get; set; }

    public void InitAnimation(long startTime, long endTime, bool paused)
    {
        _startTime = startTime;
        _endTime = endTime;
        IsPaused = paused;
        ShowProgress();
    }

    private void Update()
    {
        if (!IsPaused)
        {
            ShowProgress();
        }
    }

    private void ShowProgress()
    {
        if (_animation == null || _animation.clip == null)
        {
            return;
        }
        float progress = _endTime > _startTime
            ? Mathf.Clamp01((float)(AppGlobalVariables.ServerTick - _startTime) / (_endTime - _startTime))
            : 1f;
        AnimationState state = _animation[_animation.clip.name];
        state.enabled = true;
        state.speed = 0f;
        state.normalizedTime = progress;
    }
}
