/*
 * Cleans a numeric time field by stripping non-digit characters while the player types. On submit
 * it clamps the number to the configured range and pads it to two digits. Start finds the input on
 * the same object when none is assigned, then runs the submit pass once on the initial text.
 */
using UnityEngine;

public class TimeInputValidator : MonoBehaviour 
{
	
	public UIInput input;
	public int minNumValue;
	public int maxNumValue;
	
	void Start()
	{
		if(input == null)
		{
			input = gameObject.GetComponent<UIInput>();
			if(null == input)
			{
				Debug.LogError(string.Format("TimeInputValidator: UIInput Component missing on GameObject [{0}]",this.gameObject.name));
				return;
			}
		}
		OnSubmit(input.text);
	}	
	
	public void OnSubmit(string text)
	{
		// When any character had to be dropped, the stripped text stays in the field without range
		// clamping or padding.
		if(!CheckChars(text)) return;
		int textValue = 0;
		if(int.TryParse(text, out textValue))
		{
			textValue = CheckRange(textValue);
			input.text = ChekFormat(textValue);
			
		}
	}
	
	public void OnInputChanged()
	{
		string oldText = input.text;
		CheckChars (oldText);
	}

	private bool CheckChars(string text)
	{
		string finalString = string.Empty;
		bool result = true;
		foreach (var ch in text)
		{
			if(!char.IsDigit(ch))
			{
				result = false;
			}
			else
			{
				finalString+=ch;
			}
		}
		input.text = finalString;
		return result;
	}
	
	private int CheckRange(int textValue)
	{
		int finalValue = textValue;
		if(finalValue > maxNumValue)
		{
			finalValue = maxNumValue;
		}
		if(finalValue < minNumValue)
		{
			finalValue = minNumValue;
		}
		return  finalValue;
	}
	
	private string ChekFormat(int textValue)
	{
		// Values from 0 to 9 gain a leading zero, so 7 becomes 07.
		if(textValue < 10)
		{
			return "0"+textValue.ToString();
		}
		return textValue.ToString();
		
	}
}
