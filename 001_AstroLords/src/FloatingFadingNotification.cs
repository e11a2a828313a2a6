/*
 * A notification that floats over a battle-plane point and fades out. MoveAndDestroy shows it at
 * the point, offset by startOffset, drifts it by moveOffset over the duration (seconds) and then
 * destroys it; subclasses fade it in OnMovingAndDestroyingProgress and map the point to GUI space
 * in TransformToLocalPos. DestroyAll removes the ones still showing.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloatingFadingNotification : MonoBehaviour
{
    private static readonly List<FloatingFadingNotification> _shown = new List<FloatingFadingNotification>();

    private Vector3 _worldPos;
    private Vector3 _startOffset;
    private Vector3 _moveOffset;
    private float _duration;
    private float _elapsed;
    private bool _moving;

    public static void DestroyAll()
    {
        foreach (FloatingFadingNotification notification in _shown.ToArray())
        {
            if (notification != null)
            {
                Destroy(notification.gameObject);
            }
        }
        _shown.Clear();
    }

    public void MoveAndDestroy(Vector3 worldPos, float duration, Vector3 startOffset, Vector3 moveOffset)
    {
        _worldPos = worldPos;
        _duration = Mathf.Max(duration, 0.0001f);
        _startOffset = startOffset;
        _moveOffset = moveOffset;
        _elapsed = 0f;
        _moving = true;
        if (!_shown.Contains(this))
        {
            _shown.Add(this);
        }
        Place(0f);
    }

    protected virtual Vector3 TransformToLocalPos(Vector3 pos)
    {
        return pos;
    }

    protected virtual void OnMovingAndDestroyingProgress(float progress)
    {
    }

    private void Place(float progress)
    {
        transform.position = TransformToLocalPos(_worldPos);
        transform.localPosition += _startOffset + _moveOffset * progress;
        OnMovingAndDestroyingProgress(progress);
    }

    protected virtual void Update()
    {
        if (!_moving)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        float progress = Mathf.Clamp01(_elapsed / _duration);
        Place(progress);
        if (progress >= 1f)
        {
            _moving = false;
            _shown.Remove(this);
            Destroy(gameObject);
        }
    }

    protected virtual void OnDestroy()
    {
        _shown.Remove(this);
    }
}
