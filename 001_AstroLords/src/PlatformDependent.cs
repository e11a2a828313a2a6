/*
 * Sets the controlled object's active state on Awake. The Android flags are applied first, enable
 * after disable, and each default applies only when the opposite Android flag was not used.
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
		
		if(disableOnAndroid)
		{
			_objToControl.SetActive(false);
			disableReset = true;
		}
		
		if(enableOnAndroid)
		{
			_objToControl.SetActive(true);
			enableReset = true;
		}
		
		// enableByDefault is skipped once disableOnAndroid has run, which it does by default.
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
