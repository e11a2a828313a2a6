/*
 * Looks up a component by type name on this object's camera and destroys it on Android when
 * disableOnAndroid is set, and on iOS when disableOnIOS is set.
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
		if(disableOnAndroid && Application.platform == RuntimePlatform.Android || disableOnIOS && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Destroy(_Effect, 0f);
		}
	}
}
