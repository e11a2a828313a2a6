/*
 * Popup that asks the user for a string. Show opens it with a prompt and an initial input text and
 * stores the callback. Apply closes it and passes the typed text. Close passes an empty string, so
 * cancelling and an empty entry reach the callback the same way.
 */
using UnityEngine;
using System;
using AstroLords.Domain;

public class InputStringPopup:MonoBehaviour
{
	[SerializeField] private UILabel _propositionLabel;
	[SerializeField] private UIInput _input;

	private Action<string> OnApply;

	public static void Show(Action<string> onApply, string proposition, string inputText)
	{
		var popup = PopUpController.Instance.showPopUp("General/InputStringPopup").GetComponent<InputStringPopup>();
		popup._input.defaultText = inputText;
		popup._propositionLabel.text = proposition;
		popup.OnApply = onApply;
	}

	public void OnApplyClick()
	{
		// The popup is closed before the callback runs.
		PopUpController.Instance.closePopup();

		if (OnApply!=null)
		{
			OnApply(_input.text);
		}
	}

	public void ClosePopup()
	{
        PopUpController.Instance.closePopup();

		if (OnApply!=null)
		{
			OnApply(string.Empty);
		}
	}


}
