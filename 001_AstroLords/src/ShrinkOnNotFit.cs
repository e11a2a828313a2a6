/*
 * Each frame, turns NGUI shrink-to-fit on while the label's text is longer than MaxChars;
 * otherwise turns it off and restores the scale recorded in Awake.
 */
using UnityEngine;



public class ShrinkOnNotFit : MonoBehaviour
{
	public int MaxChars = 0;

	#region Fields - Mono serialized

	[SerializeField]
	private UILabel _label;

	#endregion

	private Vector3 _originScale;


	private void Awake()
	{
		if (_label == null)
		{
			_label = GetComponent<UILabel>();
		}

		if (_label != null)
		{
			_originScale = _label.transform.localScale;
		}
	}

	private void Update()
	{
		if (_label.text.Length > MaxChars)
		{
			_label.shrinkToFit = true;
		}
		else
		{
			_label.shrinkToFit = false;
			_label.transform.localScale = _originScale;
		}
	}
}
