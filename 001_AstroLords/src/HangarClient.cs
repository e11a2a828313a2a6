/*
 * Orbits the hangar camera around the world origin about the vertical axis while the left mouse
 * button is held. Rotation happens only if the press began on the rotation collider.
 */
using UnityEngine;
using Assets.Scripts.Client;

public class HangarClient : MonoBehaviour {

	[SerializeField]
    Collider _rotationCollider;
	[SerializeField]
    Camera _hangarCamera;
    
	float _lastMouseX;
    bool _isRotating;
    
    void Start()
	{
		if(!NetworkClient.Instance.IsConnected)
			return;
	}
	
	void Update()
	{
		RotateHangar();
	}
	
	void RotateHangar()
	{
		// On each new press, a ray from the cursor decides whether rotation starts; a press
		// anywhere else clears the flag.
		if(AstroInput.GetMouseButtonDown(0))
		{
			RaycastHit tmpHit;
			Physics.Raycast(_hangarCamera.ScreenPointToRay(AstroInput.mousePosition), out tmpHit);
			if(tmpHit.collider == _rotationCollider)
			{
				_isRotating = true;
			}
			else
			{
				_isRotating = false;
			}
		}
		if(AstroInput.GetMouseButtonUp(0))
		{
			_isRotating = false;
			// Returning on release prevents a last rotation step in the frame the button comes up.
			return;
		}
		if(AstroInput.GetMouseButton(0) && _isRotating)
		{
			// Horizontal mouse movement is used directly as the angle in degrees for this frame.
			_hangarCamera.transform.RotateAround(Vector3.zero, Vector3.up, AstroInput.GetAxis("Mouse X"));
		}
	}
}
