/*
 * Models the ship's 12 weapon slots, indexed by the server's slotIndex, under a shared load limit.
 * Init fills slots from server data, and Serialize writes them back with their slotIndex.
 * CopyWeaponData moves a weapon into a slot and trims any ammo above LOAD_LIMIT, returning the
 * excess to the caller. LOAD_LIMIT is static and is set by the weapon panel from the ship's
 * weightLimit.
 */
using UnityEngine;
using System.Collections;
using LinqTools;
using System;
using Astrolords.Datatypes;

public class HangarWeaponHolder 
{
	private const int N_SLOTS = 12;
	/// <summary>
	/// Maximum total load across all slots, measured in rounds times ammo weight.
	/// </summary>
	public static int LOAD_LIMIT;

	readonly HangarWeapon[] _weapons = new HangarWeapon[N_SLOTS];

	public HangarWeaponHolder()
	{

	}

	public HangarWeaponHolder(ArrayList data)
	{
		Init(data);
	}

	public void Init(ArrayList data)
	{
		if(data == null)
			throw new System.ArgumentNullException("data");
		foreach(CommandData tmp in data) 
		{
			if(tmp == null)
				throw new ArgumentNullException("weapon");
			// The slotIndex decides the array position, so a value outside 0 to 11 throws on the
			// array access.
			_weapons[tmp.GetInt("slotIndex")] = new HangarWeapon(tmp);
		}		
	}

	public bool IsEmptySlot(int index)
	{
		return _weapons[index] == null;
	}

	public HangarWeapon this[int index]
	{
		get { return _weapons[index]; }
	}
	
	public int CopyWeaponData(int index, HangarWeapon weapon)
	{
		if(index < 0 || index >= N_SLOTS)
			throw new IndexOutOfRangeException();
		if(weapon == null)
			throw new ArgumentNullException("weapon");

		// Measured before the copy, this load still includes whatever the target slot held. The
		// panel zeroes that slot's ammo before calling.
		int currentLoad = CalculateTotalLoad();
		int externalLoad = weapon.CalculateLoad();

		if(_weapons[index] == null)
			_weapons[index] = new HangarWeapon();
		_weapons[index].CopyData(weapon);

		if(currentLoad + externalLoad > LOAD_LIMIT)
		{
			// Example: with LOAD_LIMIT 100, a current load of 90 and an incoming load of 20, 10
			// rounds are withdrawn from the slot and 10 is returned to the caller.
			return _weapons[index].WithdrawAmmoByWeight(currentLoad + externalLoad - LOAD_LIMIT);
		}
		return 0;
	}
	
	public void RemoveWeapon(HangarWeapon weapon)
	{
		for(int i = 0; i < N_SLOTS; i++)
		{
			// Matches by reference, not by type, and clears only the first match.
			if(_weapons[i] == weapon)
			{
				_weapons[i] = null;
				return;
			}
		}
	}

	public void SetWeapon(int index, HangarWeapon weapon)
	{
		if(weapon == null)
			throw new ArgumentNullException("weapon");
		_weapons[index] = weapon;
	}

	public HangarWeapon GetWeapon(EntityType type)
	{
		return _weapons.SingleOrDefault(w => w != null && w.Type == type);
	}
	
	public bool Contains(EntityType type)
	{
		return _weapons.FirstOrDefault(w => w != null && w.Type == type) != null;
	}
	
	public bool Contains(HangarWeapon weapon)
	{
		return _weapons.Contains(weapon);
	}
	
	public int CalculateTotalLoad()
	{
		int result = 0;
		for(int i = 0; i < N_SLOTS; i++)
		{
			if(_weapons[i] != null)
				result += _weapons[i].CalculateLoad();
		}
		return result;
	}

	public ArrayList Serialize()
	{
		ArrayList tmpWeaponsArray = new ArrayList();
		for(int i = 0; i < _weapons.Length; i++) 
		{
			if(_weapons[i] == null)
				continue;
			CommandData tmpWeapon = _weapons[i].Serialize();
			if(tmpWeapon != null)
			{
				// Records the array position so Init can put the weapon back in the same slot.
				tmpWeapon.SetInt("slotIndex", i);
				tmpWeaponsArray.Add(tmpWeapon);
			}
		}
		return tmpWeaponsArray;
	}
}
