/*
 * Orbit camera around a target with eased scroll-wheel zoom, orbiting by right-mouse drag and
 * auto-rotation when idle. A scroll tick starts a forward or backward countdown (_time or _btime,
 * starting from zoom_flow) that shrinks by zoomspeed·deltaTime each frame. While the countdown is
 * positive, the camera moves along its forward axis by a step proportional to what is left, so the
 * motion slows down. Any key resets an idle timer; when the timer runs out, the camera circles the
 * target about world up.
 */
using UnityEngine;

public class CameraSmoothZoom : MonoBehaviour
{

    public Transform target;
    private float _time;
    private float _btime;
    public float zoom_flow = 3.0f;
    public float zoomspeed = 10.0f;
    private float distance;
    private float Distance;
    public float distanceMin;
    public float distanceMax;
    private bool movingF;
    private bool movingB;
    private bool Forward;
    private bool Backward;
    private float t;
    private float bt;

    public float yMinLimit = 30;
    public float yMaxLimit = 80;

    public float xSpeed = 120.0f;
    public float ySpeed = 120.0f;
    public float autoCameraRotationSpeed = 10.0f;


    float xRot = 0.0f;
    float yRot = 0.0f;
    private Vector3 relativePos;
    private bool CameraRotation = false;
    public float delay = 50;
    private Quaternion rotation;

    private float countdown;
    private float UpDstop = 0;

    void Start()
    {
        countdown = delay;
        UpdateDist();
        movingF = false;
        movingB = false;
        _time = zoom_flow;
        _btime = zoom_flow;
        t = _time;
        bt = _btime;

        // Use relative value from given model.
        Vector3 relativeTargetPos = target.position - transform.position;
        // xRot and yRot are seeded from the starting look rotation, so the first drag continues
        // from this view and does not snap.
        rotation = Quaternion.LookRotation(relativeTargetPos);
        transform.rotation = rotation;
        xRot = rotation.eulerAngles.y;
        yRot = rotation.eulerAngles.x;

    }
    float getDistance
    {
        get
        {
            return Distance;
        }
    }
    void Update()
    {
        if (AstroInput.GetAxis("Mouse ScrollWheel") != 0 || Forward || Backward)
        {
            Distance = target.transform.position.z - transform.position.z;
        }

            if (AstroInput.GetAxis("Mouse ScrollWheel") > 0.0f)
        {
            movingB = false;
            movingF = true;
            // A scroll in one direction zeroes the other direction's countdown, so the latest
            // direction wins.
            _btime = 0;
            _time = t;
        }
        if (movingF && _time > 0.0f)
        {
            _time -= Time.deltaTime * zoomspeed;
            if (_time > 0f) Forward = true;
            if (_time <= 0f)
            {
                Forward = false;
                movingF = false;
                _time = t;

            }
        }


        if (AstroInput.GetAxis("Mouse ScrollWheel") < 0.0f)
        {
            movingB = true;
            movingF = false;
            _time = 0;
            _btime = bt;
        }
        if (movingB && _btime > 0.0f)
        {
            _btime -= Time.deltaTime * zoomspeed;
            if (!movingF & _btime > 0f) Backward = true;
            if (_btime <= 0f)
            {
                Backward = false;
                movingB = false;
                _btime = bt;


            }
        }

        if (Forward && distance >= distanceMin)
        {
            // The step shrinks with the countdown. With zoom_flow 3 and zoomspeed 10 at 60 fps,
            // the first step is 0.167·2.83 ≈ 0.47 units, and the motion lasts about 18 frames.
            transform.position += transform.forward * Time.deltaTime * zoomspeed * _time;
            UpdateDist();
        }


        if (Backward && distance <= distanceMax)
        {
            transform.position -= transform.forward * Time.deltaTime * zoomspeed * _btime;
            UpdateDist();
        }
        // countdown holds the initial delay captured in Start. Any key restores that delay; with
        // no key held, it counts down in seconds.
        if (AstroInput.anyKey)
        {
            delay = countdown;
            CameraRotation = false;
        }
        else
        {
            delay = delay - Time.deltaTime;
        }

        // Once the timer is at or below 0.1, it is pinned at 0 and auto-rotation stays on until
        // the next key.
        if (delay <= 0.1f)
        {
            delay = 0;
            CameraRotation = true;
        }

        if (AstroInput.GetMouseButton(1))
        {
            // Drag speed grows with the current distance, so orbiting is faster when the camera is
            // farther out.
            xRot += AstroInput.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
            yRot -= AstroInput.GetAxis("Mouse Y") * ySpeed * distance * 0.02f;
            yRot = ClampAngle(yRot, yMinLimit, yMaxLimit);
            rotation = Quaternion.Euler(yRot, xRot, 0);
            distance = Mathf.Clamp(distance - AstroInput.GetAxis("Mouse ScrollWheel"), distanceMin, distanceMax);
            delay = countdown;

            // The camera is placed distance units behind the target along the new rotation.
            Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
            Vector3 position = rotation * negDistance + target.position;
            transform.rotation = rotation;
            transform.position = position;
        }

        if (target && CameraRotation && !AstroInput.anyKey)
        {
            transform.RotateAround(target.position, Vector3.up, -autoCameraRotationSpeed * Time.deltaTime);
            Vector3 euler = transform.eulerAngles;

            // The angles are read back after auto-rotation, so a following drag starts from the
            // rotated view.
            xRot = euler.y;
            yRot = euler.x;
        }

    }
    /// <summary>
    /// Folds the angle by one turn only when it is beyond ±360, then clamps it. For example, 370
    /// becomes 10 and is then clamped up to 30 with the default yMinLimit.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }
    public void UpdateDist()
    {
        distance = Vector3.Distance(target.position, transform.position);

    }


}
