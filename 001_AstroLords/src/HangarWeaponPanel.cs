/*
 * Coordinates the hangar weapon screen. OnGetShip fills storage slots from the base's weapons and
 * the holder from the ship's weapons, then links each ship slot to its holder entry. Ammo dialogs,
 * drag drops and cancels then move rounds between a ship slot and the storage slot of the same
 * type, keeping the total load within LOAD_LIMIT. Slots and holder share the same HangarWeapon
 * objects, so changing a slot's weapon also changes what Serialize sends when leaving.
 */
using UnityEngine;
using System.Collections;
using System;
using Astrolords.Datatypes;
using LinqTools;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;

public class HangarWeaponPanel : MonoBehaviour 
{
	[SerializeField]
	HangarWeaponSlot[] _hangarWeaponSlots;
	[SerializeField]
	HangarStorageSlot[] _hangarStorageSlots;

	[SerializeField]
	UIEventListener _buttonLeave;
	[SerializeField]
	UILabel _labelLoad;

	[SerializeField]
	HangarAmmoLoadPanel _panelAmmoLoad;

	[SerializeField]
	float _intersectionDistance = 0.1f;
	
	HangarWeaponSlot _highlightedSlot;
	
	HangarWeaponHolder _hangarWeaponHolder = new HangarWeaponHolder();
	HangarWeaponStorage _hangarWeaponStorage = new HangarWeaponStorage();

	void Start()
	{
		if(NetworkClient.Instance.IsConnected)
		{
			NetworkCommandsProcessor.Instance.OnGetShip += OnGetShip;
			NetworkCommandsProcessor.Instance.OnSetShip += OnSetShip;
			Debug.LogError("CANT load ship withot lord ID as an input argument");
		}

		_buttonLeave.onClick += OnButtonLeave;
		
		_panelAmmoLoad.onButtonOk += OnPanelAmmoLoadButtonOk;
		_panelAmmoLoad.onButtonCancel += OnPanelAmmoLoadButtonCancel;
		
		foreach(var slot in _hangarWeaponSlots)
		{
			slot.onButtonAmmoLoad += OnSlotButtonAmmoLoad;
		}
	}

	void OnDestroy()
	{
		NetworkCommandsProcessor.Instance.OnGetShip -= OnGetShip;
		NetworkCommandsProcessor.Instance.OnSetShip -= OnSetShip;
	}

	void OnGetShip(CommandData data)
	{
		print("HangarWeaponPanel.OnGetShip");

		var tmpBaseWeapons = data.GetArray("baseWeapons");
		int storageSlotIndex = 0;
		// Base weapons take storage slots in arrival order; storageSlotIndex keeps counting so
		// added entries follow them.
		foreach(CommandData tmpData in tmpBaseWeapons)
		{
			HangarWeapon weapon = new HangarWeapon(tmpData);
			_hangarWeaponStorage.AddWeapon(weapon);
			_hangarStorageSlots[storageSlotIndex].SetWeapon(weapon);
			storageSlotIndex++;
		}
		
		_hangarWeaponHolder.Init(data.GetArray("shipWeapons"));
		
		foreach(HangarWeaponSlot weaponSlot in _hangarWeaponSlots)
		{
			var weaponSlotWeapon = _hangarWeaponHolder[weaponSlot.slotIndex];
			// An empty holder entry takes the slot's own weapon object. From then on the slot and
			// the holder refer to the same instance.
			if(weaponSlotWeapon == null)
				_hangarWeaponHolder.SetWeapon(weaponSlot.slotIndex, weaponSlot.weapon);
			else
				weaponSlot.SetWeapon(weaponSlotWeapon);

			// Bazooka, Move and Shield, along with empty slots, get no matching storage entry and
			// no lock.
			if(weaponSlot.weapon.Type != EntityType.None && weaponSlot.weapon.Type != EntityType.Bazooka && weaponSlot.weapon.Type != EntityType.Move && weaponSlot.weapon.Type != EntityType.Shield)
			{
				if(_hangarWeaponStorage.Contains(weaponSlot.weapon.Type))
				{
					// A fitted type locks its storage slot so the same weapon can't be dragged in
					// twice.
					_hangarStorageSlots.First(x => x.weapon.Type == weaponSlot.weapon.Type).Lock(true);
				}
				else
				{
					// A type found only on the ship gets a zero-ammo storage entry, giving its
					// ammo somewhere to return.
					HangarWeapon weapon = new HangarWeapon(weaponSlotWeapon);
					weapon.SetAmmo(0);
					_hangarWeaponStorage.AddWeapon(weapon);
					_hangarStorageSlots[storageSlotIndex].SetWeapon(weapon);
					_hangarStorageSlots[storageSlotIndex].Lock(true);
					storageSlotIndex++;
				}
			}
		}
		// The limit is set after Init. The load label shows holder load against this value.
		HangarWeaponHolder.LOAD_LIMIT = data.GetInt("weightLimit");
		UpdateLabelAmmoLoad();
	}
	
