/*
 * Shows one stored weapon type in the hangar's storage area and starts dragging it on press. It
 * displays the weapon's icon and ammo, and can be locked while that type is fitted to the ship.
 * The weapon object it holds is the same one kept in the panel's storage, so ammo changes made
 * elsewhere appear after UpdateWidgets.
 */
using UnityEngine;
using System;

public class HangarStorageSlot : MonoBehaviour, IHangarSlot 
{
	[SerializeField]
	UIButtonColor _buttonColor;

	[SerializeField]
	UISprite _icon;
	[SerializeField]
	UISprite _circle;
	[SerializeField]
	UILabel _ammoLabel;

	HangarWeapon _weapon = new HangarWeapon();
	public HangarWeapon weapon 	{		get { return _weapon; }	}

	public void SetWeapon(HangarWeapon weapon)
	{
		if(weapon == null)
			throw new System.ArgumentNullException("weapon");
		_weapon = weapon;
		UpdateWidgets();
		// The button tint reacts only when the slot actually holds a weapon.
		_buttonColor.enabled = _weapon.Type != EntityType.None;
	}

	/// <summary>
	/// NGUI press callback. Pressing a filled slot hides its own icon and lets the drag icon stand
	/// in for it. Release, or a press on an empty slot, restores the icon.
	/// </summary>
	void OnPress(bool isDown)
	{
		if(isDown && _weapon.Type != EntityType.None)
		{
			_icon.enabled = false;
			HangarDragIcon.UpdatePosition();
			HangarDragIcon.Show(this);
		}
		else
		{
			_icon.enabled = true;
			HangarDragIcon.Hide();
		}
	}

	void OnDrag(Vector2 delta)
	{
		HangarDragIcon.UpdatePosition();
	}

	public void UpdateWidgets()
	{
		_icon.spriteName = _weapon.SpriteName;
		_ammoLabel.text = _weapon.Ammo.ToString();
		// The count is hidden only when Ammo is -1.
		_ammoLabel.enabled = _weapon.Ammo != -1;
	}

	public void Lock(bool locked)
	{
		// Locking disables the collider so presses stop reaching the slot, and fades the circle to
		// grey over 0.2 seconds.
		collider.enabled = !locked;
		_buttonColor.enabled = !locked;
		if(locked)
			TweenColor.Begin(_circle.gameObject, 0.2f, Color.grey);
		else
			TweenColor.Begin(_circle.gameObject, 0.2f, Color.white);
	}
}
