/*
 * Filters the text of an NGUI input as it is typed and when it is submitted. Numeric and
 * Alphabetic modes keep only digits or only non-digits, drop the caret character and cut the text
 * to maxLength. Regex mode drops the last character when the whole text fails the pattern. The
 * numeric range is applied only at Start and on submit, so partial numbers typed on the way to a
 * valid one are not clamped.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class InputValidator: MonoBehaviour 
{
	public enum ValidationType
	{
		Numeric,
		Alphabetic,
		ByRegexPattern
	}

	public UIInput input;
	public int	maxLength;
	public int minNumValue;
	public int maxNumValue;
	public ValidationType	validationType;
	public string validationPattern = string.Empty;

	void Start()
	{
		if (input == null)
		{
			input = this.GetComponent<UIInput>();
			if (input == null)
			{
				Debug.LogError(string.Format("InputValidator: UIInput Component missing on GameObject [{0}]", this.gameObject.name));
			}
		}
		input.text = CheckRange(input.text);
	}
	
	public void OnInputChanged()
	{
		string currentText = input.text;
		if (validationType == ValidationType.ByRegexPattern)
		{
			// Only one trailing character is removed per change, and empty text is left alone.
			if (!Regex.IsMatch(currentText, validationPattern) && currentText.Length > 0)
			{
				input.text = currentText.Remove(currentText.Length - 1);
			}
		}
		else
			input.text = Validate(currentText);
	}

	public void OnSubmit(string text)
	{
		if(validationType == ValidationType.ByRegexPattern)
		{
			if(!Regex.IsMatch(text, validationPattern) && text.Length > 0)
			{
				input.text = text.Remove(text.Length - 1);
			}
		}
		else
		{
			string newStr = Validate(text);
			newStr = CheckRange(newStr);
			input.text = newStr;
		}
	}

	private string Validate(string text)
	{
		string outputText = string.Empty ;

		foreach( char chr in text )
		{
			// The caret shown in the text is skipped, so it is neither kept nor counted toward
			// maxLength.
			if(chr.Equals(input.caratChar))
				continue;

			if(( char.IsDigit( chr ) && validationType == ValidationType.Numeric )||
			   ( !char.IsDigit( chr ) && validationType == ValidationType.Alphabetic ))
				outputText += chr.ToString() ;
		}

		outputText = CheckLength(outputText);

		return outputText ;
	}

	private string CheckLength(String text)
	{
		// maxLength 0 means no limit. With maxLength 3, "12345" becomes "123".
		if (text.Length <= maxLength || maxLength == 0)
			return text;

		return text.Length > maxLength ? text.Substring(0 , maxLength) : text ;
	}

	private string CheckRange(String text)
	{
		int curNumValue ;
		// The range check is skipped when both bounds are 0, or when the text is non-empty and not
		// an integer. Empty text becomes minNumValue; otherwise the value is clamped, so with min
		// 1 and max 100, "250" becomes "100" and "0" becomes "1".
		if ((minNumValue == 0 && maxNumValue == 0) || (!Int32.TryParse(text, out curNumValue) && text != string.Empty))
			return text;
		if(text == string.Empty && minNumValue != 0)
		{
			text = minNumValue.ToString();
			return text;
		}

		if (String.IsNullOrEmpty(text))
			return minNumValue.ToString();

		curNumValue = Int32.Parse(text);

		string outputText = text;
		if (curNumValue >  maxNumValue)
			outputText = maxNumValue.ToString();
		if (curNumValue <  minNumValue)
			outputText = minNumValue.ToString();

		return outputText ;
	}
};
