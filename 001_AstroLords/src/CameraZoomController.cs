/*
 * Orbits the camera around a target from mouse motion and zooms with the scroll wheel. If geometry
 * lies between target and camera, the camera is pulled in to the hit point.
 */
using UnityEngine;

public class CameraZoomController : MonoBehaviour
{
	public Transform target;

	public float distance = 5.0f;
	public float xSpeed = 120.0f;
	public float ySpeed = 120.0f;
	
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	
	public float distanceMin = .5f;
	public float distanceMax = 15f;

	private float x = 0.0f;
	private float y = 0.0f;

	// Use this for initialization
	void Start ()
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
	
		// Freezing rotation keeps physics from turning a camera that carries a Rigidbody.
		if(GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
	}

	void LateUpdate ()
	{
		if (target)
		{
			// Horizontal speed grows with distance, so far views turn faster per mouse unit.
			x += AstroInput.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
			y -= AstroInput.GetAxis("Mouse Y") * ySpeed * 0.02f;

			y = ClampAngle(y, yMinLimit, yMaxLimit);

			Quaternion rotation = Quaternion.Euler(y, x, 0);

			distance = Mathf.Clamp(distance - AstroInput.GetAxis("Mouse ScrollWheel") * 5, distanceMin, distanceMax);
			
			RaycastHit hit;
			// Runs after the scroll clamp, so the hit distance can go below distanceMin.
			if (Physics.Linecast (target.position, transform.position, out hit)) 
			{
				distance = hit.distance;
			}
			Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
			// Example: with distance 5 the camera sits 5 units behind the target along the rotated
			// -z axis.
			Vector3 position = rotation * negDistance + target.position;
			
			transform.rotation = rotation;
			transform.position = position;
		}
	}
	
	/// <summary>
	/// Wraps only once by 360 and then clamps: -370 becomes -10, which stays inside [-20, 80].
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
