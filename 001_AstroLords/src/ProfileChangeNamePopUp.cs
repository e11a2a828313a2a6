using AstroLords.Commands;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

/// <summary>
/// The change-name popup of the account settings: sends the typed name; the answered price is taken
/// from the player, and the new name comes with the server's name-change push.
/// </summary>
public class ProfileChangeNamePopUp : BaseDataTypeObserverBehaviour<AccountSettingsBehaviour>
{
	[SerializeField] private UIInput _nameInput;

	protected override void DataHasChanged(string key, AccountSettingsBehaviour data)
	{
		if (data != null && data.info != null) _nameInput.text = data.info.name;
	}

	/// <summary>
	/// Triggered from Unity UI
	/// </summary>
	public void OnChangePressed()
	{
		Command.ExecuteWithUIResponder(new ProfileChangeUserName(_nameInput.text))
			.AddResponder<ProfileChangeUserNameResponse>(OnNameChanged);
	}

	private void OnNameChanged(ProfileChangeUserNameResponse response)
	{
		PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, (int)response.deuterium);
		PopUpController.Instance.closePopup();
	}
}
