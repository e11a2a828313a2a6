/*
 * Opens the profile of the player named on the attached label when clicked. Alien players get an
 * alert instead. The name is kept in a static field, so it is shared by every instance.
 */
using System;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;

public class ProfileLoadSceneObserverBehaviour : BaseDataTypeObserverBehaviour<PlayerType>
{
	[UnityEngine.SerializeField]
	private UILabel _nameLabel;

	static string _userName;

	DateTime _lastClick;

	void OnClick()
	{
		// 3,000,000 ticks of 100 ns is 0.3 s. Only a shown profile sets _lastClick, so the alert
		// path is not throttled.
		if (DateTime.Now.Ticks - _lastClick.Ticks < 3000000L)
			return;
		
		_userName = _nameLabel != null && !string.IsNullOrEmpty(_nameLabel.text) ? _nameLabel.text : _userName;
		
		if (DiplomacyService.instance.isAlienRelation(_userName) || GetData == PlayerType.ALIEN)
		{
			PopUpController.Instance.showAlertWithMessageKey("ALIEN_PROFILE_TIP");
			return;
		}
		
		showProfileByUser(_userName);
		_lastClick = DateTime.Now;
	}

	public void showProfileByUser(string userName)
	{
		_userName = userName;
		ProfileController.Show(_userName);
	}
	
	public void SetUserName(string value)
	{
		_userName = value;
	}

	public static string UserName
	{
		get { return _userName; }
	}
}
