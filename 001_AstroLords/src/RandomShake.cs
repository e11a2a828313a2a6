/*
 * Each frame, jitters the object around the local position saved in Start by adding an independent
 * random offset within plus or minus shakeIntensity on each axis. An axis with zero intensity
 * stays fixed.
 */
using UnityEngine;

public class RandomShake : MonoBehaviour 
{
	public Vector3 shakeIntensity = new Vector3(0f,0f,0f);
	public Vector3 initPosition;

	void Start () 
	{
		initPosition = transform.localPosition;
	}
	
	void Update () 
	{
		transform.localPosition = new Vector3(initPosition.x + Random.Range(-1f * shakeIntensity.x, shakeIntensity.x), 
		                                      initPosition.y + Random.Range(-1f * shakeIntensity.y, shakeIntensity.y), 
		                                      initPosition.z + Random.Range(-1f * shakeIntensity.z, shakeIntensity.z));
	}
}
