/*
 * One ship weapon slot in the hangar UI, tied to a fixed holder index and weapon tier. It shows
 * the weapon's icon and ammo. Its ammo-load button raises onButtonAmmoLoad for the panel to
 * handle. A red circle while highlighted marks a drop target.
 */
using UnityEngine;
using System;
using Astrolords.Datatypes;

public class HangarWeaponSlot : MonoBehaviour, IHangarSlot 
{
	[SerializeField]
	UISprite _icon;
	[SerializeField]
	UISprite _circle;
	[SerializeField]
	UIButton _buttonAmmoLoad;
	[SerializeField]
	UILabel _ammoLabel;
	[SerializeField]
	int _slotIndex;
	[SerializeField]
	int _weaponTier;

	/// <summary>
	/// Raised with this slot when its ammo-load button is clicked; the weapon panel subscribes in
	/// Start.
	/// </summary>
	public event WeaponSlotDelegate onButtonAmmoLoad;
	
	HangarWeapon _weapon = new HangarWeapon();
	public HangarWeapon weapon {		get { return _weapon; }	}

	public int weaponTier {		get { return _weaponTier; }	}

	public int slotIndex 	{		get { return _slotIndex; }	}

	void Awake()
	{
		UIEventListener.Get(_buttonAmmoLoad.gameObject).onClick += OnButtonAmmoLoad;
	}

	void OnButtonAmmoLoad(GameObject go)
	{
		onButtonAmmoLoad(this);
	}

	public void SetWeapon(HangarWeapon weapon)
	{
		if(weapon == null)
			throw new ArgumentNullException("weapon");
		_weapon = weapon;
		UpdateWidgets();
	}

	public void UpdateWidgets()
	{
		_icon.spriteName = _weapon.SpriteName;
		_ammoLabel.text = _weapon.Ammo.ToString();
		// Infinite-ammo and empty slots have no count to show and nothing to load, so both the
		// label and the button are hidden.
		if(_weapon.InfiniteAmmo || _weapon.Type == EntityType.None)
		{
			_ammoLabel.enabled = false;
			_buttonAmmoLoad.gameObject.SetActive(false);
		}
		else
		{
			_ammoLabel.enabled = true;
			_buttonAmmoLoad.gameObject.SetActive(true);
		}
	}

	public void RemoveWeapon()
	{
		// Changes the weapon in place, so any holder entry sharing this object empties too.
		_weapon.Type = EntityType.None;
		_weapon.SetAmmo(0);
	}

	public void Highlight()
	{
		_circle.color = Color.red;
		// Hides the count while highlighted; Unhighlight brings it back.
		ShowAmmoLabel(false);
	}

	public void Unhighlight()
	{
		_circle.color = Color.white;
		ShowAmmoLabel(true);
	}

	void ShowAmmoLabel(bool show)
	{
		// These cases keep the label hidden whatever show is.
		if(_weapon == null || _weapon.InfiniteAmmo || _weapon.Type == EntityType.None)
		{
			_ammoLabel.enabled = false;
		}
		else
		{
			_ammoLabel.enabled = show;
		}
	}

    public void Lock(bool locked)
    {
    }
}

/// <summary>
/// Signature for slot events that pass the slot that raised them.
/// </summary>
public delegate void WeaponSlotDelegate(HangarWeaponSlot slot);
