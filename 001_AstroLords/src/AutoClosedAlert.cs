/*
 * A popup that shows a message and closes itself after the given number of seconds, or earlier
 * when clicked.
 */
using System.Collections;
using AstroLords;
using UnityEngine;

public class AutoClosedAlert : PopupNoParameters 
{
	[SerializeField]
	private UILabel _message;

	public static void Show (string message, float timeout)
	{
		AutoClosedAlert alert = PopUpController.Instance.showPopUp("General/AutoClosedAlert").GetComponent<AutoClosedAlert>();
		alert._message.text = message;
		alert.transform.localScale = Vector3.one;
		alert.StartCoroutine(alert.WaitingAndClose(timeout));
	}

	private IEnumerator WaitingAndClose (float timeout)
	{
		yield return new WaitForSeconds(timeout);
		
		Close();
	}

	public void OnClick ()
	{
		// Stops the timer so it cannot close the popup a second time.
		StopAllCoroutines();
		
		Close();
	}

	private void Close ()
	{
		PopUpController.Instance.closePopup();
	}
}
