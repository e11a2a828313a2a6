/*
 * Keeps the latest lines of a multi-line input in view. Once the label reaches _maxLineCount lines
 * its pivot switches to bottom-left; below that it stays top-left. Selecting the input shifts the
 * label up by the extra lines. Submitting restores top-left and the position recorded at Start.
 */
using UnityEngine;

public class TypedTextScroller : MonoBehaviour 
{
	#region SerializableObjects

	[SerializeField]
	private UIInput _textSize;

	[SerializeField]
	private int _maxLineCount = 9;

	#endregion


	#region Private Objects

	private Vector3 _startLabelPosition = Vector3.zero;
	private bool _hasStartLabelPosition = false;
	
	#endregion

	#region MonoBehaviours
	void Start()
	{
		_startLabelPosition = _textSize.label.transform.localPosition;
		_hasStartLabelPosition = true;
	}

	#endregion
	
	#region Public Methods
	public void OnInputChanged()
	{
		if (_textSize.label.relativeSize.y >= _maxLineCount && _textSize.label.pivot != UIWidget.Pivot.BottomLeft)
		{
			_textSize.label.pivot = UIWidget.Pivot.BottomLeft;
		}
		else if(_textSize.label.relativeSize.y < _maxLineCount && _textSize.label.pivot != UIWidget.Pivot.TopLeft)
		{
			_textSize.label.pivot = UIWidget.Pivot.TopLeft;
		}
	}

	public void InputSelected()
	{
		if (_textSize.label.pivot == UIWidget.Pivot.BottomLeft)
		{
			return;
		}

		// The shift is the height of the lines over the limit. With 12 lines, a limit of 9, char
		// size 20 and spacing 2, it is 12*22 - 9*22 = 66.
		if (_textSize.label.relativeSize.y >= _maxLineCount)
		{
			_textSize.label.transform.localPosition += new Vector3(0.0f, GetLabelHeight(_textSize.label.relativeSize.y) - GetLabelHeight(_maxLineCount), 0.0f);
		}

		OnInputChanged();
	}
	
	public void OnSubmit()
	{
		if (_textSize.label.pivot != UIWidget.Pivot.TopLeft)
		{
			_textSize.label.pivot = UIWidget.Pivot.TopLeft;
		}
		
		// Skipped if Start has not yet recorded the position.
		if (_hasStartLabelPosition)
		{
			_textSize.label.transform.localPosition = _startLabelPosition;
		}
	}

	#endregion

	#region Private methods

	private float GetLabelHeight(float relativeSize)
	{
		UIFont font = _textSize.label.font;
		return relativeSize * font.bmFont.charSize + relativeSize * font.verticalSpacing;
	}
	#endregion
};
