// Stands in for FingerGestures' toolbox camera orbit (TBDragOrbit): keeps the camera at its ideal distance from the target.
using UnityEngine;

public class TBDragOrbit : MonoBehaviour
{
    public Transform target;
    public float initialDistance = 10f;
    public float minDistance = 1f;
    public float maxDistance = 30f;
    public float zoomSpeed = 5f;

    private float _distance;
    private float _idealDistance;

    public float IdealDistance
    {
        get { return _idealDistance; }
        set { _idealDistance = Mathf.Clamp(value, minDistance, maxDistance); }
    }

    protected virtual void Start()
    {
        IdealDistance = initialDistance;
        _distance = IdealDistance;
    }

    protected virtual void LateUpdate()
    {
        _distance = Mathf.Lerp(_distance, IdealDistance, zoomSpeed * Time.deltaTime);
        if (target != null)
        {
            transform.position = target.position - transform.forward * _distance;
        }
    }
}
