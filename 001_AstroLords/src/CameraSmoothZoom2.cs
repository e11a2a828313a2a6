/*
 * Drives an orbit camera around target. The mouse wheel starts an eased zoom along the camera's
 * forward axis, and a right-button drag orbits at the current distance. After a stretch with no
 * input, the camera slowly circles the target on its own. Update runs these stages in order each
 * frame. The stages share xRot/yRot, so manual and automatic orbit resume from each other's angle.
 * They also share distance, which UpdateDist refreshes after every zoom step.
 */
using UnityEngine;

public class CameraSmoothZoom2 : MonoBehaviour 
{
	//публичные переменные:
	//======================================
	public Transform target;
	public float zoom_flow = 3.0f;
	//======================================
	//приватные переменные:
	//======================================
	private float _time=3.0f;
	private float _btime=3.0f;
	public float distance = 3.0f;
	/// <summary>
	/// Gap along world z only, refreshed just while scrolling or zooming. Zoom steps check it
	/// against distanceMin and distanceMax.
	/// </summary>
	private float Distance;
	public float zoomspeed = 10.0f;
	public float distanceMin;
	public float distanceMax;
	private bool movingF = false;
	private bool movingB = false;
	private bool Forward = false;
	private bool Backward = false;
	private float t=3.0f;
	private float bt=3.0f;
	public float yMinLimit = -20.0f;
	public float yMaxLimit = 30.0f;
	public float xSpeed = 120;
	public float ySpeed = 120;
	public float xRot = 0.0f;
	public float yRot = 0.0f;
	private Vector3 relativePos;
	private Vector3 newPos;
	// Добавлено для реализации AutoRot камеры
	public float autoCameraRotationSpeed = 10.0f; // скорость движения камеры по горизонтали если она вращается
	private bool CameraRotation;
	private Quaternion rotation;
	public float delay = 50.0f;
	/// <summary>
	/// Holds the initial delay, so it can be restored each time input resets the idle timer.
	/// </summary>
	private float countdown;
	private float UpDstop;
	# region UnityFunctions
	void Start()
	{
		countdown = delay;
		UpdateDist();
		Distance = target.transform.position.z - transform.position.z; // Расчёт дистанции до объекта
		movingF = false;
		movingB = false;
		_time = zoom_flow;
		_btime = zoom_flow;
		t = _time;
		bt = _btime;
		Vector3 relativePos = target.position - transform.position;
		rotation = Quaternion.LookRotation(relativePos);
		transform.rotation = rotation;

		// Seeds the orbit angles from the look-at rotation, so the first drag starts from the
		// current view.
		xRot = rotation.eulerAngles.y;
		yRot = rotation.eulerAngles.x;
	}
	
	void Update()
	{
		if(AstroInput.GetAxis("Mouse ScrollWheel") != 0 || Forward || Backward) Distance = target.transform.position.z - transform.position.z;
		
		if(AstroInput.GetAxis("Mouse ScrollWheel") > 0)
		{
			movingB = false;
			movingF = true;
			_btime = 0.0f;
			// Scrolling forward cancels any backward zoom and restarts the forward timer at t, the
			// zoom_flow value set in Start.
			_time = t;
		}
		
		if(movingF && _time> 0)
		{ 
			// The timer shrinks by deltaTime*zoomspeed each frame; with the defaults 3 and 10 it
			// runs out after 0.3 seconds.
			_time -= Time.deltaTime * zoomspeed; 
			if(_time > 0)
			{
				Forward = true;	
			}
			
			if(_time <= 0)
			{
				Forward = false;
				movingF = false;
				_time = t;
				
			}
		}
		
		if(AstroInput.GetAxis("Mouse ScrollWheel") < 0)
		{
			movingB = true;
			movingF = false;
			_time = 0.0f;
			_btime = bt;
		}
		
		if(movingB && _btime > 0) 
		{ 
			_btime -= Time.deltaTime * zoomspeed; 
			
			if(!movingF & _btime > 0)
			{
				Backward = true;	
			}
			
			if(_btime <= 0)
			{
				Backward = false;
				movingB = false;
				_btime = bt;
			}
		}
		
		if(Forward && Distance >= distanceMin)
		{
			// Step size scales with the remaining timer, so the zoom starts fast and eases to zero
			// as _time falls.
			transform.position += transform.forward * Time.deltaTime * zoomspeed * _time;
			UpdateDist();
		}
		
		if(Backward && Distance <= distanceMax)
		{
				transform.position -=  transform.forward * Time.deltaTime *zoomspeed * _btime;
				UpdateDist();
		}
		
		
			
		
		
		//Управление вращением камеры
		// в случае если нажата любая клавиша - камера будет стоять на месте
		if(AstroInput.anyKey == true)
		{
			// Any key restores the full delay and stops auto orbit. Otherwise delay counts down in
			// seconds until it reaches 0.1.
			delay = countdown;
			CameraRotation = false;
		}
		else delay -= Time.deltaTime;
		
		if(delay <= 0.1f) { delay = 0;
			CameraRotation = true; }
		
		if(AstroInput.GetMouseButton(1))
		{
			// Drag speed grows with distance: Mouse X of 1 with xSpeed 120 at distance 3 turns 7.2
			// degrees.
			xRot += AstroInput.GetAxis("Mouse X") * xSpeed * distance * 0.02f;
			yRot -= AstroInput.GetAxis("Mouse Y") * ySpeed * distance * 0.02f;

			yRot = ClampAngle(yRot, yMinLimit, yMaxLimit);
			
			rotation = Quaternion.Euler(yRot, xRot, 0);
			
			distance = Mathf.Clamp(distance - AstroInput.GetAxis("Mouse ScrollWheel"), distanceMin, distanceMax);
			
			delay = countdown;
			
			Vector3 negDistance = new Vector3(0, 0, -distance);
			// Places the camera distance units behind the target along the new rotation, so it
			// keeps facing the target.
			Vector3 position = rotation * negDistance + target.position;
			target.position = new Vector3(target.position.x,target.position.y, target.position.z);
			
			
			transform.rotation = rotation;

			transform.position = position;

		}
		// Circles the target about the world up axis at autoCameraRotationSpeed degrees per
		// second. It then copies the resulting angles into xRot/yRot, so a later drag continues
		// from here.
		if(target != null && CameraRotation == true && !AstroInput.anyKey)
		{
			transform.RotateAround(target.position, Vector3.up, -autoCameraRotationSpeed * Time.deltaTime);

			Vector3 euler = transform.eulerAngles;
			xRot = euler.y;
			yRot = euler.x;
			
		}
			
	}
	#endregion
	# region FunctionForAutoRot
	/// <summary>
	/// Wraps once by 360, then clamps. With the limits -20..30, 370 becomes 10 and stays; -400
	/// becomes -40 and clamps to -20.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360) angle += 360;
		if (angle > 360) angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}
	# endregion
	public void UpdateDist()
	{
		distance = Vector3.Distance(target.position, transform.position);
	}
}
