/*
 * Moves the hangar camera between a near view (the captain's ship) and a far view (the
 * starbase): each switch glides it to the chosen point's position and rotation over the move time.
 */
using UnityEngine;

public class SwitchableCameraManager : MonoBehaviour
{
    [SerializeField]
    private Transform _nearPoint;
    [SerializeField]
    private Transform _farPoint;
    [SerializeField]
    private float _moveDuration = 0.5f;

    private Transform _target;
    private Vector3 _fromPosition;
    private Quaternion _fromRotation;
    private float _progress = 1f;

    public void SwitchToNear()
    {
        MoveTo(_nearPoint);
    }

    public void SwitchToFar()
    {
        MoveTo(_farPoint);
    }

    private void MoveTo(Transform point)
    {
        if (point == null)
        {
            return;
        }
        _target = point;
        _fromPosition = transform.position;
        _fromRotation = transform.rotation;
        _progress = _moveDuration > 0f ? 0f : 1f;
        Apply();
    }

    private void Update()
    {
        if (_target == null || _progress >= 1f)
        {
            return;
        }
        _progress = Mathf.Min(1f, _progress + Time.deltaTime / _moveDuration);
        Apply();
    }

    private void Apply()
    {
        float t = _progress * _progress * (3f - 2f * _progress);
        transform.position = Vector3.Lerp(_fromPosition, _target.position, t);
        transform.rotation = Quaternion.Slerp(_fromRotation, _target.rotation, t);
    }
}
