/*
 * Sets the controlled object, or this object if none is given, active or inactive on Awake from
 * the default flags. Disable runs last, so it wins when both defaults are set.
 */
using UnityEngine;

public class BattleFrontDependent : MonoBehaviour
{
	public bool disableByDefault = false;
	public bool enableByDefault = false;
	
	public GameObject _objToControl;
	public bool disableWhenBattleFront = true;
	public bool enableWhenBattleFront = true;
	public bool enableInEditor = true;
	
	void Awake()
	{
		if(_objToControl == null)
			_objToControl = gameObject;
		
		bool disableReset = false;
		bool enableReset = false;
		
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
