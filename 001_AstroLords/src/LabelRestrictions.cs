/*
 * String data observer on a label. Start caches the object's UILabel, and each data change goes
 * straight to the base handling.
 */
using UnityEngine;

public sealed class LabelRestrictions : BaseDataTypeObserverBehaviour<string>
{
	[SerializeField]
	private int maxLength = 0;

	[SerializeField]
	private bool endsWithThreeDots = false;

	private UILabel _label;

	private void Start()
	{
		_label = gameObject.GetComponent<UILabel>();
	}

	protected override void DataHasChanged(string key, string data)
	{
		base.DataHasChanged(key, data);
	}
};