	void OnSetShip(CommandData data)
	{
		if(data.GetBool("success"))
		{
			print("OnSetShip: success");
			// Leaving the hangar happens only after the server accepts the new loadout.
			Scene.LoadScene("base");
		}
		else
		{
			Debug.LogError("OnSetShip: fail");
			PopUpController.Instance.showAlertWithMessageKey(data.GetString("error"));
		}
	}	
	
	void OnSlotButtonAmmoLoad(HangarWeaponSlot slot)
	{
		var tmpStorageWeapon = _hangarWeaponStorage.GetWeapon(slot.weapon.Type);
		// The dialog's default maximum is everything of this type, in storage plus in the slot.
		int tmpMaxAmmo = tmpStorageWeapon.Ammo + slot.weapon.Ammo;
		int tmpWeaponLoadInSlot = tmpStorageWeapon.CalculateLoad();
		int tmpOtherWeaponLoad = _hangarWeaponHolder.CalculateTotalLoad();
		if(tmpOtherWeaponLoad + tmpWeaponLoadInSlot > HangarWeaponHolder.LOAD_LIMIT)
		{
			// When that would exceed the limit, the cap becomes the room left by the other slots.
			// Example: limit 100, total 70 including 20 in this slot, and 50 in storage: (100 - 70
			// + 20) / 1 = 50.
			tmpMaxAmmo = (HangarWeaponHolder.LOAD_LIMIT - tmpOtherWeaponLoad + slot.weapon.CalculateLoad()) / tmpStorageWeapon.GetAmmoWeight();
		}
		
		_panelAmmoLoad.Show(slot, tmpMaxAmmo);
	}

	void OnPanelAmmoLoadButtonOk(HangarWeaponSlot slot, int nAmmo)
	{		
			HangarStorageSlot storageSlot = _hangarStorageSlots.First( x=> x.weapon.Type == slot.weapon.Type);
			// Storage receives the old slot count minus the new one. This is negative when loading
			// more, e.g. going from 20 to 35 puts -15.
			storageSlot.weapon.PutAmmo(slot.weapon.Ammo - nAmmo);
			slot.weapon.SetAmmo(nAmmo);
			slot.UpdateWidgets();
			storageSlot.UpdateWidgets();
			UpdateLabelAmmoLoad();
	}

	void OnPanelAmmoLoadButtonCancel(HangarWeaponSlot slot)
	{	
			HangarStorageSlot tmpStorageSlot = _hangarStorageSlots.First( x=> x.weapon.Type == slot.weapon.Type);
			tmpStorageSlot.weapon.PutAmmo(slot.weapon.Ammo);
			// Clearing the shared weapon in place also empties the holder entry, so Serialize
			// leaves it out. The storage slot is unlocked so the type can be fitted again.
			slot.RemoveWeapon();
			slot.UpdateWidgets();
			tmpStorageSlot.UpdateWidgets();
			tmpStorageSlot.Lock(false);
			UpdateLabelAmmoLoad();
	}
	
	void OnButtonLeave(GameObject go)
	{
		NetworkCommandsProcessor.Instance.SendSetShip(Serialize());
	}

	void UnhighlightSlot(bool drop)
	{
		if(_highlightedSlot != null)
		{
			// A drop counts only when the dragged weapon isn't already in the holder, meaning it
			// came from a storage slot.
			if(drop && !_hangarWeaponHolder.Contains(HangarDragIcon.slot.weapon))
			{
				if(_highlightedSlot.weapon.Type != EntityType.None)
				{
					var tmpStorageSlot = _hangarStorageSlots.First( x=> x.weapon.Type == _highlightedSlot.weapon.Type);
					
					// An occupied target first returns all its rounds to its own storage slot and
					// unlocks it. Its ammo is set to 0 so CopyWeaponData does not count it as
					// load.
					tmpStorageSlot.weapon.PutAmmo(_highlightedSlot.weapon.Ammo);
					_highlightedSlot.weapon.SetAmmo(0);
					
					tmpStorageSlot.UpdateWidgets();
					tmpStorageSlot.Lock(false);
				}
				
				int tmpDelta = _hangarWeaponHolder.CopyWeaponData(_highlightedSlot.slotIndex, HangarDragIcon.slot.weapon);
				_highlightedSlot.UpdateWidgets();
				// The storage weapon keeps only what didn't fit. Example: dragging 30 rounds with
				// 10 over the limit leaves 20 in the slot and 10 in storage.
				HangarDragIcon.slot.weapon.SetAmmo(tmpDelta);
				HangarDragIcon.slot.UpdateWidgets();
				HangarDragIcon.slot.Lock(true);
				UpdateLabelAmmoLoad();
			}
			_highlightedSlot.Unhighlight();
			_highlightedSlot = null;
		}
	}

	void UpdateLabelAmmoLoad()
	{
		_labelLoad.text = string.Format("[00FF00]LOAD[-] {0}/{1}", _hangarWeaponHolder.CalculateTotalLoad(), HangarWeaponHolder.LOAD_LIMIT);
	}

	ArrayList Serialize()
	{
		return _hangarWeaponHolder.Serialize();
	}
}
