/*
 * Spins an asteroid about its own local axes each frame while it is visible.
 */
using UnityEngine;

public class AsteroidRotator : MonoBehaviour
{
	/// <summary>
	/// Degrees per second, scaled by frame time in Update.
	/// </summary>
	public float xRotationSpeed = 1f;
	public float yRotationSpeed = 1f;
	public float zRotationSpeed = 1f;
	
	void Update()
	{
		// Rotate only while visible
		if(renderer.isVisible)
		{	
			transform.Rotate(xRotationSpeed*Time.deltaTime, yRotationSpeed*Time.deltaTime, zRotationSpeed*Time.deltaTime, Space.Self);
			
		}
	}
}
