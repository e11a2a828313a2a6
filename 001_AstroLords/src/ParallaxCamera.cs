/*
 * Each frame, moves this object by the pointer's offset from the screen's top-right corner divided
 * by 100. For example, a pointer at (0,0) on a 1200x800 screen gives (-12,-8,0).
 */
using UnityEngine;

/// <summary>
/// Parallax camera.
/// </summary>
public class ParallaxCamera : MonoBehaviour 
{	
	void Start()
	{
	}
	
	void Update()
	{
		transform.localPosition = new Vector3((AstroInput.mousePosition.x - Screen.width)/100, (AstroInput.mousePosition.y - Screen.height)/100, 0); 
	}
}
