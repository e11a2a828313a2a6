/*
 * Sets the controlled object's active state on Awake. The flags of the platform it runs on are
 * applied first, enable after disable, and each default applies only when the opposite platform
 * flag was not used.
 */
using UnityEngine;

public class PlatformDependent : MonoBehaviour
{
	public bool disableByDefault = false;
	public bool enableByDefault = false;
	public bool enableOnIOS = false;
	public bool enableOnAndroid = false;
	
	public GameObject _objToControl;
	public bool disableOnIOS = true;
	public bool disableOnAndroid = true;
	public bool enableInEditor = true;
	
	void Awake()
	{
		if(_objToControl == null)
			_objToControl = gameObject;
		
		bool disableReset = false;
		bool enableReset = false;
		
		bool onAndroid = Application.platform == RuntimePlatform.Android;
		bool onIOS = Application.platform == RuntimePlatform.IPhonePlayer;
		
		if(disableOnAndroid && onAndroid || disableOnIOS && onIOS)
		{
			_objToControl.SetActive(false);
			disableReset = true;
		}
		
		if(enableOnAndroid && onAndroid || enableOnIOS && onIOS || enableInEditor && Application.isEditor)
		{
			_objToControl.SetActive(true);
			enableReset = true;
		}
		
		// enableByDefault is skipped once a disable flag of the platform has run.
		if(!disableReset && enableByDefault)
		{
			_objToControl.SetActive(true);
		}
		
		if(!enableReset && disableByDefault)
		{
			_objToControl.SetActive(false);
		}
	}
}
