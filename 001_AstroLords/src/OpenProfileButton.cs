/*
 * Opens a player profile from a name that is either overridden in code or read from a label. A
 * name that parses as an integer is treated as an alien, so an alert is shown instead of a
 * profile.
 */
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

/// <summary>
/// Opens player's profile.
/// </summary>
public class OpenProfileButton : MonoBehaviour
{
	[SerializeField] private UILabel _usernameLabel;

	private string _overridenUsername;

	public void SetUsername(string username) {
		_overridenUsername = username;
	}

	private string GetShownUsername()
	{
		// A non-empty override wins; otherwise the label text is used, or an empty string if there
		// is no label.
		return string.IsNullOrEmpty(_overridenUsername) ?
			(_usernameLabel != null ? _usernameLabel.text : string.Empty) : _overridenUsername;
	}

    private void OnClick()
	{
	    string username = GetShownUsername();
	    TryOpenProfile(username);
	}

    public static void TryOpenProfile(string username)
    {
        int alienId;
        // Any name that parses as an int, such as "123", counts as an alien and shows the
        // ALIEN_PROFILE_TIP alert.
        bool isNameAlien = int.TryParse(username, out alienId);
        
        if (!isNameAlien)
        {
            // In the oortCloud scene, all popups are closed before the profile is shown.
            if (Scene.CurrentSceneName == "oortCloud")
            {
                PopUpController.Instance.closeAllPopups();
            }
            ProfileController.Show(username);
        }
        else
        {
            PopUpController.Instance.showAlertWithMessageKey("ALIEN_PROFILE_TIP");
        }
    }
}
