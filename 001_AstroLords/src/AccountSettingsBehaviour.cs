/*
 * Shows the current player's name (in two labels) and email on the account settings panel, from
 * data the observer base class passes to DataHasChanged. It also resets the three password inputs
 * to a localized placeholder. Two button handlers open the change-name popup or the avatar tab.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Profile;
using UnityEngine;

public class AccountSettingsBehaviour : BaseDataTypeObserverBehaviour<PersonalData>
{
	[SerializeField] private UILabel _name1;
	[SerializeField] private UILabel _name2;
	[SerializeField] private UIInput _currentPassword;
	[SerializeField] private UIInput _newPassword;
	[SerializeField] private UIInput _newPasswordConfirm;
	[SerializeField] private UILabel _email;

	public PersonalData info;

	private string _defaultString = "You can type here ";

	protected override void DataHasChanged(string key, PersonalData data)
	{
		// A null update is ignored, so the fields and info keep the last non-null data.
		if (data == null) return;

		info = data;

		_name1.text = data.name;
		_name2.text = data.name;

		_email.text = data.email;

		// The field's initial text is only used until the first update; every update after that
		// sets the localized placeholder again.
		_defaultString           = AstroLordsLocalization.getValue("YOU_CAN_TYPE_HERE");
		_currentPassword.label.text = _defaultString;
		_newPassword.label.text         = _defaultString;
		_newPasswordConfirm.label.text  = _defaultString;
	}

	private bool LoginExists
	{
		get
		{
			return AstroLords.AccountSettings.AuthMethodsModel.CurrPlayerInstance
										  .AuthorizationMethodExists(Assets.Scripts.AstroLords.Config.AuthType.LOGIN);
		}
	}

	public void OnChangeNameBtnClick() {
		AppFacade.PopUpController.showPopUpWithData("Profile/ProfileChangeNamePopUp", this);
	}

	public void OnChangeAvatarBtnClick() {
		AccountSettingsView2.Show(AccountSettingsView2.Tabs.Avatar);
	}
}
