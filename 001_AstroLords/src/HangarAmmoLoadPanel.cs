/*
 * Lets the player pick an ammo amount for a hangar weapon slot with a slider. Show fills the
 * title, the current amount and the limit, then activates the panel; OK raises onButtonOk with the
 * slot and the chosen amount, and Cancel raises onButtonCancel, both hiding the panel.
 */
using System;
using UnityEngine;

public class HangarAmmoLoadPanel : MonoBehaviour
{
	[SerializeField]
	private UIEventListener _buttonOk;
	[SerializeField]
	private UIEventListener _buttonCancel;
	[SerializeField]
	private UISlider _slider;
	[SerializeField]
	private UILabel _labelAmmo;
	[SerializeField]
	private UILabel _labelTitle;

	private HangarWeaponSlot _slot;
	private int _ammo;
	private int _maxAmmo;

	public event Action<HangarWeaponSlot> onButtonCancel;
	public event Action<HangarWeaponSlot, int> onButtonOk;

	private void Awake()
	{
		_buttonCancel.onClick += OnButtonCancel;
		_buttonOk.onClick += OnButtonOk;
	}

	private void UpdateAmmoLabel()
	{
		_labelAmmo.text = string.Format("{0}/{1}", _ammo, _maxAmmo);
	}

	private void OnButtonCancel(GameObject go)
	{
		onButtonCancel(_slot);
		gameObject.SetActive(false);
	}

	private void OnButtonOk(GameObject go)
	{
		onButtonOk(_slot, _ammo);
		gameObject.SetActive(false);
	}

	private void OnSliderChange(float value)
	{
		// The slider's 0 to 1 value scales the limit: maxAmmo 20 at 0.37 gives 7.4, rounded to 7.
		_ammo = Mathf.RoundToInt(_maxAmmo * value);
		UpdateAmmoLabel();
	}

	public void Show(HangarWeaponSlot slot, int maxAmmo)
	{
		_labelTitle.text = "Ammo: " + slot.weapon.Type.ToString().ToUpper();

		_slot = slot;
		_ammo = slot.weapon.Ammo;
		_maxAmmo = maxAmmo;

		gameObject.SetActive(true);

		// With a zero limit the slider is hidden, which also avoids dividing by zero.
		if (_maxAmmo > 0)
		{
			_slider.gameObject.SetActive(true);
			_slider.sliderValue = (float)_ammo / _maxAmmo;
		}
		else
		{
			_slider.gameObject.SetActive(false);
			_slider.sliderValue = 1;
		}

		UpdateAmmoLabel();
	}
}
