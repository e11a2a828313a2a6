/*
 * Looks up a component by type name on this object's camera and destroys it when disableOnAndroid
 * is set.
 */
using UnityEngine;

public class PlatformDependentEffect : MonoBehaviour
{
	public string EffectName;
	private Component _Effect;

	public bool disableOnIOS = true;
	public bool disableOnAndroid = true;
	public bool enableInEditor = true;

	void Awake()
	{
		if (EffectName!= null) {
			_Effect = transform.camera.GetComponent (EffectName);	
		}
		if(disableOnAndroid)
		{
			Destroy(_Effect, 0f);
		}
	}
}
