/*
 * Orbit camera for the hangar. It turns by mouse drag unless the press began over the GUI, and
 * zooms by scroll unless the pointer is over the GUI. After stopTime seconds with no drag it spins
 * slowly on its own, and it raises the target point as the camera zooms out.
 */
using UnityEngine;
using AstroLords.Tutorial;

public class MouseOrbitImproved : MonoBehaviour
{
	public Transform target;

	public float distance = 5.0f;
	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;
    public float scrollSpeed = 1.0f;
	
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	
	public float distanceMin = .5f;
	public float distanceMax = 15f;
    public float angularSpeed = 10.0f;
    public float stopTime = 2.0f;

	private float x = 0.0f;
	private float y = 0.0f;
    public float targetY;
    private float lastShotTime;
    private bool _isTouchedOnGui;
    private bool _isTouched;

    // Use this for initialization
	private void Start ()
	{
        // The starting target height is kept as the base for the zoom-based lift.
        targetY = target.position.y;
        lastShotTime = 0;
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
        var rotation = Quaternion.Euler(y, x, 0);
        var negDistance = new Vector3(0.0f, 0.0f, -distance);
        var position = rotation * negDistance + target.position;

        transform.rotation = rotation;
        transform.position = position;
	}

    public void resetDistance()
    {
        distance = distanceMax;
    }

	private void LateUpdate()
	{
	    if (AstroInput.GetMouseButton(0))
	    {
	        // Whether the press began over the GUI is latched once per press and cleared on
	        // release.
	        if (!_isTouched)
	        {
	            _isTouchedOnGui = HangarFacade.uiController.isMouseoverOnGui;
	            _isTouched = true;
	        }
	    }
	    else
	    {
	        _isTouched = false;
            _isTouchedOnGui = false;
	    }

	    if (target)
	    {
	        // Reads as (no key and no roll) or press on GUI or pointer on GUI; any of these allows
	        // idle spinning.
	        if (!AstroInput.anyKey && AstroInput.GetAxis("Roll") == 0 ||
	            _isTouchedOnGui || HangarFacade.uiController.isMouseoverOnGui)
	        {
	            // The early return skips drag, zoom and placement while spinning.
	            if (Time.time > lastShotTime + stopTime)
	            {
	                transform.RotateAround(target.position, Vector3.up, -1 * angularSpeed*Time.deltaTime);
	                return;
	            }
	        }

	        if (!_isTouchedOnGui && AstroInput.GetMouseButton(0))
	        {
	            x += AstroInput.GetAxis("Mouse X")*xSpeed*distance*0.02f;
	            // Unlike CameraZoomController, vertical speed is also scaled by distance here.
	            y -= AstroInput.GetAxis("Mouse Y")*ySpeed*distance*0.02f;

	            y = ClampAngle(y, yMinLimit, yMaxLimit);
	            // Records the last drag, which restarts the stopTime wait before idle spinning.
	            lastShotTime = Time.time;
	        }

	        Quaternion rotation = Quaternion.Euler(y, x, 0);

            if (!HangarFacade.uiController.isMouseoverOnGui)
            {
                distance = Mathf.Clamp(distance - AstroInput.GetAxis("Mouse ScrollWheel") * scrollSpeed, distanceMin, distanceMax);                
            }
	            
			Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
			Vector3 position = rotation * negDistance + target.position;

            // Lifts the target by half the distance: targetY 0 and distance 10 give height 5. The
            // camera position was computed above from the old target position, so this lift is
            // seen by the camera next frame.
            target.position = new Vector3(target.position.x, targetY + distance / 2, target.position.z);
		
            transform.rotation = rotation;
            transform.position = position;
        }
    }

    /// <summary>
    /// Wraps only once by 360 and then clamps to [min, max].
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
