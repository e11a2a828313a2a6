/*
 * Pooled explosion whose optional collider is placed 5 units toward a nearby object, or parked far
 * away when there is none.
 */
using UnityEngine;

public class ExplosionView : TimeoutPoolItemDestructor
{
    [SerializeField] private Transform _colliderTransform = null;


    public override void Activate()
    {
        // Parks the collider before activation so a reused explosion does not keep its old
        // collider position.
        if (_colliderTransform != null)
            DisableCollider();
        base.Activate();
    }

    public void Init(Vector2 pos, bool nearObjExists, Vector2 nearObjPos)
    {
        transform.position = pos;
        if (_colliderTransform == null) return;
        if (!nearObjExists)
        {
            DisableCollider();
            return;
        }

        // Example: pos (0,0) and near object (10,0) put the collider at (5,0) with up (-1,0),
        // pointing away from that object.
        var dir2d = (nearObjPos - pos).normalized;

        _colliderTransform.position = pos + dir2d * 5f;
        SetUpVector(-dir2d);
    }

    private void SetUpVector(Vector2 up)
    {
        // Forward is the vector MathHlp.Rotate90 returns for up, so LookAt gets a direction to
        // face plus a separate up.
        var forward = MathHlp.Rotate90(up);
        _colliderTransform.LookAt(_colliderTransform.position + ((Vector3)forward), up);
    }

    private void DisableCollider()
    {
        // Moves the collider to (-1000,-1000,-1000) and resets its up vector.
        _colliderTransform.position = -Vector3.one * 1000f;
        SetUpVector(Vector2.up);
    }
}
