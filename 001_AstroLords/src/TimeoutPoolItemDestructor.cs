/*
 * Pool item that pushes itself back to the pool _timeToLive seconds after activation, unless
 * _startTimerOnActivate is off.
 */
using System.Collections;
using UnityEngine;

public class TimeoutPoolItemDestructor : PoolItemWithEffects
{
    [SerializeField]
    bool _startTimerOnActivate = true;

    [SerializeField]
    float _timeToLive = 5.0f;

    public void SetLifeDuration(float duration)
    {
        // Affects only timers started after this call; a wait already running keeps its old delay.
        _timeToLive = duration;
    }

    public override void Activate()
    {
        base.Activate();
        if (_startTimerOnActivate)
            StartCoroutine(
                PushToPoolAfterDelay(_timeToLive)
                );
    }

    IEnumerator PushToPoolAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        Pool.Instance.Push(this);
    }
}
