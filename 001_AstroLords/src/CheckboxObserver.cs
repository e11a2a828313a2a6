/*
 * Mirrors a bool data value onto a UICheckbox. Init falls back to the checkbox on the same
 * GameObject when none is assigned, and each change sets isChecked after the base handling.
 */
using UnityEngine;
using AstroLords.Observers;

public class CheckboxObserver : BaseDataTypeObserverBehaviour<bool>
{
	#region Public methods

	public override void Init ()
	{
		base.Init ();

		if (null == _gameObject)
		{
			_gameObject = gameObject.GetComponent<UICheckbox>();
		}
	}

	protected override void DataHasChanged(string key, bool data)
	{
		base.DataHasChanged(key, data);
		_gameObject.isChecked = data;
	}
	#endregion
	

	#region Private methods
	[SerializeField]
	private UICheckbox _gameObject;
	#endregion
}
