/*
 * Toggles the Facebook login from a button. A click logs out and updates the checkbox if the
 * player is logged in, and otherwise starts a login. OnEnable hides both the button and the
 * checkbox each time the view is enabled, and OnDisable detaches OnFacebookLogin from the login
 * event.
 */
using UnityEngine;

public class AccountSettingsSocialView : MonoBehaviour {
	[SerializeField] private UIEventListener _facebookButton;
	[SerializeField] private GameObject      _facebookCheckbox;

	void Start() {
		_facebookButton.onClick = delegate (GameObject go) { OnFacebookClicked(go); };
	}

	void OnEnable() {
		_facebookButton.gameObject.SetActive(false);
		_facebookCheckbox.SetActive        (false);
	}

	void OnDisable() {
		FacebookController.LoginSuccessfulEvent -= OnFacebookLogin;
	}

	private void OnFacebookClicked(GameObject go) {
		if (FacebookModel.Instance.IsLoggedIn) {
			FacebookController.Instance.Logout(true);
			// After a logout the checkbox is refreshed at once, so it now matches the logged-out
			// state.
			UpdateFacebookCheckbox();
		}
		else {
			FacebookController.Instance.Login();
		}
	}

	void OnFacebookLogin(string accessToken) {
		UpdateFacebookCheckbox();
	}

	private void UpdateFacebookCheckbox() {
		_facebookCheckbox.SetActive(FacebookModel.Instance.IsLoggedIn);
	}
}
