/*
 * Holds a UILabel reference, taking the one on the same GameObject at Start when none is assigned.
 */
using UnityEngine;

public class UIConfigLabel : MonoBehaviour {
	#region Serialized fields
	[SerializeField]
	private UILabel		_label;
	#endregion
	#region MonoBehaviour
	void Start () 
	{
		Debug.LogError("Not implem");
		if (_label == null)
		{
			_label = gameObject.GetComponent<UILabel>();
		}
	}
	#endregion

	#region Public Methods
	#endregion
}
