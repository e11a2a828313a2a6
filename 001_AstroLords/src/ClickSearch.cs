/*
 * Logs a click and shows the feature-in-development alert when the object is clicked.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;



public class ClickSearch : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
	
	}

	void OnClick()
	{
		Debug.Log("CLICK");
		PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.FeatureInDevelopment);
	}
}
