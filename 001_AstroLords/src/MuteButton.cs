/*
 * Toggles all game audio from one button and shows a mute icon whenever both music and sound
 * volume are at zero.
 */
using UnityEngine;

public class MuteButton : MonoBehaviour
{
	private GameObject _muteIcon;
	
	private void Start()
	{
		_muteIcon = GameObjectUtils.recursiveChildByName(gameObject, "MuteIcon");
	}
	
	private void Update()
	{
		if(_muteIcon != null)
		{
			// The icon follows the volumes every frame, so muting from elsewhere also shows it.
			_muteIcon.SetActive(SoundModel.Instance.MusicVolume <= 0 && SoundModel.Instance.SoundVolume <= 0);
		}
	}
	
	private void OnClick()
	{
		// Unmuting restores the default volumes, not the volumes that were set before muting.
		if(_muteIcon.activeSelf)
		{
			GraphicsSettingBehaviour.Mute = false;
			SoundModel.Instance.MusicVolume = GraphicsSettingBehaviour.DefaultMusicVolume;
			SoundModel.Instance.SoundVolume = GraphicsSettingBehaviour.DefaultSoundVolume;
		}
		else
		{
			GraphicsSettingBehaviour.Mute = true;
			SoundModel.Instance.MusicVolume = 0;
			SoundModel.Instance.SoundVolume = 0;
		}
	}
}
