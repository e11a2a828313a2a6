/*
 * Each frame, fits this camera's viewport to the screen rectangle between two marker transforms,
 * as seen by a source camera that defaults to the main camera. The orthographic size scales with
 * the fraction of screen height covered.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	
	private Camera mCam;
	
	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}
	
	void LateUpdate () 
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			// Example: screen 1000x500, tl at (100,400), br at (600,100) gives rect x 0.1, y 0.2,
			// width 0.5, height 0.6.
			Rect rect = new Rect(tl.x / Screen.width, 
			                     br.y / Screen.height, 
			                     (br.x - tl.x) / Screen.width, 
			                     (tl.y - br.y) / Screen.height);
			
			// With fullSize 1 and height 0.6, size is 0.6.
			float size = fullSize * rect.height;
			
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
