/*
 * Resolves a three-state setting on Awake and passes the result to an overridable SetSetting hook.
 */
using UnityEngine;

public class PlatformDependent2 : MonoBehaviour
{
	public enum ExtendedBoolean
	{
		NotDefined,
		True,
		False,
	}
	
	public ExtendedBoolean enabledByDefault = ExtendedBoolean.NotDefined;
	public ExtendedBoolean enabledOnIOS = ExtendedBoolean.NotDefined;
	public ExtendedBoolean enabledOnAndroid = ExtendedBoolean.NotDefined;
	public ExtendedBoolean enabledInStandalone = ExtendedBoolean.NotDefined;
	public ExtendedBoolean enabledInWeb = ExtendedBoolean.NotDefined;
	public ExtendedBoolean enabledInEditor = ExtendedBoolean.NotDefined;
	
	public GameObject _objToControl;
	
	void Awake()
	{
		// A defined Android value replaces the default. For example, default True and Android
		// False gives False.
		ExtendedBoolean value = enabledByDefault;
		
		if(enabledOnAndroid != ExtendedBoolean.NotDefined)
			value = enabledOnAndroid;
		
		// NotDefined in both leaves the object untouched.
		if(value == ExtendedBoolean.NotDefined)
			return;
		
		SetSetting(value == ExtendedBoolean.True);
	}
	
	/// <summary>
	/// Subclasses override this to apply the setting in another way.
	/// </summary>
	protected virtual void SetSetting(bool enabled)
	{
		_objToControl.SetActive(enabled);
	}
}
