/*
 * Opens the diplomacy popup by its resource path through the shared popup controller, and closes
 * it again on request.
 */
using UnityEngine;


public class DiplomacyPopup : MonoBehaviour

{

	

	public static void Show()

	{

		PopUpController.Instance.showPopUp("Diplomacy/DiplomacyPopup");

	}

	

	public void OnClosePressed()

	{

		PopUpController.Instance.closePopup();

	}

}
