/*
 * The camera rig that orbits a centre (the asteroid of the base, or a building on it): this
 * object circles the rotation centre and looks at it, the camera itself is its child. Rotation
 * and zoom have inertia: speeds given to them fade out. The current Parameters bound the distance
 * and the elevation angle; a distance beyond the far bound glides back to it, which is how the
 * intro move flies in. The static helpers tell whether a screen point lies over the interface and
 * which collider of the interface is under the cursor.
 */
using System;
using Assets.Scripts.Common;
using UnityEngine;

public class InertialCameraManager : MonoBehaviour
{
    [Serializable]
    public class Parameters
    {
        public float minDistance = 10f;
        public float maxDistance = 40f;
        public float minAngle = 10f;
        public float maxAngle = 80f;
        /// <summary>
        /// Where on the screen the centre is shown, as a shift of the camera from the rig's axis.
        /// </summary>
        public Vector2 screenShift;
    }

    [SerializeField]
    private Transform _rotationCenter;
    [SerializeField]
    private Camera _camera;
    [SerializeField]
    private Parameters _parameters = new Parameters();
    /// <summary>
    /// Share of the speeds lost per second.
    /// </summary>
    [SerializeField]
    private float _damping = 3f;
    /// <summary>
    /// Speed towards the centre (or away) that a zoom button gives, in units per second.
    /// </summary>
    [SerializeField]
    private float _zoomButtonSpeed = 20f;
    /// <summary>
    /// How fast a distance beyond the far bound returns to it, as a share per second.
    /// </summary>
    [SerializeField]
    private float _returnSpeed = 1.5f;
    [SerializeField]
    private float _introDistanceFactor = 3f;
    [SerializeField]
    private float _introAngularSpeed = 90f;

    private float _distanceSpeed;
    private Vector3 _angularSpeed;

    public Transform RotationCenter
    {
        get { return _rotationCenter; }
    }

    public Camera CurrCamera
    {
        get { return _camera != null ? _camera : GetComponentInChildren<Camera>(); }
    }

    public Parameters CurrParameters
    {
        get { return _parameters; }
        set { _parameters = value ?? new Parameters(); }
    }

    /// <summary>
    /// The elevation of the rig above the centre's horizontal plane, in degrees.
    /// </summary>
    public float GetAngle()
    {
        Vector3 offset = transform.position - _rotationCenter.position;
        float distance = offset.magnitude;
        return distance > 0f ? Mathf.Asin(Mathf.Clamp(offset.y / distance, -1f, 1f)) * Mathf.Rad2Deg : 0f;
    }

    /// <summary>
    /// Gives the rig a speed along its distance (units per second, positive moves away) and an
    /// angular speed about the centre (the axis times degrees per second).
    /// </summary>
    public void SetSpeedRotation(float distanceSpeed, Vector3 angularSpeed)
    {
        _distanceSpeed = distanceSpeed;
        _angularSpeed = angularSpeed;
    }

    public void OnZoomInPressed()
    {
        _distanceSpeed = -_zoomButtonSpeed;
    }

    public void OnZoomOutPressed()
    {
        _distanceSpeed = _zoomButtonSpeed;
    }

    /// <summary>
    /// Moves the rig far out along its direction and sets it circling, so that it flies back in.
    /// </summary>
    public void StartIntroMove()
    {
        if (_rotationCenter == null)
        {
            return;
        }
        Vector3 center = _rotationCenter.position;
        Vector3 offset = transform.position - center;
        if (offset.sqrMagnitude < 1e-6f)
        {
            offset = -transform.forward;
        }
        transform.position = center + offset.normalized * _parameters.maxDistance * _introDistanceFactor;
        transform.LookAt(center);
        SetSpeedRotation(0f, Vector3.up * _introAngularSpeed);
    }

    private void LateUpdate()
    {
        if (_rotationCenter == null)
        {
            return;
        }
        float dt = Time.deltaTime;
        Vector3 center = _rotationCenter.position;

        float angularStep = _angularSpeed.magnitude * dt;
        if (angularStep > 0f)
        {
            transform.RotateAround(center, _angularSpeed.normalized, angularStep);
        }

        Vector3 offset = transform.position - center;
        float distance = offset.magnitude + _distanceSpeed * dt;
        if (distance > _parameters.maxDistance)
        {
            distance = Mathf.Lerp(distance, _parameters.maxDistance, _returnSpeed * dt);
        }
        distance = Mathf.Max(distance, _parameters.minDistance);

        Vector3 horizontal = new Vector3(offset.x, 0f, offset.z);
        if (horizontal.sqrMagnitude < 1e-6f)
        {
            horizontal = new Vector3(-transform.forward.x, 0f, -transform.forward.z);
        }
        if (horizontal.sqrMagnitude < 1e-6f)
        {
            horizontal = new Vector3(0f, 0f, -1f);
        }
        horizontal.Normalize();
        float elevation = Mathf.Clamp(GetAngle(), _parameters.minAngle, _parameters.maxAngle) * Mathf.Deg2Rad;
        transform.position = center + (horizontal * Mathf.Cos(elevation) + Vector3.up * Mathf.Sin(elevation)) * distance;
        transform.LookAt(center);

        float keep = Mathf.Clamp01(1f - _damping * dt);
        _angularSpeed *= keep;
        _distanceSpeed *= keep;
    }

    public static bool IsCursorOverInterfaces()
    {
        return UICamera.hoveredObject != null || IsPosOverInterfaces(AstroInput.mousePosition);
    }

    public static bool IsPosOverInterfaces(Vector2 screenPos)
    {
        Camera uiCamera = UICamera.mainCamera;
        if (uiCamera == null)
        {
            return false;
        }
        RaycastHit hit;
        return Physics.Raycast(uiCamera.ScreenPointToRay(screenPos), out hit, float.PositiveInfinity, 1 << NGUIUtils.NGUI_LAYER);
    }

    /// <summary>
    /// The collider of the interface under the cursor, as NGUI's hover found it; null when there
    /// is none.
    /// </summary>
    public static Collider GetColliderUnderCursor()
    {
        return UICamera.hoveredObject != null ? UICamera.lastHit.collider : null;
    }
}
